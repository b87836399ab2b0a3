// Stand-in for NGUI's UIPopupList (the members the game calls): opened by a click, closed by Close.
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    public NGUIText.Alignment alignment = NGUIText.Alignment.Left;

    bool mOpen;

    public bool isOpen { get { return mOpen; } }

    public void Close() { mOpen = false; }

    void OnClick()
    {
        if (enabled) mOpen = true;
    }
}
