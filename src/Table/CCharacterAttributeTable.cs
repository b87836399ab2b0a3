/*
 * Loads each character's combat and progression numbers into a map keyed by the row key. The
 * loader asks _MakeEntry for an object per key, and the returned entry fills itself from its row
 * in _Update. A repeated key gets null back, so the map keeps the entry made for the key's first
 * occurrence.
 */
using System.Collections.Generic;

public class CCharacterAttributeEntry : GUtTableEntry
{
    public int m_iID;
    public int m_iHP;
    public int m_iAttack;
    public int m_iDefence;
    public int m_iMagicDefence;
    public bool m_bHeal;
    public int m_iHitRate;
    public int m_iDodgeRate;
    public int m_iCritical;
    public int m_iCriticalDamage;
    public int m_iInitiative;
    public int m_iEXPIndex;
    public int m_iCostMoneyIndex;
    public int m_iMaterialEXPIndex;
    public int m_iSellPrice;

    /// <summary>
    /// Reads fifteen columns strictly by position through the running iIndex counter. A column
    /// inserted in the sheet shifts every later field, so this order must match the file exactly.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int iIndex = 0;

        m_iID = ToInt32(sRow, iIndex, 0); ++iIndex;

        m_iHP = ToInt32(sRow, iIndex, 0); ++iIndex;
        m_iAttack = ToInt32(sRow, iIndex, 0); ++iIndex;
        m_iDefence = ToInt32(sRow, iIndex, 0); ++iIndex;
        m_iMagicDefence = ToInt32(sRow, iIndex, 0); ++iIndex;
        // Heal is on only when the column equals exactly 1; a cell of 0, 2 or -1 all give false.
        m_bHeal = ToInt32(sRow, iIndex, 0) == 1; ++iIndex;

        m_iHitRate = ToInt32(sRow, iIndex, 0); ++iIndex;
        m_iDodgeRate = ToInt32(sRow, iIndex, 0); ++iIndex;
        m_iCritical = ToInt32(sRow, iIndex, 0); ++iIndex;
        m_iCriticalDamage = ToInt32(sRow, iIndex, 0); ++iIndex;

        m_iInitiative = ToInt32(sRow, iIndex, 0); ++iIndex;

        m_iEXPIndex = ToInt32(sRow, iIndex, 0); ++iIndex;
        m_iCostMoneyIndex = ToInt32(sRow, iIndex, 0); ++iIndex;
        m_iMaterialEXPIndex = ToInt32(sRow, iIndex, 0); ++iIndex;

        m_iSellPrice = ToInt32(sRow, iIndex, 0); ++iIndex;
    }
}

/////////////////////////////////////////////////////////////////////
// CCharacterAttributeTable 
/////////////////////////////////////////////////////////////////////
public class CCharacterAttributeTable : GUtTableLoader
{
    public Dictionary<int, CCharacterAttributeEntry> m_mapEntry = new Dictionary<int, CCharacterAttributeEntry>();

    /// <summary>
    /// Returns null for a key already in m_mapEntry, so the entry stored first under a key is never
    /// handed out again for a later duplicate row.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
            return null;

        CCharacterAttributeEntry Entry = new CCharacterAttributeEntry();
        m_mapEntry.Add(iKey, Entry);

        return Entry;
    }
}
