// Stand-in for NGUI's UIWidget: the state every widget keeps (colour, depth, pivot, material, texture); nothing is drawn.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    Color mColor = Color.white;
    Pivot mPivot = Pivot.Center;
    int mDepth;
    Material mMaterial;
    Texture mTexture;

    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; mColor = c; }
    }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public Transform cachedTransform { get { return transform; } }
    public virtual Material material { get { return mMaterial; } set { mMaterial = value; } }
    public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

    // The nearest panel above the widget (NGUI would make one at the root where none is).
    public UIPanel panel { get { return UIPanel.Find(transform, false); } }

    // Size in local units before the transform's scale: one unit, as NGUI's sprites and textures.
    public virtual Vector2 relativeSize { get { return Vector2.one; } }

    // Where the pivot puts the widget's rectangle: its top-left corner relative to the pivot, in sizes.
    internal Vector2 pivotOffset
    {
        get
        {
            float x = mPivot == Pivot.TopLeft || mPivot == Pivot.Left || mPivot == Pivot.BottomLeft ? 0f
                : mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight ? -1f : -0.5f;
            float y = mPivot == Pivot.TopLeft || mPivot == Pivot.Top || mPivot == Pivot.TopRight ? 0f
                : mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight ? 1f : 0.5f;
            return new Vector2(x, y);
        }
    }

    // Puts the widget on whole pixels.
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3((float)Math.Round(pos.x), (float)Math.Round(pos.y), pos.z);
    }
}
