// Stand-in for NGUI's UIInput (the members the game calls): the text typed in (OnInput), shown on its label, submitted on a new line.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public int maxChars = 0;

    string mText = "";
    string mDefaultText;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            UpdateLabel();
        }
    }

    public bool isSelected
    {
        get { return UICamera.selectedObject == gameObject; }
        set
        {
            if (value) UICamera.selectedObject = gameObject;
            else if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
        }
    }

    // The label's own text is what it shows while nothing is typed.
    void Init()
    {
        if (mDefaultText != null) return;
        if (label == null) label = GetComponentInChildren<UILabel>();
        mDefaultText = label != null ? label.text : "";
    }

    void Awake() { Init(); }

    // NGUI's typing message: '\b' deletes, a new line submits, other characters are added up to maxChars.
    void OnInput(string input)
    {
        if (!enabled || input == null) return;
        foreach (char c in input)
        {
            if (c == '\b') { if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1); }
            else if (c == '\r' || c == '\n') { UpdateLabel(); Submit(); return; }
            else if (c >= ' ' && (maxChars <= 0 || mText.Length < maxChars)) mText += c;
        }
        UpdateLabel();
    }

    // Tells OnSubmit(text) to the object and gives up the selection.
    void Submit()
    {
        gameObject.SendMessage("OnSubmit", mText, SendMessageOptions.DontRequireReceiver);
        isSelected = false;
    }

    void UpdateLabel()
    {
        Init();
        if (label != null) label.text = mText.Length > 0 ? mText : mDefaultText;
    }
}
