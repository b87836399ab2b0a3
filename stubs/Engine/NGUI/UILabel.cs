// Stand-in for NGUI's UILabel: keeps its text and text settings; its size is measured by the font rules.
using UnityEngine;

public class UILabel : UIWidget
{
    static readonly UIFont s_DefaultFont = new UIFont { name = "Default" };

    string mText = "";
    UIFont mFont;
    int mLineWidth;
    int mMaxLineCount;
    bool mEncoding = true;
    UIFont.SymbolStyle mSymbols = UIFont.SymbolStyle.Uncolored;

    public string text { get { return mText; } set { mText = value ?? ""; } }
    // A label with no font of its own measures with the stand-in's default one.
    public UIFont font { get { return mFont ?? s_DefaultFont; } set { mFont = value; } }
    public int lineWidth { get { return mLineWidth; } set { mLineWidth = value; } }
    public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }
    public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }
    public UIFont.SymbolStyle symbolStyle { get { return mSymbols; } set { mSymbols = value; } }

    // The printed size of the text as wrapped to lineWidth, in font sizes (one by one when empty).
    public override Vector2 relativeSize
    {
        get
        {
            if (mText.Length == 0) return Vector2.one;
            float scale = transform.localScale.x;
            float maxWidth = mLineWidth > 0 && scale != 0f ? mLineWidth / scale : 0f;
            string shown = font.WrapText(mText, maxWidth, mMaxLineCount, mEncoding, mSymbols);
            return font.CalculatePrintedSize(shown, mEncoding, mSymbols);
        }
    }
}
