/*
 * Lays out the direct children of this object on a fixed-size cell grid, filling rows or columns
 * and wrapping after maxPerLine cells. Reposition does the work. Calls made before Start only
 * raise repositionNow, and Update runs the pending layout once Start has set mStarted, so the flag
 * also acts as an inspector button in edit mode. Children can be ordered by name first and
 * inactive ones skipped. A parent UIDraggablePanel is told to refresh its scrollbars afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
/// <summary>
/// 能够获取一个行列总数.自定义的Grid
/// </summary>
[ExecuteInEditMode]
public class NGUIGridEx : NGUIAlignmentBase
{
    public enum Arrangement
    {
        Horizontal,//水平
        Vertical,//垂直
    }
    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>
    /// Number of cells before wrapping to the next line; zero or less never wraps, so every shown
    /// child sits on one row or column.
    /// </summary>
    public int maxPerLine = 0;
    public bool repositionNow = false;
    public bool sorted = false;
    public bool hideInactive = true;

    private bool mStarted = false;

    void Start()
    {
        mStarted = true;
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

    /// <summary>
    /// myIndex counts cells along the current line and xIndex counts lines. Horizontal with
    /// cellWidth 200, cellHeight 200 and maxPerLine 3: the fourth shown child gets myIndex 0 and
    /// xIndex 1, so it lands at (0, -200). Vertical swaps the roles and fills columns downwards.
    /// </summary>
    public override void Reposition()
    {
        if (!mStarted)
        {
            repositionNow = true;
        }
        else
        {
            Transform myTrans = transform;
            int myIndex = 0;
            int xIndex = 0;
            //排序
            if (sorted)
            {
                List<Transform> list = new List<Transform>();

                for (int i = 0; i < myTrans.childCount; ++i)
                {
                    Transform t = myTrans.GetChild(i);
                    if (t)
                        if(!hideInactive || NGUITools.GetActive(t.gameObject)){ 
                        {
                            list.Add(t);
                        }
                     }
                    
                }
                list.Sort(SortByName);

                for (int i = 0, imax = list.Count; i < imax; ++i)
                {
                    Transform t = list[i];
                    if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;
                    // Each child keeps its z, so the layout does not change its depth ordering.
                    float depth = t.localPosition.z;
                    t.localPosition = (arrangement == Arrangement.Horizontal) ?
                        new Vector3(cellWidth * myIndex, -cellHeight * xIndex, depth) :
                        new Vector3(cellWidth * xIndex, -cellHeight * myIndex, depth);

                    if (++myIndex >= maxPerLine && maxPerLine > 0)
                    {
                        myIndex = 0;
                        ++xIndex;
                    }
                }
            }
            else
            {
                for (int i = 0, imax = myTrans.childCount; i < imax; ++i)
                {
                    Transform t = myTrans.GetChild(i);
                    if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;

                    float depth = t.localPosition.z;
                    t.localPosition = (arrangement == Arrangement.Horizontal) ?
                        new Vector3(cellWidth * myIndex, -cellHeight * xIndex, depth) :
                        new Vector3(cellWidth * xIndex, -cellHeight * myIndex, depth);

                    if (++myIndex >= maxPerLine && maxPerLine > 0)
                    {
                        myIndex = 0;
                        ++xIndex;
                    }
                }
            }

            // Re-wrap the content if possible
            UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
            if (drag != null) drag.UpdateScrollbars(true);
        }
    }

    public override bool RepositionNow { set { this.repositionNow = value; } }
}
