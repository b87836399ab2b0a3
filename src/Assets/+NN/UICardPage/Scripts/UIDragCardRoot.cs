/*
 * Spawns drag cards as children of its own GameObject, placed at the current touch position. Awake
 * publishes the component as the static Instance and OnDestroy clears it, so the root that woke
 * most recently is the one callers reach.
 */
using UnityEngine;
[RequireComponent(typeof(UIRoot))]
public class UIDragCardRoot : IgnoreTimeScale
{
    public UIDragCard DragCardPrefab;
    static UIDragCardRoot m_Instance;

    UIRoot m_AttachedRoot;

    void Awake()
    {
        if (DragCardPrefab == null)
        {
            Debug.LogError("unassigned DragCardPrefab, self destroy");
            Destroy(this);
        }

        m_Instance = this;
    }

    void OnDestroy()
    {
        DragCardPrefab = null;
        m_Instance = null;

        MRelease.ClearAllObjectPoint(this);
    }

    public GameObject CreateDragCard()
    {
        GameObject go = NGUITools.AddChild(gameObject, DragCardPrefab.gameObject);

        // Converts screen pixels to UIRoot local units by moving the origin to the screen centre,
        // then scaling by activeHeight/Screen.height. For example, on a 1920×1080 screen with
        // activeHeight 720, a touch at (1920,1080) becomes (960,540)×0.667 = (640,360).
        Vector2 pos = UICamera.currentTouch.pos;
        Vector2 offset = Vector2.zero;
        offset.x = Screen.width / 2;
        offset.y = Screen.height / 2;
        pos -= offset;

        if (AttachedRoot != null)
        {
            float rate = (float)AttachedRoot.activeHeight / (float)Screen.height;
            pos *= rate;
        }

        go.transform.localPosition = pos;
        return go;
    }

    internal UIRoot AttachedRoot
    {
        get
        {
            // Finds the nearest UIRoot among the parents on first use and caches it.
            if (m_AttachedRoot == null)
                m_AttachedRoot = NGUITools.FindInParents<UIRoot>(gameObject);

            return m_AttachedRoot;
        }
    }

    public static UIDragCardRoot Instance
    {
        get { return m_Instance; }
    }
}
