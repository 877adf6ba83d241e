// Stand-in for NGUI's SpringPosition: eases its object towards a target position each frame, then turns itself off.
using UnityEngine;

public class SpringPosition : MonoBehaviour {
    public delegate void OnFinished();

    public static SpringPosition current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public bool worldSpace = false;
    public OnFinished onFinished;

    void Update() {
        Vector3 pos = worldSpace ? transform.position : transform.localPosition;
        pos += (target - pos) * NGUITools.SpringFactor(strength, Time.deltaTime);
        bool arrived = (target - pos).sqrMagnitude < 0.0001f;
        if (arrived) {
            pos = target;
        }
        if (worldSpace) {
            transform.position = pos;
        } else {
            transform.localPosition = pos;
        }
        if (arrived) {
            enabled = false;
            // Only onFinished is called on arrival. NGUI's SpringPosition can also send a message
            // to its eventReceiver.
            if (onFinished != null) {
                SpringPosition before = current;
                current = this;
                onFinished();
                current = before;
            }
        }
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength) {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null) {
            sp = go.AddComponent<SpringPosition>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
