/*
 * Builds, for each guide key, an ordered list of UI elements the player must click. Each element
 * carries arrow placements for two screen heights, a rotation, a size and two flags. Rows sharing
 * a key land in one entry because _MakeEntry returns the stored entry again. _Update appends a row
 * only when its sequence column equals the list length plus one, so each key's rows must appear in
 * 1, 2, 3 order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/////////////////////////////////////////////////////////////////////
// Entry
/////////////////////////////////////////////////////////////////////

public class CForceUI
{
  public string m_sInterfaceName;                           //UI Interface名稱
  public List<string> m_lstUIComponent;                         //控制項Component
  public UnityEngine.Vector3 m_v3ArrowPosition768;         //UI位置(768長度手機); -1320~1320是左右上下
  public UnityEngine.Vector3 m_v3ArrowPosition640;         //UI位置(640長度手機); -1320~1320是左右上下
  public UnityEngine.Vector3 m_v3ArrowRotation;            //箭頭方向; 0~360/-0~-360(0代表往上 90左 180下 270右 360上)
  public UnityEngine.Vector3 m_v3ArrowSize;                //箭頭大小
  public bool m_bForce;                                     //時間到之後是否強制跳過此隊UI
  public bool m_bReentrant;                                 //是否檢查此UI為此Window唯一存在UI
}


public class CNewGuideForceClickEntry : GUtTableEntry
{
  public int m_iForceClickID;       //Key
  public List<CForceUI> m_forceList = new List<CForceUI>();    //必須點擊的UI列表

  public override void _Update(string[] sRow)
  {
    // The key column is read again on every row and overwrites m_iForceClickID, including rows
    // that the sequence check then drops.
    m_iForceClickID = int.Parse(sRow[0]);
    int iSeq = int.Parse(sRow[1]);

    if (iSeq != m_forceList.Count + 1)
      return;

    CForceUI ForceUi = new CForceUI();
    ForceUi.m_sInterfaceName = sRow[2];

    // Splits column 3 on commas by cutting off one piece at a time. "Panel,Button,Label" adds
    // Panel, then Button, and the remainder Label is added after the loop. A cell with no comma
    // gives a single item, and an empty cell gives one empty string.
    ForceUi.m_lstUIComponent = new List<string>();
    string sTemp = sRow[3];
    for (; sTemp.IndexOf(",") != -1; sTemp = sTemp.Remove(0, sTemp.IndexOf(",") + 1))
      ForceUi.m_lstUIComponent.Add(sTemp.Substring(0, sTemp.IndexOf(",")));
    ForceUi.m_lstUIComponent.Add(sTemp);

    // Each vector cell is read as [x,y,z]. The first character is skipped, x runs up to the first
    // comma, y lies between the first and last comma, and z runs from the last comma to the last
    // ]. For "[120,-40.5,0]" that yields 120, -40.5 and 0. The cell needs exactly two commas; with
    // only one, y is an empty string and float.Parse throws.
    float x0 = float.Parse(sRow[4].Substring(1, sRow[4].IndexOf(",") - 1));
    float y0 = float.Parse(sRow[4].Substring(sRow[4].IndexOf(",")+1, sRow[4].LastIndexOf(",") - (sRow[4].IndexOf(",") + 1)));
    float z0 = float.Parse(sRow[4].Substring(sRow[4].LastIndexOf(",")+1, sRow[4].LastIndexOf("]") - (sRow[4].LastIndexOf(",") + 1)));
    ForceUi.m_v3ArrowPosition768 = new UnityEngine.Vector3(x0,y0,z0);

    float x1 = float.Parse(sRow[5].Substring(1, sRow[5].IndexOf(",") - 1));
    float y1 = float.Parse(sRow[5].Substring(sRow[5].IndexOf(",") + 1, sRow[5].LastIndexOf(",") - (sRow[5].IndexOf(",") + 1)));
    float z1 = float.Parse(sRow[5].Substring(sRow[5].LastIndexOf(",") + 1, sRow[5].LastIndexOf("]") - (sRow[5].LastIndexOf(",") + 1)));
    ForceUi.m_v3ArrowPosition640 = new UnityEngine.Vector3(x1, y1, z1);

    float x2 = float.Parse(sRow[6].Substring(1, sRow[6].IndexOf(",") - 1));
    float y2 = float.Parse(sRow[6].Substring(sRow[6].IndexOf(",") + 1, sRow[6].LastIndexOf(",") - (sRow[6].IndexOf(",") + 1)));
    float z2 = float.Parse(sRow[6].Substring(sRow[6].LastIndexOf(",") + 1, sRow[6].LastIndexOf("]") - (sRow[6].LastIndexOf(",") + 1)));
    ForceUi.m_v3ArrowRotation = new UnityEngine.Vector3(x2, y2, z2);

    float x3 = float.Parse(sRow[7].Substring(1, sRow[7].IndexOf(",") - 1));
    float y3 = float.Parse(sRow[7].Substring(sRow[7].IndexOf(",") + 1, sRow[7].LastIndexOf(",") - (sRow[7].IndexOf(",") + 1)));
    float z3 = float.Parse(sRow[7].Substring(sRow[7].LastIndexOf(",") + 1, sRow[7].LastIndexOf("]") - (sRow[7].LastIndexOf(",") + 1)));
    ForceUi.m_v3ArrowSize = new UnityEngine.Vector3(x3, y3, z3);

    // Any nonzero value turns the flag on, so 1, 2 and -1 all mean true.
    int iForce = int.Parse(sRow[8]);
    if (iForce == 0)
      ForceUi.m_bForce = false;
    else
      ForceUi.m_bForce = true;

    // Same rule as the force flag: only 0 gives false.
    int iReentrant = int.Parse(sRow[9]);
    if (iReentrant == 0)
      ForceUi.m_bReentrant = false;
    else
      ForceUi.m_bReentrant = true;

    m_forceList.Add(ForceUi);
  }
}


/////////////////////////////////////////////////////////////////////
// CNewGuideForceClickTable
/////////////////////////////////////////////////////////////////////
public class CNewGuideForceClickTable : GUtTableLoader
{
  public Dictionary<int, CNewGuideForceClickEntry> m_mapEntry = new Dictionary<int, CNewGuideForceClickEntry>();

  protected override GUtTableEntry _MakeEntry(int iKey)
  {
    // A repeated key returns the existing entry rather than null, which lets several rows build up
    // one m_forceList.
    if (m_mapEntry.ContainsKey(iKey))
      return m_mapEntry[iKey];

    CNewGuideForceClickEntry Entry = new CNewGuideForceClickEntry();
    m_mapEntry.Add(iKey, Entry);

    return Entry;
  }
}
