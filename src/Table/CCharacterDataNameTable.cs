/*
 * Holds each character's display text: a name, a passive skill name and tip, and a character tip.
 * Entries are keyed by the row key through _MakeEntry, which returns null for a key it has already
 * stored.
 */
using System.Collections.Generic;

public class CCharacterDataNameEntry : GUtTableEntry
{
    public int m_iID;
    public string m_sCharacterName;
    public string m_sPassiveSkillName;
    public string m_sPassiveSkillTip;
    public string m_sCharacterTip;

    /// <summary>
    /// The ID column goes through ToInt32, but the four text columns are indexed directly. A row
    /// therefore needs at least five cells or sRow[iIndex] throws IndexOutOfRangeException, and the
    /// text is stored as given, with no trimming or quote stripping.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int iIndex = 0;

        m_iID = ToInt32(sRow, iIndex, 0); ++iIndex;

        m_sCharacterName = sRow[iIndex]; ++iIndex;

        m_sPassiveSkillName = sRow[iIndex]; ++iIndex;
        m_sPassiveSkillTip = sRow[iIndex]; ++iIndex;

        m_sCharacterTip = sRow[iIndex]; ++iIndex;
    }
}

/////////////////////////////////////////////////////////////////////
// CCharacterDataNameTable 
/////////////////////////////////////////////////////////////////////
public class CCharacterDataNameTable : GUtTableLoader
{
    public Dictionary<int, CCharacterDataNameEntry> m_mapEntry = new Dictionary<int, CCharacterDataNameEntry>();

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
            return null;

        CCharacterDataNameEntry Entry = new CCharacterDataNameEntry();
        m_mapEntry.Add(iKey, Entry);

        return Entry;
    }
}
