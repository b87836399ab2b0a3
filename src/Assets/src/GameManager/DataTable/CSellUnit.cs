/*
 * Groups item instances that share one item ID, telling them apart by serial ID. AddItem fixes the
 * unit's ID from the first item added, while Find and RemoveItem match entries by serial ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSellUnit
{
    public CSellUnit()
    {
        m_itemList = new List<CItemData>();
    }
    ~CSellUnit()
    {
        for (int iii = 0; iii < m_itemList.Count; iii++)
        {
            m_itemList[iii] = null;
        }
        m_itemList.Clear();
        m_itemList = null;
    }
    public bool Find(ulong ulSerialID)
    {
        for (int iii = 0; iii < m_itemList.Count; iii++)
        {
            if (m_itemList[iii].m_ulSerialID == ulSerialID)
            {
                return true;
            }
        }
        return false;
    }
    public void AddItem(CItemData itemData)
    {
        // An item whose ID differs from the first entry's is dropped without notice, so every
        // stored item keeps the same ID.
        if (m_itemList.Count > 0)
        {
            if (m_itemList[0].m_iItemID == itemData.m_iItemID)
            {
                m_itemList.Add(itemData);
            }
        }
        else
        {
            m_itemList.Add(itemData);
        }

    }
    public void RemoveItem(CItemData itemData)
    {

        for (int iii = 0; iii < m_itemList.Count; iii++)
        {
            if (m_itemList[iii].m_ulSerialID == itemData.m_ulSerialID)
            {
                m_itemList.RemoveAt(iii);
                // Only the first entry with a matching serial ID is removed.
                break;
            }
        }
    }
    public int ItemID
    {
        get
        {
            if (m_itemList.Count > 0)
            {
                return m_itemList[0].m_iItemID;
            }
            // -1 stands for an empty unit that has no ID yet.
            return -1;
        }
    }
    public int Count
    {
        get
        {
            return m_itemList.Count;
        }
    }
    public List<CItemData> ItemList
    {
        get
        {
            // Hands out the live list, so changes made through it skip AddItem's ID check.
            return m_itemList;
        }
    }

    private List<CItemData> m_itemList;
}
