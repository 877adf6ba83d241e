// Stand-in for NGUI's UILabel: a text widget; keeps the text and outline style it shows.
using UnityEngine;

public class UILabel : UIWidget {
    public enum Effect { None, Shadow, Outline, Outline8 }

    [SerializeField] string mText = "";
    [SerializeField] Effect mEffectStyle = Effect.None;

    public string text {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public Effect effectStyle {
        get { return mEffectStyle; }
        set { mEffectStyle = value; }
    }
}
