// Stand-in for NGUI's UIDraggablePanel (the members the game calls): drags, constrains and resets its panel's content.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
    public bool disableDragIfFits = false;

    bool mPressed;
    bool mCalculatedBounds;
    Bounds mBounds;

    UIPanel panel { get { UIPanel[] panels = GetComponents<UIPanel>(); return panels.Length > 0 ? panels[0] : null; } }

    // The content's bounds in the panel's space.
    Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
            }
            return mBounds;
        }
    }

    bool shouldMove
    {
        get
        {
            UIPanel p = panel;
            if (!disableDragIfFits || p == null) return true;
            Vector3 size = bounds.size;
            return size.x > p.clipRange.z || size.y > p.clipRange.w;
        }
    }

    public void Press(bool pressed)
    {
        if (!enabled || !gameObject.activeInHierarchy) return;
        mCalculatedBounds = false;
        if (!shouldMove) return;
        mPressed = pressed;
        if (!pressed) RestrictWithinBounds();
    }

    // Moves the content by the current touch's movement while pressed.
    public void Drag()
    {
        if (!enabled || !gameObject.activeInHierarchy || !mPressed) return;
        // The content moves by the touch's raw delta with no momentum, unlike NGUI, where a drag
        // keeps momentum after release.
        Vector2 delta = UICamera.currentTouch.delta;
        MoveRelative(new Vector3(delta.x, delta.y, 0f));
    }

    public void ResetPosition()
    {
        mCalculatedBounds = false;
        UIPanel p = panel;
        Bounds b = bounds;
        if (p == null || b.size.x == 0f || b.size.y == 0f) return;
        Vector4 clip = p.clipRange;
        float left = b.min.x + clip.z * 0.5f, top = b.max.y - clip.w * 0.5f;
        MoveRelative(new Vector3(clip.x - left, clip.y - top, 0f));
    }

    public void UpdateScrollbars(bool recalculateBounds)
    {
        // This only drops the cached bounds; NGUI also updates the panel's scrollbars here.
        if (recalculateBounds) mCalculatedBounds = false;
    }

    // Moves the content while the clip area stays where it is on screen.
    void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null)
        {
            Vector4 clip = p.clipRange;
            clip.x -= relative.x;
            clip.y -= relative.y;
            p.clipRange = clip;
        }
        mCalculatedBounds = false;
    }

    void RestrictWithinBounds()
    {
        UIPanel p = panel;
        if (p == null) return;
        Bounds b = bounds;
        Vector4 clip = p.clipRange;
        Vector2 offset = NGUIMath.ConstrainRect(b.min, b.max, new Vector2(clip.x - clip.z * 0.5f, clip.y - clip.w * 0.5f),
            new Vector2(clip.x + clip.z * 0.5f, clip.y + clip.w * 0.5f));
        // The content moves at once, whereas NGUI springs it back through SpringPanel.
        if (offset.sqrMagnitude > 0f) MoveRelative(offset);
    }
}
