// Stand-in for NGUI's UIProgressBar: a 0..1 value; a change runs onChange with UIProgressBar.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour {
    // The bar whose onChange list is running.
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected float mValue = 1f;

    public float value {
        get { return mValue; }
        set {
            float v = Mathf.Clamp01(value);
            if (v == mValue) {
                return;
            }
            mValue = v;
            if (enabled && gameObject.activeInHierarchy) {
                UIProgressBar before = current;
                current = this;
                try {
                    EventDelegate.Execute(onChange);
                } finally {
                    current = before;
                }
            }
        }
    }
}
