/*
 * Loads UI text by ID, with the first row kept for each key; double quotes are removed from the
 * text.
 */
using System.Collections.Generic;

public class UIContentEntry : GUtTableEntry
{
    public int m_ID;
    public string m_Text;

    public UIContentEntry()
        : base()
    {
    }

    public override void _Update(string[] sRow)
    {
        m_ID = int.Parse(sRow[0]);
        // Removes every double quote anywhere in the text, not only enclosing ones; for example,
        // "Hi" becomes Hi.
        m_Text = sRow[1].Replace("\"", string.Empty);
    }
}

public class CUIContentTable : GUtTableLoader
{
    public Dictionary<int, UIContentEntry> m_mapEntry = new Dictionary<int, UIContentEntry>();

    public CUIContentTable()
        : base()
    {
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // A repeated key returns null, so the first row wins.
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        UIContentEntry kNewEntry = new UIContentEntry();
        if (!m_mapEntry.ContainsKey(iKey))
        {
            m_mapEntry.Add(iKey, kNewEntry);
        }

        return kNewEntry;
    }
}
