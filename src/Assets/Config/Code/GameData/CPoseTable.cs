/*
 * Loads a pose table that keeps every row as a list of raw string cells under the row's key. The
 * row with key 0 acts as a header: its cells are read as pose IDs, one per column. Both lookups
 * find columns through that header and return the matching cells from another row. GetPoseName
 * does this for a single pose ID. GetPoseList filters a whole row by a set of pose IDs; for the
 * main menu and robot room it takes that set from the scene model place table through
 * CDaemon<CommonData>.
 */
using System.Collections.Generic;

public class CPoseEntry : GUtTableEntry
{
    /// <summary>
    /// Cells in column order, including column 0; in the row keyed 0 they are parsed as pose IDs.
    /// </summary>
    public List<string> m_sParams = new List<string>();

    public CPoseEntry()
        : base()
    {
    }

    /// <summary>
    /// Appends cells rather than replacing them, so a second call on the same entry would lengthen
    /// the list.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        foreach (string sValue in sRow)
        {
            m_sParams.Add(sValue);
        }
    }
}

public class CPoseTable : GUtTableLoader
{
    public Dictionary<int, CPoseEntry> m_mapEntry = new Dictionary<int, CPoseEntry>();

    /// <summary>
    /// Pose IDs kept for EPoseType.eNormal; they are compared with the header values, not with
    /// column positions.
    /// </summary>
    public List<int> m_listNormalPose = new List<int>() { 1, 2, 101, 201, 202, 301, 401, 501, 800 };

    public List<int> m_listFlyPose = new List<int>() { 1, 3, 4, 101, 102, 203, 204, 302, 402, 502, 800, 1001, 1002, 1003 };

    public CPoseTable()
        : base()
    {
    }

    /*
    0   项目('0' or '1')
    1~9  各个固定动画
    */
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // A repeated key returns null, so the first row with that key is kept.
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        CPoseEntry kNewEntry = new CPoseEntry();
        m_mapEntry.Add(iKey, kNewEntry);
        return kNewEntry;
    }

    /// <summary>
    /// Finds the column whose header equals id, then returns that column from row type. For
    /// example, with header {"0","1","2"} and id 2, index reaches 2 and row type's third cell is
    /// returned. Row 0 must exist whenever row type exists. The result is an empty string when type
    /// is not a key or the index falls outside that row.
    /// </summary>
    public string GetPoseName(int id, int type)
    {
        string strName = string.Empty;

        if (m_mapEntry.ContainsKey(type))
        {
            int index = 0;
            foreach (string str in m_mapEntry[0].m_sParams)
            {
                // An empty header cell is skipped but still advances index, so columns stay
                // aligned with the other rows.
                if (str != string.Empty && int.Parse(str) == id)
                {
                    break;
                }
                index++;
            }

            if (index >= 0 && index < m_mapEntry[type].m_sParams.Count)
            {
                strName = m_mapEntry[type].m_sParams[index];
            }
        }

        return strName;
    }

    /// <summary>
    /// Returns the non-empty cells of row id whose header pose ID is in the list chosen by eType.
    /// Column 0 is always skipped. An eType not handled below leaves list null, and the result is
    /// empty.
    /// </summary>
    public List<string> GetPoseList(int id, EPoseType eType)
    {
        List<string> value = new List<string>();
        if (m_mapEntry.ContainsKey(id))
        {
            List<int> list = null;
            if (eType == EPoseType.eAll)
            {
                list = new List<int>();
                for (int i = 1; i < m_mapEntry[0].m_sParams.Count; i++)
                {
                    list.Add(int.Parse(m_mapEntry[0].m_sParams[i]));
                }
            }
            else if (eType == EPoseType.eNormal)
            {
                list = m_listNormalPose;
            }
            else if (eType == EPoseType.eFly)
            {
                list = m_listFlyPose;
            }
            else if (eType == EPoseType.eCreateCharacter)
            {
                list = new List<int>();
                list.Add(1);
            }
            else if (eType == EPoseType.eCombine)
            {
                list = new List<int>();
                list.Add(1);
                list.Add(401);
            }
            else if (eType == EPoseType.eStage)
            {
                list = new List<int>();
                list.Add(1);
                list.Add(101);
            }
            else if (eType == EPoseType.eMainMenu)
            {
                list = CDaemon<CommonData>.Instance.m_pSceneModelPlaceTable.GetPoseList(ESceneModelType.eMainMenu);
            }
            else if (eType == EPoseType.eRobotRoom)
            {
                list = CDaemon<CommonData>.Instance.m_pSceneModelPlaceTable.GetPoseList(ESceneModelType.eRobotRoom);
                // The scene model table builds a new list on each call, so adding pose 1 here does
                // not change that table.
                list.Add(1);
            }

            if (list != null)
            {
                for (int i = 1; i < m_mapEntry[id].m_sParams.Count; i++)
                {
                    // Reads the header at the same column i, so row id must not have more cells
                    // than row 0.
                    if (m_mapEntry[id].m_sParams[i] != string.Empty && list.Contains(int.Parse(m_mapEntry[0].m_sParams[i])))
                    {
                        value.Add(m_mapEntry[id].m_sParams[i]);
                    }
                }
            }
        }
        return value;
    }
} //class CPoseTable : GUtTableLoader
