/*
 * Loads gift contents: each row carries an ID followed by five fixed slots of four integers each.
 * Every slot becomes a PresentItem in the entry's list, and entries are stored by row key, with
 * the first row kept on duplicates.
 */
using System.Collections.Generic;

// 禮包內的一項 (m_iDropType 為 PresentType, 0 為空)
public struct PresentItem
{
    public int m_iDropType;
    public int m_iItemID;
    public int m_iDropValue;
    public int m_iPercent;
}

public class CPresentEntry : GUtTableEntry
{
    /// <summary>
    /// Parsed from column 0, separately from the key the entry is stored under.
    /// </summary>
    public int m_iPresentID;

    public List<PresentItem> m_itemList = new List<PresentItem>();

    public CPresentEntry()
        : base()
    {
    }

    public override void _Update(string[] sRow)
    {
        // Slots occupy columns 1–4, 5–8, 9–12, 13–16 and 17–20, so a row needs at least 21 cells.
        // int.Parse throws on an empty or non-numeric cell.
        m_iPresentID = int.Parse(sRow[0]);

        // One struct variable is reused for every slot; List.Add stores a copy, so refilling it
        // does not change items already added.
        PresentItem item;

        item.m_iDropType = int.Parse(sRow[1]);
        item.m_iItemID = int.Parse(sRow[2]);
        item.m_iDropValue = int.Parse(sRow[3]);
        item.m_iPercent = int.Parse(sRow[4]);
        m_itemList.Add(item);

        item.m_iDropType = int.Parse(sRow[5]);
        item.m_iItemID = int.Parse(sRow[6]);
        item.m_iDropValue = int.Parse(sRow[7]);
        item.m_iPercent = int.Parse(sRow[8]);
        m_itemList.Add(item);

        item.m_iDropType = int.Parse(sRow[9]);
        item.m_iItemID = int.Parse(sRow[10]);
        item.m_iDropValue = int.Parse(sRow[11]);
        item.m_iPercent = int.Parse(sRow[12]);
        m_itemList.Add(item);

        item.m_iDropType = int.Parse(sRow[13]);
        item.m_iItemID = int.Parse(sRow[14]);
        item.m_iDropValue = int.Parse(sRow[15]);
        item.m_iPercent = int.Parse(sRow[16]);
        m_itemList.Add(item);

        item.m_iDropType = int.Parse(sRow[17]);
        item.m_iItemID = int.Parse(sRow[18]);
        item.m_iDropValue = int.Parse(sRow[19]);
        item.m_iPercent = int.Parse(sRow[20]);
        m_itemList.Add(item);
    }
}

public class CPresentTable : GUtTableLoader
{
    public Dictionary<int, CPresentEntry> m_mapEntry = new Dictionary<int, CPresentEntry>();
    public CPresentTable()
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
        CPresentEntry kNewEntry = new CPresentEntry();
        m_mapEntry.Add(iKey, kNewEntry);
        return kNewEntry;
    }
} //class CPresentTable : GUtTableLoader
