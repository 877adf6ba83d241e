// Stand-in for NGUI's TweenColor: changes the colour of the widget on its object.
using UnityEngine;

public class TweenColor : UITweener {
    public Color from = Color.white;
    public Color to = Color.white;

    Color mColor = Color.white;

    public Color value {
        get {
            UIWidget w = GetComponent<UIWidget>();
            return w != null ? w.color : mColor;
        }
        set {
            mColor = value;
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) {
                w.color = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) {
        value = Color.Lerp(from, to, factor);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color) {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        if (duration <= 0f) {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
