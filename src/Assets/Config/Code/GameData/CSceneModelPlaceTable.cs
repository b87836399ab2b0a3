/*
 * Loads placement data for scene models: type, index, default card, pose, and position, rotation
 * and scale. Entries go into a list in load order, and the row key is ignored. The lookups scan
 * that list linearly for the first entry whose type and index match. GetPoseList supplies
 * CPoseTable with the distinct pose IDs used by one scene type.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSceneModelPlaceEntry : GUtTableEntry
{
    public int      m_iIndex;
    public int      m_sDefaultCardID; //替换的参数	
    public int      m_iPoseID;
    public int      m_iType = 1;

    public Vector3 m_vPos = Vector3.zero;
    public Vector3 m_vRotation = Vector3.zero;
    public Vector3 m_vScale = Vector3.zero;
    public CSceneModelPlaceEntry()
        : base()
    { 
    }

    /// <summary>
    /// Column layout: 0 type, 1 index, 2 default card, 3 pose, 4–6 position, 7–9 rotation, 10
    /// scale, so a row needs 11 cells.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int iUsed = 0;

        m_iType = int.Parse(sRow[iUsed]);
        iUsed++;

        m_iIndex = int.Parse(sRow[iUsed]);
        iUsed++;

        //替换的具体参数
        m_sDefaultCardID = int.Parse(sRow[iUsed]);
        iUsed++;

        m_iPoseID = int.Parse(sRow[iUsed]);
        iUsed++;

        m_vPos = new Vector3(float.Parse(sRow[iUsed]), float.Parse(sRow[iUsed + 1]), float.Parse(sRow[iUsed + 2]));
        iUsed += 3;

        m_vRotation = new Vector3(float.Parse(sRow[iUsed]), float.Parse(sRow[iUsed + 1]), float.Parse(sRow[iUsed + 2]));
        iUsed += 3;

        // A single scale cell is divided by 10000 and used for all three axes; for example, 15000
        // gives a uniform scale of 1.5.
        m_vScale = new Vector3(float.Parse(sRow[iUsed]) / 10000.0f, float.Parse(sRow[iUsed]) / 10000.0f, float.Parse(sRow[iUsed]) / 10000.0f);
        iUsed++;
    }
}

public class CSceneModelPlaceTable : GUtTableLoader
{
    public List<CSceneModelPlaceEntry> m_ListEntry = new List<CSceneModelPlaceEntry>();

    public Dictionary<int, CPlayerLevelDataEntry> m_mapEntry = new Dictionary<int, CPlayerLevelDataEntry>();

    public CSceneModelPlaceTable()
        : base()
    {

    }

    /// <summary>
    /// Every row is appended, with no check for repeated keys or repeated type/index pairs.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        CSceneModelPlaceEntry kNewEntry = new CSceneModelPlaceEntry();
        m_ListEntry.Add(kNewEntry);

        return kNewEntry;
    }

    /// <summary>
    /// Collects pose IDs in load order and skips repeats. A new list is returned on each call, so
    /// callers may add to it.
    /// </summary>
    public List<int> GetPoseList(ESceneModelType eType)
    {
        List<int> kPoseList = new List<int>();

        foreach (var kPair in m_ListEntry)
        {
            if (kPair.m_iType == (int)eType && !kPoseList.Contains(kPair.m_iPoseID))
            {
                kPoseList.Add(kPair.m_iPoseID);
            }
        }

        return kPoseList;

    }

    /// <summary>
    /// Returns the first match in load order, or null when none matches.
    /// </summary>
    public CSceneModelPlaceEntry GetEntry(ESceneModelType eType, int iIndex)
    {
        foreach (var kPair in m_ListEntry)
        {
            if (kPair.m_iType == (int)eType && kPair.m_iIndex == iIndex)
            {
                return kPair;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns Vector3.zero when no entry matches, as do GetRotation and GetScale; for scale this
    /// means a zero-size model.
    /// </summary>
    public Vector3 GetPosition(ESceneModelType eType, int iIndex)
    {
        CSceneModelPlaceEntry kEntry = GetEntry(eType, iIndex);
        if (kEntry != null)
        {
            return kEntry.m_vPos;
        }
        return Vector3.zero;
    }

    public Vector3 GetRotation(ESceneModelType eType, int iIndex)
    {
        CSceneModelPlaceEntry kEntry = GetEntry(eType, iIndex);
        if(kEntry != null)
        {
            return kEntry.m_vRotation;
        }
        return Vector3.zero;
    }

    public Vector3 GetScale(ESceneModelType eType, int iIndex)
    {
        CSceneModelPlaceEntry kEntry = GetEntry(eType, iIndex);
        if (kEntry != null)
        {
            return kEntry.m_vScale;
        }
        return Vector3.zero;
    }

} //class CSceneModelPlaceTable : GUtTableLoader
