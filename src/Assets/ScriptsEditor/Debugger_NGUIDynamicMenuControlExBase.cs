/*
 * Exposes inspector toggles that act as one-shot buttons on a dynamic menu. Each frame, a set flag
 * is cleared and the matching Add, Clear or realignment request is sent to the target. The target
 * defaults to the menu on the same GameObject, and the component destroys itself when it has none.
 */
using UnityEngine;
/// <summary>
/// to debug ngui menu control
/// </summary>
public class Debugger_NGUIDynamicMenuControlExBase : NGUIControlExBase
{
    public NGUIDynamicMenuControlExBase target = null;
    public bool Debug_ToAdd = false;
    public bool Debug_ToClear = false;
    public bool Debug_ToAlign = false;
    #region MonoBehaviour
    protected override bool _OnControlAwake()
    {
        if (target == null)
        {
            target = this.gameObject.GetComponent<NGUIDynamicMenuControlExBase>();
            if (target == null)
            {
                Debug.LogWarning("fail to get NGUIDynamicMenuControlExBase, self destroy");
                Destroy(this);
                return false;
            }
        }
        return true;
    }

    void Update()
    {
        _OnControlUpdate();

      
    }
    protected override bool _OnControlUpdate()
    {
        if (target == null)
        {
            Debug.LogWarning("fail to get NGUIDynamicMenuControlExBase, self destroy");
            Destroy(this);
            return false;
        }
        // Each flag is reset before the action runs, so one tick of the toggle triggers the action
        // once.
        if (Debug_ToAdd)
        {
            Debug_ToAdd = false;
            target.Add();
        }
        if (Debug_ToClear)
        {
            Debug_ToClear = false;
            target.Clear();
        }
        if (Debug_ToAlign)
        {
            Debug_ToAlign = false;
            target.Realignment = true;
           
        }
        return true;
    }
    #endregion
}
