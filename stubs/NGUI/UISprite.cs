// Stand-in for NGUI's UISprite: a sprite named from an atlas; keeps the name it shows.
using UnityEngine;

public class UISprite : UIBasicSprite {
    [SerializeField] string mSpriteName = "";

    public string spriteName {
        get { return mSpriteName; }
        set { mSpriteName = value ?? ""; }
    }
}
