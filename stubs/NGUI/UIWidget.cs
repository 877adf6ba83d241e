// Stand-in for NGUI's UIWidget: the base of labels, sprites and textures; keeps colour, size and depth (nothing is drawn).
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour {
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    public int minWidth { get { return 2; } }
    public int minHeight { get { return 2; } }

    public Color color {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; mColor = c; }
    }

    public int width {
        get { return mWidth; }
        set { mWidth = Mathf.Max(value, minWidth); }
    }

    public int height {
        get { return mHeight; }
        set { mHeight = Mathf.Max(value, minHeight); }
    }

    public int depth {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public virtual Texture mainTexture {
        get { return null; }
        set { throw new NotImplementedException(GetType().Name + " has no main texture of its own"); }
    }

    public void SetDimensions(int w, int h) {
        width = w;
        height = h;
    }

    // Puts the widget on whole pixels.
    public virtual void MakePixelPerfect() {
        // Only the local position is rounded here; NGUI's own widget also resets the local scale
        // to the sign of each axis.
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        pos.z = Mathf.Round(pos.z);
        transform.localPosition = pos;
    }
}
