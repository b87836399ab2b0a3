/*
 * Loads scene-to-music rows keyed by ID and looks up the music name for a scene name.
 */
using System.Collections.Generic;

public class CSceneMusicEntry : GUtTableEntry
{
    public int m_iID = 1; //iKey
    public string m_sScene = string.Empty;
    public string m_sMusic = string.Empty;

    public CSceneMusicEntry()
        : base()
    {
    }

    public override void _Update(string[] sRow)
    {
        int iUsed = 0;
        m_iID = int.Parse(sRow[iUsed]);
        iUsed++;
        m_sScene = sRow[iUsed];
        iUsed++;
        m_sMusic = sRow[iUsed];
        iUsed++;
    }
}

public class CSceneMusicTable : GUtTableLoader
{
    public Dictionary<int, CSceneMusicEntry> m_mapEntry = new Dictionary<int, CSceneMusicEntry>();
    public CSceneMusicTable()
        : base()
    {
    }

    /// <summary>
    /// For a repeated key the new entry is still filled but not stored, so the first row stays.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        CSceneMusicEntry kNewEntry = new CSceneMusicEntry();
        if (!m_mapEntry.ContainsKey(iKey))
        {
            m_mapEntry.Add(iKey, kNewEntry);
        }

        return kNewEntry;
    }

    /// <summary>
    /// Scans linearly and compares scene names with ordinal, case-sensitive equality. It returns
    /// the first match in enumeration order, or an empty string when nothing matches.
    /// </summary>
    public string SceneMusic(string sSceneName)
    {
        foreach (CSceneMusicEntry pEntry in m_mapEntry.Values)
        {
            if (pEntry.m_sScene == sSceneName)
            {
                return pEntry.m_sMusic;
            }
        }
        return string.Empty;
    }
}
