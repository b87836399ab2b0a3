/*
 * Collects backpack items picked for a batch sale, shows them in a grid, keeps a running price and
 * sends the sale to the server. m_sellList groups picks into one CSellUnit per item ID, and
 * m_goSellItemList holds one grid cell per group at the same index. Adding a new ID appends a
 * cell, and emptying a group removes the cell at that index. The quality notice shows while any
 * group is GREEN or better, and OK is enabled only while a group exists. On OK every picked serial
 * ID is posted, and fpOKHandler fires only when the reply text contains the expected phrase.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CUIBackpackMultiSell : MonoBehaviour
{
    public delegate void CancelHandler();
    public delegate void OKHandler();
    public CancelHandler fpCancelHandler;
    public OKHandler fpOKHandler;
    private UILabel m_lblTitle;
    private UILabel m_lblQuality;
    private GameObject m_goScrollView;
    private Transform m_tfGrid;
    private UIGrid m_gdGrid;
    private UILabel m_lblPrice;
    private UILabel m_lblOK;
    private UIImageButton m_btnOK;
    private UIScrollBar m_vScrollbar;
    /// <summary>
    /// One group per item ID, in the order each ID was first added.
    /// </summary>
    private List<CSellUnit> m_sellList;
    private List<GameObject> m_goSellItemList;
    /// <summary>
    /// Running sum of the table prices of every picked item, adjusted by AddPrice and RemovePrice.
    /// </summary>
    private int m_iPrice;

    void Awake()
    {
        m_lblTitle = transform.Find("0Title").GetComponent<UILabel>();
        m_lblQuality = transform.Find("1Quality").GetComponent<UILabel>();
        m_goScrollView = transform.Find("2ItemList/1ScrollView").gameObject;
        m_tfGrid = transform.Find("2ItemList/1ScrollView/Grid");
        m_gdGrid = m_tfGrid.GetComponent<UIGrid>();
        m_vScrollbar = transform.Find("2ItemList/4VScrollBar").GetComponent<UIScrollBar>();
        m_lblPrice = transform.Find("3Price").GetComponent<UILabel>();
        m_lblOK = transform.Find("4OK/Text").GetComponent<UILabel>();
        m_btnOK = transform.Find("4OK").GetComponent<UIImageButton>();

        m_sellList = new List<CSellUnit>();
        m_goSellItemList = new List<GameObject>();
        m_iPrice = 0;
    }
   
    // Use this for initialization
    void Start()
    {
        m_lblTitle.text = CDaemon<CommonData>.Instance.UIContent(11016);
        m_lblQuality.text = CDaemon<CommonData>.Instance.UIContent(11017);
	    // Starts empty: no quality notice, no price text, and OK disabled until the first AddItem.
	    m_lblQuality.enabled = false;
        m_lblPrice.text = string.Empty;
        m_lblOK.text = CDaemon<CommonData>.Instance.UIContent(11020);
	    m_btnOK.isEnabled = false;
    }

    void OnDestroy()
    {
        // Destroys every grid cell that was created before dropping both lists.
        for (int i=0;i<m_sellList.Count;++i)
        {
            m_sellList[i] = null;
        }
        m_sellList.Clear();
        m_sellList = null;

        for (int i=0; i<m_goSellItemList.Count; ++i)
        {
            Destroy(m_goSellItemList[i]);
            m_goSellItemList[i] = null;
        }
        m_goSellItemList.Clear();
        m_goSellItemList = null;

        MRelease.ClearAllObjectPoint<CUIBackpackMultiSell>(this);        
    }

    /// <summary>
    /// True if any group already holds this serial ID.
    /// </summary>
    public bool Find(ulong ulSerialID)
    { 
        for(int i=0; i<m_sellList.Count; ++i)
        {
            bool b = m_sellList[i].Find(ulSerialID);
            if (b)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds one picked item. A matching ID joins its group, refreshes that cell and the price, and
    /// returns early, because the notice and OK button were already set when the group was made. A
    /// new ID opens a group, then the notice, cells, OK button and price are updated.
    /// </summary>
    public void AddItem(CItemData itemData)
    {
        if (m_sellList.Count == 0)
        { // first.
            CSellUnit sellUnit = new CSellUnit();
            sellUnit.AddItem(itemData);
            m_sellList.Add(sellUnit);
        }
        else
        {
            for (int i=0; i<m_sellList.Count; ++i)
            {
                if (m_sellList[i].ItemID == itemData.m_iItemID)
                { // same to old.
                    m_sellList[i].AddItem(itemData);
                    ShowItem(i);
                    AddPrice(itemData);
                    return;
                }
            }

            // not same to old
            CSellUnit sellUnit = new CSellUnit();
            sellUnit.AddItem(itemData);
            m_sellList.Add(sellUnit);
        }

        // Refresh show white gray ..... label.
        for (int i=0; i<m_sellList.Count; ++i)
        {
            // Compares quality by enum order; any group at GREEN or above shows the notice, and
            // only RemoveItem turns it off.
            if ((int)CDaemon<CommonData>.Instance.ItemTable.Entries[m_sellList[i].ItemID].Quality >= (int)EItemQuality.GREEN)
            {
                m_lblQuality.enabled = true;
		        break;
            }
        }
        ShowAddItem();
        m_btnOK.isEnabled = true;
        AddPrice(itemData);
    }

    /// <summary>
    /// Creates cells only for groups beyond the current cell count, so a new group gets exactly one
    /// cell appended at its own index.
    /// </summary>
    private void ShowAddItem()
    {
        if (m_goSellItemList.Count != m_sellList.Count)
        {
            for (int i=m_goSellItemList.Count; i<m_sellList.Count; ++i)
            {
                GameObject goResource = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIBackpack/UIBackpackItem");
                if (goResource)
                {
                    GameObject goItem = NGUITools.AddChild(m_tfGrid.gameObject, goResource);
                    if (goItem)
                    {
                        // Reuses the backpack cell prefab but swaps its behaviour: CUIBackpackItem
                        // is destroyed and CUIBackpackSellItem added to show the group's ID and
                        // stack count.
                        CUIBackpackItem backpackItem = goItem.GetComponent<CUIBackpackItem>();
                        Destroy(backpackItem);
                        backpackItem = null;

                        CUIBackpackSellItem sellItem = goItem.AddComponent<CUIBackpackSellItem>();
                        if (sellItem)
                        {
                            sellItem.fpDragHandler = OnSellItemDrag;
                            sellItem.ItemID = m_sellList[i].ItemID;
                            sellItem.Stack = m_sellList[i].Count;
                            sellItem.SellItemListIndex = i;
                        }
                        BoxCollider boxCollider = goItem.GetComponent<BoxCollider>();
                        if (boxCollider)
                        {
                            boxCollider.size = new Vector3(87, 87, 0);
                        }
                        m_goSellItemList.Add(goItem);
                    }
                }
            }
            m_gdGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Refreshes an existing cell after its group's count changes; an index with no cell is
    /// ignored.
    /// </summary>
    private void ShowItem(int idx)
    {
        if (idx < m_goSellItemList.Count)
        {
            CUIBackpackSellItem sellItem = m_goSellItemList[idx].GetComponent<CUIBackpackSellItem>();
            if (sellItem)
            {
                sellItem.ItemID = m_sellList[idx].ItemID;
                sellItem.Stack = m_sellList[idx].Count;
                sellItem.SellItemListIndex = idx;
            }
        }
    }

    /// <summary>
    /// Removes one picked item from its ID's group. An emptied group is removed together with the
    /// cell at the same index, keeping both lists aligned; otherwise the cell's stack is refreshed.
    /// Afterwards the notice is rechecked, OK is disabled if nothing is left, and the price is
    /// reduced. An ID with no group changes nothing.
    /// </summary>
    public void RemoveItem(CItemData itemData)
    {
        for (int i=0; i<m_sellList.Count; ++i)
        {
            if (m_sellList[i].ItemID == itemData.m_iItemID)
            {
                m_sellList[i].RemoveItem(itemData);

                if (m_sellList[i].Count == 0)
                {
                    m_sellList.RemoveAt(i);
                    ShowRemoveItem(i);
                }
                else
                {
                    ShowItem(i);
                }
                
                // Refresh show white, gray .... Label.
                bool b = false;
                for (int j=0; j<m_sellList.Count; ++j)
                {
                    if ((int)CDaemon<CommonData>.Instance.ItemTable.Entries[m_sellList[j].ItemID].Quality >= (int)EItemQuality.GREEN)
                    {
                        b = true;
                        break;
                    }
                }

                if (!b)
                {
                    m_lblQuality.enabled = false;
                }

                if (m_sellList.Count == 0)
                {
                    m_btnOK.isEnabled = false;
                }

                RemovePrice(itemData);
                return;
            }
        }
    }

    private void ShowRemoveItem(int idx)
    {
        if (idx < m_goSellItemList.Count)
        {
            GameObject goItem = m_goSellItemList[idx];
            m_goSellItemList.RemoveAt(idx);
            GameObject.DestroyImmediate(goItem);
            goItem = null;

            m_gdGrid.repositionNow = true;
        }
    }

    private void AddPrice(CItemData itemData)
    {
        m_iPrice += CDaemon<CommonData>.Instance.ItemTable.Entries[itemData.m_iItemID].Price;
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(11019), m_iPrice);
        m_lblPrice.text = sb.ToString();
        sb = null;
    }

    /// <summary>
    /// Subtracts the item's table price, and a total of zero or less clears the label. For picks
    /// priced 50 and 30, the label reads 80, then 50 after removing the 30 item, then empty after
    /// removing the other.
    /// </summary>
    private void RemovePrice(CItemData itemData)
    {
        m_iPrice -= CDaemon<CommonData>.Instance.ItemTable.Entries[itemData.m_iItemID].Price;
        if (m_iPrice > 0)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(11019), m_iPrice);
            m_lblPrice.text = sb.ToString();
            sb = null;
        }
        else
        {
            m_lblPrice.text = string.Empty;
        }
    }

    private void OnScrollUp()
    {
        try
        {
            // cellHeight cancels out, leaving 1 / childCount, so with 5 cells each press moves the
            // bar by 0.2.
            m_vScrollbar.scrollValue -= m_gdGrid.cellHeight / (m_gdGrid.cellHeight * m_gdGrid.transform.childCount);
        }
        catch
        {
        }
    }

    private void OnScrollDown()
    {
        try
        {
            m_vScrollbar.scrollValue += m_gdGrid.cellHeight / (m_gdGrid.cellHeight * m_gdGrid.transform.childCount);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Only the drag direction counts: v2.y / (v2.y * childCount) is 1 / childCount whatever the
    /// drag size. Negative y lowers the value by one cell's share and positive y raises it; zero y
    /// does nothing.
    /// </summary>
    private void OnSellItemDrag(Vector2 v2)
    {
        try
        {
            if (v2.y < 0)
            {
                m_vScrollbar.scrollValue -= v2.y / (v2.y * m_gdGrid.transform.childCount);
            }
            else if (v2.y > 0)
            {
                m_vScrollbar.scrollValue += v2.y / (v2.y * m_gdGrid.transform.childCount);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Flattens every group's items into one list of serial IDs as strings, sent as the ItemList
    /// field of a JSON body to player/_saleitem; the reply goes to OnServerRespone.
    /// </summary>
    private void OnOK()
    {
        Dictionary<string, object> dicValue = new Dictionary<string, object>();
        List<string> list = new List<string>();

        for (int i=0; i<m_sellList.Count; ++i)
        {
            List<CItemData> subList = m_sellList[i].ItemList;

            for (int j=0; j<subList.Count; ++j)
            {
                list.Add(System.Convert.ToString(subList[j].m_ulSerialID));
            }
        }

        dicValue.Add("ItemList", list);

        WebService.CWebService.RequestWithConnectUI("player/_saleitem", MiniJSON.Json.Serialize(dicValue), true, OnServerRespone);
    }

    /// <summary>
    /// The sale counts as confirmed only if the reply JSON text contains the phrase checked below;
    /// a null result or any other reply does nothing, and the panel's lists are not cleared here.
    /// </summary>
    private void OnServerRespone(WebService.CWebServiceResult result)
    {
        if (result != null)
        {
            // Fast Confirm.
            string str = result.jsonValue.ToString();
            int iFind = str.IndexOf("sale price");
            if (iFind != -1)
            {
                if (fpOKHandler != null)
                {
                    fpOKHandler();
                }
            }
        }
    }
}
