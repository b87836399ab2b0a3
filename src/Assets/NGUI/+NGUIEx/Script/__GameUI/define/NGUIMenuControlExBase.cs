/*
 * Base for menus with a fixed set of items. It binds to the NGUIMenuPropertyExBase on its own
 * GameObject when the control awakes, destroying itself if none is found, and answers item count
 * and item lookup from that property's array. MenuItemCount is -1 when there is no property or
 * array; IsValid outputs the item's position, found by reference, or -1.
 */
using UnityEngine;
[RequireComponent(typeof(NGUIMenuPropertyExBase))]
public class NGUIMenuControlExBase : NGUIVisibleControlExBase, NGUIExInterface.INGUIMenuControlEx
{
    public NGUIExInterface.INGUIMenuPropertyEx m_UIProperty;
    public virtual NGUIExInterface.INGUIMenuPropertyEx UIProperty{
        get { return m_UIProperty; }
        set { m_UIProperty = value; }
    }
    public int MenuItemCount
    {
        get
        {
            if (m_UIProperty != null && m_UIProperty.MenuItems != null)
            {
                return m_UIProperty.MenuItems.Length;
            }
            return -1;
        }
    }

    public virtual bool IsValid(GameObject menuItem, out int index)
    {
        index = -1;
        if (m_UIProperty == null || m_UIProperty.MenuItems == null)
        {
            return false;
        }
        if (menuItem == null)
        {
            return false;
        }
        int iIndex = 0;
        foreach (GameObject e in m_UIProperty.MenuItems)
        {
            if (e == menuItem)
            {
                index = iIndex;
                return true;
            }
            iIndex++;
        }
        return false;
    }
    protected override bool _OnControlAwake()
    {
        if (!base._OnControlAwake())
        {
            return false;
        }
        m_UIProperty = this.gameObject.GetComponent<NGUIMenuPropertyExBase>();
        if (m_UIProperty == null)
        {
            Debug.LogWarning("fail to init UIProperty, self destroy");
            Destroy(this);
            return false;
        }
        return true;
    }
}
