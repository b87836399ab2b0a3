/*
 * Loads scrolling text lines, and rows that share an ID are gathered into one entry's list in load
 * order.
 */
using System.Collections.Generic;

public class CUIScrollTextEntry : GUtTableEntry
{
    public int m_iID;
    public List<string> m_scrollTextList = new List<string>();
    public CUIScrollTextEntry()
        : base()
    {
    }

    /// <summary>
    /// {0}	ID
    /// {1}  滚动文字
    /// </summary>
    /// <param name="sRow"></param>
    public override void _Update(string[] sRow)
    {
        m_iID = int.Parse(sRow[0]);
        // Empty text cells are skipped, so a row with no text adds nothing to the list.
        if (sRow[1] != string.Empty)
        {
            m_scrollTextList.Add(sRow[1]);
        }
    }
}

public class CUIScrollTextTable : GUtTableLoader
{
    public Dictionary<int, CUIScrollTextEntry> m_mapEntry = new Dictionary<int, CUIScrollTextEntry>();
    public CUIScrollTextTable()
        : base()
    {
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            // Returning the existing entry instead of null lets each repeated-ID row add one more
            // line.
            return m_mapEntry[iKey];
        }
        CUIScrollTextEntry kNewEntry = new CUIScrollTextEntry();
        m_mapEntry.Add(iKey, kNewEntry);
        return kNewEntry;
    }
}
