/*
 * Loads a table of weapon type and sound effect name per row key, and SFXName looks the name up by
 * that key.
 */
using System.Collections.Generic;

public class CSFXDataEntry : GUtTableEntry
{
    public int m_iWeaponType = 1;
    public string m_sSFXName = string.Empty;


    public CSFXDataEntry()
        : base()
    {
    }

    public override void _Update(string[] sRow)
    {
        int iUsed = 0;
        m_iWeaponType = int.Parse(sRow[iUsed]);
        iUsed++;
        m_sSFXName = sRow[iUsed];
        iUsed++;
    }
}

public class CSFXDataTable : GUtTableLoader
{
    public Dictionary<int, CSFXDataEntry> m_mapEntry = new Dictionary<int, CSFXDataEntry>();
    public CSFXDataTable()
        : base()
    {
    }

    /// <summary>
    /// For a repeated key a fresh entry is still returned but never stored, so the first row stays
    /// in the map.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        CSFXDataEntry kNewEntry = new CSFXDataEntry();
        if (!m_mapEntry.ContainsKey(iKey))
        {
            m_mapEntry.Add(iKey, kNewEntry);
        }

        return kNewEntry;
    }

    /// <summary>
    /// Looks up by map key, not by the m_iWeaponType parsed from the row; returns an empty string
    /// when the key is missing.
    /// </summary>
    public string SFXName(int iWeaponType)
    {
        if (m_mapEntry.ContainsKey(iWeaponType))
        {
            return m_mapEntry[iWeaponType].m_sSFXName;
        }
        return string.Empty;
    }
}
