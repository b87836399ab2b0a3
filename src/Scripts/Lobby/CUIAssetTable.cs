/*
 * Maps an ID to a UI name and an asset name, read from three table columns, with one entry per
 * distinct key.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUIAssetEntry : GUtTableEntry
{    
    //////////////////////////////////////////////////////////////////////////
    public int m_iID;
    public string m_sUIName;
    public string m_sAsset;
    //////////////////////////////////////////////////////////////////////////

    public override void _Update(string[] sRow)
    {
        int iInd = 0; 
        m_iID = ToInt32(sRow, iInd, 0);
        iInd++;

        m_sUIName = sRow[iInd];
        iInd++;

        m_sAsset = sRow[iInd];
        iInd++;
    }
}

public class CUIAssetTable : GUtTableLoader
{    
    public Dictionary<int, CUIAssetEntry> m_mapEntry = new Dictionary<int, CUIAssetEntry>();

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // Duplicate keys return null without logging, which leaves the first entry in m_mapEntry.
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }

        CUIAssetEntry pEntry = new CUIAssetEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
