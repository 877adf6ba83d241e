/*
 * Scrolls the main texture to the public uv offset every frame, after starting the parent
 * Animator's Normal state on layer 1.
 */
using UnityEngine;

public class BlockShine : MonoBehaviour {

    public Vector2 uv;


    void Start() {
        GetComponent<Renderer>().material.renderQueue = 3504;

        transform.parent.GetComponent<Animator>().Play("Normal", 1);
    }
    
    void Update() {
        GetComponent<Renderer>().material.mainTextureOffset = uv;
    }
}
