/*
 * Keeps a list of arbitrary data objects and shows a sliding window of them as cloned rows of an
 * NGUI dynamic menu, with up to ItemPerPage rows starting at ItemIndex. Show, Prev, Next and
 * scroll-bar changes all move the window through _ScrollToIndex. That method rebuilds rows only
 * when the needed row count changes, and it wires each row's click, drag and press events back to
 * this control. The vertical scroll bar is hooked on awake and unhooked on dispose; its value maps
 * to a start index, and _UpdateScrollBar maps the index back. Row clicks are re-raised with the
 * absolute data index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(NGUIDynamicMenuWindowProperty))]
public class NGUIDynamicMenuWindowControl : NGUIVisibleControlExBase
{
    // Delegate Event ///////////////////////////////////////////////////////
    public delegate void DelegateEvent(NGUIDynamicMenuWindowControl sender, object parameter);
    /// <summary>
    /// Click listeners receive the row's slot index plus ItemIndex as the parameter, while drag and
    /// press listeners receive the row event's own parameter unchanged.
    /// </summary>
    public DelegateEvent OnDynamicMenuWindowItemClick;
    public DelegateEvent OnDynamicMenuWindowItemDrag;
    public DelegateEvent OnDynamicMenuWindowItemPress;

    // Main Variable ///////////////////////////////////////////////////////
    public NGUIDynamicMenuWindowProperty m_UIProperty;

    // Window ///////////////////////////////////////////////////////
    public int m_ItemIndex = 0;
    /// <summary>
    /// A value of 0 makes _ScrollToIndex create a row for every item.
    /// </summary>
    public int m_ItemPerPage = 4;

    // data list ///////////////////////////////////////////////////////
    protected List<object> m_MenuList = new List<object>();

    // Property //////////////////////////////////////////////////////////////////////
    protected bool _RegularCheck
    {
        // Guards Clear, Show, Hide, _UpdateScrollBar and the item handlers. Prev and Next reach
        // _ScrollToIndex without this guard, so they need DynamicMenu assigned.
        get
        {
            if (m_UIProperty == null
                || m_UIProperty.DynamicMenu == null)
            {
                Debug.LogWarning("NGUIDynamicMenuPageControl: unassigned UIProperty");
                return false;
            }

            return true;
        }
    }

    public int ItemPerPage
    {
        get { return m_ItemPerPage; }
        set
        {
            m_ItemPerPage = value >= 0 ? value : 0;
        }
    }
    public int ItemIndex
    {
        get { return m_ItemIndex; }
        set
        {
            int toItemIndex = value;
            // The upper clamp keeps a full page in view and the lower clamp runs after it. For
            // example, 10 items at 4 per page turns a request of 8 into 6, and 3 items at 4 per
            // page gives -1, which becomes 0.
            toItemIndex = (toItemIndex > (ItemCount - m_ItemPerPage)) ? (ItemCount - m_ItemPerPage) : toItemIndex;
            toItemIndex = (toItemIndex < 0 ? 0 : toItemIndex);

            m_ItemIndex = toItemIndex;
        }
    }
    public int ItemCount
    {
        get { return m_MenuList.Count; }
    }

    // Monobehaviour Function //////////////////////////////////////////////////////
    protected override bool _OnControlAwake()
    {
        base._OnControlAwake();

        if (m_UIProperty == null)
        {
            // Falls back to the sibling component that RequireComponent guarantees on this
            // GameObject.
            m_UIProperty = gameObject.GetComponent<NGUIDynamicMenuWindowProperty>();
        }

        if (m_UIProperty != null)
        {
            if (m_UIProperty.VerticalScrollBar != null)
            {
                m_UIProperty.VerticalScrollBar.onChange += _onScrollBarChange;
            }
        }

        // Reports failure only when no property component could be found.
        return (m_UIProperty != null);
    }
    protected override bool _OnControlDespose()
    {
        base._OnControlDespose();

        if (m_UIProperty != null)
        {
            if (m_UIProperty.VerticalScrollBar != null)
            {
                m_UIProperty.VerticalScrollBar.onChange -= _onScrollBarChange;
            }
        }

        return true;
    }

    // Function //////////////////////////////////////////////////////
    public virtual object Add()
    {
        return null;
    }
    /// <summary>
    /// Null is ignored and returns null. Adding creates no rows; a later Show or scroll creates
    /// them when the needed row count changes.
    /// </summary>
    public virtual object AddIn(object data)
    {
        if (null == data)
            return null;

        m_MenuList.Add(data);

        return data;
    }

    public virtual void Clear()
    {
        if (!_RegularCheck)
            return;

        m_MenuList.Clear();
        m_UIProperty.DynamicMenu.Clear();
    }

    public override void Show()
    {
        if (!_RegularCheck)
            return;

        _ScrollToIndex(ItemIndex);
        _UpdateScrollBar();
    }
    public override void Hide()
    {
        if (!_RegularCheck)
            return;

        // Only the rows are removed; the data and ItemIndex stay, so Show rebuilds from the same
        // position.
        m_UIProperty.DynamicMenu.Clear();
    }

    public virtual void Prev()
    {
        _ScrollToIndex(ItemIndex - 1);
    }
    public virtual void Next()
    {
        _ScrollToIndex(ItemIndex + 1);
    }

    protected virtual void _ScrollToIndex(int toIndex)
    {
        ItemIndex = toIndex;

        // The row count is the number of items from the start index to the end, capped at one
        // page. For example, 10 items at index 6 with 4 per page gives 4 rows.
        int menuItemCount = m_MenuList.Count - m_ItemIndex;
        if (m_ItemPerPage > 0)
        {
            if (menuItemCount < 0)
            {
                return;
            }
            else
            {
                if (menuItemCount > m_ItemPerPage)
                {
                    menuItemCount = m_ItemPerPage;
                }
            }
        }
        else
        {
            menuItemCount = m_MenuList.Count;
        }

        // When the count already matches, the existing rows and their event handlers are reused as
        // they are.
        if (m_UIProperty.DynamicMenu.MenuItemCount != menuItemCount)
        {
            m_UIProperty.DynamicMenu.Clear();

            for (int i = 0; i < menuItemCount; i++)
            {
                GameObject cloned = m_UIProperty.DynamicMenu.Add();
                if (cloned == null)
                {
                    continue;
                }

                // A row without an event unit still counts as a menu row but raises no events.
                NGUIEventUnit eventUnit = NGUIEventUnit.AccquireComponent(cloned);
                if (eventUnit == null)
                {
                    continue;
                }

                eventUnit.onClick += OnItemClick;
                eventUnit.onDrag += OnItemDrag;
                eventUnit.onPress += OnItemPress;
            }

            // Asks the menu to lay out the newly added rows.
            m_UIProperty.DynamicMenu.Realignment = true;
        }
    }

    protected virtual void _onScrollBarChange(UIScrollBar sb)
    {
        if (sb == null)
        {
            return;
        }

        float ratio = sb.scrollValue;

        // pageCount is the number of possible start indices. For example, 10 items at 4 per page
        // gives 7, so a ratio of 0.5 yields index 3. A ratio of 1.0 yields 7, which the ItemIndex
        // setter clamps to 6.
        int pageCount = (ItemCount - m_ItemPerPage) + 1;        
        if( 0 >= pageCount)
        {
            pageCount = 1;
        }

        int targetIndex = (int)(ratio * pageCount);
        if( targetIndex != ItemIndex)
        {
            _ScrollToIndex(targetIndex);
        }
    }
    protected virtual void _UpdateScrollBar()
    {
        if (!_RegularCheck)
            return;

        if (m_UIProperty.VerticalScrollBar != null)
        {
            int pageCount = (ItemCount - m_ItemPerPage) + 1;
            if (0 >= pageCount)
            {
                pageCount = 1;
            }        
            
            // In the same example the bar size is 1/7, and index 6 sets the value to 6/7.
            m_UIProperty.VerticalScrollBar.barSize = 1.0f / pageCount;
            m_UIProperty.VerticalScrollBar.scrollValue = ItemCount > 0 ? (float)ItemIndex / pageCount : 0.0f;
        }
    }

    protected virtual void OnItemClick(NGUIEventUnit sender, object parameter)
    {
        if (!_RegularCheck)
            return;

        if (sender == null)
            return;

        int eventIndex = -1;
        if (!m_UIProperty.DynamicMenu.IsValid(sender.gameObject, out eventIndex))
        {
            return;
        }

        // The slot index within the visible rows is offset by the window start, so slot 1 at
        // ItemIndex 5 reports item 6.
        int realItemIndex = eventIndex + m_ItemIndex;

        if (OnDynamicMenuWindowItemClick != null)
        {
            OnDynamicMenuWindowItemClick(this, realItemIndex);
        }
    }
    protected virtual void OnItemDrag(NGUIEventUnit sender, object parameter)
    {
        if (!_RegularCheck)
            return;

        if (sender == null)
            return;

        if (OnDynamicMenuWindowItemDrag != null)
        {
            OnDynamicMenuWindowItemDrag(this, parameter);
        }
    }
    protected virtual void OnItemPress(NGUIEventUnit sender, object parameter)
    {
        if (!_RegularCheck)
            return;

        if (sender == null)
            return;

        if (OnDynamicMenuWindowItemPress != null)
        {
            OnDynamicMenuWindowItemPress(this, parameter);
        }
    }
}
