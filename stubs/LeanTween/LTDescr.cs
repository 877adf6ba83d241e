// Stand-in for LeanTween's LTDescr: one running tween and its settings (ease, ping-pong loop, delay, callbacks).
using System;
using UnityEngine;

public class LTDescr {
    internal enum Kind { MoveLocal, MoveLocalY, MoveLocalPath, Scale, Value }

    internal readonly GameObject target;
    internal readonly Kind kind;
    internal readonly float time;
    internal Vector3 from;
    internal Vector3 to;
    internal Vector3[] path;

    internal float delay = 0f;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal bool pingPong = false;
    internal Action onComplete;
    internal Action<float> onUpdateFloat;

    internal bool started = false;
    internal bool finished = false;
    internal float passed = 0f;
    internal bool forward = true;

    static int mNextId = 0;
    public readonly int uniqueId;

    internal LTDescr(GameObject target, Kind kind, float time) {
        this.target = target;
        this.kind = kind;
        this.time = time;
        uniqueId = ++mNextId;
    }

    public GameObject gameObject {
        get { return target; }
    }

    public LTDescr setEase(LeanTweenType easeType) {
        ease = easeType;
        return this;
    }

    // Runs to the end and back again, for ever.
    public LTDescr setLoopPingPong() {
        pingPong = true;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete) {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate) {
        onUpdateFloat = onUpdate;
        return this;
    }

    // Advances by deltaTime; true once the tween has ended.
    internal bool Step(float deltaTime) {
        if (!started) {
            delay -= deltaTime;
            if (delay > 0f) {
                return false;
            }
            deltaTime = -delay;
            started = true;
            TakeStart();
        }
        passed += deltaTime;
        if (pingPong) {
            if (time <= 0f) {
                Apply(forward ? 1f : 0f);
                forward = !forward;
                return false;
            }
            while (passed >= time) {
                passed -= time;
                forward = !forward;
            }
            float r = passed / time;
            Apply(Ease(forward ? r : 1f - r));
            return false;
        }
        if (time <= 0f || passed >= time) {
            Apply(1f);
            return true;
        }
        Apply(Ease(passed / time));
        return false;
    }

    // The start of a move or scale is where the object is when the tween begins.
    void TakeStart() {
        Transform t = target.transform;
        switch (kind) {
            case Kind.MoveLocal:
            case Kind.MoveLocalY:
                from = t.localPosition;
                break;
            case Kind.Scale:
                from = t.localScale;
                break;
        }
    }

    void Apply(float e) {
        Transform t = target.transform;
        switch (kind) {
            case Kind.MoveLocal:
                t.localPosition = from + (to - from) * e;
                break;
            case Kind.MoveLocalY: {
                Vector3 p = t.localPosition;
                p.y = from.y + (to.y - from.y) * e;
                t.localPosition = p;
                break;
            }
            case Kind.MoveLocalPath:
                t.localPosition = PathPoint(e);
                break;
            case Kind.Scale:
                t.localScale = from + (to - from) * e;
                break;
        }
        if (onUpdateFloat != null) {
            // A value tween reports its value, the others how far along they are.
            onUpdateFloat(kind == Kind.Value ? from.x + (to.x - from.x) * e : e);
        }
    }

    // The path is cubic curves of four points each: start, the end's control, the start's
    // control, end. Each curve takes an equal share of the time.
    Vector3 PathPoint(float e) {
        int curves = path.Length / 4;
        if (curves == 0) {
            return path.Length > 0 ? path[path.Length - 1] : target.transform.localPosition;
        }
        // Unlike LeanTween, which shares the time among the curves by their length and moves along
        // each curve by distance, this uses the raw curve parameter: with 2 curves, e = 0.75 gives
        // along 1.5, i = 1, u = 0.5.
        float along = Mathf.Clamp01(e) * curves;
        int i = Mathf.Min((int)along, curves - 1);
        float u = along - i;
        Vector3 p0 = path[i * 4];
        Vector3 c1 = path[i * 4 + 2];
        Vector3 c2 = path[i * 4 + 1];
        Vector3 p3 = path[i * 4 + 3];
        float v = 1f - u;
        return p0 * (v * v * v) + c1 * (3f * v * v * u) + c2 * (3f * v * u * u) + p3 * (u * u * u);
    }

    float Ease(float r) {
        switch (ease) {
            case LeanTweenType.easeInQuad:
                return r * r;
            case LeanTweenType.easeOutQuad:
                return r * (2f - r);
            case LeanTweenType.easeInOutQuad:
                return r < 0.5f ? 2f * r * r : 1f - 2f * (1f - r) * (1f - r);
            case LeanTweenType.easeInCubic:
                return r * r * r;
            case LeanTweenType.easeOutCubic: {
                float q = 1f - r;
                return 1f - q * q * q;
            }
            case LeanTweenType.easeInOutCubic: {
                if (r < 0.5f) {
                    return 4f * r * r * r;
                }
                float q = 1f - r;
                return 1f - 4f * q * q * q;
            }
            case LeanTweenType.easeInSine:
                return 1f - Mathf.Cos(r * Mathf.PI * 0.5f);
            case LeanTweenType.easeOutSine:
                return Mathf.Sin(r * Mathf.PI * 0.5f);
            case LeanTweenType.easeInOutSine:
                return 0.5f - 0.5f * Mathf.Cos(r * Mathf.PI);
            case LeanTweenType.easeOutBounce:
                return Bounce(r);
            // Linear and any ease type not listed above leave r unchanged here, while LeanTween
            // gives its other types, such as the back and elastic ones, their own curves.
            default:
                return r;
        }
    }

    // Three shrinking hops that land on 1.
    static float Bounce(float r) {
        if (r < 1f / 2.75f) {
            return 7.5625f * r * r;
        }
        if (r < 2f / 2.75f) {
            r -= 1.5f / 2.75f;
            return 7.5625f * r * r + 0.75f;
        }
        if (r < 2.5f / 2.75f) {
            r -= 2.25f / 2.75f;
            return 7.5625f * r * r + 0.9375f;
        }
        r -= 2.625f / 2.75f;
        return 7.5625f * r * r + 0.984375f;
    }
}
