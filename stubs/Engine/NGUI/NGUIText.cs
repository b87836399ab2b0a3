// Stand-in for NGUI's NGUIText: the alignment enum, and the text rules every label and font share.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// There is no glyph data: a full-width character is one font size wide, any other half of it,
// and a line is one font size high; sizes are in font sizes, as NGUI's printed sizes are.
public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }

    // Length of the colour symbol ([RRGGBB] or [-]) at index, or 0 if none starts there.
    internal static int SymbolLength(string text, int index)
    {
        if (index + 2 < text.Length && text[index] == '[' && text[index + 1] == '-' && text[index + 2] == ']') return 3;
        if (index + 7 < text.Length && text[index] == '[' && text[index + 7] == ']')
        {
            for (int i = index + 1; i < index + 7; i++)
                if (!Uri.IsHexDigit(text[i])) return 0;
            return 8;
        }
        return 0;
    }

    internal static string StripSymbols(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        var sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; )
        {
            int n = SymbolLength(text, i);
            if (n > 0) { i += n; continue; }
            sb.Append(text[i++]);
        }
        return sb.ToString();
    }

    internal static float CharWidth(char c)
    {
        bool bFull = (c >= 0x1100 && c <= 0x115F) || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
            || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6);
        return bFull ? 1f : 0.5f;
    }

    static float LineWidth(string line, bool encoding)
    {
        float w = 0f;
        for (int i = 0; i < line.Length; )
        {
            int n = encoding ? SymbolLength(line, i) : 0;
            if (n > 0) { i += n; continue; }
            w += CharWidth(line[i++]);
        }
        return w;
    }

    internal static Vector2 PrintedSize(string text, bool encoding)
    {
        if (string.IsNullOrEmpty(text)) return Vector2.zero;
        string[] lines = text.Split('\n');
        float width = 0f;
        foreach (string line in lines) width = Math.Max(width, LineWidth(line, encoding));
        return new Vector2(width, lines.Length);
    }

    // Breaks the text into lines no wider than maxWidth (0: no limit), at spaces where it can,
    // keeping at most maxLines lines (0: no limit).
    internal static string Wrap(string text, float maxWidth, int maxLines, bool encoding)
    {
        if (string.IsNullOrEmpty(text)) return "";
        var lines = new List<string>();
        foreach (string paragraph in text.Split('\n'))
        {
            if (maxWidth <= 0f) { lines.Add(paragraph); continue; }
            var line = new StringBuilder();
            float width = 0f;
            int lastSpace = -1;
            for (int i = 0; i < paragraph.Length; )
            {
                int n = encoding ? SymbolLength(paragraph, i) : 0;
                if (n > 0) { line.Append(paragraph, i, n); i += n; continue; }
                char c = paragraph[i++];
                float w = CharWidth(c);
                if (width + w > maxWidth && line.Length > 0)
                {
                    if (c == ' ') { lines.Add(line.ToString()); line.Clear(); width = 0f; lastSpace = -1; continue; }
                    if (lastSpace > 0)
                    {
                        string rest = line.ToString(lastSpace + 1, line.Length - lastSpace - 1);
                        lines.Add(line.ToString(0, lastSpace));
                        line.Clear().Append(rest);
                        width = LineWidth(rest, encoding);
                    }
                    else { lines.Add(line.ToString()); line.Clear(); width = 0f; }
                    lastSpace = -1;
                }
                if (c == ' ') lastSpace = line.Length;
                line.Append(c);
                width += w;
            }
            lines.Add(line.ToString());
        }
        if (maxLines > 0 && lines.Count > maxLines) lines.RemoveRange(maxLines, lines.Count - maxLines);
        return string.Join("\n", lines);
    }
}
