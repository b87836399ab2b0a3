/*
 * Collects loading-screen tips in file order; each row's first column becomes the text of one
 * CLoadingTipEntry.
 */
using System.Collections.Generic;

/////////////////////////////////////////////////////////////////////
// Entry
/////////////////////////////////////////////////////////////////////
public class CLoadingTipEntry : GUtTableEntry
{
  public string m_sTip;

  public override void _Update(string[] sRow)
  {
    int iIndex = 0;

    m_sTip = sRow[iIndex];
    ++iIndex;
  }
}


/////////////////////////////////////////////////////////////////////
// CLoadingTipTable
/////////////////////////////////////////////////////////////////////
public class CLoadingTipTable : GUtTableLoader
{
  public Dictionary<int, CLoadingTipEntry> m_mapEntry = new Dictionary<int, CLoadingTipEntry>();
  int iCount = 0;
  /// <summary>
  /// Keys come from iCount, not from sText: the first row is stored under 0, the next under 1, and
  /// so on. Nothing here resets iCount, so a second load into the same object keeps counting from
  /// where the first stopped.
  /// </summary>
  protected override GUtTableEntry _MakeEntry(string sText)
  {
    CLoadingTipEntry Entry = new CLoadingTipEntry();
    m_mapEntry.Add(iCount, Entry);
    iCount++;

    return Entry;
  }
}
