/*
 * Copies alpha into the _TintColor alpha each frame, drawing in queue 4000, after the lower queues
 * these block scripts set.
 */
using UnityEngine;

public class BlockFlash : MonoBehaviour {

    public float alpha;
    Color color;


    void Start() {
        GetComponent<Renderer>().material.renderQueue = 4000;
        color = GetComponent<Renderer>().material.GetColor("_TintColor");
    }
    
    void Update() {
        color.a = alpha;
        GetComponent<Renderer>().material.SetColor("_TintColor", color);
    }
}
