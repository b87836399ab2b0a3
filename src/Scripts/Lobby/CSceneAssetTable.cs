/*
 * Maps an ID to a scene name and a UI name, read from three table columns, with one entry per
 * distinct key.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSceneAssetEntry : GUtTableEntry
{
    //////////////////////////////////////////////////////////////////////////
    public int m_iID;
    public string m_sScene;
    public string m_sUIName;
    //////////////////////////////////////////////////////////////////////////

    public override void _Update(string[] sRow)
    {
        int iInd = 0;
        m_iID = ToInt32(sRow, iInd, 0);
        iInd++;

        m_sScene = sRow[iInd];
        iInd++;

        m_sUIName = sRow[iInd];
        iInd++;
    }
}

public class CSceneAssetTable : GUtTableLoader
{    
    public Dictionary<int, CSceneAssetEntry> m_mapEntry = new Dictionary<int, CSceneAssetEntry>();

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // A repeated key returns null with no warning, so the first row with that key stays in
        // m_mapEntry.
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }

        CSceneAssetEntry pEntry = new CSceneAssetEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
