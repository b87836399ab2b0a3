/*
 * Builds and fills a paged grid of in-game purchase cards under a child UICardPageManager. Setting
 * CreateManager to true destroys any previous manager and creates a new one. It configures that
 * manager for six cards per page in rows of three and sizes it from the store's coin products plus
 * the shop IDs collected in m_lSpecialStoreCase. Each time the manager is about to show a page, it
 * calls _PrePageShow, which fills that page's cards from AppStore and the shop, item and name
 * tables and wires drag and buy handlers. Buy clicks either open ITapjoyAD offers or go to
 * onBuyItem.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIInGamePurchaseCardManager : MonoBehaviour
{
    /// <summary>
    /// Raised after a page's cards have been filled, so listeners can read the updated
    /// CurrentPageIndex and TotalPageCount.
    /// </summary>
    public DelegateEvent onPageRefresh;
    /// <summary>
    /// Receives the clicked card's property for every product whose ProductID is not 60013.
    /// </summary>
    public DelegateEventBuyItem onBuyItem;
    /// <summary>
    /// Raised when ITapjoyAD reports its offers finished, after a click on the 60013 card.
    /// </summary>
    public DelegateEvent onTapjoyRefresh;

    /// <summary>
    /// Parent for the created manager object; Awake falls back to this object, and _InitManager
    /// moves it to UIPosition.
    /// </summary>
    [SerializeField]
    private GameObject ManagerRoot;
    /// <summary>
    /// Current child page manager; each _CreateManager destroys its game object and replaces it.
    /// </summary>
    public UICardPageManager target;
    [SerializeField]
    private GameObject CardPrefab;
    [SerializeField]
    private UIGrid AlignmentPref;
    [SerializeField]
    private Vector3 UIPosition = Vector3.zero;
    /// <summary>
    /// Copied from the manager on every page fill and exposed read-only below.
    /// </summary>
    private int m_CurrentPageIndex;
    private int m_TotalPageCount;

    protected bool m_bManagerReady;
    /// <summary>
    /// Extra shop IDs added in _InitManager; they count toward the card total and are filled after
    /// the store products.
    /// </summary>
    private List<int> m_lSpecialStoreCase = new List<int>();

    private void Awake()
    {
        if (ManagerRoot == null)
        {
            // Without an assigned root, the manager is parented under this component's own object.
            ManagerRoot = gameObject;
        }
        m_bManagerReady = true;
    }

    void OnDestroy()
    {
		// Drops the handler and scene references before MRelease.ClearAllObjectPoint runs on this
		// component.
		onPageRefresh = null;
		onTapjoyRefresh = null;
        ManagerRoot = null;
        target = null;
        CardPrefab = null;
        AlignmentPref = null;
		MRelease.ClearAllObjectPoint(this);
    }

    private void _CreateManager()
    {
        // Destroys the previous manager's whole game object so repeated creation does not stack
        // page managers under ManagerRoot.
        if (target)
        {
            Destroy((target as MonoBehaviour).gameObject);
        }
        GameObject obj = NGUITools.AddChild(ManagerRoot);
        target = obj.AddComponent<UICardPageManager>();
        // Order matters: _InitManager sets the prefab, grid and CardPerPage before _InitPages asks
        // the manager to build pages from the card count.
        _InitManager();
        _InitPages();
    }

    private void _InitManager()
    {
        (target as MonoBehaviour).gameObject.name = "_InGamePurchaseCardManager";
        target.CardPrefabRef = CardPrefab;
        target.AlignmentPref = AlignmentPref;
        // Three cards per row and six per page give two rows per page; PageRange is the span the
        // pages occupy.
        target.AlignmentPref.maxPerLine = 3;
        target.PageRange = new Vector2(-900, 900);
        target.CardPerPage = 6;
        target.InitManager();
        ManagerRoot.transform.localPosition = UIPosition;
        int backpackID = 60013;
        // Treats m_iOpen as bit flags, and only the 2 bit has an effect. For example, 6 % 4 = 2
        // and 2 / 2 = 1, so the ID is added; 5 % 4 = 1 and 1 / 2 = 0, so it is not.
        if(CDaemon<CommonData>.Instance.m_pShopTable.m_mapEntry.ContainsKey(backpackID))
        {
            CShopEntry shopEntry = CDaemon<CommonData>.Instance.m_pShopTable.m_mapEntry[backpackID];
            int openFlag = shopEntry.m_iOpen;
	        if(openFlag/4>0)
	        {
	        }
	        openFlag%=4;
	        if(openFlag/2>0)
	        {
                m_lSpecialStoreCase.Add(backpackID);
	        }
	        openFlag%=2;
	        if(openFlag/1>0)
	        {
	        }
        }
    }

    private void _InitPages()
    {
        target.OnPrePageShow = new UICardPageManager.UICardPageManagerEvent(_PrePageShow);
        // The card count is the number of special entries plus the number of coin products. For
        // example, 1 special entry and 8 products give 9 cards to spread over pages of six.
        int count = m_lSpecialStoreCase.Count + AppStore.Instance.ProductCoinInfoList.Count;
        target.InitPages(count);
    }

    private void _PrePageShowForEditor(int index, UICardPage page, UICardPageManager manager)
    {
        // Walks AppStore.ProductList in order, skipping entries before this page's first index and
        // stopping past its last. For example, page 1 with six cards per page covers indexes 6 to
        // 11 in slots 0 to 5.
        int perPage = manager.CardPerPage;
        int elementIndexBegin = index * perPage;

        m_CurrentPageIndex = manager.CurrentPageIndex;
        m_TotalPageCount = manager.TotalPageCount;

        NGUIEventUnit euDrag = null;

        // '~' 凡是处理需要不只一个物品 perPage，需要处理列数，index角标对页数，编号从0开始，但是总数count对应实际数量，是从1开始递增的
        int indexID = 0;
        foreach (KeyValuePair<string, AppStore.Product> shopConfig in AppStore.Instance.ProductList)
        {
            if (indexID < elementIndexBegin)
            {
                ++indexID;
                continue;
            }
            if (indexID >= elementIndexBegin + perPage)
            {
                break;
            }
            // The card slot within the page is the running index modulo the page size.
            GameObject cardFrame = page.Items[indexID % perPage];
            euDrag = NGUIEventUnit.AccquireComponent(cardFrame);
            euDrag.onDrag = _OnItemDrag;
            var property = cardFrame.GetComponent<UIInGamePurchaseItemProperty>();
            if (property == null)
            {
                continue;
            }
            int shopID = 0;
            // Substring(2) drops the first two characters of the product key; the rest must parse
            // as the shop table ID, or the card is left untouched.
            if (!int.TryParse(shopConfig.Key.Substring(2), out shopID))
            {
                continue;
            }
            if (!CDaemon<CommonData>.Instance.m_pShopTable.m_mapEntry.ContainsKey(shopID))
            {
                continue;
            }
            CShopEntry shopEntry = CDaemon<CommonData>.Instance.m_pShopTable.m_mapEntry[shopID];
            if (!CDaemon<CommonData>.Instance.ItemTable.Entries.ContainsKey(shopEntry.m_iItemID))
            {
                continue;
            }
            if (!CDaemon<CommonData>.Instance.m_pItemNameTable.m_mapEntry.ContainsKey(shopEntry.m_iItemID))
            {
                continue;
            }
            property.ProductID = shopEntry.m_iID;
            property.HasQualitySprite = false;
            property.IconID = CDaemon<CommonData>.Instance.ItemTable.Entries[shopEntry.m_iItemID].Icon;
            property.ItemNameText = CDaemon<CommonData>.Instance.m_pItemNameTable.m_mapEntry[shopEntry.m_iItemID].m_sName;
            property.RegularPrice = shopEntry.m_fPrice;
            property.RegularPriceMoneyType = 4;
            property.ActualPrice = shopEntry.m_fSPPrice;
            property.ActualPriceMoneyType = 4;
            // The discounted price is shown only when the sale price differs from the regular
            // price.
            property.HasActualPrice = !(shopEntry.m_fPrice==shopEntry.m_fSPPrice);
            property.Description = shopEntry.m_iAmount;
            // Flag priority: hot wins over limited sale; otherwise no flag is shown.
            if(shopEntry.m_iHot!=0)
            {
                property.FlagID = 2;
            }
            else if(shopEntry.m_iLimiteOnSale!=0)
            {
                property.FlagID = 1;
            }
            else
            {
                property.FlagID = 0;
            }
            euDrag = NGUIEventUnit.AccquireComponent(property.BuyButton);
            // The lambda captures this card's own property, so each buy button reports its own
            // card.
            euDrag.onClick = (a, b) =>
            {
                _OnItemClickBuy(property);
            };
            ++indexID;
        }
    }

    // 因为IOS平台购买流程和安卓平台购买流程有所差异，所以在这里根据平台区分出两个不同的初始化函数，编辑器暂时用IOS平台的流程
    // 因为IOS平台购买流程不使用商店数据表而是直接和SKU相关，所以对于价格的显示需要额外的代码进行区分
    private void _PrePageShowForIOS(int index, UICardPage page, UICardPageManager manager)
    {
        // Uses the same paging as the editor version, but over ProductCoinSortedList and then
        // m_lSpecialStoreCase with one running index. For example, with 8 products a single
        // special entry takes index 8, which is slot 2 of page 1.
        int perPage = manager.CardPerPage;
        int elementIndexBegin = index * perPage;

        m_CurrentPageIndex = manager.CurrentPageIndex;
        m_TotalPageCount = manager.TotalPageCount;

        NGUIEventUnit euDrag = null;

        // '~' 凡是处理需要不只一个物品 perPage，需要处理列数，index角标对页数，编号从0开始，但是总数count对应实际数量，是从1开始递增的
        int indexID = 0;

        // remark:: 当前使用的游戏内购买流程，需要和普通购买流程的顺序显示保持统一；已经处理
        foreach (AppStore.ProductCoinInfo shopConfig in AppStore.Instance.ProductCoinSortedList)
        {
            if (indexID < elementIndexBegin)
            {
                ++indexID;
                continue;
            }
            if (indexID >= elementIndexBegin + perPage)
            {
                break;
            }
            GameObject cardFrame = page.Items[indexID % perPage];
            euDrag = NGUIEventUnit.AccquireComponent(cardFrame);
            euDrag.onDrag = _OnItemDrag;
            var property = cardFrame.GetComponent<UIInGamePurchaseItemProperty>();
            if (property == null)
            {
                continue;
            }
            int shopID = 0;
            if (!int.TryParse(shopConfig.m_KeyString.Substring(2), out shopID))
            {
                continue;
            }
            if (!CDaemon<CommonData>.Instance.m_pShopTable.m_mapEntry.ContainsKey(shopID))
            {
                continue;
            }
            CShopEntry shopEntry = CDaemon<CommonData>.Instance.m_pShopTable.m_mapEntry[shopID];
            if (!CDaemon<CommonData>.Instance.ItemTable.Entries.ContainsKey(shopEntry.m_iItemID))
            {
                continue;
            }
            if (!CDaemon<CommonData>.Instance.m_pItemNameTable.m_mapEntry.ContainsKey(shopEntry.m_iItemID))
            {
                continue;
            }
            property.ProductID = shopEntry.m_iID;
            property.HasQualitySprite = false;
            property.IconID = CDaemon<CommonData>.Instance.ItemTable.Entries[shopEntry.m_iItemID].Icon;
            property.ItemNameText = CDaemon<CommonData>.Instance.m_pItemNameTable.m_mapEntry[shopEntry.m_iItemID].m_sName;
            // Price and coin text come from the store product strings rather than the shop table,
            // and the discounted price is hidden.
            property.RegularPriceText = shopConfig.m_PriceString;
            property.RegularPriceMoneyType = 4;
            property.RegualrPriceCoinLabel = shopConfig.m_CoinString;
            property.ActualPrice = shopEntry.m_fSPPrice;
            property.ActualPriceMoneyType = 4;
            property.HasActualPrice = false;
            property.Description = shopEntry.m_iAmount;
            if(shopEntry.m_iHot!=0)
            {
                property.FlagID = 2;
            }
            else if(shopEntry.m_iLimiteOnSale!=0)
            {
                property.FlagID = 1;
            }
            else
            {
                property.FlagID = 0;
            }
            euDrag = NGUIEventUnit.AccquireComponent(property.BuyButton);
            euDrag.onClick = (a, b) =>
            {
                _OnItemClickBuy(property);
            };
            ++indexID;
        }
        // indexID continues from the loop above, so special cards take the slots after the last
        // store card.
        foreach (int backpackID in m_lSpecialStoreCase)
        {
            // remark:: 如果要给自己的挑战券添加促销的私有下限额商店流程，那么这里就需要添加一段处理函数处理流程，添加的逻辑大致上是使用自己的ShopTable策划表和自己的价格商店数据表
            if (indexID < elementIndexBegin)
            {
                ++indexID;
                continue;
            }
            if (indexID >= elementIndexBegin + perPage)
            {
                break;
            }
            // Looked up directly, because _InitManager only adds IDs that it found in the shop
            // table.
            CShopEntry shopEntry = CDaemon<CommonData>.Instance.m_pShopTable.m_mapEntry[backpackID];
            if (!CDaemon<CommonData>.Instance.ItemTable.Entries.ContainsKey(shopEntry.m_iItemID))
            {
                continue;
            }
            if (!CDaemon<CommonData>.Instance.m_pItemNameTable.m_mapEntry.ContainsKey(shopEntry.m_iItemID))
            {
                continue;
            }
            GameObject cardFrame = page.Items[indexID % perPage];
            euDrag = NGUIEventUnit.AccquireComponent(cardFrame);
            euDrag.onDrag = _OnItemDrag;
            var property = cardFrame.GetComponent<UIInGamePurchaseItemProperty>();
            if (property == null)
            {
                continue;
            }
            property.ProductID = shopEntry.m_iID;
            property.HasQualitySprite = false;
            property.IconID = CDaemon<CommonData>.Instance.ItemTable.Entries[shopEntry.m_iItemID].Icon;
            property.ItemNameText = CDaemon<CommonData>.Instance.m_pItemNameTable.m_mapEntry[shopEntry.m_iItemID].m_sName;
            // For special entries, the shop table price is shown as text with a fixed "0" coin
            // label.
            property.RegularPriceText = shopEntry.m_fPrice.ToString();
            property.RegularPriceMoneyType = 4;
            property.RegualrPriceCoinLabel = "0";
            property.ActualPrice = shopEntry.m_fSPPrice;
            property.ActualPriceMoneyType = 4;
            property.HasActualPrice = false;
            property.Description = shopEntry.m_iAmount;
            if (shopEntry.m_iHot != 0)
            {
                property.FlagID = 2;
            }
            else if (shopEntry.m_iLimiteOnSale != 0)
            {
                property.FlagID = 1;
            }
            else
            {
                property.FlagID = 0;
            }
            euDrag = NGUIEventUnit.AccquireComponent(property.BuyButton);
            euDrag.onClick = (a, b) =>
            {
                _OnItemClickBuy(property);
            };
            ++indexID;
        }
    }

    private void _PrePageShow(int index, UICardPage page, UICardPageManager manager)
    {
        // Returns before filling if the page, its items or the manager are missing; onPageRefresh
        // fires only after the fill.
        if (page == null || page.Items == null || manager == null)
        {
            return;
        }
        _PrePageShowForIOS(index, page, manager);
        if (onPageRefresh != null)
        {
            onPageRefresh.Invoke(this);
        }
    }

    private void _OnItemDrag(NGUIEventUnit sender, object parameter)
    {
        // The parameter arrives as a boxed Vector2 drag delta; forwarding it lets a drag on any
        // card scroll the pages.
        Vector2 delta = (Vector2)parameter;
        target.OnDrag(delta);
    }

    private void _OnItemClickBuy(UIInGamePurchaseItemProperty sender)
    {
		// The account ID and finish callback are set before ShowOffers, so the return reaches
		// _OnTapjoyReturn for this user.
		if(sender.ProductID == 60013)
		{
			ITapjoyAD.SetUserID(CAccount.accountID);
			ITapjoyAD.OnTapjoyADFinish = _OnTapjoyReturn;
			
			ITapjoyAD.ShowOffers();
		}
        else if (onBuyItem != null)
        {
            onBuyItem.Invoke(sender);
        }
    }
	private void _OnTapjoyReturn(ITapjoyAD sender)
	{
		if (onTapjoyRefresh != null)
		{
			onTapjoyRefresh.Invoke(this);
		}		
	}
    #region external property

    /// <summary>
    /// Gets a value indicating whether this <see cref="UIInGamePurchaseCardManager"/> manager ready.
    /// </summary>
    public bool ManagerReady
    {
        get
        {
            return m_bManagerReady;
        }
    }

    /// <summary>
    /// Sets a value indicating whether create manager.
    /// </summary>
    public bool CreateManager
    {
        // Write-only trigger: setting true rebuilds the manager, and setting false does nothing.
        set
        {
            if (value)
            {
                _CreateManager();
            }
        }
    }

    /// <summary>
    /// Returns the value copied at the last page fill, not a live read from target.
    /// </summary>
    public int CurrentPageIndex
    {
        get
        {
            return m_CurrentPageIndex;
        }
    }

    public int TotalPageCount
    {
        get
        {
            return m_TotalPageCount;
        }
    }

    #endregion

    #region embedding datatype

    public delegate void DelegateEvent(UIInGamePurchaseCardManager sender);
    public delegate void DelegateEventBuyItem(UIInGamePurchaseItemProperty sender);


    #endregion
}
