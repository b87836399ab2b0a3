/*
 * Base for controls that can be shown and hidden. Show and Hide here just raise OnShowFinish or
 * OnHideFinish at once, so overrides can delay the finish call. IsVisible is always false unless
 * overridden.
 */
using UnityEngine;
using System;

public class NGUIVisibleControlExBase : NGUIControlExBase, NGUIExInterface.INGUIVisibleControlEx
{
    public delegate void DelegateEvent(NGUIVisibleControlExBase sender, System.Object parameter);

    public DelegateEvent OnShowFinish = null;

    public DelegateEvent OnHideFinish = null;

    #region INGUIVisibleControl
    public virtual void Show()
    {
        _ShowFinish();
    }

    public virtual void Hide()
    {
        _HideFinish();
    }
    public virtual bool IsVisible
    {
        get { return false ;}
    }
    #endregion
    protected virtual void _ShowFinish()
    {
        if (OnShowFinish != null)
        {
            OnShowFinish(this, null);
        }
    }

    protected virtual void _HideFinish()
    {
        if (OnHideFinish != null)
        {
            OnHideFinish(this, null);
        }
    }
}
