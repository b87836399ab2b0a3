// Stand-in for NGUI's NGUITools (the members the game calls): children, activation, lookup, colliders, symbols.
using UnityEngine;

public static class NGUITools
{
    // A new empty child of parent, at the parent's origin.
    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject();
        if (parent != null) PlaceUnder(go, parent);
        return go;
    }

    // A copy of prefab made a child of parent, at the parent's origin with unit scale.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null) PlaceUnder(go, parent);
        return go;
    }

    static void PlaceUnder(GameObject go, GameObject parent)
    {
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    // Deactivating switches the object off; activating switches it on, and when every child is
    // off (as a pre-Unity-4 hierarchy leaves them) the children too, as NGUI does.
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (state) Activate(go.transform);
        else go.SetActive(false);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) return;
        foreach (Transform child in t) Activate(child);
    }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

    // The first T on the object or above it.
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T[] found = t.GetComponents<T>();
            if (found.Length > 0) return found[0];
        }
        return null;
    }

    // Gives the object a trigger box around its widgets (replacing any other collider).
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null) return null;
        Collider[] colliders = go.GetComponents<Collider>();
        BoxCollider box = colliders.Length > 0 ? colliders[0] as BoxCollider : null;
        if (box == null)
        {
            if (colliders.Length > 0) Object.Destroy(colliders[0]);
            box = go.AddComponent<BoxCollider>();
        }
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
        box.isTrigger = true;
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
        return box;
    }

    // The text without its colour symbols ([RRGGBB] and [-]).
    public static string StripSymbols(string text) { return NGUIText.StripSymbols(text); }
}
