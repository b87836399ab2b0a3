/*
 * One category of a group. On awake it finds its UICategoryProperty, then forwards title-button
 * clicks and the menu window's item click, press and drag to its own four delegates, with itself
 * as the sender. AddNewEntry and ClearUP act on the menu window only after _RegularCheck passes.
 * UICategoryGroupControl assigns CategoryID and listens to OnCategoryItemClick, and teardown
 * clears every delegate and the property reference.
 */
using UnityEngine;

// One category of a category group: a title button over a dynamic menu window of entries.
[RequireComponent(typeof(UICategoryProperty))]
public class UICategoryControl : NGUIVisibleControlExBase
{
    // Delegate Event ///////////////////////////////////////////////////////
    public delegate void DelegateEvent(UICategoryControl sender, object parameter);
    public DelegateEvent OnCategoryTitleClick;
    public DelegateEvent OnCategoryItemClick;
    public DelegateEvent OnCategoryContentPress;
    public DelegateEvent OnCategoryContentDrag;

    // Main Variable ///////////////////////////////////////////////////////
    public UICategoryProperty m_UIProperty;

    /// <summary>
    /// Stays -1 until UICategoryGroupControl.AddCategory sets it to the category's index in the
    /// group.
    /// </summary>
    protected int m_iCategoryID = -1;
    /// <summary>
    /// Tracks only the Show and Hide calls made on this control; IsVisible returns it.
    /// </summary>
    protected bool m_bVisible = false;

    // Property //////////////////////////////////////////////////////////////////////
    public UICategoryProperty UIProperty
    {
        get { return m_UIProperty; }
    }
    public int CategoryID
    {
        get { return m_iCategoryID; }
        set { m_iCategoryID = value; }
    }
    public override bool IsVisible
    {
        get { return m_bVisible; }
    }
    protected bool _RegularCheck
    {
        get
        {
            // The property and its menu window are both required for entries; a missing title
            // button only means no title clicks.
            if (m_UIProperty == null
                || m_UIProperty.DynamicMenuWindow == null)
            {
                Debug.LogWarning("UICategoryControl: unassigned UIProperty");
                return false;
            }

            return true;
        }
    }

    // Monobehaviour Function //////////////////////////////////////////////////////
    protected override bool _OnControlAwake()
    {
        base._OnControlAwake();

        if (m_UIProperty == null)
        {
            // Used when the field was not set in the inspector; RequireComponent normally keeps
            // one on the same object.
            m_UIProperty = gameObject.GetComponent<UICategoryProperty>();
        }
        if (m_UIProperty == null)
        {
            // Without the property, no events are wired.
            return false;
        }

        if (m_UIProperty.TitleButton != null)
        {
            // Title clicks arrive through the NGUIEventUnit on the title button.
            NGUIEventUnit.AccquireComponent(m_UIProperty.TitleButton).onClick += _OnTitleClick;
        }
        if (m_UIProperty.DynamicMenuWindow != null)
        {
            m_UIProperty.DynamicMenuWindow.OnDynamicMenuWindowItemClick += _OnItemClick;
            m_UIProperty.DynamicMenuWindow.OnDynamicMenuWindowItemPress += _OnItemPress;
            m_UIProperty.DynamicMenuWindow.OnDynamicMenuWindowItemDrag += _OnItemDrag;
        }
        return true;
    }
    protected override bool _OnControlDespose()
    {
        base._OnControlDespose();

        // Clearing the delegates releases their subscribers along with the control.
        OnCategoryTitleClick = null;
        OnCategoryItemClick = null;
        OnCategoryContentPress = null;
        OnCategoryContentDrag = null;
        m_UIProperty = null;
        return true;
    }

    // Function //////////////////////////////////////////////////////
    public override void Show()
    {
        m_bVisible = true;
        base.Show();
    }
    public override void Hide()
    {
        m_bVisible = false;
        base.Hide();
    }

    // Adds an entry to the category's menu; the menu window decides the entry's type.
    public object AddNewEntry()
    {
        if (!_RegularCheck)
            return null;

        return m_UIProperty.DynamicMenuWindow.Add();
    }

    // Removes every entry of the category's menu.
    public void ClearUP()
    {
        if (!_RegularCheck)
            return;

        m_UIProperty.DynamicMenuWindow.ItemIndex = 0;
        m_UIProperty.DynamicMenuWindow.Clear();
    }

    protected void _OnTitleClick(NGUIEventUnit sender, object parameter)
    {
        if (OnCategoryTitleClick != null)
        {
            // The parameter is passed on unchanged; the group treats an int as the item's
            // parameter.
            OnCategoryTitleClick(this, parameter);
        }
    }
    protected void _OnItemClick(NGUIDynamicMenuWindowControl sender, object parameter)
    {
        if (OnCategoryItemClick != null)
        {
            OnCategoryItemClick(this, parameter);
        }
    }
    protected void _OnItemPress(NGUIDynamicMenuWindowControl sender, object parameter)
    {
        if (OnCategoryContentPress != null)
        {
            OnCategoryContentPress(this, parameter);
        }
    }
    protected void _OnItemDrag(NGUIDynamicMenuWindowControl sender, object parameter)
    {
        if (OnCategoryContentDrag != null)
        {
            OnCategoryContentDrag(this, parameter);
        }
    }
}
