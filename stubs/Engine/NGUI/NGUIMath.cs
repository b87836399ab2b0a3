// Stand-in for NGUI's NGUIMath (the members the game calls): widget bounds and spring motion.
using System;
using UnityEngine;

public static class NGUIMath
{
    // Bounds of every active widget under child, in root's local space (zero when there is none).
    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
    {
        UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
        bool bFirst = true;
        Bounds b = new Bounds();
        foreach (UIWidget w in widgets)
        {
            Vector2 size = w.relativeSize, offset = w.pivotOffset;
            float x = (offset.x + 0.5f) * size.x, y = (offset.y - 0.5f) * size.y;
            float hx = size.x * 0.5f, hy = size.y * 0.5f;
            Transform t = w.cachedTransform;
            foreach (Vector3 corner in new[] { new Vector3(x - hx, y - hy, 0f), new Vector3(x - hx, y + hy, 0f), new Vector3(x + hx, y + hy, 0f), new Vector3(x + hx, y - hy, 0f) })
            {
                Vector3 v = root.InverseTransformPoint(t.TransformPoint(corner));
                if (bFirst) { b = new Bounds(v, Vector3.zero); bFirst = false; }
                else b.Encapsulate(v);
            }
        }
        return b;
    }

    // The share of the way a spring of this strength covers in deltaTime (NGUI steps it per millisecond).
    static float SpringFactor(float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        int ms = (int)Math.Round(deltaTime * 1000f);
        return 1f - (float)Math.Pow(1f - Mathf.Clamp01(0.001f * strength), ms);
    }

    public static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        return from + (to - from) * SpringFactor(strength, deltaTime);
    }

    internal static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return from + (to - from) * SpringFactor(strength, deltaTime);
    }

    // Distance a dampened velocity travels in deltaTime; the velocity is dampened as it goes.
    public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        int ms = (int)Math.Round(deltaTime * 1000f);
        float keep = 1f - strength * 0.001f;
        float left = (float)Math.Pow(keep, ms);
        float travelled = keep == 1f ? ms : (1f - left) / (1f - keep);
        Vector3 offset = velocity * (0.06f * travelled);
        velocity = velocity * left;
        return offset;
    }

    // How far a rectangle must move to lie inside an area (or to cover it, when it is the larger).
    internal static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
    {
        Vector2 offset = Vector2.zero;
        float contentX = maxRect.x - minRect.x, contentY = maxRect.y - minRect.y;
        float areaX = maxArea.x - minArea.x, areaY = maxArea.y - minArea.y;
        if (contentX > areaX) { float diff = contentX - areaX; minArea.x -= diff; maxArea.x += diff; }
        if (contentY > areaY) { float diff = contentY - areaY; minArea.y -= diff; maxArea.y += diff; }
        if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
        if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
        if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
        if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
        return offset;
    }
}
