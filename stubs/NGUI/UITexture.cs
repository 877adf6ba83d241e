// Stand-in for NGUI's UITexture: a widget showing one texture; pixel-perfect takes the texture's size.
using UnityEngine;

public class UITexture : UIBasicSprite {
    [SerializeField] Texture mTexture;
    [SerializeField] Vector4 mBorder = Vector4.zero;

    public override Texture mainTexture {
        get { return mTexture; }
        set { mTexture = value; }
    }

    public Vector4 border {
        get { return mBorder; }
        set { mBorder = value; }
    }

    public override void MakePixelPerfect() {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex != null && tex.width > 0 && tex.height > 0) {
            width = tex.width;
            height = tex.height;
        }
    }
}
