/*
 * Loads stage data: full level rows, plus name and description texts for big and small levels.
 * CLevelInfoTable groups level rows by the first four decimal digits of the row key and returns a
 * whole group at a time. The big-level and small-level text tables are keyed by ID. Their getters
 * return "*id*" when an ID is missing, so a gap in the data shows up on screen instead of
 * throwing.
 */
using System.Collections.Generic;
using System;

public class CLevelInfoEntry : GUtTableEntry
{
	// 大关卡ID
    public int m_bigLevelID;
	// 小关卡ID
    public int m_smallLevelID;
	// 难度
    public int m_difficulty;
	// 排序
    public int m_order;
	// 玩家通关等级限制，为空则不限制
    public int m_limit;
	// 前置小关卡，为空则不限制
    public int m_frontSmallLevelID;
	// 消耗体力
    public int m_costSTR;
	// 关卡首次通关ID
    public int m_firstRewardID;
	// 关卡重复通关ID
    public int m_normalRewardID;
	// 关卡限制时间限制
    public int m_onlineTime;

    public bool m_bSwitch;

    public int m_treasureListID; // 每日掉落表

    public CLevelInfoEntry()
        : base()
    {
    }

    /// <summary>
    /// Needs 12 numeric cells. Column 0 is the small level ID and column 1 the big level ID.
    /// Grouping uses the key's four-digit prefix, so column 1 is not what decides the group.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        m_smallLevelID = int.Parse(sRow[0]);
        m_bigLevelID = int.Parse(sRow[1]);
        m_difficulty = int.Parse(sRow[2]);
        m_order = int.Parse(sRow[3]);
        m_limit = int.Parse(sRow[4]);
        m_frontSmallLevelID = int.Parse(sRow[5]);
        m_costSTR = int.Parse(sRow[6]);
        m_firstRewardID = int.Parse(sRow[7]);
        m_normalRewardID = int.Parse(sRow[8]);
        m_onlineTime = int.Parse(sRow[9]);
        
        // Any nonzero value turns the switch on.
        int iTmp = int.Parse(sRow[10]);
        if (iTmp == 0)
            m_bSwitch = false;
        else
            m_bSwitch = true;

        m_treasureListID = int.Parse(sRow[11]);
    }
}

public class CLevelInfoTable : GUtTableLoader
{
    private Dictionary<int, List<CLevelInfoEntry>> m_entryMap = new Dictionary<int, List<CLevelInfoEntry>>();

    public CLevelInfoTable()
        : base()
    {
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by callers change the table; returns null
    /// for an unknown big level.
    /// </summary>
    public List<CLevelInfoEntry> getLevelInfo(int bigLevelID)
    {
        if (!m_entryMap.ContainsKey(bigLevelID))
            return null;

        return m_entryMap[bigLevelID];
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        List<CLevelInfoEntry> entryList = null;
        CLevelInfoEntry entry = null;

        // For example, key 10010203 becomes "10010203", which gives big level 1001. A key with
        // fewer than four characters makes Substring throw.
        String strSmallID = System.Convert.ToString(iKey);
        String strBigID = strSmallID.Substring(0, 4);
        int iBigID = int.Parse(strBigID);

        if (m_entryMap.ContainsKey(iBigID))
        {
            entryList = m_entryMap[iBigID];
            // Repeat detection compares against m_smallLevelID, which comes from column 0 of
            // earlier rows, so it works only when that column equals the key the row was made for.
            foreach(CLevelInfoEntry tmpEntry in entryList)
            {
                if (tmpEntry.m_smallLevelID == iKey)
                    return null;
            }
            // The new entry joins the group now; its fields stay at their defaults until the row
            // is parsed into it.
            entry = new CLevelInfoEntry();
            entryList.Add(entry);
        }
        else
        {
            entryList = new List<CLevelInfoEntry>();
            m_entryMap.Add(iBigID, entryList);
            entry = new CLevelInfoEntry();
            entryList.Add(entry);
        }

        return entry;
    }
}

public class CBigLevelDescEntry : GUtTableEntry
{
    public int m_id;
    public string m_levelDesc;

    public CBigLevelDescEntry()
        : base()
    {
    }

    public override void _Update(string[] sRow)
    {
        m_id = int.Parse(sRow[0]);
        m_levelDesc = sRow[1].Replace("\"", string.Empty);
    }
}

public class CBigLevelDescTable : GUtTableLoader
{
    private Dictionary<int, CBigLevelDescEntry> m_entryMap = new Dictionary<int, CBigLevelDescEntry>();

    public CBigLevelDescTable()
        : base()
    {
    }

    /// <summary>
    /// Gives the first key the dictionary's enumerator yields, or -1 when there are none; it is not
    /// chosen by value.
    /// </summary>
    public int BigLevelIDStart
    {
        get
        {
            if (m_entryMap.Keys.Count > 0)
            {
                IEnumerator<int> ie = m_entryMap.Keys.GetEnumerator();
                ie.Reset();
                ie.MoveNext();
                return ie.Current;
            }
            return -1;
        }
    }

    public string getLevelDesc(int iBigLevelID)
    {
        if (m_entryMap.ContainsKey(iBigLevelID))
        {
            return m_entryMap[iBigLevelID].m_levelDesc;
        }
        else
        {
            // For example, a missing ID 5 gives "*5*".
            return "*" + iBigLevelID + "*";
        }
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // A repeated key returns null, so the first row wins.
        if (m_entryMap.ContainsKey(iKey))
        {
            return null;
        }

        CBigLevelDescEntry kNewEntry = new CBigLevelDescEntry();
        m_entryMap.Add(iKey, kNewEntry);

        return kNewEntry;
    }
}

public class CBigLevelEntry : GUtTableEntry
{
    public int m_id;
    public string m_levelName;

    public CBigLevelEntry()
        : base()
    {
    }

    public override void _Update(string[] sRow)
    {
        m_id = int.Parse(sRow[0]);
        m_levelName = sRow[1].Replace("\"", string.Empty);
    }
}

public class CBigLevelTable : GUtTableLoader
{
    private Dictionary<int, CBigLevelEntry> m_entryMap = new Dictionary<int, CBigLevelEntry>();

    public CBigLevelTable()
        : base()
    {
    }

    /// <summary>
    /// Same rule as CBigLevelDescTable: the first enumerated key, or -1 when empty.
    /// </summary>
    public int BigLevelIDStart
    {
        get
        {
            if (m_entryMap.Keys.Count > 0)
            {
                IEnumerator<int> ie = m_entryMap.Keys.GetEnumerator();
                ie.Reset();
                ie.MoveNext();
                return ie.Current;
            }
            return -1;
        }
    }

    public string getLevelName(int iBigLevelID)
    {
        if (m_entryMap.ContainsKey(iBigLevelID))
        {
            return m_entryMap[iBigLevelID].m_levelName;
        }
        else
        {
            return "*" + iBigLevelID + "*";
        }
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_entryMap.ContainsKey(iKey))
        {
            return null;
        }

        CBigLevelEntry kNewEntry = new CBigLevelEntry();
        m_entryMap.Add(iKey, kNewEntry);

        return kNewEntry;
    }
}

public class CSmallLevelEntry : GUtTableEntry
{
    public int m_id;
    public string m_levelName;
    public string m_levelDesc;

    public CSmallLevelEntry()
        : base()
    {
    }

    /// <summary>
    /// Both texts have all double quotes removed; a row needs three cells.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        m_id = int.Parse(sRow[0]);
        m_levelName = sRow[1].Replace("\"", string.Empty);
        m_levelDesc = sRow[2].Replace("\"", string.Empty);
    }
}

public class CSmallLevelTable : GUtTableLoader
{
    private Dictionary<int, CSmallLevelEntry> m_entryMap = new Dictionary<int, CSmallLevelEntry>();

    public CSmallLevelTable()
        : base()
    {
    }

    public string getLevelName(int iSmallLevelID)
    {
        if (m_entryMap.ContainsKey(iSmallLevelID))
        {
            return m_entryMap[iSmallLevelID].m_levelName;
        }
        else
        {
            // Missing IDs give the "*id*" placeholder, as in getLevelDesc below.
            return "*" + iSmallLevelID + "*";
        }
    }

    public string getLevelDesc(int iSmallLevelID)
    {
        if (m_entryMap.ContainsKey(iSmallLevelID))
        {
            return m_entryMap[iSmallLevelID].m_levelDesc;
        }
        else
        {
            return "*" + iSmallLevelID + "*";
        }
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_entryMap.ContainsKey(iKey))
        {
            return null;
        }

        CSmallLevelEntry kNewEntry = new CSmallLevelEntry();
        m_entryMap.Add(iKey, kNewEntry);

        return kNewEntry;
    }

} //class CSmallLevelTable : GUtTableLoader
