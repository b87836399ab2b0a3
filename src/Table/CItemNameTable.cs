/*
 * Maps item IDs to display names and tips, storing one ItemNameTableEntry per key and returning
 * null from _MakeEntry for a key already seen.
 */
using System;
using System.Collections.Generic;

public class ItemNameTableEntry : GUtTableEntry
{
   

    public int m_iNameID;                           //Item ID
    public string m_sName;                        //Item name
    public string m_sTip;                               // Item tip


    public override void _Update(string[] sRow)
    {    
        m_iNameID = int.Parse(sRow[0]);
        // Every double-quote character is removed, not only the surrounding ones. A cell holding
        // "Iron Sword" with its quotes becomes Iron Sword, and any quotes inside the text go too.
        m_sName = sRow[1].Replace("\"", string.Empty);
        m_sTip = sRow[2].Replace("\"", string.Empty);
    }

}

public class CItemNameTable : GUtTableLoader
{
    //-- Member ---
    public Dictionary<int, ItemNameTableEntry> m_mapEntry = new Dictionary<int, ItemNameTableEntry>();

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
            return null;

        ItemNameTableEntry Entry = new ItemNameTableEntry();
        m_mapEntry.Add(iKey, Entry);

        return Entry;
    }
}
