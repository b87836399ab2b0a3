/*
 * Forwards NGUI's press, click and drag messages on this GameObject to assignable callbacks. Each
 * callback gets the unit itself and the event data, which is the pressed state or the drag delta.
 * triggerClickHandler can swallow a click, and hookClickHandler runs after a delivered click.
 * AccquireComponent returns the existing unit on a GameObject or adds one.
 */
using UnityEngine;
using System;

public class NGUIEventUnit : NGUIControlExBase {
    public delegate void DelegateEvent(NGUIEventUnit sender, System.Object parameter);
    public TriggerClickHandler triggerClickHandler = null;
    public HookClickHandler hookClickHandler = null;
    public DelegateEvent onPress = null;
    public DelegateEvent onClick = null;
    public DelegateEvent onDrag = null;
    #region NGUIControlExBase
    protected override bool _OnControlDespose()
    {
        base._OnControlDespose();
        onPress = null;
        onClick = null;
        onDrag = null;
        return true;
    }

    #endregion
    #region mouse event

    void OnPress(bool isPressed)
    {
        if (enabled && onPress != null)
        {
            onPress(this, isPressed);
        }
    }

    void OnClick()
    {
        if (enabled && onClick != null)
        {
            // When triggerClickHandler returns true, onClick and hookClickHandler are both
            // skipped. Neither handler is consulted unless onClick is set.
            bool bTrigger = false;
            if (triggerClickHandler != null)
            {
                bTrigger = triggerClickHandler(this.gameObject);
            }
            if (bTrigger)
            {
                return;
            }
            onClick(this, null);
            if (hookClickHandler != null)
            {
                hookClickHandler();
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && onDrag != null)
        {
            onDrag(this, delta);
        }
    }

    #endregion

    public static NGUIEventUnit AccquireComponent(GameObject target)
    {

        if (target == null)
        {
            return null;
        }
        NGUIEventUnit component = target.GetComponent<NGUIEventUnit>();
        if (component == null)
        {
            component = target.AddComponent<NGUIEventUnit>();
        }

        return component;
    }
}
