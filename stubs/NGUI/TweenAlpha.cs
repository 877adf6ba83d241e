// Stand-in for NGUI's TweenAlpha: fades the widget on its object from one alpha to another.
using UnityEngine;

public class TweenAlpha : UITweener {
    public float from = 1f;
    public float to = 1f;

    float mAlpha = 1f;

    public float value {
        get {
            // Only a UIWidget's alpha is read and set here. NGUI's TweenAlpha also fades a
            // UIPanel.
            UIWidget w = GetComponent<UIWidget>();
            return w != null ? w.alpha : mAlpha;
        }
        set {
            mAlpha = value;
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) {
                w.alpha = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha) {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        return comp;
    }
}
