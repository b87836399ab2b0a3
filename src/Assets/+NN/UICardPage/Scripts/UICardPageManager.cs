/*
 * Splits a number of items into pages of CardPerPage cards and shows one UICardPage at a time,
 * sliding the new page in from one side of PageRange while the old one slides out to the other.
 * InitPages builds the per-page card counts and shows the first page; PrevPage and NextPage (also
 * driven by OnDrag) create the next page, fire OnPrePageShow so listeners can fill its cards, and
 * tween both pages. m_bTweening locks navigation from the start of a swap until _PageIn runs when
 * the incoming page arrives. When UsingPool is true, pages borrow card objects from a fixed ring
 * of pre-made cards and return them when they leave.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICardPageManager : MonoBehaviour
{
    public delegate void UICardPageManagerEvent(int PageIndex, UICardPage Page, UICardPageManager Manager);    
    public UICardPageManagerEvent OnPrePageShow; 

    public delegate void UIDragColliderEvent(BoxCollider bc);
    public UIDragColliderEvent OnCreateDragCollider;

    public GameObject CardPrefabRef; //卡片預置物  
    public UIGrid AlignmentPref; //卡片在分頁上的容器 

    public bool SelfInitialize = false; //自我初始化
    bool UsingPool = false; //啟用物件池

    public bool bTween { get { return m_bTweening; } }

    int m_CurrentPageIndex = 0;
    UICardPage m_CurrentPage;
    GameObject m_CardPrefab;
    int m_CardPoolIndex = 0;
    int m_CardPoolCount = 0;
    GameObject m_CardPrefabPoolRoot;
    List<GameObject> m_CardPrefabPool;

    public int CardPerPage = 25; //一頁卡片數量
    public float SwapPageDuration = 0.75f; //切換頁面時間
    public Vector2 PageRange = new Vector2(-800,  800); //頁面的出現與離開的邊界值
    public Vector2 DragRange = new Vector2(-8, 8); //觸電拖拉的可切頁範圍
    List<int> PageCardCount = new List<int>();

    BoxCollider m_Collider;
    float m_fColliderDepth = 0;
    bool m_bTweening = false;

    void Awake()
    {
        if (SelfInitialize == true)
            InitManager();
    }

    /// <summary>
    /// Clones CardPrefabRef into a hidden template that pages copy, parked far off-screen under the
    /// manager. The pool holds two pages' worth of cards (25 per page gives 50), so the page
    /// sliding in and the page sliding out can hold cards at the same time.
    /// </summary>
    public void InitManager()
    {
        m_CardPrefab = GameObject.Instantiate(CardPrefabRef) as GameObject;
        m_CardPrefab.SetActive(false);
        _UnitAttachParent(m_CardPrefab, gameObject);
        m_CardPrefab.transform.localPosition = new Vector3(3000f, 3000f);
        m_CardPrefab.name = "CardPageItemPrefab";

        if (UsingPool == true)
        {
            m_CardPrefabPoolRoot = new GameObject();
            m_CardPrefabPoolRoot.SetActive(true);
            _UnitAttachParent(m_CardPrefabPoolRoot, gameObject);
            m_CardPrefabPoolRoot.name = "CardPoolRoot";

            List<GameObject> PoolRef = new List<GameObject>();
            m_CardPoolCount = CardPerPage * 2;
            for (int i = 0 ; i < m_CardPoolCount ; ++i)
            {
                GameObject go = GameObject.Instantiate(m_CardPrefab) as GameObject;
                _UnitAttachParent(go, m_CardPrefabPoolRoot);

                go.name = "CardPoolItem";
                go.SetActive(true);

                PoolRef.Add(go);
            }

            m_CardPrefabPool = PoolRef;
        }
    }

    void OnDestroy()
    {
        if (m_CardPrefabPool != null)
        {
            foreach (var go in m_CardPrefabPool)
            {
                Destroy(go);
            }
        }
        Destroy(m_CardPrefabPoolRoot);
        Destroy(m_CardPrefab);
        if (m_CurrentPage) {
            Destroy(m_CurrentPage.gameObject);
            m_CurrentPage = null;
        }

        CardPrefabRef = null;
        AlignmentPref = null;

        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Resets to a fresh set of pages and shows page 0. For example, 60 items at 25 per page give
    /// counts [25, 25, 10]. The index starts at -1 so that NextPage moves it to 0. Zero or negative
    /// counts leave no page and no counts.
    /// </summary>
    public void InitPages(int itemCount)
    {
        if (m_CurrentPage) {
            Destroy(m_CurrentPage.gameObject);
            m_CurrentPage = null;
        }
        m_bTweening = false;

        PageCardCount.Clear();

        if (itemCount <= 0)
            return;

        int PageCount = itemCount / CardPerPage;
        int lastPageCard = itemCount % CardPerPage;


        for (int i = 0 ; i < PageCount ; ++i)
        {
            PageCardCount.Add(CardPerPage);
        }
        
        if (lastPageCard > 0)
            PageCardCount.Add(lastPageCard);

        m_CurrentPageIndex = -1;
        m_CardPoolIndex = 0;
        NextPage();
    }

    /// <summary>
    /// Like InitPages(int), but shows showPageIndex, or the last page when that index is past the
    /// end. For example, 60 items with showPageIndex 5 give 3 pages, so the index is set to 1 and
    /// NextPage lands on page 2.
    /// </summary>
    public void InitPages(int itemCount, int showPageIndex)
    {
        if (m_CurrentPage) {
            Destroy(m_CurrentPage.gameObject);
            m_CurrentPage = null;
        }
        m_bTweening = false;
        PageCardCount.Clear();

        if (itemCount <= 0)
            return;

        int PageCount = itemCount / CardPerPage;
        int lastPageCard = itemCount % CardPerPage;

        for (int i = 0 ; i < PageCount ; ++i)
        {
            PageCardCount.Add(CardPerPage);
        }
        
        if (lastPageCard > 0)
            PageCardCount.Add(lastPageCard);

        // PageCount here must match PageCardCount.Count, so the partial page is counted too.
        if (lastPageCard > 0)
            PageCount++;

        if (PageCount > showPageIndex)
            m_CurrentPageIndex = showPageIndex - 1;
        else
        m_CurrentPageIndex = PageCount - 2;

        m_CardPoolIndex = 0;

        if (m_CurrentPageIndex + 1 < PageCount)
            NextPage();
        else
            PrevPage();
    }

    /// <summary>
    /// Shows the previous page, entering from PageRange.x while the old page leaves toward
    /// PageRange.y. It does nothing on the first page or while a swap is running.
    /// </summary>
    public void PrevPage()
    {
        if (m_CurrentPageIndex - 1 < 0) return;
        if (m_bTweening == true) return;

        m_bTweening = true;

        // Puts the collider's z back to the depth saved when it was created; _PageIn sets it to 0
        // again once the swap ends. On the first swap the collider does not exist yet and this
        // step is skipped.
        if (m_Collider != null)
        {
            Vector3 center = m_Collider.center;
            center.z = m_fColliderDepth;
            m_Collider.center = center;
        }

        // The index must change before _CreatePage, which reads the card count for
        // m_CurrentPageIndex.
        m_CurrentPageIndex--;
        var page = _CreatePage();
        page.transform.localPosition = new Vector3(PageRange.x, 0f, 0f);

        var oldpage = m_CurrentPage;
        if (oldpage != null)
        {
            // The outgoing page is disabled at once and destroyed by _PageOut when its tween ends.
            oldpage.FunctionEnable = false;
            oldpage.OnTweenFinish = _PageOut;
            oldpage.TweenTo(new Vector3(PageRange.y, 0f, 0f), SwapPageDuration);
        }

        m_CurrentPage = page;

        // Fired after m_CurrentPage points to the new page and before it moves, so listeners fill
        // the cards of the page being shown.
        if (OnPrePageShow != null)
            OnPrePageShow(m_CurrentPageIndex, m_CurrentPage, this);

        m_CurrentPage.OnTweenFinish = _PageIn;
        m_CurrentPage.TweenTo(Vector3.zero, SwapPageDuration);
    }

    /// <summary>
    /// Mirror of PrevPage: it shows the next page, entering from PageRange.y while the old page
    /// leaves toward PageRange.x.
    /// </summary>
    public void NextPage()
    {

        if (m_CurrentPageIndex + 1 > (PageCardCount.Count - 1)) return;
        if (m_bTweening == true) return;

        m_bTweening = true;

        if (m_Collider != null)
        {
            Vector3 center = m_Collider.center;
            center.z = m_fColliderDepth;
            m_Collider.center = center;
        }

        m_CurrentPageIndex++;
        var page = _CreatePage();
        page.transform.localPosition = new Vector3(PageRange.y, 0f, 0f);

        var oldpage = m_CurrentPage;
        if (oldpage != null)
        {
            oldpage.FunctionEnable = false;
            oldpage.OnTweenFinish = _PageOut;
            oldpage.TweenTo(new Vector3(PageRange.x, 0f, 0f), SwapPageDuration);
        }

        m_CurrentPage = page;

        if (OnPrePageShow != null)
            OnPrePageShow(m_CurrentPageIndex, m_CurrentPage, this);

        m_CurrentPage.OnTweenFinish = _PageIn;
        m_CurrentPage.TweenTo(Vector3.zero, SwapPageDuration);
    }

    /// <summary>
    /// Re-runs OnPrePageShow for the page on screen without creating or moving a page.
    /// </summary>
    public void RefreshPage()
    {
        if (OnPrePageShow != null)
            OnPrePageShow(m_CurrentPageIndex, m_CurrentPage, this);
    }
    
    public int CurrentPageIndex { 
        get { return m_CurrentPageIndex; }
    }

    public int TotalPageCount 
    { 
        get { return PageCardCount.Count; } 
    }

    public GameObject CardPrefab 
    { 
        get { return m_CardPrefab; } 
    }

    /// <summary>
    /// Parks the given cards under the pool root and hides them. A null array counts as success. It
    /// returns false only when pooling is off.
    /// </summary>
    public bool ReturnPool(ref GameObject[] items)
    {
        if (UsingPool == false) return false; 

        if (items == null) return true;
        foreach (GameObject go in items)
        {
            _UnitAttachParent(go, m_CardPrefabPoolRoot);
            go.SetActive(false);
        }
        return true;
    }

    /// <summary>
    /// Hands out itemCount cards in order from the ring position and wraps to the start if the end
    /// is reached. For example, with 50 cards, position 40 and a request for 25, it gives cards
    /// 40–49 and then 0–14, and the position becomes 15. Because consecutive pages take consecutive
    /// halves, an incoming page does not reuse the cards of the page leaving.
    /// </summary>
    public bool BorrowPool(int itemCount, ref GameObject[] items)
    {
        if (UsingPool == false) return false; 
        if (itemCount > CardPerPage) return false;

        int UsedCount = 0;
        List<GameObject> Pool = new List<GameObject>();
        
        int i;
        for (i = m_CardPoolIndex; i < m_CardPoolCount; ++i)
        {
            if (UsedCount >= itemCount)
                break;

            Pool.Add(m_CardPrefabPool[i]);
            UsedCount++;
        }

        if (UsedCount < itemCount)
        {
            m_CardPoolIndex = 0;
            for (i = m_CardPoolIndex; i < m_CardPoolCount; ++i)
            {
                if (UsedCount >= itemCount)
                    break;
                
                Pool.Add(m_CardPrefabPool[i]);
                UsedCount++;
            }
        }

        // i is where the last loop stopped, which may equal m_CardPoolCount. The next call then
        // finds nothing in its first loop and wraps to 0.
        m_CardPoolIndex = i;
        items = Pool.ToArray();

        return true;
    }

    /// <summary>
    /// Completion handler of the incoming page. It re-enables the page and clears the swap lock,
    /// which is the only place besides InitPages where the lock is released.
    /// </summary>
    void _PageIn(UICardPage sender)
    {
        if (sender != null)
        {
            sender.OnTweenFinish = null;
            sender.FunctionEnable = true;
        }

        // Reading _SelfCollider creates the drag collider on the first page arrival.
        Vector3 center = _SelfCollider.center;
        center.z = 0;
        _SelfCollider.center = center;

        m_bTweening = false;
    }

    /// <summary>
    /// Completion handler of the outgoing page. Its pooled cards go back to the pool before the
    /// page object is destroyed.
    /// </summary>
    void _PageOut(UICardPage sender)
    {
        if (sender != null)
        {
            sender.OnTweenFinish = null;
            if (UsingPool == true)
            {//返回物件池
                ReturnPool(ref sender.Items);
            }
            Destroy(sender.gameObject);
        }
    }

    /// <summary>
    /// Builds an empty page under the manager sized for PageCardCount[m_CurrentPageIndex], so the
    /// index must already be in range. It copies the grid layout from AlignmentPref when one is set
    /// and names the page after its index, such as "Page2".
    /// </summary>
    UICardPage _CreatePage()
    {
        GameObject go = new GameObject();
        _UnitAttachParent(go, gameObject);
        UICardPage up = go.AddComponent<UICardPage>();

        up.CardPageManager = this;
        up.CardPrefab = CardPrefab;
        if (UsingPool == true)
            up.InsertCards(PageCardCount[m_CurrentPageIndex]);
        else
            up.Create(PageCardCount[m_CurrentPageIndex]);

        if (AlignmentPref)
        {
            up.AlignmentGrid.arrangement = AlignmentPref.arrangement;
            up.AlignmentGrid.cellHeight = AlignmentPref.cellHeight;
            up.AlignmentGrid.cellWidth = AlignmentPref.cellWidth;
            up.AlignmentGrid.maxPerLine = AlignmentPref.maxPerLine;
        }

        up.gameObject.name = "Page" + m_CurrentPageIndex.ToString();
        up.CardPageManager = this;
        return up;
    }

    /// <summary>
    /// Reparents with identity local position, rotation and scale, and copies the parent's layer.
    /// It does nothing if either object is null.
    /// </summary>
    void _UnitAttachParent(GameObject child, GameObject parent)
    {
        if (child == null || parent == null)
            return;

        Transform t = child.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        child.layer = parent.layer;
    }

    public delegate void DragDelegate();
    public DragDelegate OnDragDelegate;
    /// <summary>
    /// A drag right past DragRange.y (8 by default) goes back a page, and a drag left past
    /// DragRange.x goes forward. OnDragDelegate fires even when the page call returns early at the
    /// first or last page.
    /// </summary>
    public void OnDrag(Vector2 v2)
    {
        if (m_bTweening) return;
        if (v2.x > DragRange.y)
        {
            PrevPage();
            if (OnDragDelegate != null) OnDragDelegate();
        }
        else if (v2.x < DragRange.x)
        {
            NextPage();
            if (OnDragDelegate != null) OnDragDelegate();
        }
    }
    /// <summary>
    /// Adds an NGUI widget-sized trigger collider on first use and remembers its original center z
    /// in m_fColliderDepth before zeroing it. OnCreateDragCollider lets a listener adjust the new
    /// collider.
    /// </summary>
    BoxCollider _SelfCollider{
        get
        {
            if (m_Collider == null)
            {
                m_Collider = NGUITools.AddWidgetCollider(gameObject);
                m_Collider.isTrigger = true;
                Vector3 center = m_Collider.center;
                m_fColliderDepth = center.z;
                center.z = 0;
                m_Collider.center = center;

                if(OnCreateDragCollider != null)
                    OnCreateDragCollider(m_Collider);
            }

            return m_Collider;
        }
    }
}
