// Stand-in for NGUI's UIBasicSprite: what sprites and textures share (fill, inversion, flip).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget {
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected bool mInvert = false;
    [SerializeField] protected Flip mFlip = Flip.Nothing;

    // Share of the sprite shown, kept between 0 and 1.
    public float fillAmount {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    public bool invert {
        get { return mInvert; }
        set { mInvert = value; }
    }

    public Flip flip {
        get { return mFlip; }
        set { mFlip = value; }
    }
}
