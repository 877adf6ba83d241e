// Stand-in for NGUI's UITweener: the base of the Tween* components; runs from 0 to 1 over duration each frame and calls onFinished at the end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
    public enum Style { Once, Loop }

    public Style style = Style.Once;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor = 0f;

    void Update() {
        mFactor += duration > 0f ? Time.deltaTime / duration : 1f;

        if (style == Style.Loop) {
            if (mFactor > 1f) {
                mFactor -= Mathf.Floor(mFactor);
            }
            OnUpdate(mFactor, false);
            return;
        }
        if (mFactor < 1f) {
            OnUpdate(mFactor, false);
            return;
        }

        mFactor = 1f;
        OnUpdate(mFactor, true);
        // Turned off first, so that a handler may start the tween again.
        enabled = false;
        EventDelegate.Execute(onFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // The tween of type T on the object (added if missing), restarted from its beginning.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener {
        T comp = go.GetComponent<T>();
        if (comp == null) {
            comp = go.AddComponent<T>();
        }
        comp.mFactor = 0f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }
}
