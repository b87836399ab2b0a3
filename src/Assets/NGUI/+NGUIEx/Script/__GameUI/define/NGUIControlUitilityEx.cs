/*
 * Static helpers for NGUI controls: parsing hex colour strings into Color32, releasing the texture
 * and material behind an atlas or font, recolouring labels, moving a GameObject under a new parent
 * along with its layer, and measuring a transform's widget bounds in its own local space.
 * CalculateRelativeWidgetBounds recurses over the hierarchy, and the table layout uses it to size
 * its cells.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class NGUIControlUitilityEx {
    public static Color EmptyColor
    {
        get { return new Color(0.0f, 0.0f, 0.0f, 0.0f); }
    }
    /// <summary>
    /// c#语言的字符串的16进制转换颜色
    /// 转换  HexValueColor  to  color32
    /// </summary>
    public static bool ToColor32(string HexValueColor, out Color32 color32)
    {
        // The value starts as fully transparent black, so every failed return leaves alpha at
        // zero.
        color32 = (Color32)EmptyColor;
        if (HexValueColor == null ||
            HexValueColor.Length < 6 ||
            HexValueColor.Length > 8)
        {
            return false;
        }
        if (!byte.TryParse(HexValueColor.Substring(0, 2), NumberStyles.AllowHexSpecifier, null, out color32.r))
        {
            return false;
        }
        if (!byte.TryParse(HexValueColor.Substring(2, 2), NumberStyles.AllowHexSpecifier, null, out color32.g))
        {
            return false;
        }
        if (!byte.TryParse(HexValueColor.Substring(4, 2), NumberStyles.AllowHexSpecifier, null, out color32.b))
        {
            return false;
        }
        if (HexValueColor.Length == 8)
        {
            if (!byte.TryParse(HexValueColor.Substring(6, 2), NumberStyles.AllowHexSpecifier, null, out color32.a))
            {
                color32.a = 0xff;
            }
        }
        else
        {
            color32.a = 0xff;
        }
        return true;
    }
    /// <summary>
    /// 释放UIAtlas资源
    /// </summary>
    public static void UnLoadAtlas(ref UIAtlas atlas)
    {
        if (atlas == null) {
            return;
        }
        // The material is captured first because atlas is set to null through ref, which also
        // clears the caller's variable, before the texture and material are unloaded.
        Material ma = atlas.spriteMaterial;
        atlas.replacement = null;
        atlas = null;
        Resources.UnloadAsset(ma.mainTexture); //重要
        Resources.UnloadAsset(ma);     //重要
        
    }
    /// <summary>
    /// 释放UIFont资源
    /// </summary>
    public static void UnLoadFont(ref UIFont font)
    {
        if (font == null)
        {
            return;
        }
        Material ma = font.material;
        font.replacement = null;
        font = null;
        Resources.UnloadAsset(ma.mainTexture); //重要
        Resources.UnloadAsset(ma);     //重要

    }
    
	/// <summary>
	/// 改变 UILabel 颜色 
	/// 格式：String ，HEX(从左 开始 两位)
	/// </summary>
	public static void ChangeUILabelColor(UILabel label,string color){
		Color32 c32;
		// The parse result is not checked, so an invalid string still assigns whatever ToColor32
		// left in c32, which starts as transparent black.
		ToColor32(color,out c32);
        if (label) {
           label.color = c32;
        }
    }

	public static void ChangeUILabelColor(UILabel label,Color32 color){
		if (label) {
			label.color = color;
		}
	}
	public static void ChangeUILabelColor(UILabel label,Color color){
		if (label) {
			label.color = color;
		}
	}
    /// <summary>
    /// 将这个child加父到Parent 下面, 直接任意层次
    /// </summary>
    public static void ReParent(GameObject Parent, ref GameObject Child)
    {
        if (Parent == null || Child == null)
        {
            return;
        }
        // Assigning transform.parent keeps the world transform and so rewrites local rotation and
        // scale. The saved local values are restored afterwards, and the position is reset to the
        // parent's origin.
        Transform tf = Child.transform;    
        Vector3 eulerAngles = tf.localEulerAngles;
        Vector3 localScale = tf.localScale;    
        Child.transform.parent = Parent.transform;
		SetLayerRecursively(Child,Parent.layer);
        Child.transform.localEulerAngles = eulerAngles;
        Child.transform.localScale = localScale;
        Child.transform.localPosition = Vector3.zero;
    }    
    /// <summary>
    /// 递归设置 GameObject 以及其children 的 层
    /// </summary>
    public static void SetLayerRecursively(GameObject go, int newLayer)
    {
        if (null == go)
		{
            return;
		}
        // Depth-first: the object takes the layer before its children are visited.
        go.layer = newLayer;

        foreach (Transform item in go.transform)
        {
            if (null == item)
			{
			    continue;
			}
            SetLayerRecursively(item.gameObject, newLayer);
        }
    }
   /// <summary>
    /// 计算Transfrom的相对于相对坐标系统的AABB包围盒
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform target)
    {
        // Returns bounds in target's local space; a null or inactive target yields a zero-size box
        // at the origin.
        if (target == null || !target.gameObject.activeSelf)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
        UIPanel itsPanel = target.GetComponent<UIPanel>();
        // A clipping panel is measured by its clip rectangle alone, centred at clipRange x,y with
        // size z by w, and its children are not visited.
        if (itsPanel && itsPanel.clipping != UIDrawCall.Clipping.None)
        {
            Vector3 cc = Vector3.zero;
            cc.x = itsPanel.clipRange.x;
            cc.y = itsPanel.clipRange.y;
            bounds.center = cc;
            bounds.size = new Vector3(itsPanel.clipRange.z, itsPanel.clipRange.w, 0.0f);
            return bounds;
        }
        UIWidget itsWidget = target.GetComponent<UIWidget>();
        if (itsWidget)
        {
            // A widget counts as a unit square in local space, shifted by its pivot so the square
            // lies on the right side of the origin. A TopLeft pivot gives centre (0.5, -0.5),
            // spanning x 0..1 and y -1..0. Center and any pivot not listed keep the centre at
            // zero.
            bounds.size = new Vector3(1.0f, 1.0f, 0.0f);
            if (itsWidget.pivot == UIWidget.Pivot.Bottom)
            {
                bounds.center = new Vector3(0.0f, 0.5f, 0.0f);
            }
            else if (itsWidget.pivot == UIWidget.Pivot.BottomLeft)
            {
                bounds.center = new Vector3(0.5f, 0.5f, 0.0f);
            }
            else if (itsWidget.pivot == UIWidget.Pivot.BottomRight)
            {
                bounds.center = new Vector3(-0.5f, 0.5f, 0.0f);
            }
            else if (itsWidget.pivot == UIWidget.Pivot.Left)
            {
                bounds.center = new Vector3(0.5f, 0.0f, 0.0f);
            }
            else if (itsWidget.pivot == UIWidget.Pivot.Right)
            {
                bounds.center = new Vector3(-0.5f, 0.0f, 0.0f);
            }
            else if (itsWidget.pivot == UIWidget.Pivot.Top)
            {
                bounds.center = new Vector3(0.0f, -0.5f, 0.0f);
            }
            else if (itsWidget.pivot == UIWidget.Pivot.TopLeft)
            {
                bounds.center = new Vector3(0.5f, -0.5f, 0.0f);
            }
            else if (itsWidget.pivot == UIWidget.Pivot.TopRight)
            {
                bounds.center = new Vector3(-0.5f, -0.5f, 0.0f);
            }
        }

        List<Bounds> vecWidget = new List<Bounds>();
        if (target.childCount > 0)
        {
            for (int iIndex = 0; iIndex < target.childCount; iIndex++)
            {
                Transform childAll = target.GetChild(iIndex);
                Vector3 scaleCache = childAll.localScale;
                // Each child is measured recursively, scaled by its localScale and moved by its
                // localPosition; its rotation is not applied.
                Bounds childBounds = CalculateRelativeWidgetBounds(childAll);
                childBounds.min = Vector3.Scale(childBounds.min, scaleCache);
                childBounds.max = Vector3.Scale(childBounds.max, scaleCache);
                childBounds.center += childAll.localPosition;
                vecWidget.Add(childBounds);
            }
        }
        if (vecWidget.Count > 0)
        {
            // Without a widget the starting box is empty, so the first child's box is used
            // instead, which keeps the origin out of the union.
            if (bounds.size == Vector3.zero)
            {
                bounds = vecWidget[0];
            }
            Vector3 vMax = Vector3.zero;
            vMax = bounds.max;
            Vector3 vMin = Vector3.zero;
            vMin = bounds.min;
            // Only x and y are merged; z keeps the extent of the starting box.
            foreach (Bounds var in vecWidget)
            {
                if (vMax.x < var.max.x)
                {
                    vMax.x = var.max.x;
                }
                if (vMax.y < var.max.y)
                {
                    vMax.y = var.max.y;
                }
                if (vMin.x > var.min.x)
                {
                    vMin.x = var.min.x;
                }
                if (vMin.y > var.min.y)
                {
                    vMin.y = var.min.y;
                }
            }
            bounds.max = vMax;
            bounds.min = vMin;
        }
        return bounds;
    }
}
