/*
 * A column of categories, each one an item of the group's dynamic menu whose prefab carries a
 * UICategoryControl. AddCategory adds a menu item, gives its category the item index as CategoryID
 * and listens to its item clicks. A click is reported upward as a Vector2 of the category's
 * current index and the item parameter. UICategories reads the categories back in menu order.
 */
using UnityEngine;

// A column of categories: each category is an item of the group's dynamic menu
// (the menu's item prefab carries a UICategoryControl).
[RequireComponent(typeof(UICategoryGroupProperty))]
public class UICategoryGroupControl : NGUIVisibleControlExBase
{
    // Delegate Event ///////////////////////////////////////////////////////
    public delegate void DelegateEvent(UICategoryGroupControl sender, object parameter);
    // parameter: Vector2(category index, item parameter of the category's menu)
    public DelegateEvent OnCategoryItemClick;

    // Main Variable ///////////////////////////////////////////////////////
    public UICategoryGroupProperty m_UIProperty;

    // Property //////////////////////////////////////////////////////////////////////
    public UICategoryGroupProperty UIProperty
    {
        get { return m_UIProperty; }
    }
    protected bool _RegularCheck
    {
        get
        {
            if (m_UIProperty == null
                || m_UIProperty.DynamicMenu == null)
            {
                Debug.LogWarning("UICategoryGroupControl: unassigned UIProperty");
                return false;
            }

            return true;
        }
    }

    // The categories in menu order.
    public UICategoryControl[] UICategories
    {
        get
        {
            if (!_RegularCheck)
                return null;

            // With no menu property or item array the result is an empty array, unlike the null
            // returned when the check fails.
            GameObject[] items = m_UIProperty.DynamicMenu.UIProperty != null ? m_UIProperty.DynamicMenu.UIProperty.MenuItems : null;
            if (items == null)
                return new UICategoryControl[0];

            UICategoryControl[] categories = new UICategoryControl[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                // An item that is null or has no UICategoryControl leaves a null at its index, so
                // indices still match the menu.
                categories[i] = items[i] != null ? items[i].GetComponent<UICategoryControl>() : null;
            }
            return categories;
        }
    }

    // Monobehaviour Function //////////////////////////////////////////////////////
    protected override bool _OnControlAwake()
    {
        base._OnControlAwake();

        if (m_UIProperty == null)
        {
            m_UIProperty = gameObject.GetComponent<UICategoryGroupProperty>();
        }

        return (m_UIProperty != null);
    }
    protected override bool _OnControlDespose()
    {
        base._OnControlDespose();

        OnCategoryItemClick = null;
        m_UIProperty = null;
        return true;
    }

    // Function //////////////////////////////////////////////////////
    // Adds a category at the end of the group; categoryIndex is its place in the group.
    public UICategoryControl AddCategory(out int categoryIndex)
    {
        categoryIndex = -1;
        if (!_RegularCheck)
            return null;

        GameObject item = m_UIProperty.DynamicMenu.Add();
        if (item == null)
            return null;

        UICategoryControl category = item.GetComponent<UICategoryControl>();
        if (category == null)
        {
            Debug.LogWarning("UICategoryGroupControl: menu item without UICategoryControl");
            // The item just added is dropped again by shrinking the menu count by one.
            m_UIProperty.DynamicMenu.ChangeMenuCountTo(m_UIProperty.DynamicMenu.MenuItemCount - 1);
            return null;
        }

        // The new item is last, so the first category gets 0; the same value becomes its
        // CategoryID.
        categoryIndex = m_UIProperty.DynamicMenu.MenuItemCount - 1;
        category.CategoryID = categoryIndex;
        category.OnCategoryItemClick += _OnCategoryItemClick;
        return category;
    }

    public void Clear()
    {
        if (!_RegularCheck)
            return;

        m_UIProperty.DynamicMenu.Clear();
    }

    // Lays the categories out again (next frames, once their sizes are known).
    public void Relignment()
    {
        if (!_RegularCheck)
            return;

        m_UIProperty.DynamicMenu.Realignment = true;
    }

    protected void _OnCategoryItemClick(UICategoryControl sender, object parameter)
    {
        if (sender == null || !_RegularCheck)
            return;

        int categoryIndex = -1;
        // The index is looked up from the menu at click time, so a sender that is no longer one of
        // its items is ignored.
        if (!m_UIProperty.DynamicMenu.IsValid(sender.gameObject, out categoryIndex))
            return;

        // A parameter that is not an int becomes -1. Example: the item with parameter 2 in
        // category 1 gives Vector2(1, 2).
        int itemParameter = (parameter is int) ? (int)parameter : -1;
        if (OnCategoryItemClick != null)
        {
            OnCategoryItemClick(this, new Vector2(categoryIndex, itemParameter));
        }
    }
}
