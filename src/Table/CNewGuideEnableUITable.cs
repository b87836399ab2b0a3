/*
 * Builds, for each guide key, an ordered list of UI controls to unmask, one row per control.
 * _MakeEntry hands back the existing entry for a repeated key, so all rows with that key append to
 * one list. _Update accepts a row only when its sequence number is the next one expected.
 */
using System.Collections.Generic;

/////////////////////////////////////////////////////////////////////
// Entry
/////////////////////////////////////////////////////////////////////

public class CEnableUI
{
  public string m_sInterfaceName;                           //開啟的視窗名稱
  public int m_iUIID;                                       //開啟的UI控制項id
}


public class CNewGuideEnableUIEntry : GUtTableEntry
{
  public int m_iEnableUIID;         //控制物件ID
  public List<CEnableUI> m_enableUIList = new List<CEnableUI>();     //將遮罩移開的Window物件UNIForce ID

  public override void _Update(string[] sRow)
  {
    m_iEnableUIID = int.Parse(sRow[0]);
    int iSeq = int.Parse(sRow[1]);

    // Sequence numbers must run 1, 2, 3 in file order. With rows numbered 1, 2, 2, 3, the second 2
    // is dropped because Count + 1 is then 3. A gap such as 1, 3, 4 drops both 3 and 4.
    if (iSeq != m_enableUIList.Count + 1)
      return;

    CEnableUI Ui = new CEnableUI();
    Ui.m_sInterfaceName = sRow[2];
    Ui.m_iUIID = int.Parse(sRow[3]);

    m_enableUIList.Add(Ui);
  }
}


/////////////////////////////////////////////////////////////////////
// CNewGuideEnableUITable
/////////////////////////////////////////////////////////////////////
public class CNewGuideEnableUITable : GUtTableLoader
{
  public Dictionary<int, CNewGuideEnableUIEntry> m_mapEntry = new Dictionary<int, CNewGuideEnableUIEntry>();

  protected override GUtTableEntry _MakeEntry(int iKey)
  {
    // Returning the stored entry instead of null is what lets several rows fill one
    // m_enableUIList.
    if (m_mapEntry.ContainsKey(iKey))
      return m_mapEntry[iKey];

    CNewGuideEnableUIEntry Entry = new CNewGuideEnableUIEntry();
    m_mapEntry.Add(iKey, Entry);

    return Entry;
  }
}
