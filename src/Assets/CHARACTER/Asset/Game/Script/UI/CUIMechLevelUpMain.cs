/*
 * Runs a card-picking dialog that lists the player's evolvable cards in two tabs split by
 * character type, lets the player filter or sort them, and takes one card into a selector slot
 * before reporting the choice to a parent object. Awake finds the child widgets and hooks the
 * page-scroll and selector callbacks, Init copies the garage and backpack lists, and Start then
 * OnStartTweeningEnd create the page manager and call Sort, which clears and refills the page
 * scroll. A card click opens an attribute window, or, when a selector click has armed select mode,
 * puts that card into the selector. Closing or confirming destroys the instance and records the
 * outcome in m_dialogProcess, which OnDestroy turns into an OnClose or OnConfirm message to the
 * parent. Tutorial callbacks through INewGuideListener add a full-screen blocking collider and an
 * arrow, which the close, confirm and card-pick paths remove again.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUIMechLevelUpMain : MonoBehaviour, INewGuideListener
{
    /// <summary>
    /// Which character type the list shows: MechTab lists cards whose table entry has character
    /// type 1, ManTab those with type 2.
    /// </summary>
    private enum UITabMode
    {
        MechTab = 0,
        ManTab,
    }

    /// <summary>
    /// LevelUp is armed by a selector click and makes the next card click go into the selector
    /// instead of opening the attribute window; the mode falls back to None after the pick.
    /// </summary>
    private enum SelectMode
    {
        None = 0,
        LevelUp,
    }

    /// <summary>
    /// Records how the dialog ended; OnDestroy reads it to choose the message sent to m_parent, and
    /// None sends nothing.
    /// </summary>
    private enum DialogProcess
    {
        None = 0,
        Close,
        LevelUp,
    }
    /// <summary>
    /// Z offset of the full-screen blocking colliders; ForceClick puts the colliders of the widgets
    /// it allows at one less than this, -11, so they lie in front of the blocker.
    /// </summary>
    private const int ModalColliderZOrder = -10;
    public delegate void CloseEventHandler();
    /// <summary>
    /// Invoked by both OnCloseTweeningEnd and OnLevelUp just before m_instance is destroyed; every
    /// call is null-checked, so leaving it unset is allowed.
    /// </summary>
    public CloseEventHandler closeEventHandler = null;

    private GameObject m_parent = null;
    /// <summary>
    /// Object destroyed when the dialog closes; nulling it after the Destroy call makes the close
    /// and level-up handlers run at most once.
    /// </summary>
    private GameObject m_instance = null;

    private TweenScale m_tweenScale = null;
    private CUIPageScroll m_pageScroll = null;

    private UIImageButton m_btnMechTab = null;
    private UISprite m_sptMechTab = null;
    private UISprite m_sptMechFullBG = null;
    private UILabel m_lblMechTab = null;
    private UIButtonMessage m_bmMechTab = null;
    private UIImageButton m_btnManTab = null;
    private UISprite m_sptManTab = null;
    private UISprite m_sptManFullBG = null;
    private UILabel m_lblManTab = null;
    private UIButtonMessage m_bmManTab = null;

    private GameObject m_goMechOrder = null;
    private UILabel m_lblOrder = null;
    private UILabel m_lblOrderButton = null;

    private Transform m_tfPopupNode = null;

    private BoxCollider m_modalCollider = null;
    private BoxCollider m_modalForceClickCollider = null;

    /// <summary>
    /// Private copies filled by Init, so filtering and sorting never reorder the caller's lists;
    /// Sort reads only the garage copy.
    /// </summary>
    private List<CCardData> m_garageList = null;
    private List<CItemData> m_backpackList = null;

    private UITabMode m_tabMode = UITabMode.MechTab;
    /// <summary>
    /// Current mech-tab filter or order; the pilot tab always lists with SK_ALL and never
    /// overwrites this value.
    /// </summary>
    private CUISort.SortKind m_sortKind = CUISort.SortKind.SK_ALL;

    private SelectMode m_selectMode = SelectMode.None;
    private DialogProcess m_dialogProcess = DialogProcess.None;

    /// <summary>
    /// Selector slot holding the chosen card; its UUID, ID, levels and experience become the
    /// OnConfirm payload built in OnDestroy.
    /// </summary>
    private CUIMechLevelUpSelector m_selectCard = null;
	
	/// <summary>
	/// Tutorial arrow created in ForceClick under the first named widget and cleared by each
	/// removal path.
	/// </summary>
	private GameObject m_goArrowSFX = null;


    /// <summary>
    /// Caches widgets and wires callbacks; it must run before Init, because Init appends into the
    /// lists created at the end of this method.
    /// </summary>
    void Awake()
    {
        m_tweenScale = gameObject.GetComponent<TweenScale>();

        // Every widget is found by a fixed child path; if a child is renamed or missing, Find
        // returns null and the chained GetComponent call throws here.
        m_btnMechTab = gameObject.transform.Find("3MechTab").GetComponent<UIImageButton>();
        m_bmMechTab = gameObject.transform.Find("3MechTab").GetComponent<UIButtonMessage>();
        m_sptMechTab = gameObject.transform.Find("3MechTab/0TabBackground").GetComponent<UISprite>();
        m_sptMechFullBG = gameObject.transform.Find("3MechTab/1FullBackground").GetComponent<UISprite>();
        m_lblMechTab = gameObject.transform.Find("3MechTab/2Text").GetComponent<UILabel>();

        m_btnManTab = gameObject.transform.Find("4ManTab").GetComponent<UIImageButton>();
        m_bmManTab = gameObject.transform.Find("4ManTab").GetComponent<UIButtonMessage>();
        m_sptManTab = gameObject.transform.Find("4ManTab/0TabBackground").GetComponent<UISprite>();
        m_sptManFullBG = gameObject.transform.Find("4ManTab/1FullBackground").GetComponent<UISprite>();
        m_lblManTab = gameObject.transform.Find("4ManTab/2Text").GetComponent<UILabel>();

        m_pageScroll = gameObject.transform.Find("10CardList/3PageScrollView/UIPageScroll").GetComponent<CUIPageScroll>();

        // The page scroll calls back into this class when a card is clicked, when a card item is
        // shown, when the page changes and when its drag collider is created.
        m_pageScroll.fpCardItemClickHandler = new CUICardItem.CardItemClickHandler(OnCardItemClick);
        m_pageScroll.fpShowCardItemHandler = new CUIPageScroll.ShowCardItemHandler(OnShowCardItem);
        m_pageScroll.fpChangePageHandler = new CUIPageScroll.ChangePageHandler(OnPageScrollChangePage);
        m_pageScroll.fpCreateDragCollider = new UICardPageManager.UIDragColliderEvent(OnPageScrollCreateDragCollider);

        m_selectCard = gameObject.transform.Find("11Selector").GetComponent<CUIMechLevelUpSelector>();

        // Clicks on the selector go to OnSelector, which arms or clears the selection.
        m_selectCard.fpCardItemClickHandler = new CUIMechLevelUpSelector.CardItemClickHandler(OnSelector);

        m_tfPopupNode = gameObject.transform.Find("12PopupNode");

        m_goMechOrder = gameObject.transform.Find("13MechOrder").gameObject;
        m_lblOrder = gameObject.transform.Find("13MechOrder/1OrderText").GetComponent<UILabel>();
        m_lblOrderButton = gameObject.transform.Find("13MechOrder/2Order/Label").GetComponent<UILabel>();

        m_tabMode = UITabMode.MechTab;
        m_selectMode = SelectMode.None;
        m_dialogProcess = DialogProcess.None;

        m_modalCollider = null;

        // Init adds to these lists rather than replacing them, so calling Init twice would list
        // every card twice.
        m_garageList = new List<CCardData>();
        m_backpackList = new List<CItemData>();
    }
    /// <summary>
    /// Keeps the parent that receives the result messages and the object to destroy on close, and
    /// copies each card and item field by field into new objects, so later edits on either side do
    /// not reach the other; a null list throws on Count.
    /// </summary>
    public void Init(GameObject parent, GameObject instance, List<CCardData> garageList, List<CItemData> backpackList, CUISort.SortKind sortKind)
    {
        m_parent = parent;
        m_instance = instance;
        // Starting filter for the mech tab, applied by the first Sort call in OnStartTweeningEnd.
        m_sortKind = sortKind;

        for (int i = 0; i < garageList.Count; i++)
        {
            CCardData cardData = new CCardData(); ;
            cardData.m_sUUID = garageList[i].m_sUUID;
            cardData.m_iCardID = garageList[i].m_iCardID;
            cardData.m_iLV = garageList[i].m_iLV;
            cardData.m_iExp = garageList[i].m_iExp;
            cardData.m_iSkillLV = garageList[i].m_iSkillLV;

            m_garageList.Add(cardData);
        }

        for (int i = 0; i < backpackList.Count; i++)
        {
            CItemData itemData = new CItemData(); ;
            itemData.m_ulSerialID = backpackList[i].m_ulSerialID;
            itemData.m_iItemID = backpackList[i].m_iItemID;
            itemData.m_iAmount = backpackList[i].m_iAmount;
            itemData.m_iNowType = backpackList[i].m_iNowType;
            itemData.m_bNew = backpackList[i].m_bNew;

            m_backpackList.Add(itemData);
        }
    }
    void Start()
    {
        // Tab and order labels take their text from the UI content table by numeric key.
        m_lblMechTab.text = CDaemon<CommonData>.Instance.UIContent(5001);
        m_lblManTab.text = CDaemon<CommonData>.Instance.UIContent(5002);
        m_lblOrderButton.text = CDaemon<CommonData>.Instance.UIContent(9032);
        m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9028);

        // With the scale tween disabled, the setup in OnStartTweeningEnd runs here at once.
        if (!m_tweenScale.enabled)
        {
            OnStartTweeningEnd();
        }
    }
    /// <summary>
    /// Gives the chosen tab higher sprite depths (5/6 for mech, 8/9 for pilot) so it draws over the
    /// other tab at 4/3, disables its button and message so it cannot be pressed again, and shows
    /// its label white, while the other tab is re-enabled with a grey label at 0.84.
    /// </summary>
    private void TabEnabled(UITabMode uiTab)
    {
        if (uiTab == UITabMode.ManTab)
        {
            m_sptManTab.depth = 8;
            m_sptManFullBG.depth = 9;
            m_btnManTab.enabled = false;
            m_bmManTab.enabled = false;
            m_lblManTab.color = new Color(1.0f, 1.0f, 1.0f);

            m_sptMechTab.depth = 4;
            m_sptMechFullBG.depth = 3;
            m_btnMechTab.enabled = true;
            m_bmMechTab.enabled = true;
            m_lblMechTab.color = new Color(0.84f, 0.84f, 0.84f);
        }
        else if(uiTab == UITabMode.MechTab)
        {
            m_sptMechTab.depth = 5;
            m_sptMechFullBG.depth = 6;
            m_btnMechTab.enabled = false;
            m_bmMechTab.enabled = false;
            m_lblMechTab.color = new Color(1.0f, 1.0f, 1.0f);

            m_sptManTab.depth = 4;
            m_sptManFullBG.depth = 3;
            m_btnManTab.enabled = true;
            m_bmManTab.enabled = true;
            m_lblManTab.color = new Color(0.84f, 0.84f, 0.84f);
        }
    }
    /// <summary>
    /// Adds at most one 1366 by 768 box on this object at z -10 to take clicks meant for widgets
    /// behind it; the null check prevents a second box.
    /// </summary>
    private void CreateModalCollider()
    {
        if (m_modalCollider == null)
        {
            m_modalCollider = gameObject.AddComponent<BoxCollider>();
            m_modalCollider.size = new Vector3(1366, 768, 0);
            m_modalCollider.center = new Vector3(0, 0, ModalColliderZOrder);
        }
    }
    /// <summary>
    /// Destroy removes the component at frame end; the field is cleared at once so a new box can be
    /// created right away.
    /// </summary>
    private void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            Destroy(m_modalCollider);
            m_modalCollider = null;
        }
    }
    /// <summary>
    /// Ignored while the page scroll is tweening or when the mech tab is already active; switching
    /// back re-shows the order panel and reapplies the saved mech sort kind.
    /// </summary>
    private void OnMechTab()
    {
        if (m_pageScroll.Tweening == false && m_tabMode != UITabMode.MechTab)
        {
            m_tabMode = UITabMode.MechTab;
            m_goMechOrder.SetActive(true);
            TabEnabled(UITabMode.MechTab);
            Sort(m_sortKind);
        }
    }
    /// <summary>
    /// The pilot tab hides the order panel and always lists with SK_ALL, because every other sort
    /// kind in Sort matches mech-tab cards only.
    /// </summary>
    private void OnManTab()
    {
        if (m_pageScroll.Tweening == false && m_tabMode != UITabMode.ManTab)
        {
            m_tabMode = UITabMode.ManTab;
            m_goMechOrder.SetActive(false);
            TabEnabled(UITabMode.ManTab);
            Sort(CUISort.SortKind.SK_ALL);
        }
    }
    /// <summary>
    /// Opens the sort window as a message box offset 25 units down; nothing happens while the page
    /// scroll is tweening, and the method stops quietly if the window or its CUISort is missing.
    /// </summary>
    private void OnCategory()
    {
        if (m_pageScroll.Tweening == false)
        {
            GameObject goSort = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechLevelUp/UISort",
                                                    gameObject,
                                                    CUITool.WindowType.WT_MESSAGEBOX,
                                                    new Vector2(0, -25),
                                                    Vector3.one);

            if (goSort == null)
            {
                return;
            }

            CUISort scSort = goSort.GetComponent<CUISort>();
            if (scSort == null)
            {
                return;
            }

            // CUISort receives this object and the name "Sort", which is the name of the private
            // method below.
            scSort.Init(gameObject, goSort, "Sort");
        }
    }
    /// <summary>
    /// Rebuilds the page scroll for the current tab and sort kind. Every branch keeps only cards
    /// whose table entry has m_bEvolution set; SK_ALL filters by tab type, the HP, attack and
    /// initiative kinds copy mech cards into a list sorted high to low, and the element, job and
    /// terrain kinds filter mech cards on one field. Each branch ends with InitPages and sets the
    /// order label.
    /// </summary>
    private void Sort(CUISort.SortKind sortKind)
    {
        // Cleared first so the new listing never mixes with cards from the previous filter.
        m_pageScroll.Clear();

        // Only the mech tab remembers its sort kind, so the pilot tab's forced SK_ALL does not
        // erase the mech choice.
        if (m_tabMode == UITabMode.MechTab)
        {
            m_sortKind = sortKind;
        }

        if (sortKind == CUISort.SortKind.SK_ALL)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab)
                {
                    // Each card ID is looked up in the character data table, and matching cards
                    // are added in garage order.
                    if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                        CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                    {
                        m_pageScroll.AddCard(m_garageList[i]);
                    }
                }
                else if (m_tabMode == UITabMode.ManTab)
                {
                    if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 2 &&
                        CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                    {
                        m_pageScroll.AddCard(m_garageList[i]);
                    }
                }
            }

            // SK_ALL is the only branch that restores a saved page, using the index kept per tab
            // on the main player; without a main player the list opens on its default page.
            CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();
            if (mp != null)
            {
                if (m_tabMode == UITabMode.MechTab)
                {
                    m_pageScroll.InitPages(mp.m_iMechLevelUpPageIndex_MechTab);
                }
                else if (m_tabMode == UITabMode.ManTab)
                {
                    m_pageScroll.InitPages(mp.m_iMechLevelUpPageIndex_ManTab);
                }
            }
            else
            {
                m_pageScroll.InitPages();
            }

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9028);
        }
        else if (sortKind == CUISort.SortKind.SK_HP)
        {
            // Sorting a temporary list of the same card references leaves the order of
            // m_garageList, which SK_ALL uses, untouched.
            List<CCardData> tempSortList = new List<CCardData>();

            for (int i = 0; i < m_garageList.Count; i++)
            {
                // The tab test inside this condition means this branch, like every branch but
                // SK_ALL, adds nothing on the pilot tab.
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    tempSortList.Add(m_garageList[i]);
                }
            }

            // High is Count - 1, so an empty list passes -1 and QuickSort returns at once.
            QuickSort(0, tempSortList.Count - 1, tempSortList, sortKind);

            for (int i = 0; i < tempSortList.Count; i++)
            {
                m_pageScroll.AddCard(tempSortList[i]);
            }

            // Filtered and sorted views open on the default page; the saved page indices are used
            // only for SK_ALL.
            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9039);
            tempSortList = null;
        }
        else if (sortKind == CUISort.SortKind.SK_ATK)
        {
            List<CCardData> tempSortList = new List<CCardData>();

            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    tempSortList.Add(m_garageList[i]);
                }
            }

            // Same descending sort, keyed on attack at the card's current level.
            QuickSort(0, tempSortList.Count - 1, tempSortList, sortKind);

            for (int i = 0; i < tempSortList.Count; i++)
            {
                m_pageScroll.AddCard(tempSortList[i]);
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9040);
            tempSortList = null;
        }
        else if (sortKind == CUISort.SortKind.SK_LEAD)
        {
            List<CCardData> tempSortList = new List<CCardData>();

            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    tempSortList.Add(m_garageList[i]);
                }
            }

            // Same descending sort, keyed on the initiative value returned by GetLead.
            QuickSort(0, tempSortList.Count - 1, tempSortList, sortKind);

            for (int i = 0; i < tempSortList.Count; i++)
            {
                m_pageScroll.AddCard(tempSortList[i]);
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9041);
            tempSortList = null;
        }
        else if (sortKind == CUISort.SortKind.SK_MAINELEMENT1)
        {
            // The three element branches differ only in the m_iMainElement value they match (1, 2
            // or 3) and the label key.
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iMainElement == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9029);
        }
        else if (sortKind == CUISort.SortKind.SK_MAINELEMENT2)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iMainElement == 2 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9030);
        }
        else if (sortKind == CUISort.SortKind.SK_MAINELEMENT3)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iMainElement == 3 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9031);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB1)
        {
            // The six job branches match m_iJobType 1 to 6 in the same way, each with its own
            // label key.
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9042);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB2)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 2 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9043);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB3)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 3 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9044);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB4)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 4 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9045);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB5)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 5 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9046);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB6)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 6 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9047);
        }
        else if (sortKind == CUISort.SortKind.SK_LAND)
        {
            // Terrain branches test one flag each, m_bLand here and m_bSea and m_bAir below; a
            // card with several flags appears under each matching kind.
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bLand == true &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9033);
        }
        else if (sortKind == CUISort.SortKind.SK_SEA)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bSea == true &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9034);
        }
        else if (sortKind == CUISort.SortKind.SK_SKY)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (m_tabMode == UITabMode.MechTab &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == 1 &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bAir == true &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bEvolution == true)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages();
            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9035);
        }
    }

    /// <summary>
    /// In-place recursive quicksort over low to high inclusive, ordering by the chosen stat from
    /// highest to lowest. The first element is the key; j scans left past values not above it and
    /// fills the hole at i, then i scans right past values not below it and fills the hole at j,
    /// until they meet. Example by HP on [3,5,1]: key 3, j skips 1 and stops at 5, which moves to
    /// index 0; i becomes 1 and meets j, and the key lands there, giving [5,3,1]. Equal values may
    /// end on either side, so ties keep no fixed order.
    /// </summary>
    private void QuickSort(int low, int high, List<CCardData> cardList, CUISort.SortKind sortKind)
    {
        int i, j;
        CCardData key = null;
        if (low < high)
        {
            i = low;
            j = high;
            // Taking cardList[low] as the key leaves a hole at low, which the first move from the
            // right fills.
            key = cardList[low];
            while (i < j)
            {
                if (sortKind == CUISort.SortKind.SK_HP)
                {
                    while (i < j && GetHP(cardList[j]) <= GetHP(key)) j--;
                }
                else if (sortKind == CUISort.SortKind.SK_ATK)
                {
                    while (i < j && GetATK(cardList[j]) <= GetATK(key)) j--;
                }
                else if (sortKind == CUISort.SortKind.SK_LEAD)
                {
                    while (i < j && GetLead(cardList[j]) <= GetLead(key)) j--;
                }

                if (i < j)
                {
                    cardList[i] = cardList[j];
                    i++;
                }

                if (sortKind == CUISort.SortKind.SK_HP)
                {
                    while (i < j && GetHP(cardList[i]) >= GetHP(key)) i++;
                }
                else if (sortKind == CUISort.SortKind.SK_ATK)
                {
                    while (i < j && GetATK(cardList[i]) >= GetATK(key)) i++;
                }
                else if (sortKind == CUISort.SortKind.SK_LEAD)
                {
                    while (i < j && GetLead(cardList[i]) >= GetLead(key)) i++;
                }

                if (i < j)
                {
                    cardList[j] = cardList[i];
                    j--;
                }
            }
            // Here i equals j; every entry left of it is at least the key and every entry right of
            // it at most the key, so only the two sides are sorted further.
            cardList[i] = key;
            QuickSort(low, i - 1, cardList, sortKind);
            QuickSort(i + 1, high, cardList, sortKind);
        }
    }

    /// <summary>
    /// Stats depend on level: the card's table entry maps its level to an attribute ID, and HP is
    /// read from that attribute row. Both tables are indexed directly, so each card ID and
    /// attribute ID is expected to have an entry.
    /// </summary>
    private int GetHP(CCardData cardData)
    {
        int iAttr = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardData.m_iCardID].GetAttrID(cardData.m_iLV);

        return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iAttr].m_iHP;
    }
    /// <summary>
    /// Same two-step lookup as GetHP, returning attack.
    /// </summary>
    private int GetATK(CCardData cardData)
    {
        int iAttr = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardData.m_iCardID].GetAttrID(cardData.m_iLV);

        return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iAttr].m_iAttack;
    }
    /// <summary>
    /// Same two-step lookup, returning m_iInitiative; this is the value the SK_LEAD order compares.
    /// </summary>
    private int GetLead(CCardData cardData)
    {
        int iAttr = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardData.m_iCardID].GetAttrID(cardData.m_iLV);

        return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iAttr].m_iInitiative;
    }
    /// <summary>
    /// Sets fixed x and y for the drag collider's center and size, keeping the z values the page
    /// scroll gave it.
    /// </summary>
    private void OnPageScrollCreateDragCollider(BoxCollider bc)
    {
        bc.center = new Vector3(195.25f, -135.2499f, bc.center.z);
        bc.size = new Vector3(495.5f, 375.4999f, bc.size.z);
    }
    private void OnPrevCardPage()
    {
        m_pageScroll.PrevPage();
    }
    private void OnNextCardPage()
    {
        m_pageScroll.NextPage();
    }
    /// <summary>
    /// Toggles select mode. Arming it while the selector holds a card removes that card: the list
    /// item loses its selected mark, its pair flag is recomputed, the selector is cleared and the
    /// mode goes back to None. Arming it with an empty selector leaves the mode at LevelUp so the
    /// next card click fills the slot, and a click while armed just disarms.
    /// </summary>
    private void OnSelector(GameObject sender)
    {
        if (m_selectMode == SelectMode.None)
        {
            m_selectMode = SelectMode.LevelUp;
        }
        else
        {
            m_selectMode = SelectMode.None;
        }

        if (m_selectMode == SelectMode.LevelUp)
        {
            // A CardID above zero is how an occupied selector is told apart from an empty one.
            if (m_selectCard.CardID > 0)
            {
                // If no shown item has the selector's UUID, only the selector is cleared here, and
                // OnShowCardItem sets that item's marks when it is shown.
                CUICardItem ciFind = m_pageScroll.Find(m_selectCard.UUID);

                if (ciFind != null)
                {
                    CUIMechLevelUpCardItem miFind = (CUIMechLevelUpCardItem)ciFind;
                    if (miFind != null)
                    {
                        miFind.Selected = false;

						CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();
						bool bExist = false;
						
						// A card counts as paired when any entry in the main player's pair groups
						// names its UUID, as the robot card for character type 1 or as the pilot
						// card for type 2; the loop stops at the first match.
						foreach (KeyValuePair<int, CPairRobotInfo> kvp in mp.m_CardPairGroup)
						{			                	
				        	if(miFind.CharacterType == 1)
				        	{
								if(kvp.Value.robotCard == miFind.UUID)
								{
									bExist = true;
									break;
								}
				        	}
				        	else if(miFind.CharacterType == 2)
				        	{
								if(kvp.Value.pilotCard == miFind.UUID)
								{
									bExist = true;
									break;
								}
				        	}
				        }
				        
				        if(bExist)
				        {
				        	miFind.CardPairGroup = true;
				        }
				        else
				        {
				        	miFind.CardPairGroup = false;
				        }
                    }
                }

                // The selector is emptied and the mode disarmed in the same step, so removing a
                // card takes a single click.
                m_selectCard.Clear();
                m_selectMode = SelectMode.None;
            }
            else
            {
				// new tutorial arrow remove
				if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
				{
					// Removing the arrow also sets its target's collider to a fixed z of -0.75,
					// replacing the -11 that ForceClick gave it.
					if(m_goArrowSFX != null)
					{
						BoxCollider bc = m_goArrowSFX.transform.parent.GetComponent<BoxCollider>();
		                bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);
						 
						// DestroyImmediate removes the arrow in this frame, and clearing the field
						// keeps the other removal paths from touching it again.
						GameObject.DestroyImmediate(m_goArrowSFX);
						m_goArrowSFX = null;
					}
					// sample collider remove
					DestroyForceClickModalCollider();
				}
			}
        }
    }
    /// <summary>
    /// Outside select mode a card click opens the attribute window; in select mode it loads the
    /// card into the selector, marks it selected and disarms. A sender without
    /// CUIMechLevelUpCardItem does nothing in either mode.
    /// </summary>
    private void OnCardItemClick(GameObject sender)
    {
        CUIMechLevelUpCardItem ieCardItem = sender.GetComponent<CUIMechLevelUpCardItem>();

        if (m_selectMode == SelectMode.None)
        {
            if (ieCardItem != null)
            {
                GameObject goCharacterAttr = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICharacterAttr/UICharacterAttr",
                                                        gameObject,
                                                        CUITool.WindowType.WT_MESSAGEBOX,
                                                        Vector2.zero,
                                                        Vector3.one);

                if (goCharacterAttr == null)
                {
                    return;
                }

                UICharacterAttr scCharacterAttr = goCharacterAttr.GetComponent<UICharacterAttr>();
                if (scCharacterAttr != null)
                {
                    // Mech cards (type 1) pass level, skill level and experience, the last as a
                    // float; pilot cards (type 2) pass only the card ID; any other type gets
                    // neither call.
                    if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[ieCardItem.CardID].m_iCharacterType == 1)
                    {
                        scCharacterAttr.ShowRobot(ieCardItem.CardID,
                                                ieCardItem.LV,
                                                ieCardItem.SkillLV,
                                                (float)ieCardItem.Exp);
                    }
                    else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[ieCardItem.CardID].m_iCharacterType == 2)
                    {
                        scCharacterAttr.ShowHuman(ieCardItem.CardID);
                    }
                }
            }
        }
        else if (m_selectMode == SelectMode.LevelUp)
        {
            if (ieCardItem != null)
            {
                // The selector takes the item's UUID, ID, levels and experience, which OnDestroy
                // later sends to the parent on confirm.
                m_selectCard.SetCard(ieCardItem.UUID, ieCardItem.CardID, ieCardItem.LV, ieCardItem.SkillLV, ieCardItem.Exp);

				ieCardItem.Selected = true;
                m_selectMode = SelectMode.None;
				// new tutorial arrow remove
				if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
				{
					// When a guide is active, picking a card removes its arrow and blocking
					// collider.
					if(m_goArrowSFX != null)
					{
						BoxCollider bc = m_goArrowSFX.transform.parent.GetComponent<BoxCollider>();
		                bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);
						 
						GameObject.DestroyImmediate(m_goArrowSFX);
						m_goArrowSFX = null;
					}
					// sample collider remove
					DestroyForceClickModalCollider();
				}
            }
        }
    }
    /// <summary>
    /// Called by the page scroll for a card item it shows, so items rebuilt on a page change get
    /// their marks back: the item whose UUID matches the selector is marked selected, and any other
    /// gets its pair flag from the main player's pair groups.
    /// </summary>
    private void OnShowCardItem(CUICardItem cardItem)
    {
        CUIMechLevelUpCardItem miCardItem = (CUIMechLevelUpCardItem)cardItem;

        if (miCardItem != null)
        {
            // A selected item skips the pair check, so its pair flag keeps whatever value it
            // already had.
            if (cardItem.UUID == m_selectCard.UUID)
            {
                miCardItem.Selected = true;
            }
            else
            {
                CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();
				bool bExist = false;
				
				foreach (KeyValuePair<int, CPairRobotInfo> kvp in mp.m_CardPairGroup)
				{			                	
		        	if(miCardItem.CharacterType == 1)
		        	{
						if(kvp.Value.robotCard == cardItem.UUID)
						{
							bExist = true;
							break;
						}
		        	}
		        	else if(miCardItem.CharacterType == 2)
		        	{
						if(kvp.Value.pilotCard == cardItem.UUID)
						{
							bExist = true;
							break;
						}
		        	}
		        }
		        
		        if(bExist)
		        {
		        	miCardItem.CardPairGroup = true;
		        }
		        else
		        {
		        	miCardItem.CardPairGroup = false;
		        }
            }
        }
    }
    /// <summary>
    /// Saves the current page per tab on the main player so the next SK_ALL listing can reopen
    /// there. On the mech tab only SK_ALL pages are saved; the pilot tab always lists with SK_ALL,
    /// so it always saves.
    /// </summary>
    private void OnPageScrollChangePage()
    {
        if (m_tabMode == UITabMode.MechTab)
        {
            if (m_sortKind == CUISort.SortKind.SK_ALL)
            {
                CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();
                if (mp != null)
                {
                    mp.m_iMechLevelUpPageIndex_MechTab = m_pageScroll.CurrentPageIndex;
                }
            }
        }
        else if (m_tabMode == UITabMode.ManTab)
        {
            CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();
            if (mp != null)
            {
                mp.m_iMechLevelUpPageIndex_ManTab = m_pageScroll.CurrentPageIndex;
            }
        }
    }
    /// <summary>
    /// Finishes opening: adds the scroll text, creates the page manager on the saved mech page,
    /// registers for tutorial callbacks, and only then calls Sort, so the cards go into the manager
    /// just created.
    /// </summary>
    private void OnStartTweeningEnd()
    {
        CDaemon<GameApp>.Instance.CreateScrollText(gameObject, new Vector3(127f, 270f, 0f), 6000);

        CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (mp != null)
        {
            // Without a main player the manager starts on its default page.
            m_pageScroll.CreateManager(mp.m_iMechLevelUpPageIndex_MechTab);
        }
        else
        {
            m_pageScroll.CreateManager();
        }

        // Registered only when a guide exists; OnDestroy removes the registration.
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
        }

        Sort(m_sortKind);
    }
    /// <summary>
    /// Starts the closing animation: tutorial leftovers are removed first, then the scale tween is
    /// set to shrink from full size to 0.001 with ease-out and to call OnCloseTweeningEnd when it
    /// finishes.
    /// </summary>
    private void OnCloseAnimation()
    {
		// new tutorial arrow remove
		if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
			if(m_goArrowSFX != null)
			{
				BoxCollider bc = m_goArrowSFX.transform.parent.GetComponent<BoxCollider>();
                bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);
				 
				GameObject.DestroyImmediate(m_goArrowSFX);
				m_goArrowSFX = null;
			}
			// sample collider remove
			DestroyForceClickModalCollider();
		}
        m_tweenScale.callWhenFinished = "OnCloseTweeningEnd";
        m_tweenScale.method = UITweener.Method.EaseOut;
        m_tweenScale.from = new Vector3(1.0f, 1.0f, 1.0f);
        m_tweenScale.to = new Vector3(0.001f, 0.001f, 0.001f);
        // Reset then Toggle plays the tween with the values just assigned.
        m_tweenScale.Reset();
        m_tweenScale.Toggle();
    }
    /// <summary>
    /// Runs at most once, because m_instance is null after the first call. It invokes
    /// closeEventHandler, destroys the instance and records Close; Destroy takes effect at frame
    /// end, so setting m_dialogProcess after it still lands before any OnDestroy that Destroy
    /// causes.
    /// </summary>
    private void OnCloseTweeningEnd()
    {
        if (m_instance != null)
        {
            if (closeEventHandler != null)
            {
                closeEventHandler();
            }

            Destroy(m_instance);
            m_instance = null;

            m_dialogProcess = DialogProcess.Close;
        }
    }
    /// <summary>
    /// Confirms the pick without the closing animation: tutorial leftovers are removed,
    /// closeEventHandler runs, the instance is destroyed, and LevelUp is recorded so OnDestroy
    /// sends the selector's card to the parent.
    /// </summary>
    private void OnLevelUp()
    {
        if (m_instance != null)
        {
			if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
			{
				if(m_goArrowSFX != null)
				{
					BoxCollider bc = m_goArrowSFX.transform.parent.GetComponent<BoxCollider>();
	                bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);
					 
					GameObject.DestroyImmediate(m_goArrowSFX);
					m_goArrowSFX = null;
				}
				// sample collider remove
				DestroyForceClickModalCollider();
			}
            if (closeEventHandler != null)
            {
                closeEventHandler();
            }

            Destroy(m_instance);
            m_instance = null;

            m_dialogProcess = DialogProcess.LevelUp;
        }
    }
    /// <summary>
    /// Empties the copied lists, reports the outcome to m_parent, unregisters from the tutorial and
    /// hands this component to MRelease.ClearAllObjectPoint. DontRequireReceiver means a parent
    /// without the named methods raises no error.
    /// </summary>
    private void OnDestroy()
    {
        if (m_garageList != null)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                m_garageList[i] = null;
            }
            m_garageList.Clear();
            m_garageList = null;
        }

        if (m_dialogProcess == DialogProcess.LevelUp)
        {
            CCardData ccLevelUpComplete = new CCardData();
            ccLevelUpComplete.m_sUUID = m_selectCard.UUID;
            ccLevelUpComplete.m_iCardID = m_selectCard.CardID;
            ccLevelUpComplete.m_iLV = m_selectCard.LV;
            ccLevelUpComplete.m_iSkillLV = m_selectCard.SkillLV;
            ccLevelUpComplete.m_iExp = m_selectCard.Exp;

            // The CCardData is built fresh from the values the selector still holds, so clearing
            // the garage list above does not affect it.
            m_parent.SendMessage("OnConfirm", ccLevelUpComplete, SendMessageOptions.DontRequireReceiver);

            // The saved kind is the mech-tab one, because the pilot tab never changes m_sortKind.
            m_parent.SendMessage("OnSaveSortKind", m_sortKind, SendMessageOptions.DontRequireReceiver);
        }
        else if (m_dialogProcess == DialogProcess.Close)
        {
            m_parent.SendMessage("OnClose", SendMessageOptions.DontRequireReceiver);
        }

        if (m_backpackList != null)
        {
            for (int i = 0; i < m_backpackList.Count; i++)
            {
                m_backpackList[i] = null;
            }
            m_backpackList.Clear();
            m_backpackList = null;
        }
        // Unregistering is wrapped so any exception from the guide is swallowed and teardown still
        // reaches the final release call.
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
            }
        }
        catch
        {
        }

        MRelease.ClearAllObjectPoint(this);
    }
    #region INewGuideListener 멤버
    /// <summary>
    /// Returns the class name as a fixed string, so renaming the class does not change what this
    /// returns.
    /// </summary>
    public string GetInterfaceName()
    {
        return "CUIMechLevelUpMain";
    }
    public GameObject GetGameObject()
    {
        return gameObject;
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
    /// Sets up a forced-click tutorial step on widgets named by path under this object. It adds one
    /// full-screen blocker on the card list node, moves each named widget's collider to z -11 so it
    /// stays in front of the blocker, hangs the arrow prefab on the first named widget with the
    /// given local position, Euler rotation and scale, and gives each named card item, selector
    /// item and first OnClick button message the guide's trigger and hook handlers. An empty list
    /// does nothing.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName,
                            Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize,
                            TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        if (lstUIComponentName.Count == 0)
        {
            return;
        }
        GameObject goUIComponent = null;
        // sample modal collider create
        goUIComponent = gameObject.transform.Find("10CardList").gameObject;
        // Created once; a later step reuses an existing blocker where it already is.
        CreateForceClickModalCollider(goUIComponent);

        // modal collider execption
        for (int i = 0; i < lstUIComponentName.Count; ++i)
        {
            Transform tfChild = gameObject.transform.Find(lstUIComponentName[i]);
            if (tfChild != null)
            {
                goUIComponent = tfChild.gameObject;
                BoxCollider bc = goUIComponent.GetComponent<BoxCollider>();
                // Each found widget is expected to carry a BoxCollider; its x and y stay as they
                // are and only the depth changes.
                bc.center = new Vector3(bc.center.x, bc.center.y, ModalColliderZOrder - 1);
            }
        }

        // arrow position
        Transform tfArrowTarget = gameObject.transform.Find(lstUIComponentName[0]);
        // If the first name does not resolve, no arrow is made and no handlers are set, but the
        // blocker and the collider moves above stay in place.
        if (tfArrowTarget == null)
        {
            return;
        }
        goUIComponent = tfArrowTarget.gameObject;
        // A failed load skips only the arrow; the handler wiring below still runs.
        GameObject goArrowPrefab = Assets.Load<GameObject>("SFX/arrow_UI");
        if (goArrowPrefab)
        {
            m_goArrowSFX = Object.Instantiate(goArrowPrefab) as GameObject;
            if (m_goArrowSFX != null)
            {
                // Parenting to the widget makes the arrow's local values relative to it and ties
                // the arrow's lifetime to that widget.
                m_goArrowSFX.transform.parent = goUIComponent.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }

        // Handlers go on whichever of the three click components each widget carries; one widget
        // may carry several of them.
        for (int i = 0; i < lstUIComponentName.Count; ++i)
        {
            Transform tfChild = gameObject.transform.Find(lstUIComponentName[i]);
            if (tfChild != null)
            {
                goUIComponent = tfChild.gameObject;

                // 매카드 리스트
                CUIMechLevelUpCardItem miCardItem = goUIComponent.GetComponent<CUIMechLevelUpCardItem>();
                if (miCardItem != null)
                {
                    miCardItem.triggerClickHandler = triggerHandler;
                    miCardItem.hookClickHandler = hookHandler;
                }

                // 실제 선택된 카드 목록
                CUISelectorCardItem siSetCardItem = goUIComponent.GetComponent<CUISelectorCardItem>();
                if (siSetCardItem != null)
                {
                    siSetCardItem.triggerClickHandler = triggerHandler;
                    siSetCardItem.hookClickHandler = hookHandler;
                }

                // Only the first UIButtonMessage triggered by OnClick is hooked; the break stops
                // at it.
                UIButtonMessage[] bm = goUIComponent.GetComponents<UIButtonMessage>();
                foreach (UIButtonMessage target in bm)
                {
                    if (target.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        target.triggerClickHandler = triggerHandler;
                        target.hookClickHandler = hookHandler;
                        break;
                    }
                }
            }
        }
    }

    public void AddPrefab(List<string> lstUIComponentName,
                          string prefabName,
                          Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {
    }
    #endregion

    // force Click modal Collider
    private void CreateForceClickModalCollider(GameObject obj)
    {
        // Unlike CreateModalCollider, this box goes on the given object, with the same 1366 by 768
        // size and z -10; the null check allows only one at a time.
        if (m_modalForceClickCollider == null)
        {
            m_modalForceClickCollider = obj.AddComponent<BoxCollider>();
            m_modalForceClickCollider.size = new Vector3(1366, 768, 0);
            m_modalForceClickCollider.center = new Vector3(0, 0, ModalColliderZOrder);
        }
    }
    private void DestroyForceClickModalCollider()
    {
        if (m_modalForceClickCollider != null)
        {
            // Removed at once rather than at frame end, so it stops taking clicks in this frame,
            // and the field is cleared so the next ForceClick can create a new one.
            GameObject.DestroyImmediate(m_modalForceClickCollider);
            m_modalForceClickCollider = null;
        }
    }
}
