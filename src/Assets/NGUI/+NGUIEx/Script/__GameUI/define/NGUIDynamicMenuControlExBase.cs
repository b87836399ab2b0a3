/*
 * A menu control that creates and destroys its item GameObjects at run time from a prefab and
 * records them in the items array of the NGUIMenuPropertyExBase on the same object. Every change
 * copies the array into a list, edits the list and writes a new array back, so the property holds
 * the current set. New items are reparented under this object. After items change, setting
 * Realignment asks an NGUIAlignmentBase component here, such as the grid or table, to lay them out
 * again on a later frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(NGUIMenuPropertyExBase))]
public class NGUIDynamicMenuControlExBase : NGUIVisibleControlExBase, NGUIExInterface.INGUIMenuControlEx, NGUIExInterface.INGUIDynamicMenuControlEx
{
    public NGUIExInterface.INGUIMenuPropertyEx m_UIProperty;
    public GameObject m_ItemPrefab;
    protected bool m_bRealignment;
    #region INGUIMenuControlEx 接口
    public virtual  NGUIExInterface.INGUIMenuPropertyEx UIProperty
    {
        get { return m_UIProperty; }
        set { m_UIProperty = value; }
    }
    /// <summary>
    /// -1 means there is no property or no item array; an empty menu gives 0.
    /// </summary>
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
    /// <summary>
    /// Finds the item by reference in the property's array and outputs its position, or -1 when it
    /// is absent.
    /// </summary>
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
    #endregion
    #region INGUIDynamicMenuControlEx
    public GameObject ItemPrefab
    {
        get{ return m_ItemPrefab;}
        set { m_ItemPrefab = value; }
    }
    public virtual void Clear()
    {
        if (m_UIProperty == null)
        {
            return;
        }
        GameObject[] listItems = UIProperty.MenuItems;
        if (listItems == null)
        {
            return;
        }
        foreach (GameObject childCache in listItems)
        {
            // DestroyImmediate removes the items at once, so they are gone before any layout runs
            // in the same frame, and it also works in edit mode.
            GameObject.DestroyImmediate(childCache);
        }
        UIProperty.MenuItems = null;
    }
    public virtual GameObject Add()
    {
        if (m_UIProperty == null)
        {
            return null;
        }
        GameObject[] vecPrefab = UIProperty.MenuItems;
        List<GameObject> vecItems = new List<GameObject>();
        if (vecPrefab != null)
        {
            vecItems.AddRange(vecPrefab);
        }
        // The current ItemPrefab is instantiated; CloneToMenu does the same for a prefab the
        // caller supplies.
        GameObject item = Instantiate(ItemPrefab) as GameObject;
        NGUIControlUitilityEx.ReParent(this.gameObject, ref item);
        vecItems.Add(item); 
        UIProperty.MenuItems = vecItems.ToArray();
        return item;
    }
    public virtual GameObject CloneToMenu(GameObject prefab)
    {
        if (m_UIProperty == null)
        {
            return null;
        }
        GameObject[] vecPrefab = UIProperty.MenuItems;
        List<GameObject> vecItems = new List<GameObject>();
        if (vecPrefab != null)
        {
            vecItems.AddRange(vecPrefab);
        }
        GameObject item = Instantiate(prefab) as GameObject;
        NGUIControlUitilityEx.ReParent(this.gameObject, ref item);
        vecItems.Add(item);
        UIProperty.MenuItems = vecItems.ToArray();
        return item;
    }
    /// <summary>
    /// Grows or shrinks the menu to itemCount and returns the resulting length, or -1 when there is
    /// no property. Going from 5 to 3 keeps items 0 to 2 and destroys items 3 and 4; going from 3
    /// to 5 instantiates two new ones.
    /// </summary>
    public virtual int ChangeMenuCountTo(int itemCount)
    {
        if (m_UIProperty == null)
        {
            return -1;
        }
        GameObject[] vecPrefab = UIProperty.MenuItems;
        if (vecPrefab == null)
        {
            vecPrefab = new GameObject[0];
            UIProperty.MenuItems = vecPrefab;
        }
        if (itemCount != UIProperty.MenuItems.Length)
        {
            List<GameObject> vecItems = new List<GameObject>();
            vecItems.AddRange(vecPrefab);
            //物品数量小于当前数量时.增加
            if (vecItems.Count < itemCount) 
            {
                for (int i = vecItems.Count; i < itemCount; i++)
                {
                    GameObject item = Instantiate(ItemPrefab) as GameObject;
                    // A failed instantiation is skipped, so the returned count can be lower than
                    // the one requested.
                    if (item == null)
                    {
                        continue;
                    }
                    NGUIControlUitilityEx.ReParent(this.gameObject, ref item);
                    vecItems.Add(item);
                }
            }
            //物品数量大于当前数量时.减少
            else if (vecItems.Count > itemCount)
            {          
                List<GameObject> vecValid = new List<GameObject>();
                List<GameObject> vecInValid = new List<GameObject>();
                vecValid = vecItems.GetRange(0, itemCount);
                vecInValid = vecItems.GetRange(itemCount, vecItems.Count - itemCount);
                foreach (GameObject childCache in vecInValid)
                {
                    GameObject.DestroyImmediate(childCache);
                }
                vecItems.Clear();
                vecItems.AddRange(vecValid);
            }
            UIProperty.MenuItems = vecItems.ToArray();
        }
        return UIProperty.MenuItems.Length;
    }
    #endregion
    #region NGUIControlExBase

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
            // RequireComponent normally provides the property; if it is still missing, the control
            // removes itself and reports failure.
            Destroy(this);
            return false;
        }
        return true;
    }
    protected override bool _OnControlDespose()
    {
        base._OnControlDespose();
        // Disposing the control destroys all its items.
        this.Clear();
        return true;
    }
    #endregion
    #region MonoBehaviour
    /// <summary>
    /// Runs the alignment pass only while a realignment is requested.
    /// </summary>
    void LateUpdate()
    {
        if (m_bRealignment) 
        {
            Alignment();
        }
    }
    #endregion
    #region function
    public bool Realignment
    {
        set { m_bRealignment = value; }
    }
    /// <summary>
    /// When LateUpdate calls this with the flag set, it clears the flag and sets RepositionNow on
    /// the alignment component, which then lays out in its own update. When called directly while
    /// the flag is clear, it only sets the flag, so the request goes out on the following
    /// LateUpdate.
    /// </summary>
    protected virtual void Alignment()
    {
        //需要隔帧执行一次
        if (!m_bRealignment)
        {
            m_bRealignment = true;
            return;
        }
        m_bRealignment = false;
        NGUIAlignmentBase alignment = this.gameObject.GetComponent<NGUIAlignmentBase>();
        if (alignment == null)
        {
            return;
        }
        alignment.RepositionNow = true;
    }
    #endregion
}
