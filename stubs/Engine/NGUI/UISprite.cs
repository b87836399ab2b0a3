// Stand-in for NGUI's UISprite: keeps the sprite's name and fill; there is no atlas to draw from.
using UnityEngine;

public class UISprite : UIWidget
{
    string mSpriteName = "";
    float mFillAmount = 1f;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}
