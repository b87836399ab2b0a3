// Stand-in for NGUI's UIFont (the members the game calls): text is measured by the rules in NGUIText.
using UnityEngine;

public class UIFont : Object
{
    public enum SymbolStyle { None, Uncolored, Colored }

    public Material material { get; set; }
    public UIFont replacement { get; set; }

    public string WrapText(string text, float maxWidth, int maxLineCount, bool encoding, SymbolStyle symbolStyle)
    {
        return NGUIText.Wrap(text, maxWidth, maxLineCount, encoding);
    }

    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
    {
        return NGUIText.PrintedSize(text, encoding);
    }
}
