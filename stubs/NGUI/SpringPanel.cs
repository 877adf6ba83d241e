// Stand-in for NGUI's SpringPanel: scrolls a scroll view's panel towards a target local position over frames, then turns itself off.
using UnityEngine;

public class SpringPanel : MonoBehaviour {
    public delegate void OnFinished();

    public static SpringPanel current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    void Update() {
        Vector3 pos = transform.localPosition;
        pos += (target - pos) * NGUITools.SpringFactor(strength, Time.deltaTime);
        bool arrived = (target - pos).sqrMagnitude < 0.0001f;
        if (arrived) {
            pos = target;
        }
        // Only the transform moves here. NGUI's SpringPanel also shifts the panel's clip offset
        // the opposite way.
        transform.localPosition = pos;
        if (arrived) {
            enabled = false;
            if (onFinished != null) {
                SpringPanel before = current;
                current = this;
                onFinished();
                current = before;
            }
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength) {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
