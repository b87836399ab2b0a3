/*
 * Keeps one CCharacterDataEntry per key and answers repair-cost queries by passing the level to
 * the stored entry.
 */
using System.Collections.Generic;

/////////////////////////////////////////////////////////////////////
// CCharacterDataTable 
/////////////////////////////////////////////////////////////////////
public class CCharacterDataTable : GUtTableLoader
{
    public Dictionary<int, CCharacterDataEntry> m_mapEntry = new Dictionary<int, CCharacterDataEntry>();

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
            return null;

        CCharacterDataEntry Entry = new CCharacterDataEntry();
        m_mapEntry.Add(iKey, Entry);

        return Entry;
    }


    /// <summary>
    /// Returns 0 when id has no entry; otherwise the entry's own GetRepairCost decides the value,
    /// so a zero result covers both cases.
    /// </summary>
    public int GetRepairCost(int id, int iLv)
    {
      if (m_mapEntry.ContainsKey(id))
      {
        return m_mapEntry[id].GetRepairCost(iLv);
      }

      return 0;
      
    }
}
