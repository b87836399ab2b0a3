using UnityEngine;

/// <summary>
/// Attaching this script to a label will make it have a typewriter-like effect when the text changes.
/// </summary>
public class UIAVGDialogTypewriterEffect : MonoBehaviour
{
    public delegate void DelegateEvent(UIAVGDialogTypewriterEffect sender);

    /// <summary>
    /// Maximum number of characters shown per second.
    /// </summary>
    public int charsPerSecond = 40;

    /// <summary>
    /// callback when the effect is destroyed
    /// </summary>
    public DelegateEvent onFinish;


    public bool supportEncoding;



    UILabel mLabel;
    string mText;
    int mOffset = 0;
    float mNextChar = 0f;



    void OnDestroy()
    {

        if (onFinish != null)
        {
            onFinish(this);
        }

        mLabel = null;
    }
    
    void Update ()
    {
        if (mLabel == null)
        {
            mLabel = GetComponent<UILabel>();

            mLabel.supportEncoding = supportEncoding;
            mLabel.symbolStyle = UIFont.SymbolStyle.None;

            // Wrap the full text once, so line breaks don't shift as characters appear.
            mText = mLabel.font.WrapText(mLabel.text, mLabel.lineWidth / mLabel.cachedTransform.localScale.x,
                mLabel.maxLineCount, supportEncoding, UIFont.SymbolStyle.None);
        }

        if (mOffset < mText.Length)
        {
            if (mNextChar <= Time.time)
            {
                // At least 1, so the interval is never a division by zero.
                charsPerSecond = Mathf.Max(1, charsPerSecond);

                // Next character interval
                float delay = 1f / charsPerSecond;

                // Automatically insert a pause on certain characters
                char ch = mText[mOffset];

                if (mLabel.supportEncoding)
                {
                    if (ch == '[')
                    {
                        // A whole [..] tag is revealed in one step, so markup never appears
                        // half-typed.
                        while (ch != ']')
                        {
                            mOffset += 1;
                            if (mOffset >= mText.Length)
                            {
                                // Clamp to the last index so the ++mOffset below reaches exactly
                                // mText.Length; an unclosed '[' tag then shows the rest of the
                                // text at once.
                                mOffset = mText.Length - 1;
                                break;
                            }
                            ch = mText[mOffset];
                        }
                    }
                }

                if (ch == '.' || ch == '\n' || ch == '!' || ch == '?')
                {
                    // At 40 per second, 0.025s becomes 0.1s.
                    delay *= 4f;
                }

                mNextChar = Time.time + delay;
                mLabel.text = mText.Substring(0, ++mOffset);
            }
        }
        else
        {
            mLabel.text = mText.Substring(0, mOffset);
            // Destroying the component triggers OnDestroy, which raises onFinish.
            Destroy(this);
        }
    }

    /// <summary>
    /// Skip the typing effect.
    /// </summary>
    public void ToEnd()
    {
        if (mLabel != null)
        {
            // Before the first Update, mText is unset, so this call is ignored.
            mOffset = mText.Length;
        }
    }
}
