/*
 * Runs the window where the player picks one main mech and a set of material mechs from their
 * garage for merging. Awake caches the child widgets and hooks the page scroll and selector
 * callbacks to this class. Init copies in the garage list and any preselected main mech. Start
 * sets the label texts and leads to OnStartTweeningEnd, which builds the page manager, registers
 * with the new-player guide and calls Sort to fill the card list. Clicks are read through a
 * three-state SelectMode: the selector's slot buttons change the mode, and each card click then
 * acts according to it. Both ways of closing (OnOK and the close tween) record a DialogProcess,
 * which OnDestroy reports to the parent object by SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Implements INewGuideListener so the guide can restrict clicks to named child widgets and point
/// at them with an arrow effect through ForceClick.
/// </summary>
public class CUIMechMergeMain : MonoBehaviour, INewGuideListener
{
    /// <summary>
    /// Signature of the callback that runs just before the window root is destroyed, from either
    /// OnOK or OnCloseTweeningEnd.
    /// </summary>
    public delegate void CloseEventHandler();

    /// <summary>
    /// Z offset used by the full-screen blocking colliders. ForceClick moves each guide target's
    /// collider to ModalColliderZOrder - 1, which is -11, one unit past the -10 blocker on the
    /// negative side.
    /// </summary>
    private const int ModalColliderZOrder = -10;

    /// <summary>
    /// None: a card click opens a detail window, or unmarks a material card. MainMech: the next
    /// accepted card click becomes the main mech. MaterialMech: card clicks add or remove
    /// materials.
    /// </summary>
    public enum SelectMode
    {
        None,
        MainMech,
        MaterialMech,
    }

    /// <summary>
    /// Invoked at most once per window, because both close paths check and null m_instance first.
    /// </summary>
    public CloseEventHandler closeEventHandler;

    //-----------------------------------------

    private GameObject m_parent;
    /// <summary>
    /// Window root passed to Init. Destroying it closes the window, and it is nulled afterwards so
    /// a second close request does nothing.
    /// </summary>
    private GameObject m_instance;

    /// <summary>
    /// Scale tween on this object. If it is disabled when Start runs, list setup happens right
    /// away.
    /// </summary>
    private TweenScale m_tweenScale;

    /// <summary>
    /// Destroyed and cleared by DestroyModalCollider whenever it is set.
    /// </summary>
    private Transform m_tfUICharAttr;

    // Label
    private UILabel m_lblMechTab;
    private UILabel m_lblMainMechTitle;
    private UILabel m_lblMaterialMechTitle;

    private UILabel m_lblOrder;
    private UILabel m_lblOrderButton;
    
    /// <summary>
    /// Full-screen collider added to this object by CreateModalCollider at most once, until
    /// DestroyModalCollider removes it.
    /// </summary>
    private BoxCollider m_modalCollider;

    /// <summary>
    /// Blocker collider added to the card list object during a guide step. It stays null if that
    /// object already had a BoxCollider.
    /// </summary>
    private BoxCollider m_modalForceClickCollider;

    private CUIPageScroll m_pageScroll;
    private CUIMechMergeSelector m_selector;

    /// <summary>
    /// Main mech handed in by the caller. It is applied to the selector in Init, applied again in
    /// the first Update, and then cleared.
    /// </summary>
    private CCard m_prevMainMech;

    /// <summary>
    /// Current click mode. Every selector and card handler reads it and changes it.
    /// </summary>
    private SelectMode m_selectMode;

    /// <summary>
    /// Private copies of the caller's garage entries. Sort filters and orders from this list.
    /// </summary>
    private List<CCardData> m_garageList;

    /// <summary>
    /// Active sort or filter. It is sent to the parent on OK, and the page index is saved only
    /// while it is SK_DEFAULT.
    /// </summary>
    private CUISort.SortKind m_sortKind;

    /// <summary>
    /// Records how the window ended. OnDestroy reads it, and None makes OnDestroy send nothing.
    /// </summary>
    private DialogProcess m_dialogProcess;

    /// <summary>
    /// Arrow effect spawned by ForceClick. Any handler that completes the guided action destroys
    /// it.
    /// </summary>
    private GameObject m_goArrowSFX = null;

    /// <summary>
    /// OK and Close select which messages OnDestroy sends to the parent.
    /// </summary>
    private enum DialogProcess
    {
        None,
        Close,
        OK
    }

    /// <summary>
    /// Builds a fresh CCardData from the selector's main slot on each read. A CardID of zero or
    /// less means no main mech is chosen, so it returns null.
    /// </summary>
    public CCardData MainMech
    {
        get
        {
            if (m_selector.MainMech.CardID > 0)
            {
                return new CCardData()
                    {
                        m_sUUID = m_selector.MainMech.UUID,
                        m_iCardID = m_selector.MainMech.CardID,
                        m_iLV = m_selector.MainMech.LV,
                        m_iSkillLV = m_selector.MainMech.SkillLV,
                        m_iExp = m_selector.MainMech.Exp
                    };
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Passes through the selector's current material list.
    /// </summary>
    public List<CCardData> MaterialMech
    {
        get
        {
            return m_selector.MaterialMech.GetMaterialList();
        }
    }

    //-----------------------------------------

    void Awake()
    {
        // Every Find path below must match the prefab's child hierarchy. A missing child gives a
        // null Transform, and the GetComponent call on it throws.
        m_tweenScale = gameObject.GetComponent<TweenScale>();

        m_lblMechTab = gameObject.transform.Find("3MechTab/Text").GetComponent<UILabel>();

        m_pageScroll = gameObject.transform.Find("8CardList/3PageScrollView/UIPageScroll").GetComponent<CUIPageScroll>();
        // The page scroll calls back into this class when a card is clicked, when a card item is
        // shown, when the page changes, and when it creates its drag collider.
        m_pageScroll.fpCardItemClickHandler = OnCardItemClick;
        m_pageScroll.fpShowCardItemHandler = OnShowCardItem;
        m_pageScroll.fpChangePageHandler = OnPageScrollChangePage;
        m_pageScroll.fpCreateDragCollider = OnPageScrollCreateDragCollider;

        m_selector = gameObject.transform.Find("9Selector").GetComponent<CUIMechMergeSelector>();
        // The selector reports clicks on its main slot and on its material slots through these
        // handlers.
        m_selector.fpMainMechClickHandler = OnMainMech;
        m_selector.fpAddMaterialHandler = OnAddMaterialMech;
        m_selector.fpRemoveMaterialHandler = OnRemoveMaterialMech;

        m_lblMainMechTitle = gameObject.transform.Find("9Selector/1MainMech/1Label").GetComponent<UILabel>();

        m_lblMaterialMechTitle = gameObject.transform.Find("9Selector/2MaterialMech/1Label").GetComponent<UILabel>();

        m_lblOrder = gameObject.transform.Find("10CategoryOrder/1OrderText").GetComponent<UILabel>();
        m_lblOrderButton = gameObject.transform.Find("10CategoryOrder/2Order/Label").GetComponent<UILabel>();

        // Created empty here so Init can append to it.
        m_garageList = new List<CCardData>();

        m_selectMode = SelectMode.None;

        m_dialogProcess = DialogProcess.None;

        // Both blocking colliders start absent and are created only on demand.
        m_modalCollider = null;

        m_modalForceClickCollider = null;

        m_tfUICharAttr = null;
    }

    // Use this for initialization
    public void Init(GameObject parent, GameObject instance, List<CCardData> garageList, CCard prevMainMech, CUISort.SortKind sortKind)
    {
        // Init uses m_selector and m_garageList from Awake, and Start's Sort reads m_garageList
        // and m_sortKind set here. So Init has to come after Awake and before Start runs.
        m_parent = parent;
        m_instance = instance;

        m_sortKind = sortKind;

        // Each entry is rebuilt field by field into a new CCardData, so later changes to the
        // caller's objects do not reach this list. A null garageList throws at Count.
        for (int i = 0; i < garageList.Count; i++)
        {
            CCardData newCardData = new CCardData();

            newCardData.m_sUUID = garageList[i].m_sUUID;
            newCardData.m_iCardID = garageList[i].m_iCardID;
            newCardData.m_iLV = garageList[i].m_iLV;
            newCardData.m_iExp = garageList[i].m_iExp;
            newCardData.m_iSkillLV = garageList[i].m_iSkillLV;

            m_garageList.Add(newCardData);
        }

        m_prevMainMech = prevMainMech;

        // Fills the selector's main slot from the carried-in card. Update writes the same values
        // once more on the first frame.
        if (m_prevMainMech != null)
        {
            m_selector.MainMech.UUID = m_prevMainMech.uuid;
            m_selector.MainMech.CardID = m_prevMainMech.infoID;
            m_selector.MainMech.LV = m_prevMainMech.level;
            m_selector.MainMech.SkillLV = m_prevMainMech.skillLevel;
            m_selector.MainMech.Exp = m_prevMainMech.experience;
        }
    }

    void Start()
    {
        // Label texts come from the UI content table by numeric id.
        m_lblMechTab.text = CDaemon<CommonData>.Instance.UIContent(5001);
        m_lblOrderButton.text = CDaemon<CommonData>.Instance.UIContent(9032);
        m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9028);
        m_lblMainMechTitle.text = CDaemon<CommonData>.Instance.UIContent(7021);
        m_lblMaterialMechTitle.text = CDaemon<CommonData>.Instance.UIContent(7022);

        // When the opening tween is disabled, the setup in OnStartTweeningEnd is run directly from
        // here.
        if (!m_tweenScale.enabled)
        {
            OnStartTweeningEnd();
        }
    }

    /// <summary>
    /// Adds a 1366 by 768 box collider centred on this object at z -10. The null check keeps it to
    /// one instance.
    /// </summary>
    private void CreateModalCollider()
    {
        if (m_modalCollider == null)
        {
            m_modalCollider = gameObject.AddComponent<BoxCollider>();
            m_modalCollider.size = new Vector3(1366f, 768f, 0f);
            m_modalCollider.center = new Vector3(0f, 0f, ModalColliderZOrder);
        }
    }

    /// <summary>
    /// DestroyImmediate removes the collider within this frame. The same call also tears down any
    /// character-attribute page referenced by m_tfUICharAttr.
    /// </summary>
    private void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            DestroyImmediate(m_modalCollider);
            m_modalCollider = null;
        }

        // 關閉內容頁
        if (m_tfUICharAttr != null)
        {
            Destroy(m_tfUICharAttr.gameObject);
            m_tfUICharAttr = null;
        }
    }
    
    /// <summary>
    /// Does nothing while the page scroll is animating. Otherwise it opens the sort window parented
    /// to this object and hands it this object, the window, and the string "Sort", which matches
    /// the Sort method below.
    /// </summary>
    void OnCategory()
    {
        if (!m_pageScroll.Tweening)
        {
            GameObject go = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechLevelUp/UISort",
                gameObject,
                CUITool.WindowType.WT_MESSAGEBOX,
                new Vector2(0f, -25f),
                Vector3.one);

            if (go == null)
            {
                return;
            }

            CUISort uiSort = go.GetComponent<CUISort>();
            if (uiSort == null)
            {
                return;
            }

            uiSort.Init(gameObject, go, "Sort");
        }
    }

    /// <summary>
    /// Clears the scroll and refills it from m_garageList. Only entries whose character type is
    /// CT_ROBOT are added. SK_HP, SK_ATK and SK_LEAD list all robots in descending stat order, and
    /// every other kind filters by element, job or terrain flag while keeping garage order. A sort
    /// kind matching no branch leaves the scroll cleared, with no cards, no InitPages call and an
    /// unchanged label.
    /// </summary>
    void Sort(CUISort.SortKind sortKind)
    {
        m_pageScroll.Clear();

        m_sortKind = sortKind;

        if (sortKind == CUISort.SortKind.SK_DEFAULT)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            // Only the default order restores the page index saved by OnPageScrollChangePage. With
            // no main player, InitPages is called without an index.
            CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer(); 
            if (player != null)
            {
                m_pageScroll.InitPages(player.m_iMechMergePageIndex);
            }
            else
            {
                m_pageScroll.InitPages();
            }

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9028);
        }
        else if (sortKind == CUISort.SortKind.SK_HP)
        {
            // Robots are gathered into a temporary list, so sorting reorders only that list and
            // never m_garageList. With no robots, high is -1 and QuickSort returns at once.
            List<CCardData> cardList = new List<CCardData>();
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT)
                {
                    cardList.Add(m_garageList[i]);
                }
            }

            // 進行排序
            QuickSort(0, cardList.Count - 1, cardList, sortKind);

            // Cards are added in the sorted order, highest HP first. Paging then starts from
            // InitPages' default because the sorted list differs from the saved default layout.
            for (int i = 0; i < cardList.Count; i++)
            {
                m_pageScroll.AddCard(cardList[i]);
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9039);

            cardList = null;
        }
        else if (sortKind == CUISort.SortKind.SK_ATK)
        {
            // Same gather, sort and add sequence as the HP branch, ordered by attack.
            List<CCardData> cardList = new List<CCardData>();
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT)
                {
                    cardList.Add(m_garageList[i]);
                }
            }

            // 進行排序
            QuickSort(0, cardList.Count - 1, cardList, sortKind);

            for (int i = 0; i < cardList.Count; i++)
            {
                m_pageScroll.AddCard(cardList[i]);
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9040);

            cardList = null;
        }
        else if (sortKind == CUISort.SortKind.SK_LEAD)
        {
            // Same sequence again, ordered by the attribute row's m_iInitiative value.
            List<CCardData> cardList = new List<CCardData>();
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT)
                {
                    cardList.Add(m_garageList[i]);
                }
            }

            // 進行排序
            QuickSort(0, cardList.Count - 1, cardList, sortKind);

            for (int i = 0; i < cardList.Count; i++)
            {
                m_pageScroll.AddCard(cardList[i]);
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9041);

            cardList = null;
        }
        else if (sortKind == CUISort.SortKind.SK_MAINELEMENT1)
        {
            // The element filters keep robots whose m_iMainElement is 1, 2 or 3. No sort is
            // applied, so garage order is kept.
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iMainElement == 1)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數


            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9029);
        }
        else if (sortKind == CUISort.SortKind.SK_MAINELEMENT2)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iMainElement == 2)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9030);
        }
        else if (sortKind == CUISort.SortKind.SK_MAINELEMENT3)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iMainElement == 3)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9031);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB1)
        {
            // The job filters keep robots whose m_iJobType equals 1 through 6, one value per
            // branch.
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 1)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9042);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB2)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 2)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9043);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB3)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 3)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9044);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB4)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 4)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9045);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB5)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 5)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9046);
        }
        else if (sortKind == CUISort.SortKind.SK_JOB6)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iJobType == 6)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9047);
        }
        else if (sortKind == CUISort.SortKind.SK_LAND)
        {
            // The terrain filters test separate boolean flags, so a robot with several flags set
            // appears under each matching filter.
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bLand)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9033);
        }
        else if (sortKind == CUISort.SortKind.SK_SEA)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bSea)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9034);
        }
        else if (sortKind == CUISort.SortKind.SK_SKY)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT &&
                    CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_garageList[i].m_iCardID].m_bAir)
                {
                    m_pageScroll.AddCard(m_garageList[i]);
                }
            }

            m_pageScroll.InitPages(); // 初始換頁數

            m_lblOrder.text = CDaemon<CommonData>.Instance.UIContent(9035);
        }
    }

    // 進行快速排序
    private void QuickSort(int low, int high, List<CCardData> cardList, CUISort.SortKind sortKind)
    {
        // Hole-filling quicksort in descending order, with the first element as pivot. From the
        // right it stops at a value strictly greater than the pivot and moves it into the hole at
        // i. From the left it stops at a value strictly less and moves it into the hole at j. The
        // pivot lands where i meets j, and both sides recurse. Sort calls it only with SK_HP,
        // SK_ATK or SK_LEAD.
        int i, j;
        CCardData card = null;

        if (low < high)
        {
            i = low; j = high;
            card = cardList[low];
            // Example with HP values [5,9,3,7] and pivot 5: 7 fills slot 0, 9 is passed over, 3
            // fills slot 3, and 5 lands in slot 2, giving [7,9,5,3]. Recursing on [7,9] gives
            // [9,7], so the final order is [9,7,5,3].
            while (i < j)
            {
                // HP, ATK, LEAD 只有這3種排序方式

                if (sortKind == CUISort.SortKind.SK_HP)
                {
                    while (i < j && GetHP(cardList[j]) <= GetHP(card))
                    {
                        j--;
                    }
                }
                else if (sortKind == CUISort.SortKind.SK_ATK)
                {
                    while (i < j && GetATK(cardList[j]) <= GetATK(card))
                    {
                        j--;
                    }
                }
                else if (sortKind == CUISort.SortKind.SK_LEAD)
                {
                    while (i < j && GetLead(cardList[j]) <= GetLead(card))
                    {
                        j--;
                    }
                }

                // Values equal to the pivot are passed over by both scans, so they can end up on
                // either side. The relative order of equal stats is not kept.
                if (i < j)
                {
                    cardList[i] = cardList[j];
                    i++;
                }

                if (sortKind == CUISort.SortKind.SK_HP)
                {
                    while (i < j && GetHP(cardList[i]) >= GetHP(card))
                    {
                        i++;
                    }
                }
                else if (sortKind == CUISort.SortKind.SK_ATK)
                {
                    while (i < j && GetATK(cardList[i]) >= GetATK(card))
                    {
                        i++;
                    }
                }
                else if (sortKind == CUISort.SortKind.SK_LEAD)
                {
                    while (i < j && GetLead(cardList[i]) >= GetLead(card))
                    {
                        i++;
                    }
                }

                if (i < j)
                {
                    cardList[j] = cardList[i];
                    j--;
                }
            }
            // i equals j here, and that slot is the pivot's final place. Everything left of it is
            // at least the pivot and everything right of it is at most the pivot.
            cardList[i] = card;
            QuickSort(low, i - 1, cardList, sortKind);
            QuickSort(i + 1, high, cardList, sortKind);
        }
    }

    /// <summary>
    /// Maps the card's id and current level to an attribute row id through GetAttrID, then reads HP
    /// from that row. GetATK and GetLead below follow the same two-step lookup.
    /// </summary>
    private int GetHP(CCardData cardData)
    {
        int attrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardData.m_iCardID].GetAttrID(cardData.m_iLV);
        return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[attrID].m_iHP;
    }
    private int GetATK(CCardData cardData)
    {
        int attrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardData.m_iCardID].GetAttrID(cardData.m_iLV);
        return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[attrID].m_iAttack;
    }
    private int GetLead(CCardData cardData)
    {
        int attrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardData.m_iCardID].GetAttrID(cardData.m_iLV);
        return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[attrID].m_iInitiative;
    }
    

    /// <summary>
    /// Clicking the main slot toggles the mode: None becomes MainMech, and any other mode becomes
    /// None. Entering MainMech with a main already set deselects that main instead. Entering it
    /// with no main set leaves the window waiting for a card click.
    /// </summary>
    private void OnMainMech(GameObject sender)
    {
        switch (m_selectMode)
        {
            case SelectMode.None:
                {
                    m_selectMode = SelectMode.MainMech;
                }
                break;

            default:
                {
                    m_selectMode = SelectMode.None;
                }
                break;
        }

        if (m_selectMode == SelectMode.MainMech)
        {
            if (m_selector.MainMech.CardID > 0)
            {
                // 採取舊有的，將狀態復原
                CUICardItem mech = m_pageScroll.Find(m_selector.MainMech.UUID);
                // Find can return null. In that case no card item is restored and only the
                // selector is cleared.
                if (mech != null)
                {
                    CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
                    bool cardPairGroup = false;
                    // A card counts as part of a pair group when any group entry's robotCard
                    // equals its UUID. That decides whether the old main goes back to the
                    // CardPairGroup look or to None.
                    foreach (KeyValuePair<int, CPairRobotInfo> pair in player.m_CardPairGroup)
                    {
                        if (pair.Value.robotCard == mech.UUID)
                        {
                            cardPairGroup = true;
                            break;
                        }
                    }

                    if (cardPairGroup)
                    {
                        mech.MechType = CUICardItem.UIType.CardPairGroup;
                    }
                    else
                    {
                        mech.MechType = CUICardItem.UIType.None;
                    }
                }

                // Materials are cleared with the main because material selection requires a main
                // (see OnAddMaterialMech).
                m_selector.MainMech.Clear();
                m_selector.MaterialMech.Clear();

                m_selectMode = SelectMode.None;
            }
            else
            {
                if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                {
                    // Guide cleanup: puts the arrow's parent collider back at z -0.75 from the -11
                    // set in ForceClick, destroys the arrow, and drops the blocker collider.
                    if (m_goArrowSFX != null)
                    {
                        BoxCollider bc = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
                        bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);

                        DestroyImmediate(m_goArrowSFX);
                        m_goArrowSFX = null;
                    }

                    DestroyForceClickModalCollider();
                }
            }
        }
    }

    /// <summary>
    /// From None, material mode is entered only if the material slots are not full and a main mech
    /// is chosen. Otherwise, and from any other mode, the mode becomes None.
    /// </summary>
    private void OnAddMaterialMech()
    {
        switch (m_selectMode)
        {
            case SelectMode.None:
                {
                    if (m_selector.MaterialMech.IsFull())
                    {
                        m_selectMode = SelectMode.None;
                    }
                    else
                    {
                        if (m_selector.MainMech.CardID <= 0)
                        {
                            m_selectMode = SelectMode.None;
                        }
                        else
                        {
                            m_selectMode = SelectMode.MaterialMech;
                        }
                    }
                }
                break;

            default:
                {
                    m_selectMode = SelectMode.None;
                }
                break;
        }

        // Redraws the visible cards so OnShowCardItem can re-flag pair-group cards for the new
        // mode.
        m_pageScroll.RefreshPage();

        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            if (m_goArrowSFX != null)
            {
                BoxCollider bc = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
                bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);

                DestroyImmediate(m_goArrowSFX);
                m_goArrowSFX = null;
            }

            DestroyForceClickModalCollider();
        }
    }

    /// <summary>
    /// Starts the scrolling text, builds the page manager at the saved page index when a player
    /// exists, and registers with the guide. Sort then fills the list using the sort kind given to
    /// Init.
    /// </summary>
    void OnStartTweeningEnd()
    {
        // 跑馬燈
        CDaemon<GameApp>.Instance.CreateScrollText(gameObject, new Vector3(127f, 270f, 0f), 5000);

        CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (player != null)
        {
            m_pageScroll.CreateManager(player.m_iMechMergePageIndex);
        }
        else
        {
            m_pageScroll.CreateManager();
        }

        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
        }

        Sort(m_sortKind);
    }

    /// <summary>
    /// Writes the carried-in main mech into the selector again and nulls the reference. Later
    /// frames skip this block.
    /// </summary>
    void Update()
    {
        if (m_prevMainMech != null)
        {
            // 需要注意的是他只有被呼叫的第1次會有作用

            m_selector.MainMech.UUID = m_prevMainMech.uuid;
            m_selector.MainMech.CardID = m_prevMainMech.infoID;
            m_selector.MainMech.LV = m_prevMainMech.level;
            m_selector.MainMech.SkillLV = m_prevMainMech.skillLevel;
            m_selector.MainMech.Exp = m_prevMainMech.experience;

            m_prevMainMech = null;
        }
    }

    /// <summary>
    /// Resizes the page scroll's drag collider to a fixed area and keeps its z values.
    /// </summary>
    void OnPageScrollCreateDragCollider(BoxCollider bc)
    {
        bc.center = new Vector3(195.25f, -135.2499f, bc.center.z);
        bc.size = new Vector3(495.5f, 375.4999f, bc.size.z);
    }

    /// <summary>
    /// Page buttons forward straight to the page scroll. Page changes come back through
    /// OnPageScrollChangePage.
    /// </summary>
    void OnPrevCardPage()
    {
        m_pageScroll.PrevPage();
    }

    void OnNextCardPage()
    {
        m_pageScroll.NextPage();
    }

    /// <summary>
    /// Runs the close callback, destroys the window root and marks the result OK. OnDestroy then
    /// sends OnConfirm and OnSaveSortKind. Guide cleanup here runs only when an arrow exists, and
    /// the blocker is removed along with it.
    /// </summary>
    void OnOK()
    {
        if (m_instance != null)
        {
            if (closeEventHandler != null)
            {
                closeEventHandler();
            }

            Destroy(m_instance);
            m_instance = null;

            m_dialogProcess = DialogProcess.OK;
        }

        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            if (m_goArrowSFX != null)
            {
                BoxCollider bc = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
                bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);

                DestroyImmediate(m_goArrowSFX);
                m_goArrowSFX = null;

                DestroyForceClickModalCollider();
            }
        }
    }

    /// <summary>
    /// Plays the tween from full size down to 0.001 with ease-out and names OnCloseTweeningEnd as
    /// the finish callback. Reset followed by Toggle restarts the tween from its new start values.
    /// </summary>
    void OnCloseAnimation()
    {
        m_tweenScale.callWhenFinished = "OnCloseTweeningEnd";
        m_tweenScale.method = UITweener.Method.EaseOut;
        m_tweenScale.from = new Vector3(1f, 1f, 1f);
        m_tweenScale.to = new Vector3(0.001f, 0.001f, 0.001f);
        m_tweenScale.Reset();
        m_tweenScale.Toggle();
    }

    /// <summary>
    /// Same teardown as OnOK, but the result is marked Close, so OnDestroy sends only OnClose.
    /// </summary>
    void OnCloseTweeningEnd()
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
    /// The effect of a card click depends on the mode. In None, clicking a marked material unmarks
    /// it and switches to material mode, and clicking any other card opens its detail window. In
    /// MainMech, an unmarked or pair-group card becomes the main. In MaterialMech, a card outside a
    /// pair group is toggled in or out of the materials. m_selector.Check runs after every click.
    /// </summary>
    public void OnCardItemClick(GameObject sender)
    {
        CUICardItem cardItem = sender.GetComponent<CUICardItem>();

        if (m_selectMode == SelectMode.None)
        {
            if (cardItem != null)
            {
                if (cardItem.MechType == CUICardItem.UIType.MaterialMech)
                {
                    // Removing a material while in None leaves the user in material mode, ready to
                    // pick a replacement.
                    m_selector.MaterialMech.RemoveMaterial(cardItem.CardData);

                    cardItem.MechType = CUICardItem.UIType.None;
                    m_selectMode = SelectMode.MaterialMech;
                }
                else
                {
                    GameObject go = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICharacterAttr/UICharacterAttr",
                                                                            gameObject,
                                                                            CUITool.WindowType.WT_MESSAGEBOX,
                                                                            Vector2.zero,
                                                                            Vector3.one);
                    if (go == null)
                    {
                        return;
                    }

                    UICharacterAttr charAttr = go.GetComponent<UICharacterAttr>();
                    if (charAttr != null)
                    {
                        // The detail window shows robots with level, skill level and experience,
                        // and humans by id alone. Any other character type opens the window
                        // without filling it.
                        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardItem.CardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT)
                        {
                            charAttr.ShowRobot(cardItem.CardID, cardItem.LV, cardItem.SkillLV, (float)cardItem.Exp);
                        }
                        else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardItem.CardID].m_iCharacterType == (int)CHARACTERTYPE.CT_HUMAN)
                        {
                            charAttr.ShowHuman(cardItem.CardID);
                        }
                    }
                }
            }
        }

        else if (m_selectMode == SelectMode.MainMech)
        {
            if (cardItem != null)
            {
                // Cards already marked MainMech or MaterialMech are ignored here. The mode then
                // stays MainMech until an accepted card is clicked.
                if (cardItem.MechType == CUICardItem.UIType.None ||
                    cardItem.MechType == CUICardItem.UIType.CardPairGroup)
                {
                    m_selector.MainMech.UUID = cardItem.UUID;
                    m_selector.MainMech.CardID = cardItem.CardID;
                    m_selector.MainMech.LV = cardItem.LV;
                    m_selector.MainMech.SkillLV = cardItem.SkillLV;
                    m_selector.MainMech.Exp = cardItem.Exp;

                    cardItem.MechType = CUICardItem.UIType.MainMech;

                    m_selectMode = SelectMode.None;

                    if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                    {
                        if (m_goArrowSFX != null)
                        {
                            BoxCollider bc = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
                            bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);

                            DestroyImmediate(m_goArrowSFX);
                            m_goArrowSFX = null;

                            DestroyForceClickModalCollider();
                        }
                    }
                }
            }
        }

        else if (m_selectMode == SelectMode.MaterialMech)
        {
            if (cardItem != null)
            {
                // The CardPairGroup flag is set by OnShowCardItem only while in material mode, so
                // pair-group cards cannot be added as materials.
                if (!cardItem.CardPairGroup)
                {
                    if (cardItem.MechType == CUICardItem.UIType.None)
                    {
                        m_selector.MaterialMech.AddMaterial(cardItem.CardData);
                        cardItem.MechType = CUICardItem.UIType.MaterialMech;

                        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                        {
                            if (m_goArrowSFX != null)
                            {
                                BoxCollider bc = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
                                bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);

                                DestroyImmediate(m_goArrowSFX);
                                m_goArrowSFX = null;

                                DestroyForceClickModalCollider();
                            }
                        }
                    }
                    else if (cardItem.MechType == CUICardItem.UIType.MaterialMech)
                    {
                        m_selector.MaterialMech.RemoveMaterial(cardItem.CardData);
                        cardItem.MechType = CUICardItem.UIType.None;
                    }
                }
            }

            // Checked even when the click was ignored. Once the slots are full, the mode drops to
            // None and the page redraws.
            if (m_selector.MaterialMech.IsFull())
            {
                m_selectMode = SelectMode.None;

                m_pageScroll.RefreshPage();
            }
        }

        m_selector.Check(); // 檢查並且設定相對應的狀態
    }

    /// <summary>
    /// The page scroll calls this for each card item it displays, and the item's look is chosen
    /// here. A UUID equal to the main's gives MainMech. Otherwise a match in the material list
    /// gives MaterialMech, and a pair-group match runs last, so CardPairGroup overrides
    /// MaterialMech.
    /// </summary>
    public void OnShowCardItem(CUICardItem cardItem)
    {
        CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();

        if (cardItem.UUID == m_selector.MainMech.UUID)
        {
            // 索引的也是主機才會顯示
            cardItem.MechType = CUICardItem.UIType.MainMech;
        }
        else
        {
            // The flag is cleared first and then set again only in material mode, so it reflects
            // the mode current at the last redraw.
            cardItem.CardPairGroup = false;

            if (m_selectMode == SelectMode.MaterialMech)
            {
                foreach (var pair in player.m_CardPairGroup)
                {
                    if (pair.Value.robotCard == cardItem.UUID)
                    {
                        cardItem.CardPairGroup = true;
                        break;
                    }
                }
            }

            // Example: a card that is both a material and in a pair group first gets MaterialMech,
            // then CardPairGroup from the loop below.
            List<CCardData> material = m_selector.MaterialMech.GetMaterialList();
            if (material.Count > 0)
            {
                for (int i = 0; i < material.Count; i++)
                {
                    if (cardItem.UUID == material[i].m_sUUID)
                    {
                        // 索引的也是材料機體，或者卡組的機體則不能點選
                        cardItem.MechType = CUICardItem.UIType.MaterialMech;

                        break;
                    }
                }
            }

            // 在卡組中
            foreach (var pair in player.m_CardPairGroup)
            {
                if (pair.Value.robotCard == cardItem.UUID)
                {
                    cardItem.MechType = CUICardItem.UIType.CardPairGroup;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The page index is stored only under the default order, because Sort restores it only for
    /// SK_DEFAULT and the other orders produce different page layouts.
    /// </summary>
    void OnPageScrollChangePage()
    {
        if (m_sortKind == CUISort.SortKind.SK_DEFAULT)
        {
            CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
            if (player != null)
            {
                player.m_iMechMergePageIndex = m_pageScroll.CurrentPageIndex;
            }
        }
    }

    /// <summary>
    /// Called by the selector when a material slot is emptied. It unmarks the matching card if the
    /// page scroll finds it, returns to None and re-runs Check.
    /// </summary>
    public void OnRemoveMaterialMech(CCardData cardData)
    {
        CUICardItem cardItem = m_pageScroll.Find(cardData.m_sUUID);
        if (cardItem != null)
        {
            cardItem.MechType = CUICardItem.UIType.None;
        }

        m_selectMode = SelectMode.None;
        m_selector.Check();
    }


    /// <summary>
    /// Sends the result first, while m_garageList and the selector state are still intact.
    /// SendMessage runs synchronously, so the parent's OnConfirm can still read MainMech and
    /// MaterialMech from the component passed to it.
    /// </summary>
    void OnDestroy()
    {
        switch (m_dialogProcess)
        {
            case DialogProcess.OK:
                {
                    // OnConfirm receives this component, and OnSaveSortKind receives the active
                    // sort kind so the caller can reopen with it.
                    m_parent.SendMessage("OnConfirm", this, SendMessageOptions.DontRequireReceiver);
                    m_parent.SendMessage("OnSaveSortKind", m_sortKind, SendMessageOptions.DontRequireReceiver);
                }
                break;

            case DialogProcess.Close:
                {
                    m_parent.SendMessage("OnClose", SendMessageOptions.DontRequireReceiver);
                }
                break;
        }


        // 釋放
        if (m_garageList != null)
        {
            // Nulls each entry and then the list itself, after the parent has been notified.
            for (int i = 0; i < m_garageList.Count; i++)
            {
                m_garageList[i] = null;
            }
            m_garageList.Clear();
            m_garageList = null;
        }

        MRelease.ClearAllObjectPoint(this);

        // Any exception from removing the guide listener during teardown is caught and ignored.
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
    }

    #region [ INewGuideListener ]

    /// <summary>
    /// Fixed name that identifies this listener to the guide.
    /// </summary>
    public string GetInterfaceName()
    {
        return "CUIMechMergeMain";
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// No action for this window.
    /// </summary>
    public void BeforePlayAVG()
    {
    }

    public void AfterPlayAVG()
    {
    }

    /// <summary>
    /// No action for this window.
    /// </summary>
    public void EnableUI(int iUIID)
    {
    }

    /// <summary>
    /// An empty name list does nothing. Otherwise it adds the blocker on the card list, moves each
    /// found target's collider to z -11, attaches the arrow to the first target, and routes the
    /// guide's handlers into each target's card item and first OnClick button message. Names are
    /// paths relative to this object, and each found target must carry a BoxCollider.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName,
                           Vector3 arrowPosition,
                           Vector3 arrowRotation,
                           Vector3 arrowSize,
                           TriggerClickHandler triggerHandler,
                           HookClickHandler hookHandler)
    {
        if (lstUIComponentName.Count == 0)
        {
            return;
        }

        GameObject goForeTarget = null;

        // (1)避免產生UI的部分誤觸

        GameObject cardpageObject = gameObject.transform.Find("8CardList").gameObject;
        // The blocker is added only when "8CardList" has no BoxCollider of its own.
        CreateForceClickModalCollider(cardpageObject);

        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            Transform foreTargetTransform = gameObject.transform.Find(lstUIComponentName[i]);

            if (foreTargetTransform != null)
            {
                goForeTarget = foreTargetTransform.gameObject;

                BoxCollider bc = goForeTarget.GetComponent<BoxCollider>();
                // The click handlers later set this back to -0.75 when they remove the arrow.
                bc.center = new Vector3(bc.center.x, bc.center.y, ModalColliderZOrder - 1f);
            }
        }

        // (2)產生驚嘆號

        Transform firstTargetTransform = gameObject.transform.Find(lstUIComponentName[0]);
        // The arrow needs the first name to resolve. If it does not, the handlers below are not
        // wired either.
        if (firstTargetTransform == null)
        {
            return;
        }
        goForeTarget = firstTargetTransform.gameObject;

        // If the prefab fails to load, no arrow is shown, but the targets' handlers are still
        // wired below.
        GameObject goPrefab = Assets.Load<GameObject>("SFX/arrow_UI");
        if (goPrefab)
        {
            var tempGameObject = Instantiate(goPrefab) as GameObject;
            m_goArrowSFX = tempGameObject;

            if (m_goArrowSFX != null)
            {
                m_goArrowSFX.transform.parent = goForeTarget.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation.x, arrowRotation.y, arrowRotation.z);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }

        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            Transform allowTargetTransform = gameObject.transform.Find(lstUIComponentName[i]);

            if (allowTargetTransform != null)
            {
                goForeTarget = allowTargetTransform.gameObject;

                CUICardItem card = goForeTarget.GetComponent<CUICardItem>();
                if (card != null)
                {
                    card.triggerClickHandler = triggerHandler;
                    card.hookClickHandler = hookHandler;
                }

                // Only the first button message triggered OnClick gets the guide handlers. Other
                // button messages on the same object are left alone.
                UIButtonMessage[] components = goForeTarget.GetComponents<UIButtonMessage>();
                foreach (UIButtonMessage component in components)
                {
                    if (component.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        component.triggerClickHandler = triggerHandler;
                        component.hookClickHandler = hookHandler;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// No action for this window.
    /// </summary>
    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {
    }

    /// <summary>
    /// Adds a 1366 by 768 collider at z -10 to the given object. Nothing is added if one is already
    /// tracked or if the object already has a BoxCollider.
    /// </summary>
    private void CreateForceClickModalCollider(GameObject obj)
    {
        if (m_modalForceClickCollider == null)
        {
            BoxCollider bc = obj.GetComponent<BoxCollider>();
            if (bc == null)
            {
                m_modalForceClickCollider = obj.AddComponent<BoxCollider>();
                m_modalForceClickCollider.size = new Vector3(1366f, 768f, 0f);
                m_modalForceClickCollider.center = new Vector3(0f, 0f, ModalColliderZOrder);
            }
        }
    }

    /// <summary>
    /// DestroyImmediate removes the blocker in the same frame, so the next click is no longer
    /// absorbed by it.
    /// </summary>
    private void DestroyForceClickModalCollider()
    {
        if (m_modalForceClickCollider != null)
        {
            DestroyImmediate(m_modalForceClickCollider);
            m_modalForceClickCollider = null;
        }
    }

    #endregion
}
