// Stand-in for NGUI's UIImageButton: shows its normal, hover, pressed or disabled sprite; enabled while its collider is.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    UISprite mTarget;

    // The sprite it changes: the one set, else the first below it (a placeholder makes its own).
    public UISprite target
    {
        get
        {
            if (mTarget == null)
            {
                mTarget = GetComponentInChildren<UISprite>();
                if (mTarget == null) mTarget = GetComponent<UISprite>();
            }
            return mTarget;
        }
        set { mTarget = value; }
    }

    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return col != null && col.enabled;
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col == null || col.enabled == value) return;
            col.enabled = value;
            UpdateImage();
        }
    }

    void OnEnable() { UpdateImage(); }

    void OnHover(bool isOver)
    {
        if (isEnabled) Show(isOver ? hoverSprite : normalSprite);
    }

    void OnPress(bool pressed)
    {
        if (pressed) Show(pressedSprite);
        else UpdateImage();
    }

    void UpdateImage() { Show(isEnabled ? normalSprite : disabledSprite); }

    // A button whose sprite names were never set leaves its target as it is.
    void Show(string spriteName)
    {
        UISprite sprite = target;
        if (sprite == null || string.IsNullOrEmpty(spriteName)) return;
        sprite.spriteName = spriteName;
        sprite.MakePixelPerfect();
    }
}
