/*
 * Lays out the children of this object as a table whose columns and rows are sized from each
 * child's measured bounds, not from fixed cells. Reposition gathers the children, optionally drops
 * inactive ones and sorts by name, then hands them to RepositionVariableSize. It then either keeps
 * the content inside the parent panel or refreshes a draggable panel's scrollbars; Start looks
 * both up only when keepWithinPanel is set. Calls made before Start only set repositionNow, and
 * LateUpdate runs the deferred pass and then raises onReposition.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
/// <summary>
/// 自定义  Table
/// </summary>
[ExecuteInEditMode]
public class NGUITableEx : NGUIAlignmentBase
{
    public delegate void OnReposition();

    public enum Direction
    {
        Down,
        Up,
    }

    /// <summary>
    /// Zero puts every child in one row; a positive value wraps after that many children.
    /// </summary>
    public int columns = 0;
    public Vector2 padding = Vector2.zero;
    public Direction direction = Direction.Down;
    public bool sorted = false;
    public bool hideInactive = true;
    public bool repositionNow = false;
    public bool keepWithinPanel = false;
    public OnReposition onReposition;

    private UIPanel mPanel;
    private UIDraggablePanel mDrag;
    private bool mStarted = false;

    static public int SortByName(Transform a, Transform b) { 
        return string.Compare(a.name, b.name); 
    }

    /// <summary>
    /// The first pass measures each child, scaled by its localScale, and grows the bounds of its
    /// column and its row. The second pass places the children. rows is Count / columns + 1, so 4
    /// children in 2 columns reserve 3 rows and one stays empty.
    /// </summary>
    void RepositionVariableSize(List<Transform> children)
    {
        float x = 0f;
        float y = 0f;
        int rows = (columns > 0) ? children.Count / columns + 1 : 1;
        int cols = (columns > 0) ? columns : children.Count;

        Bounds[,] bounds = new Bounds[rows, cols];
        Bounds[] boundsCol = new Bounds[cols];
        Bounds[] boundsRow = new Bounds[rows];

        int x0 = 0;
        int y0 = 0;
        //计算每个子节点的包围盒子
        for (int i = 0, imax = children.Count; i < imax; ++i)
        {
            Transform t = children[i];
            Bounds b = NGUIControlUitilityEx.CalculateRelativeWidgetBounds(t);
            Vector3 scale = t.localScale;
            b.min = Vector3.Scale(b.min, scale);
            b.max = Vector3.Scale(b.max, scale);
            bounds[y0, x0] = b;
            boundsCol[x0].Encapsulate(b);
            boundsRow[y0].Encapsulate(b);

            if (++x0 >= cols && columns > 0)
            {
                x0 = 0;
                ++y0;
            }
        }

        x0 = 0;
        y0 = 0;

        for (int i = 0, imax = children.Count; i < imax; ++i)
        {
            Transform t = children[i];
            Bounds b = bounds[y0, x0];
            Bounds rcol = boundsCol[x0];
            Bounds rrow = boundsRow[y0];
            Vector3 pos = t.localPosition;
            // These two lines reduce to x - rcol.min.x + padding.x, so the left edge of the
            // column's combined bounds sits at x plus padding. With padding.x 5 and column widths
            // 100 and 60, the columns start at 5 and 115.
            pos.x = x + b.extents.x - b.center.x;
            pos.x += (b.min.x - rcol.min.x + padding.x);
            if (direction == Direction.Down)
            {
                // This gives -y - b.max.y, which puts the child's top at the row's top. The next
                // line subtracts padding and moves the child down by half of the row height minus
                // its own height, which centres it vertically in the row.
                pos.y = -y - b.extents.y - b.center.y;
                pos.y += (b.max.y - b.min.y - rrow.max.y + rrow.min.y) * 0.5f - padding.y;
            }
            else
            {
                pos.y = y + b.extents.y - b.center.y;
                pos.y += (b.max.y - b.min.y - rrow.max.y + rrow.min.y) * 0.5f - padding.y;
            }

            // x advances by the full column width plus padding on both sides. At the end of a row
            // x resets, and y advances by the row height plus both paddings.
            x += rcol.max.x - rcol.min.x + padding.x * 2f;
            t.localPosition = pos;

            if (++x0 >= cols && columns > 0)
            {
                x0 = 0;
                ++y0;

                x = 0f;
                y += rrow.size.y + padding.y * 2f;
            }
        }
    }

    public override void Reposition(){
        if (mStarted)
        {
            Transform t = transform;
            List<Transform> list = new List<Transform>();

            for (int i = 0; i < t.childCount; ++i)
            {
                Transform child = t.GetChild(i);
                if (child)
                    if (!hideInactive || child.gameObject.activeSelf)
                    {
                        list.Add(child);
                    }
            }

            if (sorted) list.Sort(SortByName);

            if (list.Count > 0)
            {
                RepositionVariableSize(list);
            }
            // The panel constraint is used only when no draggable panel was found; otherwise the
            // scrollbars are refreshed instead.
            if (mPanel != null && mDrag == null)
            {
                mPanel.ConstrainTargetToBounds(t, true);
            }
            if (mDrag != null)
            {
                mDrag.UpdateScrollbars(true);
            }
        }
        else{
            repositionNow = true;
        }
    }

    void Start(){
        mStarted = true; 
        if (keepWithinPanel)
        {
            mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
            mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        }
        Reposition();
    }

    void LateUpdate()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
           
            // onReposition fires only for deferred passes run here, not when Reposition is called
            // directly after Start.
            if (onReposition!=null)
            {
                onReposition();
            }
        }
    }

    public override bool RepositionNow { set { this.repositionNow = value; } }
}
