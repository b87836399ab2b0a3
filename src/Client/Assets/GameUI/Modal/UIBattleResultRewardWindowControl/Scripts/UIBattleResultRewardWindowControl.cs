/*
 * Buffers reward card settings in a list, then builds a paging card manager under the root object
 * and fills each page's tiles from that list as the page is about to be shown. Callers must add
 * every tile with AddCardInfoTile before CreateManager, because the page count is taken from the
 * list size only when the pages are initialized. As each page is prepared, _PrePageShow maps page
 * index and slot to a list entry, hooks item drags back into the manager, records the current and
 * total page numbers, and then raises onPageRefresh so the owner can update its page label.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBattleResultRewardWindowControl : MonoBehaviour
{
    /// <summary>
    /// Entries keep call order, and the entry for a tile is found at page index times cards per
    /// page plus the slot on that page.
    /// </summary>
    private List<UIBattleResultRewardWindowControl.CCardInfoTileSetting> m_CardInfoTileSettingList = new List<UIBattleResultRewardWindowControl.CCardInfoTileSetting>();
    public Vector3 m_UIPosition = Vector3.zero;
    public UIBattleResultRewardWindowControl.DelegateEvent onPageRefresh = null;
    public GameObject m_UIRoot;
    public UICardPageManager m_CardPageManager;
    public GameObject m_CardPrefab;
    public UIGrid m_AlignmentGrid;
    /// <summary>
    /// Copied from the manager on each page show, so these read 0 until the first page has been
    /// prepared.
    /// </summary>
    private int m_iCurrentPageIndex;
    private int m_iTotalPageCount;

    public int CurrentPageIndex
    {
        get
        {
            return this.m_iCurrentPageIndex;
        }
    }

    public int TotalPageCount
    {
        get
        {
            return this.m_iTotalPageCount;
        }
    }

    /// <summary>
    /// Falls back to this component's own object when no root was assigned, so CreateManager always
    /// has a parent for the manager.
    /// </summary>
    private void Awake()
    {
        if (!(this.m_UIRoot == null))
            return;
        this.m_UIRoot = this.gameObject;
    }

    private void OnDestroy()
    {
        this.onPageRefresh = null;
        this.m_UIRoot = null;
        this.m_CardPageManager = null;
        this.m_CardPrefab = null;
        this.m_AlignmentGrid = null;
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Only records the settings, and no tile exists yet; entries added after CreateManager are not
    /// counted until CreateManager runs again.
    /// </summary>
    public void AddCardInfoTile(int infoID, string iconID, int activeSkillLevel, int mainElements, string jobType, int quality, int level, CardInfoTileController.DelegateTileClickEvent tileClickEvent)
    {
        UIBattleResultRewardWindowControl.CCardInfoTileSetting cardInfoTileSetting = new UIBattleResultRewardWindowControl.CCardInfoTileSetting();
        cardInfoTileSetting.m_InfoID = infoID;
        cardInfoTileSetting.m_IconID = iconID;
        cardInfoTileSetting.m_ActiveSkillLevel = activeSkillLevel;
        cardInfoTileSetting.m_MainElements = mainElements;
        cardInfoTileSetting.m_JobType = jobType;
        cardInfoTileSetting.m_Quality = quality;
        cardInfoTileSetting.m_Level = level;
        cardInfoTileSetting.m_TileClickEvent = tileClickEvent;
        this.m_CardInfoTileSettingList.Add(cardInfoTileSetting);
    }

    /// <summary>
    /// Any existing manager object is destroyed first, so repeated calls leave one manager, rebuilt
    /// as a child of m_UIRoot.
    /// </summary>
    public void CreateManager()
    {
        if (this.m_CardPageManager)
            Object.Destroy(this.m_CardPageManager.gameObject);
        this.m_CardPageManager = NGUITools.AddChild(this.m_UIRoot).AddComponent<UICardPageManager>();
        // Prefab, grid and page size are set on the manager before _InitPages hooks the page
        // callback and passes the tile count.
        this._InitManager();
        this._InitPages();
    }

    private void _InitManager()
    {
        this.m_CardPageManager.gameObject.name = "_CardManager";
        this.m_CardPageManager.CardPrefabRef = this.m_CardPrefab;
        this.m_CardPageManager.AlignmentPref = this.m_AlignmentGrid;
        // Five per row with ten cards per page gives two rows of five tiles on each page.
        this.m_CardPageManager.AlignmentPref.maxPerLine = 5;
        this.m_CardPageManager.PageRange = new Vector2(-900f, 900f);
        this.m_CardPageManager.CardPerPage = 10;
        this.m_CardPageManager.InitManager();
        // Only x and y come from m_UIPosition; the current z is kept.
        Vector3 localPosition = this.transform.localPosition;
        this.transform.localPosition = new Vector3(this.m_UIPosition.x, this.m_UIPosition.y, localPosition.z);
    }

    private void _InitPages()
    {
        // The callback is set before InitPages so pages prepared during that call are filled too.
        this.m_CardPageManager.OnPrePageShow = new UICardPageManager.UICardPageManagerEvent(this._PrePageShow);
        this.m_CardPageManager.InitPages(this.m_CardInfoTileSettingList.Count);
    }

    private void _PrePageShow(int index, UICardPage page, UICardPageManager manager)
    {
        if (page == null || page.Items == null || manager == null)
            return;
        int cardPerPage = manager.CardPerPage;
        // Example: page index 2 with 10 per page gives startIndex 20, so slot 3 reads entry 23.
        int startIndex = index * cardPerPage;
        int length = page.Items.Length;
        this.m_iCurrentPageIndex = manager.CurrentPageIndex;
        this.m_iTotalPageCount = manager.TotalPageCount;
        for (int itemIndex = 0; itemIndex < length; ++itemIndex)
        {
            GameObject gameObject = page.Items[itemIndex];
            // Every item forwards drags, even one without a tile controller, so swiping anywhere
            // on a tile moves the pages.
            NGUIEventUnit.AccquireComponent(gameObject).onDrag = new NGUIEventUnit.DelegateEvent(this._OnItemDrag);
            CardInfoTileController component = gameObject.GetComponent<CardInfoTileController>();
            if (!(component == null))
            {
                UIBattleResultRewardWindowControl.CCardInfoTileSetting cardInfoTileSetting = this.m_CardInfoTileSettingList[startIndex + itemIndex];
                component.m_iInfoID = cardInfoTileSetting.m_InfoID;
                component.IconID = cardInfoTileSetting.m_IconID;
                component.m_iActiveSkillLevel = cardInfoTileSetting.m_ActiveSkillLevel;
                component.onTileClick = cardInfoTileSetting.m_TileClickEvent;
                // Zero elements makes a plain tile that shows quality only, without extended info
                // or job.
                if (cardInfoTileSetting.m_MainElements == 0)
                {
                    component.ShowExtendInfo = false;
                    component.Quality = cardInfoTileSetting.m_Quality;
                    component.IsShowJob = false;
                }
                else
                {
                    // The job type is looked up in the character table by info ID; a value of 10
                    // or more is shown as a plain tile, the same as zero elements.
                    if ((int) CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[component.m_iInfoID].m_iJobType >= 10)
                    {
                        component.Quality = cardInfoTileSetting.m_Quality;
                        component.ShowExtendInfo = false;
                        component.IsShowJob = false;
                    }
                    else
                    {
                        component.MainElements = cardInfoTileSetting.m_MainElements;
                        component.JobType = cardInfoTileSetting.m_JobType;
                        component.Quality = cardInfoTileSetting.m_Quality;
                        component.Level = cardInfoTileSetting.m_Level;
                        component.ShowExtendInfo = true;
                        component.IsShowJob = true;
                    }
                }
            }
        }
        // Raised after every item on the page is filled, so the owner reads final page numbers.
        if (this.onPageRefresh == null)
            return;
        this.onPageRefresh(this);
    }

    private void _OnItemDrag(NGUIEventUnit sender, object parameter)
    {
        // The event payload is unboxed as a Vector2 and handed to the manager's own drag handling.
        Vector2 vector2 = (Vector2) parameter;
        this.m_CardPageManager.OnDrag(vector2);
    }

    /// <summary>
    /// Plain holder for one tile's display values until its page is shown.
    /// </summary>
    private class CCardInfoTileSetting
    {
        public string m_IconID = string.Empty;
        public string m_JobType = string.Empty;
        public int m_InfoID;
        public int m_ActiveSkillLevel;
        public int m_MainElements;
        public int m_Quality;
        public int m_Level;
        public CardInfoTileController.DelegateTileClickEvent m_TileClickEvent;
    }

    public delegate void DelegateEvent(UIBattleResultRewardWindowControl sender);
}
