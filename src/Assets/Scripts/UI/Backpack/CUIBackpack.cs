/*
 * Runs the backpack window as a Unity MonoBehaviour: it loads the main player's item bag through a
 * chain of asynchronous callbacks, turns it into a list of CItemData padded with placeholder slots
 * up to the bag capacity, sorts that list and feeds it to a CUIPageScroll. Loading runs Start,
 * UpdateBackpack, LoadNewItemSerialID, OnNewItemSerialIDLoaded, LoadItemBag and OnItemBagLoaded in
 * that order, and only then is the scale tween enabled. Clicking a slot either opens a detail
 * panel that leads to use or sell requests to the web service, or, while m_mode is MultiSell,
 * toggles the slot's selection in a separate panel. Dialog results come back through method names
 * passed as strings, and successful use, sell or multi-sell reloads the bag through
 * OnExtendItemBagLoaded and refreshes the HUD through OnPlayerUpdate. The class also serves the
 * new-player guide, blocking input with a full-screen collider and pointing an arrow at the
 * components the guide wants clicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Registers itself as the main player's UIBackpack while loading and clears that link in
/// OnDestroy; the INewGuideListener methods near the end are what the guide calls on it.
/// </summary>
public class CUIBackpack : MonoBehaviour, INewGuideListener
{
    #region Constants

    /// <summary>
    /// Shared depth for both full-screen blockers; guide targets are moved to one unit less (-11),
    /// and the sell dialog is placed one unit less than the window's own z plus this value.
    /// </summary>
    private const int ModalColliderZOrder = -10;

    #endregion

    #region Public Fields

    public CUIMainPlayerHUD MainPlayerHUD;

    /// <summary>
    /// Called once from OnCloseTweeningEnd just before the window instance is destroyed; it may
    /// stay null.
    /// </summary>
    public delegate void CloseEventHandler();
    public CloseEventHandler closeEventHandler;

    #endregion

    #region Event Handling Functions

    private void Awake()
    {
        // The open tween is kept off here and only enabled by OnItemBagLoaded, so the window grows
        // open once its list has been built.
        m_tweenScale = gameObject.GetComponent<TweenScale>();
        m_tweenScale.enabled = false;

        // These paths are child names inside the window prefab; if a child is renamed, Find
        // returns null and the GetComponent call throws.
        m_lblOrderButton = gameObject.transform.Find("3Order/1Button/Text").GetComponent<UILabel>();
        m_lblOrderText = gameObject.transform.Find("3Order/0Text/Text").GetComponent<UILabel>();
        m_pageScroll = gameObject.transform.Find("4CardList/3PageScrollView/UIPageScroll").GetComponent<CUIPageScroll>();
        // The page scroll calls back into this class for slot clicks, for each slot it shows, for
        // page changes and for sizing its drag collider.
        m_pageScroll.fpBackpackItemClickHandler = OnCardItemClick;
        m_pageScroll.fpShowBackpackItemHandler = OnShowBackpackItem;
        m_pageScroll.fpChangePageHandler = OnPageScrollChangePage;
        m_pageScroll.fpCreateDragCollider = OnPageScrollCreateDragCollider;
        m_btnExtend = gameObject.transform.Find("4CardList/5Extend").GetComponent<UIImageButton>();
        m_lblExtend = gameObject.transform.Find("4CardList/5Extend/Text").GetComponent<UILabel>();
        m_lblMultiSell = gameObject.transform.Find("4CardList/6MultiSell/Text").GetComponent<UILabel>();
        m_tfFunction = gameObject.transform.Find("5Right/1Function");
        m_lblSpace = gameObject.transform.Find("6Space").GetComponent<UILabel>();

        m_goDetailItem = null;
        m_goMultiSell = null;
        m_uiMultiSell = null;
        m_backpackList = new List<CItemData>();
        // The first sort is by level and the window starts outside multi-sell mode; OnOrder and
        // OnMultiSell change these later.
        m_sortMethod = SortMethod.Level;
        m_mode = FunctionMode.None;
    }

    /// <summary>
    /// Stores the object that OnCloseTweeningEnd destroys; if Init is never called, m_instance
    /// stays null and the close animation finishes without destroying anything or raising
    /// closeEventHandler.
    /// </summary>
    public void Init(GameObject parent, GameObject instance)
    {
        m_parent = parent;
        m_instance = instance;
    }

    private void Start()
    {
        // Starts almost invisible so the scale tween, once OnItemBagLoaded enables it, grows the
        // window from this size.
        gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);

        m_lblOrderButton.text = CDaemon<CommonData>.Instance.UIContent(11001);
        m_lblExtend.text = CDaemon<CommonData>.Instance.UIContent(11006);
        m_lblMultiSell.text = CDaemon<CommonData>.Instance.UIContent(11007);

        // The MaxItemBag setting must hold four comma-separated integers, brackets allowed, read
        // in order as initial size, maximum size, extend step and extend cost; for example
        // "[20,100,5,50]" gives 20, 100, 5 and 50. With fewer than four fields IndexOf returns -1
        // and Substring throws, and a non-numeric field makes int.Parse throw.
        System.Text.StringBuilder content = new System.Text.StringBuilder(CDaemon<CommonData>.Instance.GetSetting("MaxItemCapacity"));
        content.Replace("[", string.Empty);
        content.Replace("]", string.Empty);
        string s = content.ToString();
        int index = s.IndexOf(",");
        m_iInitSize = int.Parse(s.Substring(0, index));
        // Each Remove drops the field just parsed and its comma, so the next IndexOf finds the
        // following separator.
        content.Remove(0, index + 1);
        s = content.ToString();
        index = s.IndexOf(",");
        m_iMaxSize = int.Parse(s.Substring(0, index));
        content.Remove(0, index + 1);
        s = content.ToString();
        index = s.IndexOf(",");
        m_iExtendSize = int.Parse(s.Substring(0, index));
        content.Remove(0, index + 1);
        s = content.ToString();
        // The last field has no trailing comma, so the whole remainder is parsed.
        m_iExtendMoney = int.Parse(s);
        content = null;

        UpdateBackpack();
    }

    /// <summary>
    /// Starts the loading chain; the new-item serial ID has to be loaded before the bag, because
    /// LoadBackpack compares every serial against it to set the new flags.
    /// </summary>
    private void UpdateBackpack()
    {
        CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
        mainPlayer.UIBackpack = this;
        mainPlayer.LoadNewItemSerialID(OnNewItemSerialIDLoaded);
    }

    /// <summary>
    /// Sorts m_backpackList in place and sets the order label to match; SortMethod.End matches no
    /// branch and changes nothing, and OnOrder never passes it.
    /// </summary>
    private void Sort(SortMethod sort)
    {
        if (sort == SortMethod.Level)
        {
            SortLevel();
            m_lblOrderText.text = CDaemon<CommonData>.Instance.UIContent(11002);
        }
        else if (sort == SortMethod.New)
        {
            SortNew();
            m_lblOrderText.text = CDaemon<CommonData>.Instance.UIContent(11003);
        }
        else if (sort == SortMethod.Category)
        {
            SortCategory();
            m_lblOrderText.text = CDaemon<CommonData>.Instance.UIContent(11004);
        }
    }

    /// <summary>
    /// Insertion sort by ascending UseLevel, then ascending item ID, with slots whose ID is below 1
    /// appended at the end in their original order. Example: A (id 5, level 3), B (id 7, level 1),
    /// C (id 2, level 3) and an empty slot D give [A], then B goes before A because 3 &gt; 1, then
    /// C passes B and goes before A because the levels tie and 5 &gt; 2, ending as [B, C, A, D].
    /// </summary>
    private void SortLevel()
    {
        List<CItemData> tempList = new List<CItemData>();
        List<CItemData> params_list = new List<CItemData>();

        // sort by level.
        for (int i = 0; i < m_backpackList.Count; ++i)
        {
            CItemData data = m_backpackList[i];

            // Slots with an ID below 1 are never looked up in ItemTable; they are collected
            // separately and kept after every real item.
            if (data.m_iItemID < 1)
            {
                params_list.Add(data); continue;
            }

            if (tempList.Count == 0) { tempList.Add(data); continue; }

            bool iserted = false;

            for (int t = 0; t < tempList.Count; ++t)
            {
                int tempLevel = CDaemon<CommonData>.Instance.ItemTable.Entries[tempList[t].m_iItemID].UseLevel;
                int itemLevel = CDaemon<CommonData>.Instance.ItemTable.Entries[data.m_iItemID].UseLevel;

                // Insertion needs a strictly greater key, so an entry whose level and ID both
                // equal an existing one is placed after it and input order among equals is kept.
                if (tempLevel > itemLevel)
                {
                    tempList.Insert(t, data);
                    iserted = true;
                    break;
                }
                else if (tempLevel == itemLevel)
                {
                    if (tempList[t].m_iItemID > data.m_iItemID)
                    {
                        tempList.Insert(t, data);
                        iserted = true;
                        break;
                    }
                }
            }

            // No larger key was found, so the item belongs at the end of the sorted part.
            if (!iserted) { tempList.Add(data); }
        }

        for (int h=0; h<params_list.Count; h++){
            tempList.Add(params_list[h]);
        }

        // update the Items.
        int c = m_backpackList.Count;
        m_backpackList.Clear();

        for (int i = 0; i < c; ++i)
        {
            m_backpackList.Add(tempList[i]);
        }

        tempList.Clear();
        tempList = null;
        params_list.Clear();
        params_list = null;
    }

    /// <summary>
    /// Insertion sort by descending serial ID, so the most recently obtained items come first;
    /// empty slots again go last in input order. Example: serials 4, 9, 6 give [4], then [9, 4]
    /// because 4 &lt; 9, then 6 passes 9 and goes before 4, ending as [9, 6, 4].
    /// </summary>
    private void SortNew()
    {
        List<CItemData> tempList = new List<CItemData>();
        List<CItemData> params_list = new List<CItemData>();

        for (int i = 0; i < m_backpackList.Count; ++i)
        {
            CItemData data = m_backpackList[i];

            if (data.m_iItemID < 1)
            {
                params_list.Add(data); continue;
            }

            if (tempList.Count == 0) { tempList.Add(data); continue; }

            bool iserted = false;

            for (int t = 0; t < tempList.Count; ++t)
            {
                // Strict less-than means an equal serial is placed after the existing entry rather
                // than before it.
                if (tempList[t].m_ulSerialID < data.m_ulSerialID) 
                {
                    tempList.Insert(t, data);
                    iserted = true;
                    break;
                }
            }

            if (!iserted) { tempList.Add(data); }
        }

        for (int h=0; h<params_list.Count; h++){
            tempList.Add(params_list[h]);
        }

        int c = m_backpackList.Count;
        m_backpackList.Clear();

        for (int i = 0; i < c; ++i)
        {
            m_backpackList.Add(tempList[i]);
        }

        tempList.Clear();
        tempList = null;
        params_list.Clear();
        params_list = null;
    }

    /// <summary>
    /// Same insertion sort as SortLevel, keyed on the EItemCategory value (ascending by its
    /// underlying number) and then on ascending item ID, with empty slots last.
    /// </summary>
    private void SortCategory()
    {
        List<CItemData> tempList = new List<CItemData>();
        List<CItemData> params_list = new List<CItemData>();

        // sort by category.
        for (int i = 0; i < m_backpackList.Count; ++i)
        {
            CItemData data = m_backpackList[i];

            if (data.m_iItemID < 1)
            {
                params_list.Add(data); continue;
            }

            if (tempList.Count == 0) { tempList.Add(data); continue; }

            bool iserted = false;

            for (int t = 0; t < tempList.Count; ++t)
            {
                EItemCategory tempCategory = CDaemon<CommonData>.Instance.ItemTable.Entries[tempList[t].m_iItemID].Category;
                EItemCategory itemCategory = CDaemon<CommonData>.Instance.ItemTable.Entries[data.m_iItemID].Category;
                if (tempCategory > itemCategory)
                {
                    tempList.Insert(t, data);
                    iserted = true;
                    break;
                }
                else if (tempCategory == itemCategory)
                {
                    if (tempList[t].m_iItemID > data.m_iItemID)
                    {
                        tempList.Insert(t, data);
                        iserted = true;
                        break;
                    }
                }
            }

            if (!iserted) { tempList.Add(data); }
        }

        for (int h=0; h<params_list.Count; h++){
            tempList.Add(params_list[h]);
        }

        // update the Items.
        int c = m_backpackList.Count;
        m_backpackList.Clear();

        for (int i = 0; i < c; ++i)
        {
            m_backpackList.Add(tempList[i]);
        }

        tempList.Clear();
        tempList = null;
        params_list.Clear();
        params_list = null;
    }

    #endregion

    #region Message Box

    /// <summary>
    /// Opens the shared message box as a child of this window; the result is delivered to this
    /// gameObject under the method name in callWhenResult. If the window or its CUIMessageBox
    /// component is missing, nothing is shown and no result ever arrives.
    /// </summary>
    private void ShowMessageBox(string message, int buttonKind, string callWhenResult)
    {
        GameObject messageBox = CDaemon<CUITool>.Instance.OpenWindow(
            "ScenePageData/UICommon/UIMessageBox", gameObject,
            CUITool.WindowType.WT_MESSAGEBOX,
            Vector2.zero,
            Vector3.one);

        if (messageBox != null)
        {
            CUIMessageBox uiMsgBox = messageBox.GetComponent<CUIMessageBox>();
            if (uiMsgBox != null)
            {
                uiMsgBox.Init(gameObject, messageBox, buttonKind);
                uiMsgBox.ResultEventReceiver = gameObject;
                uiMsgBox.CallWhenResult = callWhenResult;
                uiMsgBox.Message = message;
            }
        }
    }

    /// <summary>
    /// Same as the first overload but hands objData to the box; it comes back as
    /// ResultPacket.m_objData, which is how OnUseItemResult gets the chosen item.
    /// </summary>
    private void ShowMessageBox(string message, int buttonKind, object objData, string callWhenResult)
    {
        GameObject messageBox = CDaemon<CUITool>.Instance.OpenWindow(
            "ScenePageData/UICommon/UIMessageBox", gameObject,
            CUITool.WindowType.WT_MESSAGEBOX,
            Vector2.zero,
            Vector3.one);

        if (messageBox != null)
        {
            CUIMessageBox uiMsgBox = messageBox.GetComponent<CUIMessageBox>();
            if (uiMsgBox != null)
            {
                uiMsgBox.Init(gameObject, messageBox, buttonKind, objData);
                uiMsgBox.ResultEventReceiver = gameObject;
                uiMsgBox.CallWhenResult = callWhenResult;
                uiMsgBox.Message = message;
            }
        }
    }

    /// <summary>
    /// Variant with caller-supplied button texts; OnItemUse uses it to label the buttons of the
    /// bag-full prompt.
    /// </summary>
    private void ShowMessageBox(string message, string sOK, string sCancel, int buttonKind, string callWhenResult)
    {
        GameObject messageBox = CDaemon<CUITool>.Instance.OpenWindow(
            "ScenePageData/UICommon/UIMessageBox", gameObject,
            CUITool.WindowType.WT_MESSAGEBOX,
            Vector2.zero,
            Vector3.one);

        if (messageBox != null)
        {
            CUIMessageBox uiMsgBox = messageBox.GetComponent<CUIMessageBox>();
            if (uiMsgBox != null)
            {
                uiMsgBox.Init(gameObject, messageBox, sOK, sCancel, buttonKind, null);
                uiMsgBox.ResultEventReceiver = gameObject;
                uiMsgBox.CallWhenResult = callWhenResult;
                uiMsgBox.Message = message;
            }
        }
    }

    #endregion

    #region Logical Functions

    /// <summary>
    /// Rebuilds the slot list from mainPlayer.m_ItemBag, pads it with empty entries up to
    /// MaxItemBag, sorts it with the current method, refills the page scroll and updates the
    /// capacity label. Both the list and the page scroll are cleared first, so calling it again
    /// after a reload does not duplicate slots.
    /// </summary>
    private void LoadBackpack(CMainPlayer mainPlayer)
    {
        m_backpackList.Clear();
        m_pageScroll.Clear();

        foreach (KeyValuePair<ulong, CItem> col in mainPlayer.m_ItemBag)
        {
            CItemData itemData = new CItemData();
            itemData.m_ulSerialID = col.Value.serialID;
            itemData.m_iItemID = col.Value.itemID;
            itemData.m_iAmount = col.Value.amount;
            itemData.m_iNowType = col.Value.nowType;
            // An item counts as new when its serial is above the stored watermark; this must be
            // decided before the loop below raises that watermark.
            if (itemData.m_ulSerialID > mainPlayer.NewItemSerialID)
            {
                itemData.m_bNew = true;
            }
            else
            {
                itemData.m_bNew = false;
            }
            m_backpackList.Add(itemData);
        }

        // Placeholder entries fill the free capacity: a bag of 37 items with a maximum of 40 adds
        // 3, giving 40 slots. An over-full bag gets no placeholders and shows only its real items.
        if (mainPlayer.m_ItemBag.Count < mainPlayer.MaxItemBag)
        {
            int length = (int)(mainPlayer.MaxItemBag) - mainPlayer.m_ItemBag.Count;
            for (int i = 0; i < length; ++i)
            {
                CItemData itemData = new CItemData();
                m_backpackList.Add(itemData);
            }
        }

        // Sorting happens before the slots are added, so the page scroll receives them already in
        // display order.
        Sort(m_sortMethod);

        for (int i = 0; i < m_backpackList.Count; ++i)
        {
            // Raises the stored watermark to the highest serial shown, so these items are no
            // longer flagged new the next time the list is built; OnDestroy repeats this step.
            if (m_backpackList[i].m_ulSerialID > mainPlayer.NewItemSerialID)
            {
                mainPlayer.NewItemSerialID = m_backpackList[i].m_ulSerialID;
            }
            m_pageScroll.AddItem(m_backpackList[i]);
        }

        System.Text.StringBuilder s = new System.Text.StringBuilder();
        // The capacity text receives three format arguments: a prefix, the item count and the
        // maximum; when the bag holds more than its maximum, the prefix is the NGUI colour tag
        // "[ff0000]" instead of an empty string.
        if (mainPlayer.m_ItemBag.Count <= mainPlayer.MaxItemBag)
        {
            s.AppendFormat(CDaemon<CommonData>.Instance.UIContent(11005), string.Empty, mainPlayer.m_ItemBag.Count, mainPlayer.MaxItemBag);
        }
        else
        {
            s.AppendFormat(CDaemon<CommonData>.Instance.UIContent(11005), "[ff0000]", mainPlayer.m_ItemBag.Count, mainPlayer.MaxItemBag);
        }
        m_lblSpace.text = s.ToString();
        s = null;
    }

    /// <summary>
    /// Runs after the new-item serial ID has loaded; the player must be a CMainPlayer or the cast
    /// throws. The connect indicator is created only if none is held and is removed in
    /// OnItemBagLoaded.
    /// </summary>
    private void OnNewItemSerialIDLoaded(CPlayer player)
    {
        CMainPlayer mainPlayer = (CMainPlayer)player;
        if (m_uiConnectObj == null)
        {
            m_uiConnectObj = CDaemon<GameApp>.Instance.UIConnect();
        }
        mainPlayer.LoadItemBag(OnItemBagLoaded);
    }

    /// <summary>
    /// End of the opening chain: builds the list, removes the connect indicator and enables the
    /// tween that grows the window open.
    /// </summary>
    private void OnItemBagLoaded(CPlayer player)
    {
        CMainPlayer mainPlayer = (CMainPlayer)player;
        LoadBackpack(mainPlayer);

        if (m_uiConnectObj != null)
        {
            DestroyImmediate(m_uiConnectObj);
            m_uiConnectObj = null;
        }

        m_tweenScale.enabled = true;
    }

    /// <summary>
    /// Reload callback used after extending, using, selling or multi-selling; unlike the first load
    /// it calls InitPagesToCurrentPage on the existing page scroll instead of creating its manager.
    /// </summary>
    private void OnExtendItemBagLoaded(CPlayer player)
    {
        CMainPlayer mainPlayer = (CMainPlayer)player;
        LoadBackpack(mainPlayer);
        m_pageScroll.InitPagesToCurrentPage();
    }

    /// <summary>
    /// Builds the page scroll's manager, starting at the page index saved on the main player when
    /// there is one, and registers with the new-player guide; OnDestroy removes that registration.
    /// </summary>
    private void OnStartTweeningEnd()
    {
        CDaemon<GameApp>.Instance.CreateScrollText(gameObject, new Vector3(127.0f, 270.0f, 0.0f), 1000);
        CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (mainPlayer != null)
        {
            m_pageScroll.CreateManager(mainPlayer.m_iBackpackPageIndex);
        }
        else
        {
            m_pageScroll.CreateManager();
        }

        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
        }
    }

    /// <summary>
    /// Sets the x/y centre and size of the drag area and keeps whatever z the collider already had.
    /// </summary>
    private void OnPageScrollCreateDragCollider(BoxCollider bc)
    {
        bc.center = new Vector3(170.0f, -126.5001f, bc.center.z);
        bc.size = new Vector3(418.0f, 331.0001f, bc.size.z);
    }

    private void OnPrevItemPage()
    {
        m_pageScroll.PrevPage();
    }

    private void OnNextItemPage()
    {
        m_pageScroll.NextPage();
    }

    /// <summary>
    /// Slot click handler. Outside multi-sell mode a real item opens or refills the detail panel
    /// and an empty slot closes it; in multi-sell mode the click toggles the item in the multi-sell
    /// panel.
    /// </summary>
    private void OnCardItemClick(GameObject sender)
    {
        CUIBackpackItem backpackItem = sender.GetComponent<CUIBackpackItem>();
        if (backpackItem != null)
        {
            if (m_mode == FunctionMode.None)
            {
                if (backpackItem.ItemID > 0)
                {
                    if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                    {
                        if ( m_goArrowSFX != null )
                        {
                            // While the guide has an arrow up, clicking any real item ends that
                            // step: the arrow's parent collider is moved back to z -0.75 from the
                            // -11 ForceClick gave it, then the arrow and the full-screen blocker
                            // are destroyed.
                            BoxCollider bc = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
                            bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);
                            DestroyImmediate(m_goArrowSFX);
                            m_goArrowSFX = null;
                            DestroyForceClickModalCollider();
                        }
                    }

                    // The detail panel is created once and reused; later clicks only overwrite its
                    // fields.
                    if (m_goDetailItem == null)
                    {
                        GameObject prefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIItem/UIDetailItem");
                        if (prefab != null)
                        {
                            m_goDetailItem = NGUITools.AddChild(m_tfFunction.gameObject, prefab);
                            if (m_goDetailItem != null)
                            {
                                m_goDetailItem.transform.localPosition = new Vector3(0.0f, 40.0f, -1.0f);
                                m_goDetailItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                            }
                        }
                    }

                    if (m_goDetailItem != null)
                    {
                        CUIBackpackDetailItem detailItem = m_goDetailItem.GetComponent<CUIBackpackDetailItem>();
                        if (detailItem != null)
                        {
                            detailItem.SerialID = backpackItem.SerialID;
                            detailItem.ItemID = backpackItem.ItemID;
                            detailItem.Amount = backpackItem.Amount;
                            detailItem.NowType = backpackItem.NowType;
                            // The panel's use and sell buttons call back into OnItemUse and
                            // OnSellItem with the item shown.
                            detailItem.useEventHandler = OnItemUse;
                            detailItem.sellEventHandler = OnSellItem;
                        }
                    }
                }
                else
                {
                    // Clicking an empty slot closes the detail panel.
                    if (m_goDetailItem != null)
                    {
                        Destroy(m_goDetailItem);
                        m_goDetailItem = null;
                    }
                }
            }
            else if (m_mode == FunctionMode.MultiSell)
            {
                // A second click on an already selected item removes it from the multi-sell list
                // and clears its highlight.
                if (m_uiMultiSell.Find(backpackItem.ItemData.m_ulSerialID))
                {
                    m_uiMultiSell.RemoveItem(backpackItem.ItemData);
                    backpackItem.Select = false;
                }
                else
                {
                    // Slots with ID -1, items the table marks as not sellable, and gift or
                    // lucky-bag items are refused without any message.
                    if (backpackItem.ItemData.m_iItemID == -1 || !CDaemon<CommonData>.Instance.ItemTable.Entries[backpackItem.ItemData.m_iItemID].IsCanSale ||
                        CDaemon<CommonData>.Instance.ItemTable.Entries[backpackItem.ItemData.m_iItemID].Category == (EItemCategory.GIFT) ||
                        CDaemon<CommonData>.Instance.ItemTable.Entries[backpackItem.ItemData.m_iItemID].Category == EItemCategory.LUCKY_BAG)
                    {
                        return;
                    }

                    m_uiMultiSell.AddItem(backpackItem.ItemData);
                    backpackItem.Select = true;
                }
            }
        }
    }

    /// <summary>
    /// Called by the page scroll for each slot it shows, so highlights match the multi-sell list
    /// after paging or RefreshPage. Selected items are highlighted; gift and lucky-bag items get
    /// IsSell set to false; other items, and every slot outside multi-sell mode, are unhighlighted.
    /// </summary>
    private void OnShowBackpackItem(CUIBackpackItem backpackItem)
    {
        if (m_mode == FunctionMode.MultiSell)
        {
            if (m_uiMultiSell)
            {
                if (m_uiMultiSell.Find(backpackItem.ItemData.m_ulSerialID))
                {
                    backpackItem.Select = true;
                }
                else
                {
                    if (backpackItem.ItemData.m_iItemID != -1)
                    {
                        if (CDaemon<CommonData>.Instance.ItemTable.Entries[backpackItem.ItemData.m_iItemID].Category == (EItemCategory.GIFT)|| 
                                CDaemon<CommonData>.Instance.ItemTable.Entries[backpackItem.ItemData.m_iItemID].Category == EItemCategory.LUCKY_BAG)
                        {
                            backpackItem.IsSell = false;
                        }
                        else
                        {
                            backpackItem.Select = false;
                        }
                    }
                    else
                    {
                        backpackItem.Select = false;
                    }
                }
            }
        }
        else
        {
            backpackItem.Select = false;
        }
    }

    /// <summary>
    /// Saves the current page on the main player; OnStartTweeningEnd and OnOrder reopen at that
    /// index.
    /// </summary>
    private void OnPageScrollChangePage()
    {
        CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (mainPlayer != null)
        {
            mainPlayer.m_iBackpackPageIndex = m_pageScroll.CurrentPageIndex;
        }
    }

    #endregion

    #region Event Handling (Button)

    /// <summary>
    /// Cycles the sort method and rebuilds the pages; clicks during a page-scroll tween are
    /// ignored.
    /// </summary>
    private void OnOrder()
    {
        if (m_pageScroll.Tweening)
        {
            return;
        }

        // Steps to the next enum value and wraps at the End sentinel: Category + 1 is End, which
        // becomes Level.
        SortMethod s = (SortMethod)((int)(m_sortMethod) + 1);
        if (s == SortMethod.End)
        {
            s = SortMethod.Level;
        }
        m_sortMethod = s;

        Sort(m_sortMethod);

        // The detail panel is closed because the slots change places after sorting.
        if (m_goDetailItem != null)
        {
            Destroy(m_goDetailItem);
            m_goDetailItem = null;
        }

        m_pageScroll.Clear();
        for (int i = 0; i < m_backpackList.Count; ++i)
        {
            m_pageScroll.AddItem(m_backpackList[i]);
        }

        CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
        if ( mainPlayer != null )
        {
            m_pageScroll.InitPages(mainPlayer.m_iBackpackPageIndex);
        }
        else
        {
            m_pageScroll.InitPages();
        }
    }

    /// <summary>
    /// Offers a capacity extension priced at m_iExtendMoney only while MaxItemBag is below the
    /// configured maximum; otherwise it shows a notice whose box has no result callback.
    /// </summary>
    private void OnExtend()
    {
		CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
		if (mainPlayer.MaxItemBag < m_iMaxSize)
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			s.AppendFormat(CDaemon<CommonData>.Instance.UIContent(11023), m_iExtendMoney);
			ShowMessageBox(s.ToString(), 3, "OnExtendResult");
		}
		else
		{
			ShowMessageBox(CDaemon<CommonData>.Instance.UIContent(11025), 1, string.Empty);
		}
    }

    /// <summary>
    /// Named by the string "OnExtendResult" and reached only through the message box. An m_id of 1
    /// continues: with enough gold it spends it through ExpendMoneyByType and reloads the bag when
    /// the error code is 0 (any other code is ignored); without enough gold it moves on to the
    /// purchase prompt.
    /// </summary>
    private void OnExtendResult(ResultPacket result)
    {
        if (result.m_id == 1)
        {
            // if no enough gold, then open purchase
            // if has enough gold, then extend directly
            CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
            if ( mainPlayer.Gold >= m_iExtendMoney )
            {
                mainPlayer.ExpendMoneyByType(ExpendMoneyType.eExtendItemCapacity, delegate(int errorCode)
                {
                    if ( 0 == errorCode )
                    {
                        OnExtendItemBagLoaded(mainPlayer);
                    }
                });
            }
            else
            {
                // The purchase prompt is opened after 0.3 seconds instead of straight from this
                // result handler.
                StartCoroutine( WaitForExtendResult(0.3f) );
            }
        }
    }

    /// <summary>
    /// Coroutine behind that delay; its result goes to OnExtendCostResult.
    /// </summary>
    private IEnumerator WaitForExtendResult( float duration )
    {
        yield return new WaitForSeconds(duration);

        ShowMessageBox(CDaemon<CommonData>.Instance.UIContent(11022), 3, "OnExtendCostResult");
    }

    /// <summary>
    /// An m_id of 1 opens the in-game purchase screen under this window.
    /// </summary>
    private void OnExtendCostResult(ResultPacket result)
    {
        if (result.m_id == 1)
        {
            CDaemon<GameApp>.Instance._OpenInGamePurchase(gameObject.transform);
        }
    }

    //  listen from purchase item event.
    public void OnInGamePurchaseExtendSucc()
    {
        CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
        OnExtendItemBagLoaded(mainPlayer);
    }

    /// <summary>
    /// Entry from the detail panel's use button. Only USE, GIFT and LUCKY_BAG items go any further,
    /// and nothing happens when CheckPlayerState returns true.
    /// </summary>
    private void OnItemUse(CItemData itemData)
    {
        if (CDaemon<GameApp>.Instance.CheckPlayerState(transform, false, true))
        {
            return;
        }

        CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();

        bool isItemCanUse = false;
        if (CDaemon<CommonData>.Instance.ItemTable.Entries[itemData.m_iItemID].Category == EItemCategory.USE ||
            CDaemon<CommonData>.Instance.ItemTable.Entries[itemData.m_iItemID].Category == (EItemCategory.GIFT)|| 
                CDaemon<CommonData>.Instance.ItemTable.Entries[itemData.m_iItemID].Category == EItemCategory.LUCKY_BAG)
        {
            isItemCanUse = true;
        }

        if (!isItemCanUse)
        {
            return;
        }

        if (CDaemon<CommonData>.Instance.ItemTable.Entries[itemData.m_iItemID].Category == EItemCategory.GIFT ||
            CDaemon<CommonData>.Instance.ItemTable.Entries[itemData.m_iItemID].Category == EItemCategory.LUCKY_BAG)
        {
            List<PresentItem> presentItems = CDaemon<CommonData>.Instance.m_pPresentTable.m_mapEntry[itemData.m_iItemID].m_itemList;

            // Counts the slots the reward needs: 1 for a lucky bag, or one for each present entry
            // with a positive drop type for a gift. Example: 48 items, capacity 50 and a gift with
            // 3 positive entries gives 48 + 3 = 51 > 50, so the bag-full prompt is shown instead
            // of the use confirmation.
            int conitemnumber = 0;
            if (CDaemon<CommonData>.Instance.ItemTable.Entries[itemData.m_iItemID].Category == EItemCategory.LUCKY_BAG)
            {
                conitemnumber = 1;
            }
            else if (CDaemon<CommonData>.Instance.ItemTable.Entries[itemData.m_iItemID].Category == (EItemCategory.GIFT))
            {
                for (int i = 0; i < presentItems.Count; ++i)
                {
                    if (presentItems[i].m_iDropType > 0)
                    {
                        conitemnumber++;
                    }
                }
            }

            if (mainPlayer.m_ItemBag.Count + conitemnumber > mainPlayer.MaxItemBag)
            {
                // The bag-full prompt offers extension; confirming goes through OnIsExtendResult
                // into OnExtend.
                ShowMessageBox(CDaemon<CommonData>.Instance.UIContent(11024), CDaemon<CommonData>.Instance.UIContent(11006), CDaemon<CommonData>.Instance.UIContent(11020), 3, "OnIsExtendResult");
                return;
            }

            System.Text.StringBuilder s = new System.Text.StringBuilder();
            s.AppendFormat(CDaemon<CommonData>.Instance.UIContent(11026), CDaemon<CommonData>.Instance.m_pItemNameTable.m_mapEntry[itemData.m_iItemID].m_sName);
            // Passes the item as objData so OnUseItemResult can read its serial and item ID.
            ShowMessageBox(s.ToString(), 3, itemData, "OnUseItemResult");
        }
        else if (CDaemon<CommonData>.Instance.ItemTable.Entries[itemData.m_iItemID].Effect != EItemEffect.None)
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            s.AppendFormat(CDaemon<CommonData>.Instance.UIContent(11026), CDaemon<CommonData>.Instance.m_pItemNameTable.m_mapEntry[itemData.m_iItemID].m_sName);
            ShowMessageBox(s.ToString(), 3, itemData, "OnUseItemResult");
        }
    }

    private void OnIsExtendResult(ResultPacket result)
    {
        if (result.m_id == 1)
        {
            OnExtend();
        }
    }

    /// <summary>
    /// Remembers which item ID was confirmed for use, so the server response knows whether to open
    /// the present window; the success path sets it back to -1.
    /// </summary>
    private int m_iUseItemID = -1;
    /// <summary>
    /// An m_id of 1 confirms; the request carries the item's serial ID as a string under "id", and
    /// the reply goes to OnServerResponeUseItem.
    /// </summary>
    private void OnUseItemResult(ResultPacket result)
    {
        if (result.m_id == 1)
        {
            CItemData tempItemData = (CItemData)result.m_objData;
            if (tempItemData != null)
            {
                m_iUseItemID = tempItemData.m_iItemID;

                Dictionary<string, string> playerPacket;
                Dictionary<string, string> playerPacket1 = new Dictionary<string, string>();
                playerPacket1.Add("id", System.Convert.ToString(tempItemData.m_ulSerialID));
                playerPacket = playerPacket1;

                WebService.CWebService.RequestWithConnectUI("player/_useitem", MiniJSON.Json.Serialize(playerPacket), true, OnServerResponeUseItem);
            }
        }
    }

    /// <summary>
    /// Reads itemID, type, value and result from the reply, defaulting missing keys to 0 or an
    /// empty string. Success is recognised only by the text "Item Used" inside result; any other
    /// reply changes nothing.
    /// </summary>
    private void OnServerResponeUseItem(WebService.CWebServiceResult result)
    {
        if (result != null)
        {
            Dictionary<string, object> outputPacket = result.jsonValue.GetMap();
            int itemID = outputPacket.ContainsKey("itemID") ? System.Convert.ToInt32(outputPacket["itemID"]) : 0;
            int type = outputPacket.ContainsKey("type") ? System.Convert.ToInt32(outputPacket["type"]) : 0;
            int value = outputPacket.ContainsKey("value") ? System.Convert.ToInt32(outputPacket["value"]) : 0;
            string s = outputPacket.ContainsKey("result") ? System.Convert.ToString(outputPacket["result"]) : string.Empty;

            if (s.IndexOf("Item Used") != -1)
            {
                if (m_goDetailItem != null)
                {
                    Destroy(m_goDetailItem);
                    m_goDetailItem = null;
                }

                CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
                // Reloads the bag and refreshes the HUD, since using an item changes both.
                mainPlayer.LoadItemBag(OnExtendItemBagLoaded);

                mainPlayer.UpdateData(OnPlayerUpdate);

                if (CDaemon<CommonData>.Instance.ItemTable.Entries.ContainsKey(m_iUseItemID))
                {
                    if (CDaemon<CommonData>.Instance.ItemTable.Entries[m_iUseItemID].Category == (EItemCategory.GIFT) ||
                        CDaemon<CommonData>.Instance.ItemTable.Entries[m_iUseItemID].Category == EItemCategory.LUCKY_BAG)
                    {
                        GameObject present = CDaemon<CUITool>.Instance.OpenWindow(
                            "ScenePageData/UIPresent/UIPresent", gameObject,
                            CUITool.WindowType.WT_MESSAGEBOX,
                            Vector2.zero,
                            Vector3.one);
                        if (present == null)
                            return;
                        UIPresent uiPresent = present.GetComponent<UIPresent>();
                        // The present table is read here by the used item's ID to get presentID,
                        // and below by presentID itself; when presentID has no entry the method
                        // returns before the reset and guide message further down.
                        int presentID = CDaemon<CommonData>.Instance.m_pPresentTable.m_mapEntry[m_iUseItemID].m_iPresentID;
                        if (uiPresent != null)
                        {
                            if (!CDaemon<CommonData>.Instance.m_pPresentTable.m_mapEntry.ContainsKey(presentID))
                                return;

                            List<Present> presents = new List<Present>();
                            // When itemID, type and value are all 0, every table entry with a
                            // non-zero drop type is listed; otherwise the reply describes one
                            // reward that is shown alone.
                            if (itemID == 0 && type == 0 && value == 0)
                            {
                                foreach (PresentItem presentItem in CDaemon<CommonData>.Instance.m_pPresentTable.m_mapEntry[presentID].m_itemList)
                                {
                                    if (presentItem.m_iDropType == 0)
                                    {
                                        continue;
                                    }
                                    Present p = new Present();
                                    p.m_iID = presentItem.m_iItemID;
                                    p.m_iAmount = presentItem.m_iDropValue;

                                    // Drop types with no matching case leave m_eType at its
                                    // default value.
                                    switch (presentItem.m_iDropType)
                                    {
                                        case (int)PresentType.CARD:
                                            p.m_eType = EPresentType.eCard;
                                            break;
                                        case (int)PresentType.ITEM:
                                        case (int)PresentType.GACHA_CARD:
                                        case (int)PresentType.OLD_ITEM:
                                            p.m_eType = EPresentType.eItem;
                                            break;
                                        case (int)PresentType.EXP:
                                            p.m_eType = EPresentType.eEXP;
                                            break;
                                        case (int)PresentType.SILVER:
                                            p.m_eType = EPresentType.eSilver;
                                            break;
                                        case (int)PresentType.FRIEND_POINT:
                                            p.m_eType = EPresentType.eFriendPoint;
                                            break;
                                        case (int)PresentType.GOLD:
                                            p.m_eType = EPresentType.eGold;
                                            break;
                                    }
                                    presents.Add(p);
                                }
                            }
                            else
                            {
                                Present p = new Present();

                                p.m_iID = itemID;
                                p.m_iAmount = value;

                                switch (type)
                                {
                                    case (int)PresentType.CARD:
                                        p.m_eType = EPresentType.eCard;
                                        break;
                                    case (int)PresentType.ITEM:
                                    case (int)PresentType.GACHA_CARD:
                                    case (int)PresentType.OLD_ITEM:
                                        p.m_eType = EPresentType.eItem;
                                        break;
                                    case (int)PresentType.EXP:
                                        p.m_eType = EPresentType.eEXP;
                                        break;
                                    case (int)PresentType.SILVER:
                                        p.m_eType = EPresentType.eSilver;
                                        break;
                                    case (int)PresentType.FRIEND_POINT:
                                        p.m_eType = EPresentType.eFriendPoint;
                                        break;
                                    case (int)PresentType.GOLD:
                                        p.m_eType = EPresentType.eGold;
                                        break;
                                }
                                presents.Add(p);
                            }
                            uiPresent.SetPresent(presents);
                            // Closing the present window removes m_modalCollider, if one exists.
                            uiPresent.onClose = DestroyModalCollider;
                        }
                    }
                }

                // Clears the remembered item and tells the guide a present was used; the earlier
                // returns skip both.
                m_iUseItemID = -1;
                if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                {
                    CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_USE_PRESENT, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// Opens the sell dialog directly under this window. Its z is the window's local z plus
    /// ModalColliderZOrder minus 1, so with a local z of 0 the dialog sits at -11. The dialog gets
    /// the item and reports back through OnSellItemResult.
    /// </summary>
    private void OnSellItem(CItemData itemData)
    {
        GameObject prefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIBackpack/UIBackpackSell");
        GameObject instantiatedItem = UnityEngine.Object.Instantiate(prefab) as GameObject;
        Transform instantitedTrans = instantiatedItem.transform;
        instantitedTrans.parent = gameObject.transform as Transform;
        instantitedTrans.localPosition = new Vector3(0.0f, 0.0f, gameObject.transform.localPosition.z + ModalColliderZOrder - 1.0f);
        instantitedTrans.localScale = Vector3.one;

        CUIBackpackSell uiBackpackSell = instantitedTrans.GetComponent<CUIBackpackSell>();
        if (uiBackpackSell != null)
        {
            uiBackpackSell.Init(gameObject, instantitedTrans.gameObject, 3, itemData);
            uiBackpackSell.resultEventHandlerWithObject = OnSellItemResult;
            uiBackpackSell.ItemID = itemData.m_iItemID;
        }
    }

    /// <summary>
    /// A result of 1 sends a sale request whose "ItemList" holds the item's serial ID as a single
    /// string.
    /// </summary>
    private void OnSellItemResult(int result, object objData)
    {
        if (result == 1)
        {
            CItemData tempItemData = (CItemData)objData;
            if (tempItemData != null)
            {
                Dictionary<string, object> playerPacket = new Dictionary<string, object>();
                List<string> itemList = new List<string>();
                itemList.Add(System.Convert.ToString(tempItemData.m_ulSerialID));
                playerPacket.Add("ItemList", itemList);

                WebService.CWebService.RequestWithConnectUI("player/_saleitem", MiniJSON.Json.Serialize(playerPacket), true, OnServerResponeSellItem);
            }
        }
    }

    /// <summary>
    /// Success is recognised only by the text "sale price" appearing in the serialized reply; the
    /// detail panel then closes and the bag and HUD reload.
    /// </summary>
    private void OnServerResponeSellItem(WebService.CWebServiceResult result)
    {
        if (result != null)
        {
            string s = result.jsonValue.ToString();
            int index = s.IndexOf("sale price");
            if (index != -1)
            {
                if (m_goDetailItem != null)
                {
                    Destroy(m_goDetailItem);
                    m_goDetailItem = null;
                }

                CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
                mainPlayer.LoadItemBag(OnExtendItemBagLoaded);
                mainPlayer.UpdateData(OnPlayerUpdate);
            }
        }
    }

    /// <summary>
    /// Toggles multi-sell mode. Entering disables the extend button, closes the detail panel and
    /// creates the multi-sell panel if none exists; leaving re-enables the button and destroys the
    /// panel. Both branches refresh the page so OnShowBackpackItem resets every highlight.
    /// </summary>
    private void OnMultiSell()
    {
        switch (m_mode)
        {
            case FunctionMode.None:

                m_mode = FunctionMode.MultiSell;

                m_btnExtend.isEnabled = false;
                m_lblMultiSell.text = CDaemon<CommonData>.Instance.UIContent(11021);

                if (m_goDetailItem != null)
                {
                    Destroy(m_goDetailItem);
                    m_goDetailItem = null;
                }

                if (m_goMultiSell == null)
                {
                    GameObject prefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIBackpack/UIBackpackMultiSell");
                    if (prefab != null)
                    {
                        m_goMultiSell = NGUITools.AddChild(m_tfFunction.gameObject, prefab);
                        if (m_goMultiSell != null)
                        {
                            m_goMultiSell.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                            m_goMultiSell.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                            m_uiMultiSell = m_goMultiSell.GetComponent<CUIBackpackMultiSell>();
                            // The panel's cancel button calls this same toggle, which returns the
                            // window to normal mode.
                            m_uiMultiSell.fpCancelHandler = OnMultiSell;
                            m_uiMultiSell.fpOKHandler = OnMultiSellOK;
                        }
                    }
                }

                m_pageScroll.RefreshPage();

                break;

            case FunctionMode.MultiSell:

                m_mode = FunctionMode.None;

                m_btnExtend.isEnabled = true;
                m_lblMultiSell.text = CDaemon<CommonData>.Instance.UIContent(11007);

                if (m_goMultiSell != null)
                {
                    Destroy(m_goMultiSell);
                    m_goMultiSell = null;
                    m_uiMultiSell = null;
                }

                m_pageScroll.RefreshPage();

                break;
        }
    }

    /// <summary>
    /// Called by the multi-sell panel's OK button; it leaves multi-sell mode the same way the
    /// toggle does and then reloads the bag and HUD data.
    /// </summary>
    private void OnMultiSellOK()
    {
        m_mode = FunctionMode.None;

        m_btnExtend.isEnabled = true;
        m_lblMultiSell.text = CDaemon<CommonData>.Instance.UIContent(11007);

        if (m_goMultiSell != null)
        {
            Destroy(m_goMultiSell);
            m_goMultiSell = null;
            m_uiMultiSell = null;
        }

        CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
        mainPlayer.LoadItemBag(OnExtendItemBagLoaded);
        mainPlayer.UpdateData(OnPlayerUpdate);
    }

    /// <summary>
    /// Copies level, experience, stamina and currency values into the HUD; MainPlayerHUD must be
    /// assigned or this throws.
    /// </summary>
    private void OnPlayerUpdate(CPlayer player)
    {
        CMainPlayer mainPlayer = (CMainPlayer)player;
        MainPlayerHUD.Lv = mainPlayer.LV;
        MainPlayerHUD.MaxExp = mainPlayer.MaxExp;
        MainPlayerHUD.Exp = mainPlayer.Exp;
        MainPlayerHUD.MaxStamina = mainPlayer.MaxStamina;
        MainPlayerHUD.Stamina = mainPlayer.Stamina;
        MainPlayerHUD.SilverCoin = mainPlayer.Silver;
        MainPlayerHUD.GoldCoin = mainPlayer.Gold;
        MainPlayerHUD.FriendPoint = mainPlayer.FriendPoint;
    }

    #endregion

    #region Animation Funnctions

    /// <summary>
    /// Reuses the opening tween in reverse, scaling from 1 down to 0.001, and names
    /// OnCloseTweeningEnd as the method to run when it finishes.
    /// </summary>
    private void OnCloseAnimation()
    {
        m_tweenScale.callWhenFinished = "OnCloseTweeningEnd";

        m_tweenScale.method = UITweener.Method.EaseOut;
        m_tweenScale.from = new Vector3(1.0f, 1.0f, 1.0f);
        m_tweenScale.to = new Vector3(0.001f, 0.001f, 0.001f);

        // Reset before Toggle so the tween plays again from its new start value instead of
        // continuing from where it stopped.
        m_tweenScale.Reset();
        m_tweenScale.Toggle();
    }

    #endregion

    #region Animation Finished Event Handling Functions

    /// <summary>
    /// The m_instance check makes the close callback and the destroy happen only once, and only
    /// when Init supplied an instance.
    /// </summary>
    private void OnCloseTweeningEnd()
    {
        if (m_instance != null)
        {
            if (closeEventHandler != null)
            {
                closeEventHandler();
            }

            Object.Destroy(m_instance);
            m_instance = null;
        }
    }

    /// <summary>
    /// Unregisters from the main player, raises the new-item watermark over every listed serial and
    /// leaves the guide; any exception in these steps is swallowed so the rest of teardown still
    /// runs, and the guide is then told to return to the main menu.
    /// </summary>
    private void OnDestroy()
    {
        try
        {
            CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
            mainPlayer.UIBackpack = null;

            for (int i = 0; i < m_backpackList.Count; ++i)
            {
                if (m_backpackList[i].m_ulSerialID > mainPlayer.NewItemSerialID)
                {
                    mainPlayer.NewItemSerialID = m_backpackList[i].m_ulSerialID;
                }
            }

            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
            }
        }
        catch
        {
        }

        MRelease.ClearAllObjectPoint(this);
        
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_TO_MAIN_MENU, SendMessageOptions.DontRequireReceiver);
            }
        }
        catch
        {
        }
    }

    #endregion

    #region New Guide Interface

    /// <summary>
    /// The guide identifies this listener by the fixed name "CUIBackpack".
    /// </summary>
    public string GetInterfaceName()
    {
        return "CUIBackpack";
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    public void BeforePlayAVG()
    {
    }

    public void AfterPlayAVG()
    {
    }

    public void EnableUI(int iUIID)
    {
    }

    /// <summary>
    /// Guide step that forces a click. A full-screen blocker goes on 4CardList, each named target's
    /// collider moves to z -11 so it is not covered by that blocker, an arrow is attached to the
    /// first target, and every found target gets the guide's click handlers. An empty name list
    /// does nothing.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        if ( lstUIComponentName.Count == 0 )
            return;

        GameObject uiComponentObj = null;
        GameObject taget = gameObject.transform.Find("4CardList").gameObject;
        CreateForceClickModalCollider(taget);
        for (int i = 0; i < lstUIComponentName.Count; ++i)
        {
            Transform tf = gameObject.transform.Find(lstUIComponentName[i]);
            if ( tf != null )
            {
                uiComponentObj = tf.gameObject;
                BoxCollider bc = uiComponentObj.GetComponent<BoxCollider>();
                // Assumes each found target has a BoxCollider; one without it makes this line
                // throw.
                bc.center = new Vector3(bc.center.x, bc.center.y, ModalColliderZOrder - 1.0f);
            }
        }

        // If the first name is not found, the method returns here, after the colliders have moved
        // but before any arrow or click handler is set.
        Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
        uiComponentObj = firstTransform != null ? firstTransform.gameObject : null;
        if ( uiComponentObj == null )
        {
            return;
        }

        GameObject go = Assets.Load<GameObject>("SFX/arrow_UI");
        if (go != null)
        {
            m_goArrowSFX = UnityEngine.Object.Instantiate(go) as GameObject;
            if (m_goArrowSFX != null)
            {
                m_goArrowSFX.transform.parent = uiComponentObj.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }

        for (int i = 0; i < lstUIComponentName.Count; ++i)
        {
            Transform tf = gameObject.transform.Find(lstUIComponentName[i]);
            if (tf != null)
            {
                uiComponentObj = tf.gameObject;
                CUIBackpackItem uiBackpackItem = uiComponentObj.GetComponent<CUIBackpackItem>();
                if (uiBackpackItem != null)
                {
                    uiBackpackItem.triggerClickHandler = triggerHandler;
                    uiBackpackItem.hookClickHandler = hookHandler;
                }

                UIButtonMessage[] messages = uiComponentObj.GetComponents<UIButtonMessage>();
                foreach (UIButtonMessage message in messages)
                {
                    // Only the first OnClick UIButtonMessage on each target receives the handlers.
                    if (message.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        message.triggerClickHandler = triggerHandler;
                        message.hookClickHandler = hookHandler;
                        break;
                    }
                }
            }
        }
    }

    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {

    }

    /// <summary>
    /// Adds a 1366 by 768 collider at z -10 to the given object; while one already exists a second
    /// call does nothing.
    /// </summary>
    private void CreateForceClickModalCollider(GameObject obj)
    {
        if (m_modalForceClickCollider == null)
        {
            m_modalForceClickCollider = obj.AddComponent<BoxCollider>();
            m_modalForceClickCollider.size = new Vector3(1366.0f, 768.0f, 0.0f);
            m_modalForceClickCollider.center = new Vector3(0.0f, 0.0f, ModalColliderZOrder);
        }
    }

    /// <summary>
    /// Removes the guide blocker at once; OnCardItemClick calls it when the guide arrow is cleared.
    /// </summary>
    private void DestroyForceClickModalCollider()
    {
        if (m_modalForceClickCollider != null)
        {
            DestroyImmediate(m_modalForceClickCollider);
            m_modalForceClickCollider = null;
        }
    }

    /// <summary>
    /// Same blocker shape as the guide one, kept in its own field so that DestroyModalCollider, run
    /// when the present window closes, never removes the guide blocker.
    /// </summary>
    private void CreateModalCollider(GameObject obj)
    {
        if (m_modalCollider == null)
        {
            m_modalCollider = obj.AddComponent<BoxCollider>();
            m_modalCollider.size = new Vector3(1366.0f, 768.0f, 0.0f);
            m_modalCollider.center = new Vector3(0.0f, 0.0f, ModalColliderZOrder);
        }
    }

    private void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            DestroyImmediate(m_modalCollider);
            m_modalCollider = null;
        }
    }

    #endregion

    #region Enum

    /// <summary>
    /// Declaration order defines the cycle OnOrder follows; End is only a wrap-around sentinel and
    /// is never used as a sort method.
    /// </summary>
    private enum SortMethod
    {
        Level,
        New,
        Category,
        End
    }

    private enum FunctionMode
    {
        None,
        MultiSell
    }

    #endregion

    #region Private Field

    /// <summary>
    /// Guide blocker and arrow; both are cleared together when the guided click on an item happens.
    /// </summary>
    private BoxCollider m_modalForceClickCollider = null;
    private BoxCollider m_modalCollider = null;
    private GameObject m_goArrowSFX = null;
    private GameObject m_parent;
    /// <summary>
    /// Root object destroyed when the close animation ends; set by Init.
    /// </summary>
    private GameObject m_instance;
    private TweenScale m_tweenScale;
    private UILabel m_lblSpace;
    private UILabel m_lblOrderButton;
    private UILabel m_lblOrderText;
    private UILabel m_lblExtend;
    private UILabel m_lblMultiSell;
    private CUIPageScroll m_pageScroll;
    private Transform m_tfFunction;
    /// <summary>
    /// Detail panel for the last clicked item; null while closed, and closed whenever sorting,
    /// selling, using or multi-sell changes the slots.
    /// </summary>
    private GameObject m_goDetailItem;
    /// <summary>
    /// Multi-sell panel and its component; both are set on entering multi-sell mode and both set to
    /// null when leaving it.
    /// </summary>
    private GameObject m_goMultiSell;
    private UIImageButton m_btnExtend;
    /// <summary>
    /// Connect indicator shown while the bag loads for the first time.
    /// </summary>
    private GameObject m_uiConnectObj;
    private CUIBackpackMultiSell m_uiMultiSell;
    /// <summary>
    /// Slots in display order: real items first, then placeholders up to the capacity, rebuilt by
    /// LoadBackpack and reordered by Sort.
    /// </summary>
    private List<CItemData> m_backpackList;
    private SortMethod m_sortMethod;
    private int m_iInitSize;
    /// <summary>
    /// Upper capacity limit read from settings; OnExtend offers extension only below it.
    /// </summary>
    private int m_iMaxSize;
    private int m_iExtendSize;
    /// <summary>
    /// Gold price of one extension, shown in the offer and compared with the player's gold.
    /// </summary>
    private int m_iExtendMoney;
    /// <summary>
    /// None means slot clicks open the detail panel; MultiSell means they toggle sale selection.
    /// </summary>
    private FunctionMode m_mode;
    private bool m_bTrigger;

    #endregion
}
