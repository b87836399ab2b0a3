/*
 * Builds, for each guide key, an ordered list of dialog steps. Each step names a dialog window,
 * the message that triggers it, a dialog ID and the message sent afterwards. Rows with one key
 * accumulate into a single entry, and a row is taken only when its sequence number is the list
 * length plus one.
 */
using System.Collections.Generic;

/////////////////////////////////////////////////////////////////////
// Entry
/////////////////////////////////////////////////////////////////////
public class CAVG
{
  public string m_sInterfaceName;                           //對話窗名稱
  public NewGuideMessage m_triggerEvent;                    //遊戲行為events
  public int m_iEventID;                                    //對話框(dialogTable)ID
  public NewGuideMessage m_afterAction;                     //遊戲行為behaviour
}



public class CNewGuidePlayAVGEntry : GUtTableEntry
{
  public int m_iPlayAVGID;          //AVG ID 
  public List<CAVG> m_avgList = new List<CAVG>();        //一個dialog對話框內的UI Border大小,位置,展開速度等設定

  public override void _Update(string[] sRow)
  {
    m_iPlayAVGID = int.Parse(sRow[0]);
    int iSeq = int.Parse(sRow[1]);

    // Rows with out-of-order or repeated sequence numbers are skipped silently. The row's ID has
    // already been written to m_iPlayAVGID before this check.
    if (iSeq != m_avgList.Count + 1)
      return;

    CAVG Avg = new CAVG();
    Avg.m_sInterfaceName = sRow[2];
    // Both message columns are cast straight to NewGuideMessage with no range check, so any
    // integer is stored.
    Avg.m_triggerEvent = (NewGuideMessage)(int.Parse(sRow[3]));
    Avg.m_iEventID = int.Parse(sRow[4]);
    Avg.m_afterAction = (NewGuideMessage)(int.Parse(sRow[5]));

    m_avgList.Add(Avg);
  }
}


/////////////////////////////////////////////////////////////////////
// CNewGuidePlayAVGTable
/////////////////////////////////////////////////////////////////////
public class CNewGuidePlayAVGTable : GUtTableLoader
{
  public Dictionary<int, CNewGuidePlayAVGEntry> m_mapEntry = new Dictionary<int, CNewGuidePlayAVGEntry>();

  protected override GUtTableEntry _MakeEntry(int iKey)
  {
    // Returns the stored entry for a known key so that every row of one dialog sequence appends to
    // the same m_avgList.
    if (m_mapEntry.ContainsKey(iKey))
      return m_mapEntry[iKey];

    CNewGuidePlayAVGEntry Entry = new CNewGuidePlayAVGEntry();
    m_mapEntry.Add(iKey, Entry);

    return Entry;
  }
}
