/*
 * Drives the stage-selection panel for one world. Show checks the world, picks an open activity
 * for it, rebuilds the stage path and world arrows, fills the stage text and reward icons, then
 * scales the panel in; when the tween ends it refreshes the mission badge and registers with the
 * new-player guide. Every stage selection goes through _UpdateUIStageData, which writes
 * selectedStageID back into the world map manager and enables Go only for enterable stages. Go
 * sends a server stage check and branches on the returned bit flags to a message, a stamina
 * purchase, or the story sequence followed by the hire-friend window. Stamina labels are
 * recomputed locally about once per second, and the guide's ForceClick adds blockers and an arrow
 * that the stage, Go and mission handlers remove.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using WebService;
using Game.MissionDefines;

/// <summary>
/// Implements INewGuideListener so the guide can find this panel's root object, reopen the panel
/// after a story sequence and force clicks on named children.
/// </summary>
public class UIStageManager : MonoBehaviour, INewGuideListener
{
    #region Member Variables
    [SerializeField]
    private UILabel NameText;
    [SerializeField]
    private UILabel stateText;
    [SerializeField]
    private UILabel LandformText;
    [SerializeField]
    private UILabel LandformValue;

    [SerializeField]
    private UILabel ApCostText;
    [SerializeField]
    private UILabel ApCostValue;

    [SerializeField]
    private UILabel GeneralMode;
    [SerializeField]
    private UILabel HardMode;
	
    [SerializeField]
    private UILabel StageRewardText;
    [SerializeField]
    private UILabel SpecialRewardText;

    [SerializeField]
    private UILabel Exp;
    [SerializeField]
    private UILabel Coin;
    [SerializeField]
    private UILabel NowApText;
    [SerializeField]
    private UILabel NowApValue;
    [SerializeField]
    private UILabel StaminaTimeText;
    [SerializeField]
    private UILabel StaminaTimeValue;

    /// <summary>
    /// Reward slots are hidden at Start; _UpdateRewards shows slot i only after its icon has
    /// loaded, and each slot's parent may carry the button that opens the detail view.
    /// </summary>
    [SerializeField]
    private UITexture[] RewardIcons;
    /// <summary>
    /// Holds the reward entry currently shown; ShowReward and LockRewardButton index its parallel
    /// RewardTypes and ItemOrCardIDs arrays.
    /// </summary>
    [SerializeField]
    private StageRewardEntry rewardEntry;

    [SerializeField]
    private UILabel Go;
    [SerializeField]
    private UIImageButton GoButton;
    [SerializeField]
    private UILabel Offline;

    [SerializeField]
    private UILabel Mission;
    [SerializeField]
    private GameObject MissionEx;

    [SerializeField]
    private UITexture StageBG;

    public GameObject PreviousWorldButton;
    public GameObject NextWorldButton;
    [SerializeField]
    private UIWorldMapManager WorldMapManager;
    [SerializeField]
    private UIStagePathManager PathManager;
    [SerializeField]
    private UISubItemDialogController uiItemDetail;
    [SerializeField]
    private UICharacterAttr uiCharacterAttr;

    /// <summary>
    /// Full-panel blocker that ForceClick creates and DestroyModalCollider removes; forced targets
    /// get colliders at ModalColliderZOrder - 1, one unit from the blocker's depth.
    /// </summary>
    [SerializeField]
    private BoxCollider modalCollider;
    /// <summary>
    /// Blocker added to the BG child after the show tween when a guide exists; ForceClick disables
    /// it while a target is highlighted, the teardown code re-enables it, and Show and OnDestroy
    /// destroy it.
    /// </summary>
    [SerializeField]
    private BoxCollider newGuideCollider;
    [SerializeField]
    private GameObject arrowSFX;

    /// <summary>
    /// Z used for the centers of both blocker colliders.
    /// </summary>
    const int ModalColliderZOrder = -10;

    /// <summary>
    /// Stage list shown by the path (Normal or Hard); it holds the enum's default until a mode or
    /// world button sets it, and _UpdatePath passes it on.
    /// </summary>
    private EStageType mStageType;
    /// <summary>
    /// Unix epoch, set in Start; RefreshStamina subtracts it from the current UTC time to get whole
    /// seconds.
    /// </summary>
    private DateTime epochStart;
    #endregion

    #region Instance Properties
    /// <summary>
    /// Null while GameApp reports it is quitting; otherwise the main player from the GameApp
    /// singleton, which callers test with Unity's bool conversion.
    /// </summary>
    public CMainPlayer mainPlayer
    {
        get
        {
            if (CDaemon<GameApp>.isQuitting)
                return null;

            return CDaemon<GameApp>.Instance.GetMainPlayer();
        }
    }

    /// <summary>
    /// Kept on WorldMapManager so both panels share the selection; reads 0 and writes are dropped
    /// when the manager is missing.
    /// </summary>
    public int selectedWorldID
    {
        get
        {
            return WorldMapManager ? WorldMapManager.selectedWorldID : 0;
        }
        set
        {
            if (WorldMapManager)
                WorldMapManager.selectedWorldID = value;
        }
    }

    public int selectedStageID
    {
        get
        {
            return WorldMapManager ? WorldMapManager.selectedStageID : 0;
        }
        set
        {
            if (WorldMapManager)
                WorldMapManager.selectedStageID = value;
        }
    }

    /// <summary>
    /// Open activity entry for the shown world, or null; when set it adjusts the displayed AP cost
    /// and coin drops.
    /// </summary>
    public ActivityEntry activity
    {
        get;
        private set;
    }

    internal CNewGuide newGuide
    {
        get
        {
            if (CDaemon<GameApp>.isQuitting)
                return null;

            return CDaemon<GameApp>.Instance.GetNewGuide();
        }
    }
    #endregion

    #region Class Functions
    /// <summary>
    /// Hides every reward slot, loads mission data for the later badge check, sets fixed label
    /// texts and draws stamina once before Update takes over.
    /// </summary>
    void Start()
    {
        foreach (UITexture item in RewardIcons)
        {
            item.gameObject.SetActive(false);
        }
		
		CMissionDataStorage.Instance.Initialize();

        GeneralMode.text = CDaemon<CommonData>.Instance.UIContent(2010);
        HardMode.text = CDaemon<CommonData>.Instance.UIContent(2011);
        Go.text = CDaemon<CommonData>.Instance.UIContent(2014);
        Offline.text = CDaemon<CommonData>.Instance.UIContent(2015);
        Mission.text = CDaemon<CommonData>.Instance.UIContent(2009);

        // Must be set before the RefreshStamina call below and before the first Update, since
        // RefreshStamina measures time from it.
        epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        RefreshStamina(mainPlayer);
    }

    float m_fTimer = 0f;
    /// <summary>
    /// Adds frame time and redraws stamina once the total reaches one second; the timer is reset to
    /// zero, so time beyond the second is dropped rather than carried over.
    /// </summary>
    void Update()
    {
        m_fTimer += Time.deltaTime;
        if (m_fTimer >= m_fRefreshStaminaTime)
        {
            RefreshStamina(mainPlayer);
            m_fTimer = 0f;
        }
        
    }
    const float m_fRefreshStaminaTime = 1f;

    /// <summary>
    /// Projects current stamina without a server call: each whole recovery interval since
    /// StaminaUpdateTime adds StaminaRecovery, capped at MaxStamina, and the countdown is the time
    /// left in the current interval. Example: interval 300, recovery 1, stamina 10, max 50, 700 s
    /// elapsed gives 700 / 300 = 2, so 12/50 is shown with 300 - 700 % 300 = 200 s left.
    /// </summary>
    void RefreshStamina(CMainPlayer player)
    {
        if (player)
        {
            // Seconds since the epoch in UTC; the gap to StaminaUpdateTime is limited to
            // int.MaxValue before it is narrowed to int.
            long now = Convert.ToInt64((DateTime.UtcNow - epochStart).TotalSeconds);
            //计算时限
            int timeSpanSeconds = Convert.ToInt32(Mathf.Min(now - player.StaminaUpdateTime, int.MaxValue));
            // Integer division counts only completed intervals, so a partial interval adds nothing
            // yet.
            int addStamina = player.StaminaRecoveryTime == 0 ? 0 : Convert.ToInt32(timeSpanSeconds / player.StaminaRecoveryTime) * player.StaminaRecovery;

            // At or above the cap the maximum is shown with a zero countdown, which StaminaTime
            // renders as the full-stamina caption.
            if (player.Stamina + addStamina >= player.MaxStamina)
            {
                Stamina = player.MaxStamina;
                StaminaTime = 0;
            }
            else
            {
                Stamina = player.Stamina + addStamina;
                StaminaTime = player.StaminaRecoveryTime - (timeSpanSeconds % player.StaminaRecoveryTime);
            }
        }
    }

    /// <summary>
    /// Write-only: formats the value over the player's MaxStamina into the AP label, e.g. 12/50;
    /// needs mainPlayer to be non-null.
    /// </summary>
    public int Stamina
    {
        set
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}/{1}", value, mainPlayer.MaxStamina);
            NowApValue.text = sb.ToString();
            sb = null;
        }
    }

    /// <summary>
    /// Write-only: seconds until the next recovery. Zero clears the timer text and shows one
    /// caption; any other value prints minutes:seconds with two-digit seconds and a second caption,
    /// e.g. 200 becomes 3:20.
    /// </summary>
    public int StaminaTime
    {
        set
        {
            StringBuilder sb = new StringBuilder();
            if (value == 0)
            {
                StaminaTimeValue.text = string.Empty;
                StaminaTimeText.text = CDaemon<CommonData>.Instance.UIContent(1016);
            }
            else
            {
                int minutes = value / 60;
                if (minutes >= 10)
                    minutes = 0;
                int seconds = value % 60;
                sb.AppendFormat("{0}:{1:00}", minutes, seconds);
                StaminaTimeValue.text = sb.ToString();
                StaminaTimeText.text = CDaemon<CommonData>.Instance.UIContent(1015);
            }
            sb = null;
        }
    }

    /// <summary>
    /// Unregisters from the guide and removes its blocker, clears the slot references, releases the
    /// panel's UI path and hands this component to MRelease.ClearAllObjectPoint.
    /// </summary>
    void OnDestroy()
    {
        if (newGuide)
        {
            newGuide.RemoveListener(this);
            if (newGuideCollider)
            {
                DestroyImmediate(newGuideCollider);
                newGuideCollider = null;
            }
        }
        for (int i = 0; i < RewardIcons.Length; i++)
        {
            RewardIcons[i] = null;
        }
        CDaemon<CUITool>.Instance.OnRelease("Anchor/UIStagePanel");
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Reopens the current world, and does nothing without a main player; it serves as the friend
    /// window's close callback and runs after guide story sequences.
    /// </summary>
    public void Show()
    {
        if (mainPlayer)
        {
            Show(selectedWorldID);
        }
    }

    /// <summary>
    /// Hides the world map first, then drops any earlier guide registration and blocker so the
    /// tween callback below adds them afresh instead of leaving an older blocker behind.
    /// </summary>
    public void Show(int worldID)
    {
        WorldMapManager.Hide();
        if (newGuide)
        {
            newGuide.RemoveListener(this);
            if (newGuideCollider)
            {
                DestroyImmediate(newGuideCollider);
                newGuideCollider = null;
            }
        }

        // An unknown world or one with no Normal stages logs an error and returns with the
        // selection unchanged, while the world map stays hidden.
        if (!WorldMapData.IsWorldExist(worldID))
        {
            Debug.LogError(string.Format("World ID: {0} don't exist !", worldID) );
            return;
        }

        List<int> stageIDs = StageData.GetStageIDs(worldID, EStageType.Normal);
        if (stageIDs.Count == 0)
        {
            Debug.LogError(string.Format("World ID: {0}. Stage is Empty!", worldID) );
            return;
        }

		selectedWorldID = worldID;
        activity = null;      

        // Scans every activity entry; if several open ones match this world, the last one
        // enumerated wins.
        foreach (ActivityEntry data in CDaemon<CommonData>.Instance.Activity.Entries.Values)
        {
            if (data.worldID == selectedWorldID && data.isOpen == true)
            {
                activity = data;
            }
        }
        
        _UpdatePath(selectedWorldID);
        _UpdateWorldButton(selectedWorldID);

        // Keeps the previous stage when it is in this world's Normal list, otherwise falls back to
        // the first Normal stage.
        if(stageIDs.Contains(selectedStageID))
            _UpdateUIStageData(selectedStageID);
        else
            _UpdateUIStageData(stageIDs[0]);

        UIIconTextureLoader backgroundLoader;
        // Each call adds another loader component to StageBG; the icon id is "stage_" plus the
        // world's image name.
        backgroundLoader = StageBG.gameObject.AddComponent<UIIconTextureLoader>();
        backgroundLoader.UIIconID = "stage_" + WorldMapData.GetImageName(selectedWorldID, string.Empty);

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        // Restarts the scale tween from the current scale up to one, reusing the duration set on
        // the panel's TweenScale.
        TweenScale tween = GetComponent<TweenScale>();
        tween = TweenScale.Begin(gameObject, tween.duration, Vector3.one);
        tween.onFinished = delegate (UITweener a) {

            // The mission badge, closing the loading screen and guide registration wait until the
            // panel is fully open; the guide blocker covers the BG child at ModalColliderZOrder.
            _UpdateMissionState();

            UILoading loading = FindObjectOfType(typeof(UILoading)) as UILoading;
            if (loading)
                loading.Close();

            if (newGuide)
            {
                newGuide.AddListener(this);

                GameObject guideUIBG = gameObject.transform.Find("BG").gameObject;
                newGuideCollider = guideUIBG.AddComponent<BoxCollider>();
                newGuideCollider.size = new Vector3(1366, 768, 0);
                newGuideCollider.center = new Vector3(0, 0, ModalColliderZOrder);
            }

            // Disables the tweener once it has finished.
            a.enabled = false;
        };
    }

    /// <summary>
    /// Scales to zero, then deactivates the panel and unloads the background texture; Show and Hide
    /// both assign onFinished on the same TweenScale, so whichever starts last decides the
    /// callback.
    /// </summary>
    public void Hide()
    {
        TweenScale tween = GetComponent<TweenScale>();
        tween = TweenScale.Begin(gameObject, tween.duration, Vector3.zero);
        tween.onFinished = delegate (UITweener a) {
            gameObject.SetActive(false);

            if (StageBG)
            {
                Assets.Unload(StageBG.mainTexture, false);
            }
        };
    }

    /// <summary>
    /// Central stage-selection path: the id is stored in selectedStageID (and so in
    /// WorldMapManager) before text, rewards and Go state are updated, because the later steps read
    /// selectedStageID.
    /// </summary>
    public void _UpdateUIStageData(int stageID)
    {
        _UpdateText(selectedStageID = stageID);
        _UpdateRewards(selectedStageID);

        _UpdateEffects();

        _NotifyStageSelected(selectedStageID);
    }

    void _UpdateEffects()
    {

    }

    /// <summary>
    /// Shows the badge only when CMissionDataStorage reports finishable missions; an existing
    /// loader is reused, and the scale read before loading is restored once the icon arrives.
    /// </summary>
    void _UpdateMissionState()
    {
        if (MissionEx)
        {
            UIIconTextureLoader missionExLoader;
            missionExLoader = MissionEx.GetComponent<UIIconTextureLoader>();
            if (missionExLoader == null)
            {
                missionExLoader = MissionEx.AddComponent<UIIconTextureLoader>();
            }

            if (CMissionDataStorage.Instance.ExistFinishableMissions)
            {
                MissionEx.SetActive(true);

                Vector3 scale = MissionEx.transform.localScale;
                missionExLoader.OnIconLoaded = delegate(UIIconTextureLoader sender) {
                    MissionEx.transform.localScale = scale;
                };
                missionExLoader.UIIconID = "ohoh";
            }
            else
            {
                MissionEx.SetActive(false);
            }
        }
    }
	
    public void UpdateWorldButton()
    {
        _UpdateWorldButton(selectedWorldID);
    }

    /// <summary>
    /// The previous arrow shows whenever world ID - 1 exists; the next arrow also needs the player
    /// to have cleared this world, e.g. on world 3 it needs world 4 to exist and
    /// IsWorldOrStageClear(3).
    /// </summary>
    void _UpdateWorldButton(int worldID)
    {
        if (PreviousWorldButton)
            PreviousWorldButton.SetActive(WorldMapData.IsWorldExist(worldID - 1));

        if (NextWorldButton)
            NextWorldButton.SetActive(mainPlayer && 
                mainPlayer.IsWorldOrStageClear(worldID) && 
                WorldMapData.IsWorldExist(worldID + 1));
    }

    /// <summary>
    /// Rebuilds the path for the current mStageType, so callers must set the mode before calling.
    /// </summary>
    void _UpdatePath(int worldID)
    {
        PathManager.Clear();
        PathManager.Reset(worldID, mStageType);
    }

    /// <summary>
    /// AP cost and coin go through the open activity when there is one. Cleared stages show the
    /// normal reward with a status caption; uncleared ones show the first-clear reward with a
    /// suffix appended to EXP and coin and an empty status. If the reward entry is null, those
    /// labels keep their previous text.
    /// </summary>
    void _UpdateText(int stageID)
	{
		NameText.text = StageData.GetName(stageID, "No Data");
		LandformText.text = CDaemon<CommonData>.Instance.UIContent(2001);
		LandformValue.text = StageData.GetLandformName(stageID, "No Data");
		ApCostText.text = CDaemon<CommonData>.Instance.UIContent(2002);
        ApCostValue.text = activity != null ? activity.GetStaminaReduce(StageData.GetApCost(stageID, 0)).ToString() : StageData.GetApCost(stageID, 0).ToString();
        NowApText.text = CDaemon<CommonData>.Instance.UIContent(2025);
        StageRewardText.text = CDaemon<CommonData>.Instance.UIContent(2012);
        SpecialRewardText.text = CDaemon<CommonData>.Instance.UIContent(2019);

        if (mainPlayer.IsWorldOrStageClear(stageID))
        {
            StageRewardEntry item = StageData.GetNormalReward(stageID);
            if (item != null)
            {
                stateText.text = CDaemon<CommonData>.Instance.UIContent(2023);
                Exp.text = item.EXP.ToString();
                Coin.text = activity != null ? activity.GetCoinDrop(item.Coin).ToString() : item.Coin.ToString();
            }
        }
        else
        {
            StageRewardEntry item = StageData.GetFirstReward(stageID);
            if (item != null)
            {
                string construe = CDaemon<CommonData>.Instance.UIContent(2013);
                stateText.text = string.Empty;
                Exp.text = (item.EXP).ToString() + construe;
                Coin.text = (activity != null ? activity.GetCoinDrop(item.Coin).ToString() : item.Coin.ToString()) + construe;
            }
        }
    }

    /// <summary>
    /// Picks the same reward entry as _UpdateText and fills at most the smallest of the slot count
    /// and the two array lengths, e.g. 4 slots and 3 rewards fill slots 0 to 2. Every slot is first
    /// hidden with its button disabled; ids of zero or less and types other than CARD or ITEM stay
    /// hidden. Any exception is logged and ends the loop.
    /// </summary>
    void _UpdateRewards(int stageID)
    {
        try
        {
            if (mainPlayer.IsWorldOrStageClear(stageID))
            {
                rewardEntry = StageData.GetNormalReward(stageID);
            }
            else
            {
                rewardEntry = StageData.GetFirstReward(stageID);
            }

            int offset = Mathf.Min(new int[] { RewardIcons.Length, rewardEntry.RewardTypes.Length, rewardEntry.ItemOrCardIDs.Length });
            for (int i = 0; i < RewardIcons.Length; i++)
            {
                RewardIcons[i].gameObject.SetActive(false);
                UIImageButton button = RewardIcons[i].transform.parent.GetComponent<UIImageButton>();
                if (button)
                    button.isEnabled = false;
                if (i >= offset)
                    continue;

                int id = rewardEntry.ItemOrCardIDs[i]; 
                if (id <= 0)
                    continue;
					
				string icon = string.Empty;
                switch (rewardEntry.RewardTypes[i])
                {
				case ERewardType.CARD:
					icon = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[id].HeadIcon;
					break;
				case ERewardType.ITEM:
					icon = CDaemon<CommonData>.Instance.ItemTable.Entries[id].Icon;
					break;
                }

                if (!string.IsNullOrEmpty(icon))
                {
                    UIIconTextureLoader rewardLoader;
                    rewardLoader = RewardIcons[i].gameObject.GetComponent<UIIconTextureLoader>();
                    if (rewardLoader == null)
                    {
                        rewardLoader = RewardIcons[i].gameObject.AddComponent<UIIconTextureLoader>();
                    }

                    Vector3 scale = RewardIcons[i].transform.localScale;
                    // Restores the scale captured before loading, then shows the slot and enables
                    // its button.
                    rewardLoader.OnIconLoaded = delegate(UIIconTextureLoader sender) {
                        sender.transform.localScale = scale;
                        sender.gameObject.SetActive(true);

                        button.isEnabled = true;
                    };
                    rewardLoader.UIIconID = icon;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

	/// <summary>
	/// Releases the panel path, hides this panel and brings the world map back.
	/// </summary>
	void OnCloseButtonClick()
	{
		CDaemon<CUITool>.Instance.OnRelease("Anchor/UIStagePanel");
        Hide();
        WorldMapManager.Show();
	}

	/// <summary>
	/// During the guide, pressing Go removes the arrow, sets its parent's collider center to z
	/// -0.75, re-enables the guide blocker and removes the modal blocker. The first center-anchored
	/// UIAnchor found then hosts the follow-up UI, and the player's current stage comes from the
	/// path's selected stage before CheckStage; exceptions are logged as warnings.
	/// </summary>
	void OnGoButtonClick()
	{
        try
        {
            if (newGuide)
            {
                if (arrowSFX)
                {
                    BoxCollider collider = arrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
                    collider.center = new Vector3(collider.center.x, collider.center.y, -0.75f);

                    Destroy(arrowSFX);
                    arrowSFX = null;

                    if (newGuideCollider)
                    {
                        newGuideCollider.enabled = true;
                    }

                    DestroyModalCollider();
                }
            }

            UIAnchor[] anchors = FindObjectsOfType(typeof(UIAnchor)) as UIAnchor[];
            foreach (UIAnchor anchor in anchors)
            {

                if (anchor.side == UIAnchor.Side.Center)
                {
                    if (mainPlayer && this.PathManager.selectedStage != null)
                    {
                        mainPlayer.currentStageID = this.PathManager.selectedStage.StageID;
                    }

                    CheckStage(anchor);
                    return;
                }
            }
            Debug.LogError("anchor not found");
        }
        catch (Exception e)
        {
            Debug.LogWarning("instantiate friend ui failed\n" + e.ToString());
        }
	}

    /// <summary>
    /// Bit flags in the stage check result; several can be set at once.
    /// </summary>
    enum ECheckResult
    {
        eStamina = 1,
        eCard = 1 << 1,
        eItem = 1 << 2,
        eMaxStamina = 1 << 3,
        eStageLocked = 1 << 4,
        eCostOver = 1 << 5,
    }

    /// <summary>
    /// Sends the selected stage id to the check endpoint and parses the result as an int of
    /// ECheckResult flags. Only one branch runs, in this order: missing card or item, stamina at
    /// max, not enough stamina, stage locked, cost over; otherwise HireFriend. Example: 9 (eStamina
    /// | eMaxStamina) shows the max-stamina message instead of offering a purchase.
    /// </summary>
    public void CheckStage(UIAnchor anchor)
    {
        Dictionary<string, string> request = new Dictionary<string, string>
        {
            { "stage", selectedStageID.ToString() }
        };

        CWebService.RequestWithConnectUI("fighting/checkstage",
            MiniJSON.Json.Serialize(request),
            true,
            delegate(CWebServiceResult result) {
                int checkLevel = int.Parse(result.jsonValue.ToString());

                bool isInsufficient  = (checkLevel & (int)ECheckResult.eStamina) == (int)ECheckResult.eStamina;
                bool isPlayerMax    = (checkLevel & (int)ECheckResult.eMaxStamina) == (int)ECheckResult.eMaxStamina;
                bool notHasCharacter = (checkLevel & (int)ECheckResult.eCard) == (int)ECheckResult.eCard;
                bool notHasItem = (checkLevel & (int)ECheckResult.eItem) == (int)ECheckResult.eItem;
                bool isStageLocked = (checkLevel & (int)ECheckResult.eStageLocked) == (int)ECheckResult.eStageLocked;
                bool isCostOver    = (checkLevel & (int)ECheckResult.eCostOver) == (int)ECheckResult.eCostOver;

                if (notHasCharacter || notHasItem)
                {
                    CDaemon<GameApp>.Instance.ShowPlayerStateDialog(this.transform, notHasCharacter, notHasItem);
                }
                else if (isPlayerMax)
                {
                    CUIMessageBox uiMsgBox = CDaemon<GameApp>.Instance.UIMessage(this.transform,
                        CDaemon<CommonData>.Instance.UIContent(2024), null, string.Empty);
                    // Each message box is lowered by 200 in local z after it opens.
                    if (uiMsgBox)
                        uiMsgBox.transform.localPosition -= new Vector3(0, 0, 200);
                }
                else if (isInsufficient)
                {
                    BuyStaminaOpenHireList(anchor);
                }
                else if (isStageLocked)
                {
                    if (!CDaemon<GameApp>.isQuitting && !CDaemon<CommonData>.isQuitting)
                    {
                        CUIMessageBox uiMsgBox = CDaemon<GameApp>.Instance.UIMessage(anchor.transform,
                        CDaemon<CommonData>.Instance.UIContent(2026), null, string.Empty);
                        if (uiMsgBox)
                            uiMsgBox.transform.localPosition -= new Vector3(0, 0, 200);
                    }
                }
                else if (isCostOver)
                {
                    CUIMessageBox uiMsgBox = CDaemon<GameApp>.Instance.UIMessage(this.transform ,
                        CDaemon<CommonData>.Instance.UIContent(2027), null, string.Empty);
                    if (uiMsgBox)
                        uiMsgBox.transform.localPosition -= new Vector3(0, 0, 200);
                }
                else
                {
                    HireFriend(anchor);
                }
            });
    }

    /// <summary>
    /// Shows a confirm dialog whose text has %cost replaced by the StaminaRecoveryPrice setting;
    /// the anchor travels as dialog data, and the result is delivered to CallWhenBuyStaminaResult
    /// on this object by name, so that method must keep its name.
    /// </summary>
    private void BuyStaminaOpenHireList(UIAnchor anchor)
    {
        string price = CDaemon<CommonData>.Instance.GetSetting("StaminaRecoveryPrice");

        CUIMessageBox uiMsgBox = CDaemon<GameApp>.Instance.UIDialog(this.transform,
            CDaemon<CommonData>.Instance.UIContent(10006).Replace("%cost", price),
            anchor,
            this.gameObject, 
            "CallWhenBuyStaminaResult");
        if (uiMsgBox)
            uiMsgBox.transform.localPosition -= new Vector3(0, 0, 200);
    }

    /// <summary>
    /// Acts only when bit 0 of the dialog result id is set; purchase codes 0 and 2 go on to
    /// HireFriend with the anchor carried in the dialog data, and any other code shows a failure
    /// message.
    /// </summary>
    private void CallWhenBuyStaminaResult(ResultPacket result)
    {
        if ((result.m_id & 1) == 1)
        {
            mainPlayer.ExpendMoneyByType(ExpendMoneyType.eRecoverStamina, delegate(int bResult) {
                if(bResult == 0 || bResult == 2)
                {
                    UIAnchor anchor = (UIAnchor)result.m_objData;
                    HireFriend(anchor);
                }else
                {
                    CUIMessageBox uiMsgBox = CDaemon<GameApp>.Instance.UIMessage(this.transform,
                        CDaemon<CommonData>.Instance.UIContent(10007), null, string.Empty);
                    if (uiMsgBox)
                        uiMsgBox.transform.localPosition -= new Vector3(0, 0, 200);
                }

            });
        }
    }

    /// <summary>
    /// Hides the panel, plays the selected stage's start event (0 when the stage is unknown) on the
    /// anchor, then opens the hire-friend window under the anchor if it still exists; closing that
    /// window calls Show to reopen this panel. Reads PathManager.selectedStage, so a stage must be
    /// selected.
    /// </summary>
    void HireFriend(UIAnchor anchor)
    {
        Hide();

        int startEventID = 0;
        if (StageData.IsStageExist(PathManager.selectedStage.StageID))
        {
            startEventID = StageData.GetStartEvent(
                PathManager.selectedStage.StageID, 0);
        }
        UIAVGDialoggerControl.ShowAVG(anchor.gameObject, startEventID, delegate (UIAVGDialoggerControl sender, object param) {
            if (anchor)
            {
                GameObject friend = CDaemon<CUITool>.Instance.OpenWindow(
                    "ScenePageData/UIFriend/UIHireFriend",
                    anchor.gameObject, CUITool.WindowType.WT_WINODW, Vector2.zero, Vector3.one);
                UIFriend uiFriend = friend.GetComponent<UIFriend>();
                uiFriend.onClose = this.Show;
                uiFriend.HelperRequest();
            }
        });
	}
	
	/// <summary>
	/// Locking disables the reward buttons while a detail view is open; unlocking enables a button
	/// only when its slot has a positive id in the current entry.
	/// </summary>
	void LockRewardButton(bool locked)
	{
		int i = 0;
        foreach (UITexture item in RewardIcons)
        {
            UIImageButton button = item.transform.parent.GetComponent<UIImageButton>();
            if (button && rewardEntry != null)
            {
                int index = i++;
                button.isEnabled = !locked && index < rewardEntry.ItemOrCardIDs.Length && rewardEntry.ItemOrCardIDs[index] > 0;
            }
        }
	}

    /// <summary>
    /// Click handlers for the four reward slots, each mapped to a fixed index.
    /// </summary>
    void OnRewardClick0()
    {
		ShowReward(0);
    }
	
    void OnRewardClick1()
    {
		ShowReward(1);
    }
	
	void OnRewardClick2()
    {
		ShowReward(2);
    }
	
	void OnRewardClick3()
    {
		ShowReward(3);
    }
	
	/// <summary>
	/// Locks the reward buttons first; the detail view's close callback unlocks them.
	/// </summary>
	void ShowReward(int index)
	{
		LockRewardButton(true);
		if(rewardEntry != null)
		{
			switch( rewardEntry.RewardTypes[index] )
			{
			case ERewardType.CARD:
				ShowCharacterAttr( rewardEntry.ItemOrCardIDs[index] );
				break;
			case ERewardType.ITEM:
				ShowItemDetail( rewardEntry.ItemOrCardIDs[index] );
				break;
			}
		}
	}
	
	/// <summary>
	/// Reuses the serialized attribute view with self-destruction off, shows the character and
	/// scales the view open with its own tween.
	/// </summary>
	void ShowCharacterAttr(int characterID)
	{
		if(uiCharacterAttr)
		{
			uiCharacterAttr.m_bSelfDestroy = false;
			uiCharacterAttr.ShowRobot(characterID);
			uiCharacterAttr.gameObject.SetActive(true);
			uiCharacterAttr.onClose = delegate ()
			{
				LockRewardButton(false);
			};
			
			TweenScale tween = uiCharacterAttr.GetComponent<TweenScale>();
			if( tween )
				TweenScale.Begin(uiCharacterAttr.gameObject, tween.duration, Vector3.one);
		}
	}
	
	/// <summary>
	/// On first use, creates the item dialog from the UI asset as a sibling of this panel at z -100
	/// and zero scale, so its tween grows it; later calls reuse the same dialog.
	/// </summary>
	void ShowItemDetail(int itemID)
	{
		if(uiItemDetail == null)
		{
			GameObject uisubitemdialog_object = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIItem/UISubItemDialog", false);
			if (uisubitemdialog_object)
			{
				GameObject o = Instantiate(uisubitemdialog_object) as GameObject;
				if (o)
                {
                    o.transform.parent = this.transform.parent;

					o.transform.localPosition = new Vector3(0, 0, -100);
					o.transform.localScale = Vector3.zero;
					
					uiItemDetail = o.GetComponent<UISubItemDialogController>();
				}
			}
		}
		
		if (uiItemDetail)
		{
			uiItemDetail.Init();
			
			if(uiItemDetail.m_uiDetailItem != null)
			{
				uiItemDetail.m_uiDetailItem.ItemID = itemID;
			}
			
			uiItemDetail.gameObject.SetActive(true);
			
			uiItemDetail.onUIBeforeEnd = delegate (UISubItemDialogController a)
			{
				LockRewardButton(false);
			};
			
			TweenScale tween = uiItemDetail.GetComponent<TweenScale>();
			if( tween )
				TweenScale.Begin(uiItemDetail.gameObject, tween.duration, Vector3.one);
		}
	}

    void OnOfflineButtonClick()
    {
        CDaemon<CommonData>.Instance.StartOffline(selectedStageID);
    }

    /// <summary>
    /// Both world arrows reset to Normal mode before showing the neighbouring world.
    /// </summary>
    void OnPreviousWorld()
    {
        mStageType = EStageType.Normal;
		Show(selectedWorldID - 1);
    }

    void OnNextWorld()
    {
        mStageType = EStageType.Normal;
		Show(selectedWorldID + 1);
    }

    /// <summary>
    /// Does nothing when Normal is already active; otherwise selects the first Normal stage and
    /// then rebuilds the path.
    /// </summary>
    void OnGeneralMode()
    {
		if( mStageType != EStageType.Normal )
        {
            mStageType = EStageType.Normal;
            List<int> stageIDs = StageData.GetStageIDs(selectedWorldID, EStageType.Normal);
            if (stageIDs.Count == 0)
            {
                Debug.LogError(string.Format("World ID: {0}. Stage is Empty!", selectedWorldID) );
                return;
            }

            _UpdateUIStageData(stageIDs[0]);
            _UpdatePath(selectedWorldID);
        }
    }
	
	/// <summary>
	/// Always reloads, even when Hard is already active; mStageType becomes Hard before the check,
	/// so it stays Hard even when the world has no Hard stages and the method returns early.
	/// </summary>
	void OnHardMode()
    {
        mStageType = EStageType.Hard;
        List<int> stageIDs = StageData.GetStageIDs(selectedWorldID, EStageType.Hard);
        if (stageIDs.Count == 0)
        {
            Debug.LogError(string.Format("World ID: {0}. Stage is Empty!", selectedWorldID) );
            return;
        }

        _UpdateUIStageData(stageIDs[0]);
		_UpdatePath(selectedWorldID);
    }

    /// <summary>
    /// Runs the same guide teardown as Go, then hides the panel and adds the mission UI as a
    /// sibling whose close event returns to OnUIMissionClose.
    /// </summary>
    void OnMissionButtonClick()
    {
        if (newGuide)
        {
            if (arrowSFX)
            {
                BoxCollider collider = arrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
                collider.center = new Vector3(collider.center.x, collider.center.y, -0.75f);
                
                Destroy(arrowSFX);
                arrowSFX = null;

                if (newGuideCollider)
                {
                    newGuideCollider.enabled = true;
                }

                DestroyModalCollider();
            }
        }

        Hide();

        GameObject prefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMission/MissionMainUI", false);
        GameObject obj = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, prefab);
        UIMissionMainControl control = obj.GetComponent<UIMissionMainControl>();
        control.OnUIControlClose += OnUIMissionClose;
    }

    /// <summary>
    /// With a guide active, the guide is sent the mission event and decides what shows next;
    /// without one the stage panel reopens.
    /// </summary>
    private void OnUIMissionClose(UIMissionMainControl sender, object parameter)
    {
        if (newGuide)
        {
            newGuide.SendMessage("OnEvent", NewGuideMessage.NGM_ACTIVE_MISSION, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            Show();
        }
    }

    /// <summary>
    /// During the guide, choosing either of the two listed stage ids removes the arrow and modal
    /// blocker the same way Go does. Go is enabled only for enterable stages, and only then is the
    /// id stored again as selectedStageID.
    /// </summary>
    public void _NotifyStageSelected(int stageID)
    {
        if (newGuide)
        {
            if (arrowSFX)
            {
                if (stageID == 1010102 || stageID == 1010103)
                {
                    BoxCollider collider = arrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
                    collider.center = new Vector3(collider.center.x, collider.center.y, -0.75f);

                    Destroy(arrowSFX);
                    arrowSFX = null;

                    if (newGuideCollider)
                    {
                        newGuideCollider.enabled = true;
                    }

                    DestroyModalCollider();
                }
            }
        }

        if (StageData.IsEnterable(stageID))
        {
            GoButton.isEnabled = true;
            selectedStageID = stageID;
        }
        else
        {
            GoButton.isEnabled = false;
        }
    }

    #endregion

    #region INewGuideListener Interface
    /// <summary>
    /// Name by which the guide identifies this listener.
    /// </summary>
    public string GetInterfaceName()
    {
        return "UIStageManager";
    }

    /// <summary>
    /// The guide works on this panel's parent object.
    /// </summary>
    public GameObject GetGameObject()
    {
        return this.gameObject.transform.parent.gameObject;
    }

    public void BeforePlayAVG()
    {

    }

    /// <summary>
    /// Reopens the panel after a guide story sequence.
    /// </summary>
    public void AfterPlayAVG()
    {
        Show();
    }

    public void EnableUI(int iUIID)
    {
        
    }

    /// <summary>
    /// Highlights guide targets: adds the modal blocker, moves each found child's collider to
    /// ModalColliderZOrder - 1, places the arrow effect under the first named child and routes each
    /// target's click through the guide's trigger and hook handlers. An empty list does nothing; if
    /// the first name is not found, the blocker stays but no arrow or handlers are set. The guide
    /// blocker is disabled last.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize,
        TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        if (lstUIComponentName.Count == 0)
        {
            return;
        }

        GameObject uiComponent = null;

        CreateModalCollider(gameObject);

        for (int i=0; i<lstUIComponentName.Count; i++)
        {
            Transform uiComponentTrans = gameObject.transform.Find(lstUIComponentName[i]);
            if (uiComponentTrans != null)
            {
                uiComponent = uiComponentTrans.gameObject;

                BoxCollider collider = uiComponent.GetComponent<BoxCollider>();
                collider.center = new Vector3(collider.center.x, collider.center.y, ModalColliderZOrder - 1);
            }
        }

        Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
        uiComponent = firstTransform != null ? firstTransform.gameObject : null;

        if (uiComponent == null)
        {
            return;
        }        

        GameObject arrowUISFX = Assets.Load<GameObject>("SFX/arrow_UI");
        if (arrowUISFX)
        {
            // The assignment inside the condition keeps the new instance in arrowSFX, which the
            // teardown code later destroys.
            if (arrowSFX = Instantiate(arrowUISFX) as GameObject)
            {
                arrowSFX.transform.parent = uiComponent.transform;
                arrowSFX.transform.localPosition = arrowPosition;
                arrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                arrowSFX.transform.localScale = arrowSize;
            }
        }

        for (int i=0; i<lstUIComponentName.Count; i++)
        {
            Transform uiComponentTrans = gameObject.transform.Find(lstUIComponentName[i]);
            if (uiComponentTrans != null)
            {
                uiComponent = uiComponentTrans.gameObject;

                UIButtonMessage[] buttonMessages = uiComponent.GetComponents<UIButtonMessage>() as UIButtonMessage[];

                // Only the first OnClick UIButtonMessage on each target receives the handlers.
                foreach (UIButtonMessage buttonMessage in buttonMessages)
                {
                    if (buttonMessage.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        buttonMessage.triggerClickHandler = triggerHandler;
                        buttonMessage.hookClickHandler = hookHandler;
                        break;
                    }
                }

                // Stage nodes on the path take the same handlers as buttons.
                UIStage uistage = uiComponent.GetComponent<UIStage>();
                if (uistage != null)
                {
                    uistage.triggerClickHandler = triggerHandler;
                    uistage.hookClickHandler = hookHandler;
                }
            }
        }

        if (newGuideCollider)
        {
            newGuideCollider.enabled = false;
        }
    }

    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {
        
    }

    /// <summary>
    /// Adds the blocker only if none exists, so repeated ForceClick calls share one.
    /// </summary>
    private void CreateModalCollider(GameObject parent)
    {
        if (!modalCollider)
        {
            modalCollider = parent.AddComponent<BoxCollider>();
            modalCollider.size = new Vector3(1366, 768, 0);
            modalCollider.center = new Vector3(0, 0, ModalColliderZOrder);
        }
    }

    /// <summary>
    /// Removes the blocker at once and clears the field so CreateModalCollider can add a new one.
    /// </summary>
    private void DestroyModalCollider()
    {
        if (modalCollider)
        {
            DestroyImmediate(modalCollider);
            modalCollider = null;
        }
    }

    #endregion
}
