// Stand-in for NGUI's UICheckbox (the members the game calls): its state, toggled by a click and told as OnActivate(state).
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    public UISprite checkSprite;

    bool mChecked = true;
    bool mStarted;

    public bool isChecked { get { return mChecked; } set { Set(value); } }

    // A state set before Start is the starting state; Start tells it.
    void Start()
    {
        bool state = mChecked;
        mStarted = true;
        mChecked = !state;
        Set(state);
    }

    void OnClick()
    {
        if (enabled) isChecked = !isChecked;
    }

    void Set(bool state)
    {
        if (mStarted && mChecked == state) return;
        mChecked = state;
        if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
        if (mStarted) gameObject.SendMessage("OnActivate", state, SendMessageOptions.DontRequireReceiver);
    }
}
