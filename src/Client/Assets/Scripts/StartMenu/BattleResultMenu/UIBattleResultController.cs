/*
 * Runs the post-battle result window: it scales in, counts up gained money and experience over
 * m_AniTime seconds once Run is called, shows old and new stats whenever experience crosses a
 * level threshold, then switches to the paged reward card view. Callers set the public player
 * fields, stage name and rewards before Run, since _StartPlayAnimation and the reward manager read
 * them then. Update drives two phases in order, the count-up and, only when no level was gained,
 * an m_WaitTime delay before rewards appear; after a level-up the continue button makes that
 * switch instead. Closing plays a scale-out tween whose finish raises onUIBeforeEnd, destroys the
 * object, then raises onUIEnd. As a new-guide listener it can block other clicks with a
 * full-screen collider and point an arrow at a chosen button.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBattleResultController : MonoBehaviour, INewGuideListener
{
    public UIBattleResultController.DelegateBeforeEndEvent onUIBeforeEnd = null;
    public UIBattleResultController.DelegateEndEvent onUIEnd = null;
    private const int ModalColliderZOrder = -12;
    public string m_StageName = string.Empty;
    /// <summary>
    /// The count-up lasts two seconds and the wait before rewards lasts one second, since both
    /// timers advance by deltaTime divided by these values.
    /// </summary>
    private float m_AniTime = 2f;
    private float m_WaitTime = 1f;
    public CardInfoTileController m_RobotCardInfoTile;
    public CardInfoTileController m_HumanCardInfoTile;
    public UILabel m_ClearInfoStageTile;
    public UILabel m_ClearInfoStageLabel;
    public UILabel m_ClearInfoMoneyLabel;
    public UILabel m_ClearInfoExpLabel;
    public GameObject m_LevelUpInformation;
    public UILabel m_LevelUpDisplayLabel;
    public UILabel m_CurLevelLabel;
    public UISprite m_LevelUpExpBar;
    public GameObject m_LevelUpInfo;
    public UILabel m_LevelUpLevelUpgradeTitleLabel;
    public UILabel m_LevelUpLevelUpgradeOldValueLabel;
    public UILabel m_LevelUpLevelUpgradeNewValueLabel;
    public UILabel m_LevelUpMaxHpUpgradeTitleLabel;
    public UILabel m_LevelUpMaxHpUpgradeOldValueLabel;
    public UILabel m_LevelUpMaxHpUpgradeNewValueLabel;
    public UILabel m_LevelUpLeadValueUpgradeTitleLabel;
    public UILabel m_LevelUpLeadValueUpgradeOldValueLabel;
    public UILabel m_LevelUpLeadValueUpgradeNewValueLabel;
    public UILabel m_LevelUpMaxFriendUpgradeTitleLabel;
    public UILabel m_LevelUpMaxFriendUpgradeOldValueLabel;
    public UILabel m_LevelUpMaxFriendUpgradeNewValueLabel;
    public GameObject m_LevelUpContinueButton;
    public UILabel m_LevelUpContinueButtonLabel;
    public Transform m_LevelUpSFX;
    public GameObject m_RewardInformation;
    public UIBattleResultRewardWindowControl m_UIRewardWindowControl;
    public UILabel m_RewardPageInfoLabel;
    public UILabel m_RewardEndButtonLabel;
    public TweenScale m_UITweenScale;
    public int m_iPlayerLevel;
    public int m_iPlayerMoney;
    public int m_iPlayerExp;
    public int m_iGetExp;
    public int m_iGetMoney;
    private bool m_IsPlayAnimation;
    private float m_AniTimeCon;
    private CPlayerLevelDataEntry m_AniCurLevelEntry;
    private CPlayerLevelDataEntry m_AniNextLevelEntry;
    /// <summary>
    /// m_AniCurExp is experience within the current level; m_AniTotalExp is the gain counted since
    /// the last level-up and m_AniPreLevelExp the gain counted before it, so their sum is the gain
    /// shown so far.
    /// </summary>
    private int m_AniCurExp;
    private int m_AniPreLevelExp;
    private int m_AniTotalExp;
    private int m_AniCurMoney;
    private int m_AniTotalMoney;
    private bool m_IsLevelUpWhenAnimation;
    private float m_WaitTimeCon;
    private bool m_IsWaitToChangeRewardInformation;
    private BoxCollider m_modalCollider;
    private GameObject m_goArrowSFX;

    /// <summary>
    /// Fills the fixed labels with text looked up by content ID from the shared data table.
    /// </summary>
    private void _AssignUIContent()
    {
        this.m_ClearInfoStageTile.text = CDaemon<CommonData>.Instance.UIContent(16001);
        this.m_LevelUpLevelUpgradeTitleLabel.text = CDaemon<CommonData>.Instance.UIContent(16002);
        this.m_LevelUpMaxHpUpgradeTitleLabel.text = CDaemon<CommonData>.Instance.UIContent(16003);
        this.m_LevelUpLeadValueUpgradeTitleLabel.text = CDaemon<CommonData>.Instance.UIContent(16004);
        this.m_LevelUpMaxFriendUpgradeTitleLabel.text = CDaemon<CommonData>.Instance.UIContent(16005);
        this.m_LevelUpContinueButtonLabel.text = CDaemon<CommonData>.Instance.UIContent(16006);
        this.m_RewardEndButtonLabel.text = CDaemon<CommonData>.Instance.UIContent(16007);
    }

    /// <summary>
    /// Scales from zero to full size over 0.3 seconds with no finish callback.
    /// </summary>
    private void _UIStartTweenScale()
    {
        if (this.m_UITweenScale != null)
        {
            this.m_UITweenScale.enabled = true;
            this.m_UITweenScale.Reset();
            this.m_UITweenScale.duration = 0.3f;
            this.m_UITweenScale.from = new Vector3(0.0f, 0.0f, 0.0f);
            this.m_UITweenScale.to = new Vector3(1f, 1f, 1f);
            this.m_UITweenScale.eventReceiver = this.gameObject;
            this.m_UITweenScale.callWhenFinished = string.Empty;
        }
    }

    /// <summary>
    /// The finish callback is named by string and sent to this object, so renaming
    /// OnUIEndTweenScale would stop the window from ever closing.
    /// </summary>
    private void _UIEndTweenScale()
    {
        if (this.m_UITweenScale != null)
        {
            this.m_UITweenScale.enabled = true;
            this.m_UITweenScale.Reset();
            this.m_UITweenScale.duration = 0.3f;
            this.m_UITweenScale.from = new Vector3(1f, 1f, 1f);
            this.m_UITweenScale.to = new Vector3(0.0f, 0.0f, 0.0f);
            this.m_UITweenScale.eventReceiver = this.gameObject;
            this.m_UITweenScale.callWhenFinished = "OnUIEndTweenScale";
        }
    }

    /// <summary>
    /// Keeps the page label in step whenever the reward window prepares a page.
    /// </summary>
    private void _InitEvent()
    {
        this.m_UIRewardWindowControl.onPageRefresh = new UIBattleResultRewardWindowControl.DelegateEvent(this._OnCardManagerRefresh);
    }

    private void _InitStageClearInformation(string stageName, int exp, int money)
    {
        this.m_ClearInfoStageLabel.text = stageName;
        this.m_ClearInfoExpLabel.text = exp.ToString();
        this.m_ClearInfoMoneyLabel.text = money.ToString();
    }

    /// <summary>
    /// Hides the level-up parts so they only appear once a level is actually gained during the
    /// count-up.
    /// </summary>
    private void _InitLevelUpInformation(int curLevel, float curExpPercent)
    {
        this.m_LevelUpDisplayLabel.gameObject.SetActive(false);
        this.m_CurLevelLabel.text = curLevel.ToString();
        this.m_LevelUpExpBar.fillAmount = curExpPercent;
        this.m_LevelUpInfo.SetActive(false);
        this.m_LevelUpContinueButton.SetActive(false);
    }

    /// <summary>
    /// The robot tile shows full extended info and job.
    /// </summary>
    public void SetPlayerInfomationRobot(int infoID, string iconID, int mainElements, int quality, int level, string jobType)
    {
        this.m_RobotCardInfoTile.m_iInfoID = infoID;
        this.m_RobotCardInfoTile.IconID = iconID;
        this.m_RobotCardInfoTile.MainElements = mainElements;
        this.m_RobotCardInfoTile.JobType = jobType;
        this.m_RobotCardInfoTile.Quality = quality;
        this.m_RobotCardInfoTile.Level = level;
        this.m_RobotCardInfoTile.ShowExtendInfo = true;
        this.m_RobotCardInfoTile.IsShowJob = true;
    }

    /// <summary>
    /// The human tile shows its job but not the extended info.
    /// </summary>
    public void SetPlayerInfomationHuman(string iconID, int quality, string job)
    {
        this.m_HumanCardInfoTile.IconID = iconID;
        this.m_HumanCardInfoTile.JobType = job;
        this.m_HumanCardInfoTile.Quality = quality;
        this.m_HumanCardInfoTile.ShowExtendInfo = false;
        this.m_HumanCardInfoTile.IsShowJob = true;
    }

    public void AddReward(int infoID, string iconID, int activeSkillLevel, int mainElements, string jobType, int quality, int level, CardInfoTileController.DelegateTileClickEvent tileClickEvent)
    {
        this.m_UIRewardWindowControl.AddCardInfoTile(infoID, iconID, activeSkillLevel, mainElements, jobType, quality, level, tileClickEvent);
    }

    /// <summary>
    /// The level-up panel is shown first and the reward panel stays hidden until the count-up ends.
    /// </summary>
    private void Start()
    {
        this._AssignUIContent();
        this._InitEvent();
        this.m_LevelUpInformation.SetActive(true);
        this.m_LevelUpDisplayLabel.gameObject.SetActive(false);
        this.m_LevelUpInfo.SetActive(false);
        this.m_RewardInformation.SetActive(false);
        this._UIStartTweenScale();
        // While a guide runs, the close button's collider is removed so the window cannot be
        // closed outside the guided flow.
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener((INewGuideListener) this);
            GameObject gameObject = this.gameObject.transform.Find("UIWindow/BackWindow/CloseButton").gameObject;
            BoxCollider component = gameObject.GetComponent<BoxCollider>();
            Object.Destroy(component);
        }
    }

    /// <summary>
    /// Returns before starting the count-up when the player's level is missing from the table,
    /// leaving the window idle until closed.
    /// </summary>
    private void _StartPlayAnimation()
    {
        this._InitStageClearInformation(this.m_StageName, 0, 0);
        if (!CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry.ContainsKey(this.m_iPlayerLevel))
            return;
        this.m_AniCurLevelEntry = CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[this.m_iPlayerLevel];
        // Example: a level max of 200 with 50 experience fills the bar to 0.25; with no next level
        // the bar is full and experience is not animated.
        if (CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry.ContainsKey(this.m_iPlayerLevel + 1))
        {
            this.m_AniNextLevelEntry = CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[this.m_iPlayerLevel + 1];
            long maxExp = this.m_AniCurLevelEntry.m_lMaxExp;
            long curExp = (long) this.m_iPlayerExp;
            this._InitLevelUpInformation(this.m_iPlayerLevel, (float) curExp / (float) maxExp);
        }
        else
        {
            this._InitLevelUpInformation(this.m_iPlayerLevel, 1f);
            this.m_AniNextLevelEntry = null;
        }
        this.m_AniCurExp = this.m_iPlayerExp;
        this.m_AniPreLevelExp = 0;
        this.m_AniTotalExp = 0;
        this.m_AniCurMoney = this.m_iPlayerMoney;
        this.m_AniTotalMoney = 0;
        this.m_IsPlayAnimation = true;
        this.m_IsLevelUpWhenAnimation = false;
    }

    /// <summary>
    /// Entry point for callers once the player fields are set.
    /// </summary>
    public void Run()
    {
        this._StartPlayAnimation();
        CDaemon<GameSoundManager>.Instance.PlaySound("Sound_Exp");
    }

    /// <summary>
    /// Walks levels from startLevel, subtracting each level's max until the rest fits. Example: 250
    /// experience, level 5 max 200 and level 6 max 300 leaves 50, so the level 6 entry returns with
    /// lastLevelExp 50. Returns null, leaving lastLevelExp unchanged, if the table runs out first.
    /// </summary>
    private CPlayerLevelDataEntry _FindLevelEntry(int exp, int startLevel, ref int lastLevelExp)
    {
        CPlayerLevelDataEntry playerLevelDataEntry = null;
        int level = startLevel;
        int remainExp = exp;
        while (CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry.ContainsKey(level))
        {
            if ((long) CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[level].m_lMaxExp > (long) remainExp)
            {
                lastLevelExp = remainExp;
                playerLevelDataEntry = CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[level];
                break;
            }
            else
            {
                remainExp -= (int) CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[level].m_lMaxExp;
                ++level;
            }
        }
        return playerLevelDataEntry;
    }

    private void Update()
    {
        if (this.m_IsPlayAnimation)
        {
            // Progress runs from 0 to 1, so after m_AniTime seconds the full gain is reached.
            this.m_AniTimeCon = this.m_AniTimeCon + Time.deltaTime * (1f / this.m_AniTime);
            int addMoney = 0;
            int addExp = 0;
            // The last frame adds whatever remains, so integer truncation in earlier frames loses
            // nothing.
            if (this.m_AniTimeCon > 1.0)
            {
                this.m_AniTimeCon = 1f;
                addMoney = this.m_iGetMoney - this.m_AniTotalMoney;
                addExp = this.m_iGetExp - this.m_AniTotalExp - this.m_AniPreLevelExp;
            }
            else
            {
                // Example: 100 money at progress 0.37 gives 37, minus the 30 already counted adds
                // 7; experience also subtracts m_AniPreLevelExp because m_AniTotalExp restarts at
                // each level-up.
                addMoney = (int) ((double) this.m_AniTimeCon * (double) this.m_iGetMoney) - this.m_AniTotalMoney;
                addExp = (int) ((double) this.m_AniTimeCon * (double) this.m_iGetExp) - this.m_AniTotalExp - this.m_AniPreLevelExp;
                this.m_AniTotalMoney += addMoney;
                this.m_AniTotalExp += addExp;
            }
            this.m_AniCurMoney += addMoney;
            // The label shows the progress-scaled gain, not the player's running money.
            this.m_ClearInfoMoneyLabel.text = ((int) ((double) this.m_AniTimeCon * (double) this.m_iGetMoney)).ToString();
            // No next entry means the top level, so experience is neither added nor shown.
            if (this.m_AniNextLevelEntry != null)
            {
                this.m_AniCurExp += addExp;
                // Old stats are captured before the entry changes so both sides of each stat can
                // be shown.
                if ((long) this.m_AniCurExp >= (long) this.m_AniCurLevelEntry.m_lMaxExp)
                {
                    int extendFriend = CDaemon<GameApp>.Instance.GetMainPlayer().ExtendFriend;
                    this.m_IsLevelUpWhenAnimation = true;
                    int iLv = this.m_AniCurLevelEntry.m_iLv;
                    int maxStamina = this.m_AniCurLevelEntry.m_iMaxStamina;
                    int leadingCapacity = this.m_AniCurLevelEntry.m_iLeadingCapacity;
                    int maxFriend = this.m_AniCurLevelEntry.m_iMaxFriend;
                    int lastLevelExp = 0;
                    // Searching from the current level carries overflow across several levels
                    // gained in one frame.
                    this.m_AniNextLevelEntry = this._FindLevelEntry(this.m_AniCurExp, this.m_AniCurLevelEntry.m_iLv, ref lastLevelExp);
                    // When the table runs out this is null: labels stay unchanged, but the
                    // level-up flag is already set and experience stops accumulating.
                    if (this.m_AniNextLevelEntry != null)
                    {
                        // Moves the gain counted so far into m_AniPreLevelExp so later frames
                        // measure from the new level.
                        this.m_AniPreLevelExp += this.m_AniTotalExp;
                        this.m_AniTotalExp = 0;
                        this.m_AniCurExp = lastLevelExp;
                        this.m_AniCurLevelEntry = CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[this.m_AniNextLevelEntry.m_iLv];
                        this.m_LevelUpLevelUpgradeOldValueLabel.text = iLv.ToString();
                        this.m_LevelUpLevelUpgradeNewValueLabel.text = this.m_AniCurLevelEntry.m_iLv.ToString();
                        // New values that differ from the old ones turn green, unchanged ones stay
                        // white.
                        this.m_LevelUpLevelUpgradeNewValueLabel.color = this.m_AniCurLevelEntry.m_iLv == iLv ? new Color(1f, 1f, 1f, 1f) : new Color(0.0f, 1f, 0.0f, 1f);
                        this.m_LevelUpMaxHpUpgradeOldValueLabel.text = maxStamina.ToString();
                        this.m_LevelUpMaxHpUpgradeNewValueLabel.text = this.m_AniCurLevelEntry.m_iMaxStamina.ToString();
                        this.m_LevelUpMaxHpUpgradeNewValueLabel.color = this.m_AniCurLevelEntry.m_iMaxStamina == maxStamina ? new Color(1f, 1f, 1f, 1f) : new Color(0.0f, 1f, 0.0f, 1f);
                        this.m_LevelUpLeadValueUpgradeOldValueLabel.text = leadingCapacity.ToString();
                        this.m_LevelUpLeadValueUpgradeNewValueLabel.text = this.m_AniCurLevelEntry.m_iLeadingCapacity.ToString();
                        this.m_LevelUpLeadValueUpgradeNewValueLabel.color = this.m_AniCurLevelEntry.m_iLeadingCapacity == leadingCapacity ? new Color(1f, 1f, 1f, 1f) : new Color(0.0f, 1f, 0.0f, 1f);
                        // Both friend caps include the player's extra friend slots.
                        this.m_LevelUpMaxFriendUpgradeOldValueLabel.text = (maxFriend + extendFriend).ToString();
                        this.m_LevelUpMaxFriendUpgradeNewValueLabel.text = (this.m_AniCurLevelEntry.m_iMaxFriend + extendFriend).ToString();
                        this.m_LevelUpMaxFriendUpgradeNewValueLabel.color = this.m_AniCurLevelEntry.m_iMaxFriend == maxFriend ? new Color(1f, 1f, 1f, 1f) : new Color(0.0f, 1f, 0.0f, 1f);
                        GameObject gameObject = Assets.Load<GameObject>("SFX/lvup_text");
                        if (gameObject)
                            NGUITools.AddChild(this.m_LevelUpSFX.gameObject, gameObject);
                        this.m_LevelUpInfo.SetActive(true);
                        CDaemon<GameSoundManager>.Instance.PlaySound("Sound_LevelUp");
                    }
                }
                this.m_CurLevelLabel.text = this.m_AniCurLevelEntry.m_iLv.ToString();
                this.m_ClearInfoExpLabel.text = ((int) ((double) this.m_AniTimeCon * (double) this.m_iGetExp)).ToString();
                if (this.m_AniNextLevelEntry != null)
                {
                    long maxExp = this.m_AniCurLevelEntry.m_lMaxExp;
                    long curExp = (long) this.m_AniCurExp;
                    this.m_LevelUpExpBar.fillAmount = (float) curExp / (float) maxExp;
                }
            }
            // Exact comparison holds because progress is clamped to 1 above, including after a
            // back-window click.
            if (this.m_AniTimeCon == 1.0)
            {
                this.m_IsPlayAnimation = false;
                // After a level-up the player must press continue; otherwise the wait timer
                // starts. Either way the guide is told which case occurred.
                if (this.m_IsLevelUpWhenAnimation)
                {
                    this.m_LevelUpContinueButton.SetActive(true);
                    if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                        CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_BATTLE_LEVEL_UP, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    this.m_IsWaitToChangeRewardInformation = true;
                    this.m_WaitTimeCon = 0.0f;
                    if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                        CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_BATTLE_LEVEL_NOTHING, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        if (!this.m_IsWaitToChangeRewardInformation)
            return;
        this.m_WaitTimeCon = this.m_WaitTimeCon + Time.deltaTime * (1f / this.m_WaitTime);
        // Clamped so the equality test below can fire.
        if (this.m_WaitTimeCon >= 1.0)
            this.m_WaitTimeCon = 1f;
        if (this.m_WaitTimeCon != 1.0)
            return;
        // Same switch to the reward view as the continue button.
        this.m_IsWaitToChangeRewardInformation = false;
        this.m_LevelUpInformation.SetActive(false);
        this.m_RewardInformation.SetActive(true);
        this.m_UIRewardWindowControl.CreateManager();
        this._ReflushRewardPageInfoLabel();
    }

    /// <summary>
    /// Shows a 1-based page, so index 0 of 3 reads 1 / 3, and 0 / 0 when there are no pages.
    /// </summary>
    private void _ReflushRewardPageInfoLabel()
    {
        if (this.m_UIRewardWindowControl.TotalPageCount > 0)
            this.m_RewardPageInfoLabel.text = (this.m_UIRewardWindowControl.CurrentPageIndex + 1).ToString() + " / " + this.m_UIRewardWindowControl.TotalPageCount.ToString();
        else
            this.m_RewardPageInfoLabel.text = "0 / 0";
    }

    private void _OnCardManagerRefresh(UIBattleResultRewardWindowControl sender)
    {
        this._ReflushRewardPageInfoLabel();
    }

    private void _SelfDestory()
    {
        Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// onUIBeforeEnd runs while the object is still intact; Unity defers Destroy to the end of the
    /// frame, so onUIEnd still runs afterwards.
    /// </summary>
    private void _EndUI()
    {
        if (this.onUIBeforeEnd != null)
            this.onUIBeforeEnd(this);
        this._SelfDestory();
        if (this.onUIEnd == null)
            return;
        this.onUIEnd();
    }

    private void OnUIEndTweenScale()
    {
        this._EndUI();
    }

    private void OnCloseButtonClick()
    {
        this._UIEndTweenScale();
    }

    /// <summary>
    /// Jumps progress to the end, so the next Update shows final values and ends the count-up.
    /// </summary>
    private void OnLevelUpInfoBackWindowClick()
    {
        this.m_AniTimeCon = 1f;
    }

    /// <summary>
    /// While a guide runs, its arrow and click blocker are removed before the view switches.
    /// </summary>
    private void OnLevelUpContinueButtonClick()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            Object.Destroy(this.m_goArrowSFX);
            this.m_goArrowSFX = null;
            this.DestroyModalCollider();
        }
        this.m_LevelUpInformation.SetActive(false);
        this.m_RewardInformation.SetActive(true);
        this.m_UIRewardWindowControl.CreateManager();
        this._ReflushRewardPageInfoLabel();
    }

    private void OnRewardEndButtonClick()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            Object.Destroy(this.m_goArrowSFX);
            this.m_goArrowSFX = null;
            this.DestroyModalCollider();
        }
        this._UIEndTweenScale();
    }

    private void OnRewardPrevPageButtonClick()
    {
        // The label is refreshed right after paging since both buttons change the current page.
        this.m_UIRewardWindowControl.m_CardPageManager.PrevPage();
        this._ReflushRewardPageInfoLabel();
    }

    private void OnRewardNextPageButtonClick()
    {
        this.m_UIRewardWindowControl.m_CardPageManager.NextPage();
        this._ReflushRewardPageInfoLabel();
    }

    private void OnDestroy()
    {
        // Errors from detaching the guide listener are ignored so the release below still runs.
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener((INewGuideListener) this);
        }
        catch
        {
        }
        MRelease.ClearAllObjectPoint(this);
    }

    public string GetInterfaceName()
    {
        return "UIBattleResultController";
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
    /// Adds the click blocker, places an arrow effect beside the first named component, then hooks
    /// the handlers into each named component. Returns early on an empty list or a missing first
    /// component, the blocker having already been added in the latter case.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        if (lstUIComponentName.Count == 0)
            return;
        GameObject go = null;
        this.CreateModalCollider(this.gameObject);
        Transform firstTransform = this.gameObject.transform.Find(lstUIComponentName[0]);
        if (firstTransform == null)
            return;
        go = firstTransform.gameObject;
        if (go == null)
            return;
        GameObject gameObject = Assets.Load<GameObject>("SFX/arrow_UI");
        if (gameObject)
        {
            this.m_goArrowSFX = Object.Instantiate(gameObject) as GameObject;
            if (this.m_goArrowSFX != null)
            {
                // The arrow is parented to the first component's parent, so the given position,
                // rotation and size are local to it.
                this.m_goArrowSFX.transform.parent = go.transform.parent.transform;
                this.m_goArrowSFX.transform.localPosition = arrowPosition;
                this.m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                this.m_goArrowSFX.transform.localScale = arrowSize;
            }
        }
        for (int index = 0; index < lstUIComponentName.Count; ++index)
        {
            Transform transform = this.gameObject.transform.Find(lstUIComponentName[index]);
            if (transform != null)
            {
                go = transform.gameObject;
                // Only the first OnClick UIButtonMessage on each component gets the handlers.
                foreach (UIButtonMessage uiButtonMessage in go.GetComponents<UIButtonMessage>())
                {
                    if (uiButtonMessage.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        uiButtonMessage.triggerClickHandler = triggerHandler;
                        uiButtonMessage.hookClickHandler = hookHandler;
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
    /// Reuses an existing collider, so repeated guide steps add no second one. Covers a 1366 by 768
    /// area on the parent, offset to z -12.
    /// </summary>
    private void CreateModalCollider(GameObject parent)
    {
        if (!(this.m_modalCollider == null))
            return;
        this.m_modalCollider = parent.AddComponent<BoxCollider>();
        this.m_modalCollider.size = new Vector3(1366f, 768f, 0.0f);
        this.m_modalCollider.center = new Vector3(0.0f, 0.0f, -12f);
    }

    private void DestroyModalCollider()
    {
        if (!(this.m_modalCollider != null))
            return;
        // Removed immediately rather than at frame end, so clicks reach other controls in the same
        // frame.
        Object.DestroyImmediate(this.m_modalCollider);
        this.m_modalCollider = null;
    }

    public class CRewardInfo
    {
        public string m_IconName = string.Empty;
        public int m_MainElements;
        public int m_Quality;
    }

    public delegate void DelegateBeforeEndEvent(UIBattleResultController sender);

    public delegate void DelegateEndEvent();
}
