/*
 * Pushes the public alpha field into the material's _TintColor alpha every frame, keeping the
 * tint's RGB as read at Start.
 */
using UnityEngine;

public class BlockBlink : MonoBehaviour {

    public float alpha;
    Color color;


    void Start() {
        GetComponent<Renderer>().material.renderQueue = 3505;
        color = GetComponent<Renderer>().material.GetColor("_TintColor");
    }
    
    void Update() {
        color.a = alpha;
        GetComponent<Renderer>().material.SetColor("_TintColor", color);
    }
}
