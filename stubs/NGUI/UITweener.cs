// Stand-in for NGUI's UITweener: the base of the Tween* components; runs from 0 to 1 over duration each frame and calls onFinished at the end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }

    public enum Style { Once, Loop, PingPong }

    // The tween whose onFinished list is running.
    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted = false;
    float mStartTime = 0f;
    float mFactor = 0f;
    bool mForward = true;

    // How far along the tween is, 0 at from and 1 at to.
    public float tweenFactor {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); }
    }

    public bool isForward {
        get { return mForward; }
    }

    void Update() {
        float now = Time.time;
        if (!mStarted) {
            mStarted = true;
            mStartTime = now + delay;
        }
        if (now < mStartTime) {
            return;
        }

        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        mFactor += mForward ? step : -step;

        if (style == Style.Loop) {
            if (mFactor > 1f || mFactor < 0f) {
                mFactor -= Mathf.Floor(mFactor);
            }
        } else if (style == Style.PingPong) {
            if (mFactor > 1f) {
                mFactor = 1f - (mFactor - 1f);
                mForward = false;
            } else if (mFactor < 0f) {
                mFactor = -mFactor;
                mForward = true;
            }
            mFactor = Mathf.Clamp01(mFactor);
        }

        bool done = style == Style.Once && (duration <= 0f || (mForward && mFactor >= 1f) || (!mForward && mFactor <= 0f));
        if (!done) {
            Sample(mFactor, false);
            return;
        }

        mFactor = Mathf.Clamp01(mFactor);
        Sample(mFactor, true);
        // Turned off first, so that a handler may start the tween again.
        enabled = false;
        UITweener before = current;
        current = this;
        try {
            EventDelegate.Execute(onFinished);
        } finally {
            current = before;
        }
    }

    // Shows the tween at the given point, through its easing.
    public void Sample(float factor, bool isFinished) {
        float f = Mathf.Clamp01(factor);
        switch (method) {
            case Method.EaseIn:
                f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f));
                break;
            case Method.EaseOut:
                f = Mathf.Sin(0.5f * Mathf.PI * f);
                break;
            case Method.EaseInOut:
                f = 0.5f - 0.5f * Mathf.Cos(Mathf.PI * f);
                break;
            case Method.BounceIn:
                f = 1f - Bounce(1f - f);
                break;
            case Method.BounceOut:
                f = Bounce(f);
                break;
        }
        OnUpdate(f, isFinished);
    }

    // Three shrinking hops that land on 1.
    static float Bounce(float t) {
        if (t < 1f / 2.75f) {
            return 7.5625f * t * t;
        }
        if (t < 2f / 2.75f) {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f) {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Play(bool forward) {
        mForward = forward;
        enabled = true;
    }

    public void PlayForward() {
        Play(true);
    }

    public void PlayReverse() {
        Play(false);
    }

    public void Toggle() {
        Play(!mForward);
    }

    // Back to the start of the current direction, shown at once; the delay counts again.
    public void ResetToBeginning() {
        mStarted = false;
        mFactor = mForward ? 0f : 1f;
        Sample(mFactor, false);
    }

    // The tween of type T on the object (added if missing), restarted from its beginning.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener {
        T comp = go.GetComponent<T>();
        if (comp == null) {
            comp = go.AddComponent<T>();
        }
        comp.mStarted = false;
        comp.mFactor = 0f;
        comp.mForward = true;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }
}
