/*
 * Shows the renderer only while isPressed is true, rechecked every frame.
 */
using UnityEngine;

public class BlockStroke : MonoBehaviour {

    public bool isPressed;


    void Start() {
        GetComponent<Renderer>().material.renderQueue = 3502;
    }
    
    void Update() {
        GetComponent<Renderer>().enabled = isPressed;
    }
}
