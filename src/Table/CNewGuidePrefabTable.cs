/*
 * Builds, for each guide key, an ordered list of mask overlays. Each overlay names an interface,
 * its control components, the prefab file to show, and arrow placements for two screen heights
 * with a rotation and a size. _MakeEntry returns the stored entry for a repeated key, so rows
 * sharing a key merge into one entry. _Update accepts only the row whose sequence column is the
 * list length plus one. The layout follows the force-click table, except that the extra prefab
 * column at 4 shifts every vector one column right.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/////////////////////////////////////////////////////////////////////
// Entry
/////////////////////////////////////////////////////////////////////

public class CPrefabUI
{
  public string m_sInterfaceName;                           //UI Interface名稱
  public List<string> m_lstUIComponent;                         //控制項Component
  public string m_sPrefabName;                                  //真正視窗檔名
  public UnityEngine.Vector3 m_v3ArrowPosition768;         //箭頭顯示位置(768長度手機) ; -1320~1320是左右上下
  public UnityEngine.Vector3 m_v3ArrowPosition640;         //箭頭顯示位置(640長度手機) ; -1320~1320是左右上下
  public UnityEngine.Vector3 m_v3ArrowRotation;            //箭頭方向; 0~360/-0~-360(0代表往上 90左 180下 270右 360上)
  public UnityEngine.Vector3 m_v3ArrowSize;                //箭頭大小

}


public class CNewGuidePrefabEntry : GUtTableEntry
{
  public int m_iPrefabID;       //Key
  public List<CPrefabUI> m_prefabList = new List<CPrefabUI>();    //加入新遮罩的UI列表

  public override void _Update(string[] sRow)
  {
    m_iPrefabID = int.Parse(sRow[0]);
    int iSeq = int.Parse(sRow[1]);

    if (iSeq != m_prefabList.Count + 1)
      return;

    CPrefabUI Ui = new CPrefabUI();
    Ui.m_sInterfaceName = sRow[2];

    // Column 3 is split on commas: "Root,Grid" gives Root and then Grid, with the last piece added
    // after the loop. A cell without commas yields one item.
    Ui.m_lstUIComponent = new List<string>();
    string sTemp = sRow[3];
    for (; sTemp.IndexOf(",") != -1; sTemp = sTemp.Remove(0, sTemp.IndexOf(",") + 1))
      Ui.m_lstUIComponent.Add(sTemp.Substring(0, sTemp.IndexOf(",")));
    Ui.m_lstUIComponent.Add(sTemp);

    // The prefab name is taken exactly as written, and the four vectors occupy columns 5 to 8.
    Ui.m_sPrefabName = sRow[4];

    // Each vector cell must look like [x,y,z] with exactly two commas. For "[0,300,0]", x is 0
    // (after the first character up to the first comma), y is 300 (between the commas) and z is 0
    // (up to the last ]). Text that float.Parse rejects throws FormatException and stops this row.
    float x0 = float.Parse(sRow[5].Substring(1, sRow[5].IndexOf(",") - 1));
    float y0 = float.Parse(sRow[5].Substring(sRow[5].IndexOf(",") + 1, sRow[5].LastIndexOf(",") - (sRow[5].IndexOf(",") + 1)));
    float z0 = float.Parse(sRow[5].Substring(sRow[5].LastIndexOf(",") + 1, sRow[5].LastIndexOf("]") - (sRow[5].LastIndexOf(",") + 1)));
    Ui.m_v3ArrowPosition768 = new UnityEngine.Vector3(x0, y0, z0);

    float x1 = float.Parse(sRow[6].Substring(1, sRow[6].IndexOf(",") - 1));
    float y1 = float.Parse(sRow[6].Substring(sRow[6].IndexOf(",") + 1, sRow[6].LastIndexOf(",") - (sRow[6].IndexOf(",") + 1)));
    float z1 = float.Parse(sRow[6].Substring(sRow[6].LastIndexOf(",") + 1, sRow[6].LastIndexOf("]") - (sRow[6].LastIndexOf(",") + 1)));
    Ui.m_v3ArrowPosition640 = new UnityEngine.Vector3(x1, y1, z1);

    float x2 = float.Parse(sRow[7].Substring(1, sRow[7].IndexOf(",") - 1));
    float y2 = float.Parse(sRow[7].Substring(sRow[7].IndexOf(",") + 1, sRow[7].LastIndexOf(",") - (sRow[7].IndexOf(",") + 1)));
    float z2 = float.Parse(sRow[7].Substring(sRow[7].LastIndexOf(",") + 1, sRow[7].LastIndexOf("]") - (sRow[7].LastIndexOf(",") + 1)));
    Ui.m_v3ArrowRotation = new UnityEngine.Vector3(x2, y2, z2);

    float x3 = float.Parse(sRow[8].Substring(1, sRow[8].IndexOf(",") - 1));
    float y3 = float.Parse(sRow[8].Substring(sRow[8].IndexOf(",") + 1, sRow[8].LastIndexOf(",") - (sRow[8].IndexOf(",") + 1)));
    float z3 = float.Parse(sRow[8].Substring(sRow[8].LastIndexOf(",") + 1, sRow[8].LastIndexOf("]") - (sRow[8].LastIndexOf(",") + 1)));
    Ui.m_v3ArrowSize = new UnityEngine.Vector3(x3, y3, z3);

    m_prefabList.Add(Ui);
  }
}


/////////////////////////////////////////////////////////////////////
// CNewGuidePrefabTable
/////////////////////////////////////////////////////////////////////
public class CNewGuidePrefabTable : GUtTableLoader
{
  public Dictionary<int, CNewGuidePrefabEntry> m_mapEntry = new Dictionary<int, CNewGuidePrefabEntry>();

  protected override GUtTableEntry _MakeEntry(int iKey)
  {
    // A known key gets its existing entry back, so later rows extend m_prefabList instead of being
    // refused.
    if (m_mapEntry.ContainsKey(iKey))
      return m_mapEntry[iKey];

    CNewGuidePrefabEntry Entry = new CNewGuidePrefabEntry();
    m_mapEntry.Add(iKey, Entry);

    return Entry;
  }
}
