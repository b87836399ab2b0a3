// Stand-in for NGUI's UIScrollBar (the members the game calls): its value and bar size, with the change event.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
    public delegate void OnScrollBarChange(UIScrollBar sb);

    public OnScrollBarChange onChange;

    float mScroll;
    float mSize = 1f;

    public float scrollValue
    {
        get { return mScroll; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mScroll == v) return;
            mScroll = v;
            if (onChange != null) onChange(this);
        }
    }

    public float barSize
    {
        get { return mSize; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mSize == v) return;
            mSize = v;
            if (onChange != null) onChange(this);
        }
    }
}
