/*
 * Loads two keyed tables: skill parameters, and skill names with their tip text. In both tables
 * the first row wins when a key repeats. GetMoveType turns a skill's stored movement number into
 * EMoveType.
 */
using System.Collections.Generic;

public class CSkillEntry : GUtTableEntry
{
    public enum ESkillDamageType
    {
        eNormal = 1,
        eMagic = 2,
        eHeal = 3, // 回血技能
    }

    public enum ETargetType
    {
        eFirstRow = 0, // 1st
        eSecondRow = 1, // 2nd
        eAll = 2, // All
        eSystemTarget = 3, // 仇恨
        eSelfRow = 4, // 相邻行
        eSelfColumn = 5, // 相邻列
        eSelfAround = 6, // 相邻
        // 增加2级参数以确定是否多抓多打，或者是后排技能需要特殊规划
        eRandom = 7, // 随机
        eHPLower = 8, // 血量比较少的角色id
        eHPHigher = 9, // 血量比较多的角色id
    }

    public int m_iID;
    public int m_iType;
    public int m_iLevel;
    public int m_iMaxLevel;
    public int m_iPoseID;
    public int m_iRound;
    public int m_iDamageType;
    public bool m_bCritical;
    public int m_iMoveType;
    public bool m_bTrigger;
    public int m_iRangeParam;
    public int m_iRangeParam2;
    public int m_iDamagePercent;
    public int m_iHitCount;
    public int m_iTipID;

    public CSkillEntry()
        : base()
    { 
    }

    /// <summary>
    /// Reads 15 columns in declaration order, from m_iID at 0 to m_iTipID at 14.
    /// </summary>
    public override void _Update(string[] sRow)
    {

        int iUsed = 0;

        m_iID = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iType = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iLevel = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iMaxLevel = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iPoseID = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iRound = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iDamageType = ToInt32(sRow, iUsed, 0);
        iUsed++;
        // Only a cell value of exactly 1 counts as true; 0, 2 or any other value is false, and the
        // same rule applies to m_bTrigger.
        m_bCritical = ToInt32(sRow, iUsed, 0) == 1;
        iUsed++;
        m_iMoveType = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_bTrigger = ToInt32(sRow, iUsed, 0) == 1;
        iUsed++; ;
        m_iRangeParam = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iRangeParam2 = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iDamagePercent = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iHitCount = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iTipID = ToInt32(sRow, iUsed, 0);
        iUsed++;
    }
}

public class CSkillTable : GUtTableLoader
{
    public Dictionary<int, CSkillEntry> m_mapEntry = new Dictionary<int, CSkillEntry>();
    public CSkillTable()
        : base()
    { 
    }

    /// <summary>
    /// A repeated key returns null, so the first row wins.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {

        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        CSkillEntry kNewEntry = new CSkillEntry();
        m_mapEntry.Add(iKey, kNewEntry);
        return kNewEntry;
    }

    /// <summary>
    /// Casts the stored integer without checking it, so an undefined number gives an unnamed
    /// EMoveType value; a missing skill gives eNone.
    /// </summary>
    public EMoveType GetMoveType(int iSkillID)
    {
        if (m_mapEntry.ContainsKey(iSkillID))
        {
            return (EMoveType)m_mapEntry[iSkillID].m_iMoveType;
        }

        return EMoveType.eNone;
    }
}

public class CSkillTipEntry : GUtTableEntry
{
    public int m_iID;
    public string m_sName;
    public string m_sTip;


    public CSkillTipEntry()
        : base()
    { 
    }

    /// <summary>
    /// Column 0 is the ID, column 1 the name and column 2 the tip; the strings are kept as read,
    /// and a row needs three cells.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int iUsed = 0;
        m_iID = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_sName = sRow[iUsed];
        iUsed++;
        m_sTip = sRow[iUsed];
        iUsed++;
    }
}

public class CSkillTipTable : GUtTableLoader
{
    public Dictionary<int, CSkillTipEntry> m_mapEntry = new Dictionary<int, CSkillTipEntry>();
    public CSkillTipTable()
        : base()
    { 
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        CSkillTipEntry kNewEntry = new CSkillTipEntry();
        m_mapEntry.Add(iKey, kNewEntry);
        return kNewEntry;
    }
}
