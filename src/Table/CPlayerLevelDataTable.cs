/*
 * Loads per-level player limits into a map keyed by the row key, one entry per key. These cover
 * the experience ceiling, stamina cap and recovery, leading capacity, and friend and card limits.
 */
using System.Collections.Generic;

/////////////////////////////////////////////////////////////////////
// Entry
/////////////////////////////////////////////////////////////////////
public class CPlayerLevelDataEntry : GUtTableEntry
{
    public int m_iLv;                  // 等級
    public long m_lMaxExp;      // 可達到最大經驗
 
    public int m_iMaxStamina;   // 最大體力
    public int m_iStaminaRecovery;          // 體力回復量
    public int m_iStaminaRecoveryTime; // 回復時間
 
    public int m_iLeadingCapacity;          // 帶領數
    public int m_iMaxFriend;                   // 可達到最大好友數
    public int m_iMaxCardCapacity;             // 可達到最大卡片數

    /// <summary>
    /// Reads eight columns by fixed position with int.Parse, so an empty cell throws
    /// FormatException and the column order must match the sheet.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        m_iLv = int.Parse(sRow[0]);
        // The experience ceiling is parsed as long, so values above int.MaxValue (2147483647) load
        // without overflow.
        m_lMaxExp = long.Parse(sRow[1]);
       
        m_iMaxStamina = int.Parse(sRow[2]);
        m_iStaminaRecovery = int.Parse(sRow[3]);
        m_iStaminaRecoveryTime = int.Parse(sRow[4]);

        m_iLeadingCapacity = int.Parse(sRow[5]);
        m_iMaxFriend = int.Parse(sRow[6]);
        m_iMaxCardCapacity = int.Parse(sRow[7]);
    }
}


/////////////////////////////////////////////////////////////////////
// CPlayerLevelDataTable
/////////////////////////////////////////////////////////////////////
public class CPlayerLevelDataTable : GUtTableLoader
{
    // 保村用的Dictionary 
    public Dictionary<int, CPlayerLevelDataEntry> m_mapEntry = new Dictionary<int, CPlayerLevelDataEntry>();

    // 產生
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // A repeated key returns null, leaving the first row stored for that level.
        if (m_mapEntry.ContainsKey(iKey))
            return null;

        CPlayerLevelDataEntry Entry = new CPlayerLevelDataEntry();
        m_mapEntry.Add(iKey, Entry);

        return Entry;
    }
}
