using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 路徑管理器負責顯示關卡圖示、關卡連結線、船移動動畫。
/// </summary>
public class UIStagePathManager : MonoBehaviour
{
    /// <summary>
    /// Path line width.
    /// </summary>
    public const float lineWidth = 5f;

    /// <summary>
    /// Background container of the path, must be parent.
    /// </summary>
    public GameObject background = null;
    
    /// <summary>
    /// Information of the path.
    /// </summary>
    public UIStageManager stageManager = null;

    /// <summary>
    /// Selected stage on the path.
    /// </summary>
    public UIStage selectedStage = null;

    /// <summary>
    /// Boat object for moving animation.
    /// </summary>
    public GameObject boat = null;

    /// <summary>
    /// Boat move speed.
    /// </summary>
    public float moveSpeed = 0.05f;

    /// <summary>
    /// Path links.
    /// </summary>
    private readonly List<GameObject> lines = new List<GameObject>();

    /// <summary>
    /// Stages on the path.
    /// </summary>
    private Dictionary<int, GameObject> stageNodes = new Dictionary<int, GameObject>();

    /// <summary>
    /// Boat rotation
    /// </summary>
    public Vector3[] boatForward = new Vector3[3];

    /// <summary>
    /// Boat next target
    /// </summary>
    [SerializeField]
    private Vector3 boatTarget = Vector3.zero;

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    private void Start()
    {
        boat.transform.localRotation = Quaternion.Euler(boatForward[0]);
    }

    // Update is called once per frame
    private void Update()
    {
        // If boat is moving.
        if ((boatTarget - Vector3.zero).sqrMagnitude > float.Epsilon)
        {
            // Calculate move delta.
            Vector3 delta = boatTarget - boat.transform.position;
            delta.z = 0.0f;
            float span = Mathf.Min(delta.magnitude, Time.deltaTime * moveSpeed);
            delta = delta.normalized * span;

            // Move the boat.
            if (span > 1e-06f)
            {
                // Change direction.
                if (delta.x >= 0.0f)
                    boat.transform.localRotation = Quaternion.Euler(boatForward[1]);
                else
                    boat.transform.localRotation = Quaternion.Euler(boatForward[2]);

                // Change position.
                boat.transform.position += delta;
            }
            else
            {
                boatTarget = Vector3.zero;
                stageManager.UpdateWorldButton();
            } // Else if.
        } // If.
    }

    public void OnEnable()
    {
        if (boat)
            boat.SetActive(true);
    }

    private void OnDisable()
    {
        if (boat)
        {
            boat.SetActive(false);
            boat.transform.localPosition = boatTarget = Vector3.zero;
        } // If.
    }

    /// <summary>
    /// Reset and initialize path display.
    /// </summary>
    /// <param name="worldID"> World ID to display. </param>
    /// <param name="e">
    /// <para>Stage type to display;</para>
    /// <para>Can combine by using "|".</para>
    /// </param>
    public void Reset(int worldID, EStageType e)
    {
        // Query all stages needed.
        List<int> stageIDs = StageData.GetStageIDs(worldID, e);

        // Clear all data.
        stageNodes.Clear();

        // Add all stages from data.
        CMainPlayer p = CDaemon<GameApp>.isQuitting ? null : CDaemon<GameApp>.Instance.GetMainPlayer();
        if (p == null)
            return;

        foreach (int id in stageIDs)
        {
            // Show only enterable stages.
            if (!StageData.IsEnterable(id))
                continue;

            // Check entering stage condition.
            int previousStageID = StageData.GetPreviousStageID(id, -1);
            if (previousStageID > 0)
            {
                if (p.IsWorldOrStageClear(previousStageID))
                {
                    AddNode(id);
                    if (stageNodes.ContainsKey(previousStageID) && stageNodes.ContainsKey(id))
                        AddLine(stageNodes[previousStageID].transform.localPosition, stageNodes[id].transform.localPosition);
                } // If.
            }
            else if (previousStageID == 0)
                AddNode(id);
        } // For.

        // Select stage.
        if (p && stageNodes.ContainsKey(stageManager.selectedStageID))
            Select(stageManager.selectedStageID);
        else
        {
            foreach (int id in stageNodes.Keys)
            {
                Select(id);
                break;
            } // For.
        } // Else if.
    }

    /// <summary>
    /// Clear all stages and path display.
    /// </summary>
    public void Clear()
    {
        // Clear all links from the path.
        foreach (GameObject o in lines)
            GameObject.Destroy(o);

        // Clear all stages from path.
        foreach (GameObject o in stageNodes.Values)
            GameObject.Destroy(o);
        List<int> keys = new List<int>(stageNodes.Keys);
        foreach (int stageID in keys)
            stageNodes[stageID] = null;

        // Reset data.
        stageNodes.Clear();
        lines.Clear();
        selectedStage = null;
    }

    /// <summary>
    /// <para>Add a new stage node.</para>
    /// <para>If instantiate fail or stage not found, do nothing.</para>
    /// </summary>
    /// <param name="stageID"> Stage data to build. </param>
    public void AddNode(int stageID)
    {
        // Get icon.
        if (CDaemon<CommonData>.isQuitting || !CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
        {
            Debug.LogWarning("stage icon not found" + "\n" + "stage id: " + stageID);
            return;
        }
        StageEntry stage = CDaemon<CommonData>.Instance.Stage.Entries[stageID];

        // Create icon object.
        GameObject prefab = CDaemon<CUITool>.Instance.GetUIAsset(@"ScenePageData/UIStage/" + stage.IconName);
        if (prefab == null)
        {
            Debug.LogWarning("stage icon not found" + "\n" + "stage icon name: " + stage.IconName);
            return;
        }
        var obj = Instantiate(prefab) as GameObject;
        if (obj == null)
        {
            Debug.LogWarning("stage icon instantiate failed");
            return;
        }

        // Set position.
        var point = StageData.GetPosition(stageID);
        var position = background.transform.localPosition;
        position.x += point.x;
        position.y -= point.y;
        position.z = -1f;

        // Add to path.
        obj.transform.parent = transform;
        obj.transform.localPosition = position;
        obj.transform.localScale = Vector3.one;
        obj.name = "Stage " + stageID;

        // Bind data.
        var ui = obj.GetComponent<UIStage>();
        if (ui)
        {
            ui.StageID = stageID;
            ui.StageManager = stageManager;
            ui.PathManager = this;
        }

        // Register stage.
        if (stageNodes != null && !stageNodes.ContainsKey(stageID))
            stageNodes.Add(stageID, obj);
    }

    /// <summary>
    /// <para>Select and display path to the specified stage.</para>
    /// <para>If stage not found, do nothing.</para>
    /// </summary>
    /// <param name="stageID"></param>
    public void Select(int stageID)
    {
        if (stageManager && stageNodes.ContainsKey(stageID))
        {
            var ui = stageNodes[stageID].GetComponent<UIStage>();
            var position = ui.transform.localPosition;
            position.z = -10f;
            if (boat)
                boat.transform.localPosition = position;

            _SelectAndShowTips(ui);
            stageManager._NotifyStageSelected(stageID);
        }
        else
        {
            Debug.LogWarning("stage not found" + "\n" + "stage id: " + stageID);
            return;
        }

    }

    /// <summary>
    /// Add a link between 2 points, with links between models.
    /// </summary>
    /// <param name="from"> Node from. </param>
    /// <param name="to"> Node to. </param>
    public void AddLine(Vector3 from, Vector3 to)
    {
        GameObject prefab = CDaemon<CUITool>.Instance.GetUIAsset(@"ScenePageData/UIStage/Line");
        GameObject line = Instantiate(prefab) as GameObject;
        line.transform.parent = transform;
        lines.Add(line);
        Vector3 delta = to - from;
        line.transform.localScale = new Vector3(delta.magnitude, lineWidth, 1f);
        line.transform.localPosition = from + new Vector3(0, 0, 1);
        Quaternion quaternion = new Quaternion();
        quaternion.SetFromToRotation(Vector3.right, delta);
        line.transform.localRotation = quaternion;
    }

    /// <summary>
    /// Call when player select another stage.
    /// Restore orignal stage and select new one.
    /// </summary>
    /// <param name="stage"></param>
    private void _SelectAndShowTips(UIStage stage)
    {
        if (selectedStage)
            selectedStage.HideTips();
        selectedStage = stage;
        selectedStage.ShowTips();
    }

    /// <summary>
    /// Move character to the other stage.
    /// </summary>
    /// <param name="stage"></param>
    /// <returns></returns>
    public bool MoveTo(UIStage stage)
    {
        return MoveTo(stage.StageID);
    }

    /// <summary>
    /// Move character to the other stage.
    /// </summary>
    /// <param name="stageID"> Stage to move. </param>
    public bool MoveTo(int stageID)
    {
        if (selectedStage && stageNodes.ContainsKey(stageID))
        {
            var stage = stageNodes[stageID];
            var ui = stage.GetComponent<UIStage>();

            _SelectAndShowTips(ui);
            boatTarget = stage.transform.position;
            if (boat)
                boatTarget.z = boat.transform.position.z;

            // Hide world change button when moving.
            if (stageManager.PreviousWorldButton)
                stageManager.PreviousWorldButton.SetActive(false);
            if (stageManager.NextWorldButton)
                stageManager.NextWorldButton.SetActive(false);

            return true;
        }
        else
            return false;
    }
}

/// <summary>
/// 此類封裝W_SCENE_MAP_DATA_STRUCT結構相關的操作。
/// </summary>
public static class WorldMapData
{
    /// <summary>
    /// Mapping for next world ID query.
    /// </summary>
    internal static readonly Dictionary<int, int> m_mapNextWorlds = new Dictionary<int, int>();


    /// <summary>
    /// Mapping for last stage ID on the world.
    /// </summary>
    internal static readonly Dictionary<int, int> m_mapLastStages = new Dictionary<int, int>();

    /// <summary>
    /// Check if the specified world is exist or not.
    /// </summary>
    /// <param name="worldID"> World ID. </param>
    public static bool IsWorldExist(int worldID)
    {
        
        return CDaemon<CommonData>.isQuitting ? false : CDaemon<CommonData>.Instance.WorldMap.Entries.ContainsKey(worldID);
    }

    /// <summary>
    /// Get world ID for initialize.
    /// </summary>
    /// <returns> World ID. </returns>
    public static int GetDefaultWorldID()
    {
        
        // Find all world, query the ain in order.
        if (CDaemon<CommonData>.isQuitting)
        {
            // Do nothing.
        }
        else
        {
            foreach (int id in CDaemon<CommonData>.Instance.WorldMap.Entries.Keys)
                return id;
        } // Else if.

        Debug.LogWarning("default world id not found");
        return 0;
    }

/// <summary>
/// <para>Get previous world ID assigned for specified world.</para>
/// <para>If previous world not found, return notFound.</para>
/// </summary>
/// <param name="worldID"> World ID. </param>
/// <param name="notFound"> Result to return if stage not found. </param>
/// <returns> Previous world ID. </returns>
    public static int GetPreviousWorldID(int worldID, int notFound = 0)
    {

        if (CDaemon<CommonData>.isQuitting)
        {
            // Do nothing.
        }
        else if (CDaemon<CommonData>.Instance.WorldMap.Entries.ContainsKey(worldID))
            return CDaemon<CommonData>.Instance.WorldMap.Entries[worldID].RequestWorldID;

        Debug.LogWarning("previous world id not found" + "\n" + "world id: " + worldID);
        return notFound;
    }

    /// <summary>
    /// <para>Get next world ID assigned for specified world.</para>
    /// <para>If next world not found, return notFound.</para>
    /// </summary>
    /// <param name="worldID"> World ID. </param>
    /// <param name="notFound"> Result to return if stage not found. </param>
    /// <returns> Next world ID. </returns>
    public static int GetNextWorldID(int worldID, int notFound)
    {
        Initialize();
        if (m_mapNextWorlds.ContainsKey(worldID))
            return m_mapNextWorlds[worldID];

        Debug.LogWarning("next world id not found" + "\n" + "world id: " + worldID);
        return notFound;
    }

    /// <summary>
    /// <para>Get last stage ID for specified world.</para>
    /// <para>If last stage not found, return notFound.</para>
    /// </summary>
    /// <param name="worldID"> World ID. </param>
    /// <param name="notFound"> Result to return if stage not found. </param>
    /// <returns> Last stage ID for the world. </returns>
    public static int GetLastStageID(int worldID, int notFound = -1)
    {
        Initialize();
        if (m_mapLastStages.ContainsKey(worldID))
            return m_mapLastStages[worldID];

        Debug.LogWarning("last stage id not found" + "\n" + "world id: " + worldID);
        return notFound;
    }

    /// <summary>
    /// Check if specified world is an activity or not.
    /// </summary>
    /// <param name="worldID"> World ID. </param>
    /// <returns>
    /// <para>True if the world is an activity.</para>
    /// <para>False elsewise.</para>
    /// </returns>
    public static bool IsActivity(int worldID)
    {
        if (CDaemon<CommonData>.isQuitting)
        {
            // Do nothing.
        }
        else if (CDaemon<CommonData>.Instance.WorldMap.Entries.ContainsKey(worldID))
            return CDaemon<CommonData>.Instance.WorldMap.Entries[worldID].Type == EWorldMapType.ACTIVITY;

        Debug.LogWarning("world type not found" + "\n" + "world id: " + worldID);
        return false;
    }

    /// <summary>
    /// Get name of the world.
    /// </summary>
    /// <param name="worldID"> World ID. </param>
    /// <param name="notFound"> Result to return if stage not found. </param>
    /// <returns> Name of the world. </returns>
    public static string GetName(int worldID, string notFound)
    {
        if (CDaemon<CommonData>.isQuitting)
        {
            // Do nothing
        }
        else if (CDaemon<CommonData>.Instance.WorldMapName.Entries.ContainsKey(worldID))
            return CDaemon<CommonData>.Instance.WorldMapName.Entries[worldID].Name;

        Debug.LogWarning("world name not found" + "\n" + "world id: " + worldID);
        return notFound;
    }

    /// <summary>
    /// Get description of the world.
    /// </summary>
    /// <param name="worldID"> World ID. </param>
    /// <param name="notFound"> Result to return if stage not found. </param>
    /// <returns> Description of the world. </returns>
    public static string GetDetail(int worldID, string notFound)
    {
        if (CDaemon<CommonData>.isQuitting)
        {
            // Do nothing
        }
        else if (CDaemon<CommonData>.Instance.WorldMapName.Entries.ContainsKey(worldID))
            return CDaemon<CommonData>.Instance.WorldMapName.Entries[worldID].Description;

        Debug.LogWarning("world description not found" + "\n" + "world id: " + worldID);
        return notFound;
    }

    /// <summary>
    /// Get background image file name of the world.
    /// </summary>
    /// <param name="worldID"> World ID. </param>
    /// <param name="notFound"> Result to return if stage not found. </param>
    /// <returns> Background image file name of the world. </returns>
    public static string GetImageName(int worldID, string notFound)
    {
        if (CDaemon<CommonData>.isQuitting)
        {
            // Do nothing
        }
        else if (CDaemon<CommonData>.Instance.WorldMap.Entries.ContainsKey(worldID))
            return CDaemon<CommonData>.Instance.WorldMap.Entries[worldID].StageBG;

        Debug.LogWarning("world background not found" + "\n" + "world id: " + worldID);
        return notFound;
    }

    /// <summary>
    /// Create next world mapping cache for query.
    /// </summary>
    internal static void Initialize()
    {
        if (m_mapNextWorlds.Count > 0 || CDaemon<CommonData>.isQuitting)
            return;

        foreach (KeyValuePair<int, WorldMapEntry> kvp in CDaemon<CommonData>.Instance.WorldMap.Entries)
        {
            int next = kvp.Value != null ? kvp.Value.RequestWorldID : 0;
            if (next > 0 && !m_mapNextWorlds.ContainsKey(next))
                m_mapNextWorlds.Add(next, kvp.Key);
        }

        if (m_mapLastStages.Count > 0 || CDaemon<CommonData>.isQuitting)
            return;

        foreach (KeyValuePair<int, StageEntry> kvp in CDaemon<CommonData>.Instance.Stage.Entries)
        {
            bool isEnd = kvp.Value != null ? kvp.Value.IsEnd : false;
            if (isEnd && kvp.Value.Type == EStageType.NORMAL && !m_mapLastStages.ContainsKey(kvp.Value.WorldID))
                m_mapLastStages.Add(kvp.Value.WorldID, kvp.Key);
        }
    }
}

public sealed class UICardIconNameStatics
{

    /// <summary>
    /// 卡牌編輯界面中卡牌屬性標誌名稱列表
    /// </summary>
    static private readonly String[] mTeamArrangeElementIDs = 
		{
			"M04_p22",
			"M04_p21",
			"M04_p20",
			"M04_p25"
		};

    /// <summary>
    /// 卡牌編輯界面中卡牌稀有度標誌名稱列表
    /// </summary>
    static private readonly String[] mTeamArrangeQualityIDs = 
		{
			"M07_p3", // Matches quality star 3.
			"M07_p4", // Matches quality star 4.
			"M07_p5", // Matches quality star 5.
			"M07_p6", // Matches quality star 6.
			"M07_p7"  // Matches quality star 7.
		};

    /// <summary>
    /// B幣充值 - 免費BABY卡牌標誌
    /// </summary>
    static private readonly String[] mInGamePurchaseFlagIDs = 
		{
			string.Empty,
			"m11_p2",	// EMBKIndex.FreeBabyCard
			"m11_p3"	// EMBKIndex.FreeSpecialBabyCard
		};

    /// <summary>
    /// B幣充值 - 確認介面 - 卡牌稀有度標誌名稱列表
    /// </summary>
    static private readonly String[] mInGamePurchaseQualityIDs = 
		{
			"m11_p9", // no quality Star baby
			"m11_p13",// Jade Dragon Baby
			"m11_p10",// Silver Rabit Baby
			"m11_p11",// Golden Cock Baby
			"m11_p12",// Special Golden Cock Baby

		};

    public static String[] TeamArrangeQualityIDs
    {
        get { return mTeamArrangeQualityIDs; }
    }

    public static String[] TeamArrangeElementIDs
    {
        get { return mTeamArrangeElementIDs; }
    }

    public static String[] InGamePurchaseFlagIDs
    {
        get { return mInGamePurchaseFlagIDs; }
    }

    public static String[] InGamePurchaseQualityIDs
    {
        get { return mInGamePurchaseQualityIDs; }
    }



} // class UICardIconNameStatics

sealed public class CDebugCardData
{
    int m_iCardKind;
    int m_iCardLevel;
    int m_iCardQualityID;
    int m_iCardElementID;

    string m_sCardUUID;
    string m_sCardIconID; //美術卡片ID

    public CDebugCardData()
    {

        m_iCardKind = -1;
        m_iCardLevel = -1;
        m_iCardQualityID = -1;
        m_iCardElementID = -1;

        m_sCardUUID = null;
        m_sCardIconID = null;
    }

    public int CardKind { 
        get { return m_iCardKind; } 
        set { m_iCardKind = value; }
    }

   
    public int CardLevel { 
        get { return m_iCardLevel; } 
        set { m_iCardLevel = value; }
    }

    public int CardQualityID { 
        get { return m_iCardQualityID; } 
        set{ m_iCardQualityID = value; }
    }


    public int CardElementID { 
        get { return m_iCardElementID; } 
        set{ m_iCardElementID = value; }
    }

    public string CardIconID { 
        get { return m_sCardIconID; } 
        set { m_sCardIconID = value; }
    }


    public string CardUUID { 
        get { return m_sCardUUID; } 
        set { m_sCardUUID = value; }
    }

}// CDebugCardData class


/// <summary>此類用於展示確認賣出多卡片頁面</summary>
public class UIConfirmSoldCardsManager : MonoBehaviour
{

    /// <summary>翻頁時事件</summary>
    public delegate void DelegateEvent(UIConfirmSoldCardsManager sender);
    /// <summary>翻頁時事件</summary>
    public UIConfirmSoldCardsManager.DelegateEvent onPageRefresh;

    #region Serialized Fields

    [SerializeField]
    private GameObject ManagerRoot;

    public UICardPageManager target;

    /// <summary>卡片預置物</summary>
    [SerializeField]
    private GameObject CardPrefab;
    /// <summary>對齊預置物</summary>
    [SerializeField]
    private UIGrid AlignmentPref;

    // Position where this instance appears on
    [SerializeField]
    private Vector3 UIPosition = Vector3.zero;

    [SerializeField]
    private int m_CurrentPageIndex;
    #endregion

    #region Fields & Properties

    // Gets the current page index.
    public int CurrentPageIndex
    {
        get { return m_CurrentPageIndex; }
    }

    private int m_TotalPageCount;

    // Gets total page count.
    public int TotalPageCount
    {
        get { return m_TotalPageCount; }
    }

    protected bool m_bManagerReady = false;

    // Gets a value indicating whether UI Manager initialized.
    public bool ManagerReady
    {
        get { return m_bManagerReady; }
    }
    #endregion
    #region References
    private CMainPlayer m_MainPlayerRef;
    private System.Collections.Generic.Dictionary<string, CCard> m_MainPlayerCardAlbum; // Shortcut to the main player
    private System.Collections.Generic.Dictionary<int, CCharacterDataEntry> m_CharacterDataMap;
    #endregion
    private System.Collections.Generic.List<string> m_SaleCardUUIDs;

    private void Awake()
    {
        m_SaleCardUUIDs = new System.Collections.Generic.List<string>();
        if (ManagerRoot == null)
        {
            ManagerRoot = this.gameObject;
        }
        m_bManagerReady = true;

        m_MainPlayerRef = CDaemon<GameApp>.Instance.GetMainPlayer();
        m_MainPlayerCardAlbum = m_MainPlayerRef.m_CardAlbum;
        m_CharacterDataMap = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry;
    }

    private void OnDestroy()
    {
        onPageRefresh = null;

        ManagerRoot = null;
        target = null;
        CardPrefab = null;
        AlignmentPref = null;
        m_SaleCardUUIDs.Clear(); m_SaleCardUUIDs = null;

        m_MainPlayerRef = null;
        m_MainPlayerCardAlbum = null;
        m_CharacterDataMap = null;

        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Create the manager dynamically and start to build pages.
    /// </summary>
    void _CreateManager()
    {
        if (target)
        {
            Destroy(target.gameObject);
        }

        GameObject obj = NGUITools.AddChild(ManagerRoot);
        target = obj.AddComponent<UICardPageManager>();

        _InitSaleManager();
        _InitSalePages();
    }
    /// <summary>
    /// Initialize sold cards manager
    /// </summary>
    void _InitSaleManager()
    {
        target.name = "_SaleCardsManager";
        target.CardPrefabRef = CardPrefab;
        target.AlignmentPref = AlignmentPref;
        target.PageRange = new Vector2(-800f, 800f);
        target.CardPerPage = 12;
        target.InitManager();
        // Apply position.
        ManagerRoot.transform.localPosition = UIPosition;
    }

    void _InitSalePages()
    {
        target.OnPrePageShow = _PreSalePageShow;
        if (target)
            target.InitPages(m_SaleCardUUIDs.Count);
    }

    void _PreSalePageShow(int index, UICardPage page, UICardPageManager manager)
    {
        if (page == null || page.Items == null || manager == null)
            return;
        int perPageCount = manager.CardPerPage;
        int startIndex = index * perPageCount;
        int takingCount = page.Items.Length;
        // 這一次建置中，針對頁面中每個項目取巻軸中的片段所需的index數值(變數)
        System.Collections.Generic.List<string> range = m_SaleCardUUIDs.GetRange(startIndex, takingCount);

        // 每一個page中的每一個item都要考慮，這個item是如何顯示的。
        for (int i = 0; i < takingCount; ++i)
        {
            UISoldCardContainer container = page.Items[i].GetComponent<UISoldCardContainer>();
            if (container == null)
                continue;
            string uuid = range[i];
            // Get the card's level.
            CCard card;
            m_MainPlayerCardAlbum.TryGetValue(uuid, out card);
            // Get the card's quality and element.
            CCharacterDataEntry dataEntry;
            m_CharacterDataMap.TryGetValue(card.infoID, out dataEntry);
            container.IconID = dataEntry.HeadIcon;
            if (dataEntry.m_iCharacterType == 1) // body card 本體
            {

                if (dataEntry.m_iMaxLevel == card.level)
                {
                    container.LevelText = "MAX";
                }
                else
                {
                    container.Level = card.level;
                }
            }
            else
            {
                container.Level = 0; // 素材卡沒有等級
            }
            container.QualityID = dataEntry.m_iQuality;
            container.ElementID = dataEntry.m_iMainElement;
            container.Job = dataEntry.m_sJobTypeString;
            container.AllowDrag = false;
            container.OnCardClick = _OnSaleCardClick;
            // Provide card's uuid reference a its parameter.
            container.Parameter = card.uuid;
        } // For

        range = null;
        m_CurrentPageIndex = manager.CurrentPageIndex;
        m_TotalPageCount = manager.TotalPageCount;
        if (onPageRefresh != null)
        {
            onPageRefresh.Invoke(this);
        }
    }

    void _OnSaleCardClick(UISoldCardContainer _SaleCardContainer)
    {

    }

    /// <summary>
    /// Initialize Sold Cards Panel
    /// </summary>
    public void ShowSaleCards(System.Collections.Generic.List<string> cardUUIDs)
    {
        m_SaleCardUUIDs.Clear();
        m_SaleCardUUIDs.AddRange(cardUUIDs);
        _CreateManager();
    }

} // class UIConfirmSoldCardsManager

/// <summary>控制消費B幣視窗內容，此類別控制賣出多卡片視窗內容(includes pop window)</summary>
public class UIConfirmSoldControl : NGUIControlExBase
{
    public delegate void DelegateEvent(UIConfirmSoldControl sender, object parameter);

    /// <summary>委派事件, 當控制項初始化完成後觸發此事件。</summary>
    public UIConfirmSoldControl.DelegateEvent OnControlInitialize;

    #region UI Propertiees
    [SerializeField]
    protected UIConfirmSoldProperty m_UIProperty;
    public UIConfirmSoldProperty UIProperty
    { get { return m_UIProperty; } }
    protected UILabel m_ConfirmTextField;
    protected string ConfirmText
    {
        set {
            if (m_ConfirmTextField)
            {
                m_ConfirmTextField.text = value;
            }
        }
    }
    #endregion

    private TweenScale m_CachedTweenScale;

    private CMainPlayer m_MainPlayerRef;
    private System.Collections.Generic.Dictionary<string, CCard> m_MainPlayerCardAlbum; // Shortcut to the main player
    private System.Collections.Generic.Dictionary<int, CCharacterDataEntry> m_CharacterDataMap;
    #region Control Life Cycle (NGUIControlBase)

    /// <summary>物件初始化。</summary>
    protected override bool _OnControlAwake()
    {
        base._OnControlAwake();

        if (_UIPropertyInitialize() == false || _EventInitialize() == false)
        { // 假如無法正?初始化...
            if (OnControlInitialize != null)
            {
                OnControlInitialize(this, false);
            }
            Destroy(this.gameObject);
            return false;
        }
        ConfirmText = string.Empty;
        m_MainPlayerRef = CDaemon<GameApp>.Instance.GetMainPlayer();
        m_MainPlayerCardAlbum = m_MainPlayerRef.m_CardAlbum;
        m_CharacterDataMap = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry;
        StartCoroutine(_WaitedCardManageInitialized());
        return true;
    }

    /// <summary>物件銷燬。</summary>
    override protected bool _OnControlDespose()
    {
        base._OnControlDespose();
        m_UIProperty = null;
        m_ConfirmTextField = null;
        m_MainPlayerRef = null;
        m_MainPlayerCardAlbum = null;
        return true;
    }

    /// <summary>初始化UI屬性。</summary>
    protected bool _UIPropertyInitialize()
    {
        // Validate UI Property
        if (m_UIProperty == null)
        { // 假如UI屬性為空, 嚐試重新擷取UI屬性。
            m_UIProperty = gameObject.GetComponent<UIConfirmSoldProperty>();
        }
        if (m_UIProperty == null)
        { // 假如UI屬性為空, 初始化失敗... 
            Debug.LogError("unassigned UIProperty, self destroy");
            return false;
        }

        // Initialize UI Blocker
        if (m_UIProperty.CollideMask == null)
        {// 假如UI Blocker 為空, 初始化失敗... 
            Debug.LogError("unassigned UIProperty.CollideMask, self destroy");
            return false;
        }
        // 此方法強制全螢幕
        Vector3 screenSize = (Vector3)new Vector2(Screen.width, Screen.height);
        m_UIProperty.CollideMask.cachedTransform.localScale = screenSize; 

        if (m_UIProperty.RareAttentionTextField == null)
        {
            Debug.LogError("unassigned UIProperty.RareAttentionTextField, self destroy");
            return false;
        }
        m_UIProperty.RareAttentionTextField.text = CDaemon<CommonData>.Instance.UIContent(9037);

        // Initialize Confirm Text Field
        if (m_UIProperty.CountTextField == null)
        { // 假如UI Confirm Text Field 為空, 初始化失敗... 
            Debug.LogError("unassigned UIProperty.ConfirmTextField, self destroy");
            return false;
        }
        m_ConfirmTextField = m_UIProperty.CountTextField.GetComponent<UILabel>();
        if (m_ConfirmTextField == null)
        { // 假如UI Confirm Text Field 的元件 UILabel 為空, 初始化失敗... 
            Debug.LogError("unassigned UILabel on UIProperty.ConfirmTextField, self destroy");
            return false;
        }

        // Initialize Cancel button
        if (m_UIProperty.CancelButton == null)
        { // 假如Cancel按鈕為空，初始化失敗...
            Debug.LogError("unassigned UIProperty.CancelButton, self destroy");
            return false;
        }
        m_UIProperty.CancelButtonTextField = CDaemon<CommonData>.Instance.UIContent(9011);

        // Initialize Confirm button
        if (m_UIProperty.ConfirmButton == null)
        { // 假如Confirm按鈕為空，初始化失敗...
            Debug.LogError("unassigned UIProperty.ConfirmButton, self destroy");
            return false;
        }
        m_UIProperty.ConfirmButtonTextField = CDaemon<CommonData>.Instance.UIContent(9010);
        if (m_UIProperty.ConfirmSoldCardsManager == null)
        { // 假如Manage管理器
            Debug.LogError("unassigned UIProperty.ConfirmSoldCardsManager, self destroy");
            return false;
        }

        // cached UIWindow's scale
        Vector3 scale = Vector3.one * 1e-20f;
        m_UIProperty.UIWindow.transform.localScale = scale;
        m_CachedTweenScale = m_UIProperty.UIWindow.GetComponent<TweenScale>();
        if (m_CachedTweenScale == null)
        {
            m_CachedTweenScale = m_UIProperty.UIWindow.AddComponent<TweenScale>();
        } // If.
        m_CachedTweenScale.from = scale;
        m_CachedTweenScale.to = Vector3.one;
        m_CachedTweenScale.method = UITweener.Method.EaseInOut;
        m_CachedTweenScale.duration = 0.3f;
        m_CachedTweenScale.Reset();

        return true;
    }

    /// <summary>事件初始化。</summary>
    protected bool _EventInitialize()
    {
        NGUIEventUnit eventUnit;
        eventUnit = NGUIEventUnit.AccquireComponent(UIProperty.CancelButton);
        eventUnit.onClick = _OnCancelButtonClickEvent;

        eventUnit = NGUIEventUnit.AccquireComponent(UIProperty.ConfirmButton);
        eventUnit.onClick = _OnConfirmButtonClickEvent;
        // Register Manager's OnPageRefresh event.
        UIProperty.ConfirmSoldCardsManager.onPageRefresh = _OnCardManagerRefresh;
        return true;
    }

    System.Collections.IEnumerator _WaitedCardManageInitialized()
    {
        // 等待直到manager被正?的初始化。
        while (UIProperty.ConfirmSoldCardsManager.ManagerReady == false)
        { yield return null; }

        // Initialize Control's transform
        Vector3 v3 = transform.localPosition;
        v3.z = -10f;
        transform.localPosition = v3;

        m_UIProperty.OverLay.SetActive(true);
        Vector3 screenSize = Vector3.one;
        screenSize.x = Screen.width;
        screenSize.y = Screen.height;
        m_UIProperty.OverLay.transform.localScale = screenSize;

        m_CachedTweenScale.Play(true);
        m_CachedTweenScale.onFinished = _TweenShow;

        yield break;
    }

    #endregion


    /// <summary>取消按鈕。按下時觸發事件，關閉視窗。</summary>
    private void _OnCancelButtonClickEvent(NGUIEventUnit sender, System.Object parameter)
    {
        _Close();
    }

    /// <summary>確認按鈕。按下時觸發事件，關閉視窗。</summary>
    private void _OnConfirmButtonClickEvent(NGUIEventUnit sender, System.Object parameter)
    {
        UITeamArrangeMainControl.Instance.SaleCards();
        _Close();
    }

    /// <summary>當卡片manager 更新完後要刷新頁碼</summary>
    private void _OnCardManagerRefresh(UIConfirmSoldCardsManager sender)
    {
        int currentIndex = sender.CurrentPageIndex + 1;
        int totalPage = sender.TotalPageCount;
    }

    /// <summary>顯示時觸發事件</summary>
    private void _TweenShow(UITweener tweener)
    {
        m_CachedTweenScale.onFinished = null;

        if (OnControlInitialize != null)
        {
            OnControlInitialize(this, true);
        }
    }

    /// <summary>關閉時觸發事件</summary>
    private void _TweenClose(UITweener tweener)
    {
        m_CachedTweenScale.onFinished = null;
        m_UIProperty.OverLay.SetActive(false);
        Destroy(this.gameObject);
    }

    public void ShowSaleCards(System.Collections.Generic.List<string> cardUUIDs)
    {
        if (cardUUIDs == null)
            return;
        UIProperty.ConfirmSoldCardsManager.ShowSaleCards(cardUUIDs);
        if (m_MainPlayerCardAlbum == null)
        {
            return;
        }
        bool hasQualityFive = false;
        int totalPrice = 0;
        CCard card;
        foreach(string uuid in cardUUIDs)
        {
            if (!m_MainPlayerCardAlbum.TryGetValue(uuid, out card))
            {
                continue;
            }
            totalPrice += CDaemon<CommonData>.Instance.GetCardPrice(card.infoID, card.level);
            if (m_CharacterDataMap != null)
            {
                CCharacterDataEntry cardData = null;
                if (m_CharacterDataMap.TryGetValue(card.infoID, out cardData))
                {
                    int quality = cardData.m_iQuality;
                    if (quality >= 3)
                    {
                        hasQualityFive = true;
                    }
                }
            }
        }
        // 更改售價文字。

        string text = CDaemon<CommonData>.Instance.UIContent(9025);
        ConfirmText = string.Format(text, totalPrice.ToString());
        m_UIProperty.RareAttentionTextField.enabled = hasQualityFive;
    }

    private void _Close()
    {
        m_UIProperty.OverLay.SetActive(true);
        m_CachedTweenScale.from = Vector3.one;
        m_CachedTweenScale.to = Vector3.one * 1e-20f;
        m_CachedTweenScale.Reset();
        m_CachedTweenScale.Play(true);
        m_CachedTweenScale.onFinished = _TweenClose;
    }
} // UIConfirmSoldControl class
