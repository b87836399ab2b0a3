// Stand-in for NGUI's UIPanel: the clip area over its widgets, and keeping content inside it; nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    Vector4 mClipRange;

    // Centre x, y and size z, w of the clip area, in the panel's local space.
    public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
    public Transform cachedTransform { get { return transform; } }

    // The widgets this panel holds: those below it with no nearer panel.
    public BetterList<UIWidget> widgets
    {
        get
        {
            var list = new BetterList<UIWidget>();
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
                if (Find(w.transform, false) == this) list.Add(w);
            return list;
        }
    }

    // The nearest panel at or above trans; with createIfMissing, one is added to the top object when none is.
    public static UIPanel Find(Transform trans, bool createIfMissing)
    {
        Transform top = trans;
        for (Transform t = trans; t != null; t = t.parent)
        {
            UIPanel[] panels = t.GetComponents<UIPanel>();
            if (panels.Length > 0) return panels[0];
            top = t;
        }
        return createIfMissing && top != null && top != trans ? top.gameObject.AddComponent<UIPanel>() : null;
    }

    // Moves target so that the given bounds (in the panel's space) come inside the clip area; true if it moved.
    public bool ConstrainTargetToBounds(Transform target, ref Bounds targetBounds, bool immediate)
    {
        Vector2 half = new Vector2(mClipRange.z * 0.5f, mClipRange.w * 0.5f);
        Vector2 offset = NGUIMath.ConstrainRect(targetBounds.min, targetBounds.max,
            new Vector2(mClipRange.x - half.x, mClipRange.y - half.y), new Vector2(mClipRange.x + half.x, mClipRange.y + half.y));
        if (offset.sqrMagnitude == 0f) return false;
        target.localPosition += (Vector3)offset;
        targetBounds.center += (Vector3)offset;
        return true;
    }

    public bool ConstrainTargetToBounds(Transform target, bool immediate)
    {
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(cachedTransform, target);
        return ConstrainTargetToBounds(target, ref bounds, immediate);
    }
}
