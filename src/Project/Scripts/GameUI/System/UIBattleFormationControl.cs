/*
 * Drives the pre-battle and in-battle formation window. It shows the player's six formation slots
 * (leader, members and an assistant) and optional enemy slots, lets the player drag cards between
 * slots and cycle which stat each card shows, then passes the edited formation to the player
 * object. Awake checks the property references, copies the player's card pairs and assistant into
 * private working copies, fills the labels and shrinks the window to near-zero scale; Start then
 * lays the working copies into the slots. Setting ControlMode places the window, chooses the
 * visible buttons and plays the open tween, while _Close plays the tween the other way and
 * destroys the object when it ends. _EnableUI moves the overlay in depth to block input during
 * tweens and dialogs, and the guide-listener methods at the end add a modal collider, an arrow
 * effect and click hooks for the tutorial.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBattleFormationControl : NGUIControlExBase, INewGuideListener {
    /// <summary>
    /// Window state, set through ControlMode. None hides every button and parks the window,
    /// PreFight shows Back and Start, and InFight shows only Continue.
    /// </summary>
    public enum ControlModeType {

        None,
        PreFight,
        InFight
    }

    public delegate void DelegateEvent();

    /// <summary>
    /// Stat shown on each card. The value is stored as an int in OptionSetting.FormationDisplay, so
    /// the member order is persisted. _OnChangeInfo steps through the members in declared order and
    /// wraps from Job back to MainElement.
    /// </summary>
    public enum InfoType {

        MainElement,
        Level,
        Attack,
        HP,
        Job
    }

    /// <summary>
    /// Picks the background sprite set in _AssignCardToUI. Group index 0 is Leader, 5 is Assistant,
    /// and every other index is Normal.
    /// </summary>
    public enum CardPilotType {

        Normal,
        Leader,
        Assistant
    }

    /// <summary>
    /// Depth given to the overlay and the modal collider while input is blocked. _EnableUI(true)
    /// returns the overlay to z 0, and ForceClick places the highlighted components one step
    /// further at -11.
    /// </summary>
    private const int ModalColliderZOrder = -10;

    /// <summary>
    /// Set in _OnControlAwake, cleared in _OnControlDespose, and read through the static Instance
    /// property.
    /// </summary>
    private static UIBattleFormationControl m_Instance = null;
    /// <summary>
    /// Read only by the card-click path, which acts only when this holds a FightingUIController.
    /// </summary>
    public object m_MainUI;
    /// <summary>
    /// These callbacks are invoked from _OnControlDespose while still set. Back clears the other
    /// two, a Start that goes through clears Back and Continue, and Continue clears Back and Start,
    /// so normally only the one for the chosen exit fires.
    /// </summary>
    public DelegateEvent OnBackClick;
    public DelegateEvent OnStartClick;
    public DelegateEvent OnContinueClick;
    [SerializeField]
    private UIBattleFormationProperty m_UIProperty;
    [SerializeField]
    private ControlModeType m_ControlMode;
    [SerializeField]
    private InfoType m_InfoType;
    private UILabel m_BackButtonTextField;
    private UILabel m_StartButtonTextField;
    private UILabel m_ContinueButtonTextField;
    private UILabel m_InfoButtonTextField;
    private UILabel m_PowerTextField;
    private UILabel m_PowerValueTextField;
    private UILabel m_FirstHandTextField;
    private UILabel m_FirstHandValueTextField;
    private UILabel m_LeaderSkillTextField;
    private UILabel m_LeaderSkillTextNameField;
    private UILabel m_FriendSkillTextField;
    private UILabel m_FriendSkillTextNameField;
    /// <summary>
    /// Sprite name prefixes indexed by slot position 0-5, so the length must match the six
    /// formation slots. A tail from one of the arrays below is appended, with entries 0, 1 and 2
    /// used as the normal, hover and pressed sprites.
    /// </summary>
    private string[] m_BackgroundNameHeaders = { "M16_p11", "M16_p9", "M16_p7", "M16_p10", "M16_p8", "M16_p6" };
    /// <summary>
    /// The leader, normal and assistant tail arrays share one layout, so the same index picks the
    /// same button state in each set.
    /// </summary>
    private string[] m_BackgroundLeaderTails = { "_y_Normal", "_y_hover", "_y_Press", "_y_Fixed" };
    private string[] m_BackgroundNormalTails = { "_b_Normal", "_b_hover", "_b_Press", "_b_Fixed" };
    private string[] m_BackgroundFriendTails = { "_g_Normal", "_g_hover", "_g_Press", "_g_Fixed" };
    /// <summary>
    /// Tween on UIWindow, reused for both opening and closing by swapping its from and to values.
    /// </summary>
    private TweenScale m_CachedTweenScale;
    public UIFriend uiFriend;

    private CMainPlayer m_MainPlayerRef;
    /// <summary>
    /// Character table keyed by info ID. It turns a card's infoID into its picture, stat rows and
    /// terrain flags.
    /// </summary>
    private Dictionary<int, CCharacterDataEntry> m_CharacterDataMap;
    /// <summary>
    /// The player's assistant as it was when the window opened. _AssignCardToUI reads the robot
    /// card for group index 5 from here, not from the working copy.
    /// </summary>
    private AssistantInfo m_StoredAssistant;
    /// <summary>
    /// Working copy of the player's card pairs, keyed by card group index (0 is the leader).
    /// Dragging changes only these positions until _OnChangePosition sends them.
    /// </summary>
    private Dictionary<int, CPairRobotInfo> m_FormationCardGroup;
    /// <summary>
    /// Working copy of the assistant. It and its m_PairInfo are always created in Awake, and its
    /// pair is drawn under group index 5.
    /// </summary>
    private AssistantInfo m_FormationAssistant;
    /// <summary>
    /// Slot positions to mark as dead. Only _LoadFormation reads this list.
    /// </summary>
    private List<int> m_StoredDeadList;

    /// <summary>
    /// Card picked for revival. It is held between _OnCardClick and the dialog callback
    /// CallWhenCardClickResult.
    /// </summary>
    private UIBattleFormationCardContainer m_container;
    /// <summary>
    /// Blocking collider created by ForceClick and removed when Start is pressed during the guide.
    /// </summary>
    private BoxCollider m_modalCollider;
    /// <summary>
    /// Arrow effect made by ForceClick and destroyed by the Start handler.
    /// </summary>
    private GameObject m_goArrowSFX;
    private GameObject m_goPrefab;

    /// <summary>
    /// Runs _OnControlStart, which loads the formation into the slots, then registers for tutorial
    /// callbacks when a guide exists.
    /// </summary>
    private void Start() {
        _OnControlStart();

        if(CDaemon<GameApp>.Instance.GetNewGuide() != null) {
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
        }
    }

    /// <summary>
    /// Checks references, wires events and builds all the working data. On any failure the
    /// GameObject is destroyed and false is returned, so nothing after the check runs.
    /// </summary>
    protected override bool _OnControlAwake() {
        base._OnControlAwake();

        m_Instance = this;
        if(!_UIPropertyInitialize() || !_EventInitialize()) {
            Destroy(this.gameObject);
            return false;
        }

        // setup tweenscale
        Vector3 originalScale = Vector3.one * 1e-20f;

        // The window starts at 1e-20 scale on every axis, and the tween grows it to full size over
        // 0.3 s when _Show plays it. Reset rewinds the tween so a later Play starts from the tiny
        // scale.
        m_UIProperty.UIWindow.transform.localScale = originalScale;
        m_CachedTweenScale = m_UIProperty.UIWindow.GetComponent<TweenScale>();

        if(m_CachedTweenScale == null) {
            m_CachedTweenScale = m_UIProperty.UIWindow.AddComponent<TweenScale>();
        }
        m_CachedTweenScale.from = originalScale;
        m_CachedTweenScale.to = Vector3.one;
        m_CachedTweenScale.method = UITweener.Method.EaseInOut;
        m_CachedTweenScale.duration = 0.3f;
        m_CachedTweenScale.Reset();

        // data intialize
        m_MainPlayerRef = CDaemon<GameApp>.Instance.GetMainPlayer();
        m_CharacterDataMap = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry;
        m_FormationCardGroup = new Dictionary<int, CPairRobotInfo>();
        m_FormationAssistant = new AssistantInfo();
        m_FormationAssistant.m_PairInfo = new CPairRobotInfo();
        m_StoredDeadList = new List<int>();

        // Each pair is copied field by field into a new CPairRobotInfo, so moving positions while
        // dragging leaves the player's m_CardPairGroup unchanged.
        foreach(KeyValuePair<int, CPairRobotInfo> kpair in m_MainPlayerRef.m_CardPairGroup) {
            CPairRobotInfo pairCopy = new CPairRobotInfo();
            pairCopy.pilotCard = kpair.Value.pilotCard;
            pairCopy.robotCard = kpair.Value.robotCard;
            pairCopy.position = kpair.Value.position;
            m_FormationCardGroup.Add(kpair.Key, pairCopy);
        }

        m_StoredAssistant = m_MainPlayerRef.m_Assistant;

        // With no assistant, the working copy keeps a default pair. _LoadFormation still places it
        // in the one free slot, where it shows the assistant background with no card.
        if(m_StoredAssistant != null) {
            m_FormationAssistant.m_iAccountID = m_StoredAssistant.m_iAccountID;
            m_FormationAssistant.m_iLevel = m_StoredAssistant.m_iLevel;
            m_FormationAssistant.m_sName = m_StoredAssistant.m_sName;
            m_FormationAssistant.m_bFriend = m_StoredAssistant.m_bFriend;
            m_FormationAssistant.m_iFriendValue = m_StoredAssistant.m_iFriendValue;
            m_FormationAssistant.m_PairInfo.pilotCard = m_StoredAssistant.m_PairInfo.pilotCard;
            m_FormationAssistant.m_PairInfo.robotCard = m_StoredAssistant.m_PairInfo.robotCard;
            m_FormationAssistant.m_PairInfo.position = m_StoredAssistant.m_PairInfo.position;
            m_FormationAssistant.m_PilotCard = m_StoredAssistant.m_PilotCard;
            m_FormationAssistant.m_RobotCard = m_StoredAssistant.m_RobotCard;
        }

        // set up UI data
        this.BackButtonText = CDaemon<CommonData>.Instance.UIContent(8006);
        this.StartButtonText = CDaemon<CommonData>.Instance.UIContent(8007);
        this.ContinueButtonText = CDaemon<CommonData>.Instance.UIContent(8008);
        this.PowerText = CDaemon<CommonData>.Instance.UIContent(8004);
        // Power and initiative come from the player object for its saved formation. Nothing here
        // updates them after slots are dragged.
        this.PowerValueText = m_MainPlayerRef.GetCardGroupPower().ToString();
        this.FirstHandText = CDaemon<CommonData>.Instance.UIContent(8005);
        this.FirstHandValueText = m_MainPlayerRef.GetCardGroupInitiative().ToString();

        // The leader skill comes from the robot card of the pair under group key 0. If the card or
        // its character entry is missing, the leader-skill labels keep their prefab text.
        CCard card = m_MainPlayerRef.GetCardInfo(m_MainPlayerRef.m_CardPairGroup[0].robotCard);
        if(card != null && CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(card.infoID)) {
            _SetLeaderSkillText(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[card.infoID].m_iPassiveSkill);
        }

        _SetFriendSkillText();

        // Restores the stat mode the player chose last and sets the info button text to that mode.
        // _OnChangeInfo uses the same text IDs for each mode.
        m_InfoType = (InfoType)CDaemon<OptionSetting>.Instance.FormationDisplay;

        switch(m_InfoType) {
        case InfoType.Level: this.InfoButtonText = CDaemon<CommonData>.Instance.UIContent(8012); break;
        case InfoType.Attack: this.InfoButtonText = CDaemon<CommonData>.Instance.UIContent(8013); break;
        case InfoType.HP: this.InfoButtonText = CDaemon<CommonData>.Instance.UIContent(8014); break;
        case InfoType.Job: this.InfoButtonText = CDaemon<CommonData>.Instance.UIContent(8015); break;
        case InfoType.MainElement: this.InfoButtonText = CDaemon<CommonData>.Instance.UIContent(8016); break;
        }

        // Six matches the slot count enforced in _UIPropertyInitialize.
        for(int i = 0; i < 6; ++i) {
            UIBattleFormationCardContainer container = this.UIProperty.FormationCards[i] as UIBattleFormationCardContainer;
            _OnShowInfo(container);
        }

        // Enemy slots stay blank until LoadEnemyGroup is called. The None mode set next always
        // runs its branch, hiding the buttons and parking the window until a caller picks PreFight
        // or InFight.
        _EmptyEnemyGroup();

        // start with none mode
        this.ControlMode = ControlModeType.None;

        return true;
    }

    /// <summary>
    /// Fires each delegate still assigned, then drops label and data references and clears the
    /// singleton.
    /// </summary>
    protected override bool _OnControlDespose() {
        base._OnControlDespose();

        if(this.OnBackClick != null) {
            this.OnBackClick();
        }

        if(this.OnStartClick != null) {
            this.OnStartClick();
        }

        if(this.OnContinueClick != null) {
            this.OnContinueClick();
        }

        m_PowerTextField = null;
        m_PowerValueTextField = null;
        m_FirstHandTextField = null;
        m_FirstHandValueTextField = null;
        m_LeaderSkillTextField = null;
        m_FriendSkillTextField = null;
        m_CharacterDataMap = null;
        m_StoredDeadList.Clear();
        m_StoredDeadList = null;

        this.OnBackClick = null;
        this.OnStartClick = null;
        this.OnContinueClick = null;
        m_UIProperty = null;

        m_Instance = null;
        return true;
    }

    /// <summary>
    /// Loads the working formation into the slots. Start calls this after Awake has built the
    /// working copies.
    /// </summary>
    protected override bool _OnControlStart() {
        base._OnControlStart();

        _LoadFormation();
        return true;
    }

    /// <summary>
    /// Checks each required reference in turn; the first missing one is logged and false is
    /// returned. Back, Start, Exit and the enemy slots may be null.
    /// </summary>
    protected bool _UIPropertyInitialize() {
        if(m_UIProperty == null) {
            m_UIProperty = this.gameObject.GetComponent<UIBattleFormationProperty>();
        }

        if(m_UIProperty == null) {
            UnityEngine.Debug.LogError("unassign UIProperty, self destroy");
            return false;
        }

        // The exit button is hidden whenever it exists.
        if(UIProperty.ExitButton != null) {
            UIProperty.ExitButton.SetActive(false);
        }

        if(UIProperty.PowerTextField == null) {
            UnityEngine.Debug.LogError("unassign UIProperty.PowerTexField, self destroy");
            return false;
        }

        if(UIProperty.PowerValueTextField == null) {
            UnityEngine.Debug.LogError("unassign UIProperty.PowerValueTextField, self destroy");
            return false;
        }

        if(UIProperty.FirstHandTextField == null) {
            UnityEngine.Debug.LogError("unassign UIProperty.FirstHandTextField, self destroy");
            return false;
        }

        if(UIProperty.FirstHandValueTextField == null) {
            UnityEngine.Debug.LogError("unassign UIProperty.FirstHandValueTextField, self destroy");
            return false;
        }

        if(UIProperty.LeaderSkillTextField == null) {
            UnityEngine.Debug.LogError("unassign UIProperty.LeaderSkillTextField, self destroy");
            return false;
        }

        if(UIProperty.LeaderSkillNameTextField == null) {
            UnityEngine.Debug.LogError("unassign UIProperty.LeaderSkillNameTextField, self destroy");
            return false;
        }

        if(UIProperty.FriendSkillTextField == null) {
            UnityEngine.Debug.LogError("unassign UIProperty.FriendSkillTextField, self destroy");
            return false;
        }

        if(UIProperty.FriendSkillNameTextField == null) {
            UnityEngine.Debug.LogError("unassign UIProperty.FriendSkillNameTextField, self destroy");
            return false;
        }

        if(UIProperty.ContinueButton == null) {
            UnityEngine.Debug.LogError("unassign UIProperty.ContinueButton, self destroy");
            return false;
        }

        if(UIProperty.FormationCards == null) {
            UnityEngine.Debug.LogError("unassign UIProperty.FormationCards, self destroy");
            return false;
        }

        // Exactly six slots are needed because positions 0-5 index m_BackgroundNameHeaders and
        // several loops use a fixed count of 6.
        if(UIProperty.FormationCards.Length != 6) {
            UnityEngine.Debug.LogError("UIProperty.FormationCards.Length isn't equal to 6, self destroy");
            return false;
        }

        if(m_UIProperty.UIWindow == null) {
            UnityEngine.Debug.LogWarning("unassign UIProperty.UIWindow, self destroy");
            Destroy(this.gameObject);
            return false;
        }

        if(m_UIProperty.OverLay == null) {
            UnityEngine.Debug.LogWarning("unassign UIProperty.OverLay, self destroy");
            Destroy(this.gameObject);
            return false;
        }

        m_BackButtonTextField = m_UIProperty.BackButtonText;
        m_StartButtonTextField = m_UIProperty.StartButtonText;
        m_ContinueButtonTextField = m_UIProperty.ContinueButtonText;
        m_InfoButtonTextField = m_UIProperty.InfoButtonText;
        // Labels are fetched once here so the text setters can write to them without further
        // lookups.
        m_PowerTextField = m_UIProperty.PowerTextField.GetComponent<UILabel>();
        m_PowerValueTextField = m_UIProperty.PowerValueTextField.GetComponent<UILabel>();
        m_FirstHandTextField = m_UIProperty.FirstHandTextField.GetComponent<UILabel>();
        m_FirstHandValueTextField = m_UIProperty.FirstHandValueTextField.GetComponent<UILabel>();
        m_LeaderSkillTextField = m_UIProperty.LeaderSkillTextField.GetComponent<UILabel>();
        m_LeaderSkillTextNameField = m_UIProperty.LeaderSkillNameTextField.GetComponent<UILabel>();
        m_FriendSkillTextField = m_UIProperty.FriendSkillTextField.GetComponent<UILabel>();
        m_FriendSkillTextNameField = m_UIProperty.FriendSkillNameTextField.GetComponent<UILabel>();

        return true;
    }

    /// <summary>
    /// Hooks button clicks and card-container callbacks. Back and Start are wired only when
    /// present, while Continue and Info are always wired.
    /// </summary>
    protected bool _EventInitialize() {
        // setup backbutton
        NGUIEventUnit backButton;
        if(UIProperty.BackButton != null) {
            backButton = NGUIEventUnit.AccquireComponent(UIProperty.BackButton);
            backButton.onClick = _OnBackButtonClickEvent;
        }

        // setup startbutton
        NGUIEventUnit eventUnit;
        if(UIProperty.StartButton != null) {
            eventUnit = NGUIEventUnit.AccquireComponent(UIProperty.StartButton);
            eventUnit.onClick = _OnStartButtonClickEvent;
        }

        // setup continue button
        eventUnit = NGUIEventUnit.AccquireComponent(UIProperty.ContinueButton);
        eventUnit.onClick = new NGUIEventUnit.DelegateEvent(_OnContinueButtonClickEvent);

        // setup infobutoon
        eventUnit = NGUIEventUnit.AccquireComponent(UIProperty.InfoButton);
        eventUnit.onClick = new NGUIEventUnit.DelegateEvent(_OnInfoButtonClickEvent);

        // setup formation card events

        int i = UIProperty.FormationCards.Length;
        UIBattleFormationCardContainer container;

        // PositionIndex records each container's fixed slot, which lets _OnCardSwitch place a card
        // into an empty target.
        for(int j = 0; j < i; ++j) {
            container = UIProperty.FormationCards[j] as UIBattleFormationCardContainer;
            container.OnCardClick = _OnCardClick;
            container.OnCardStartDrag = _OnCardStartDrag;
            container.OnMovingCard = _OnCardSwitch;
            container.OnCardLoaded = new UICardContainer.DelegateEvent(_OnCardLoaded);
            container.PositionIndex = j;
        }

        i = UIProperty.EnemyCards.Length;
        // Enemy containers only display data: drag and drop are turned off and only the load
        // callback is set.
        for(int j = 0; j < i; ++j) {
            container = UIProperty.EnemyCards[j] as UIBattleFormationCardContainer;
            container.name = "EnemyCard" + j;
            container.AllowDrag = false;
            container.AllowDrop = false;
            container.OnCardLoaded = new UICardContainer.DelegateEvent(_OnCardLoaded);
            container.PositionIndex = j;
        }
        return true;
    }

    /// <summary>
    /// Clearing OnStartClick and OnContinueClick leaves only OnBackClick to fire during dispose.
    /// The window closes without sending the edited formation, and a linked friend panel is shown
    /// again.
    /// </summary>
    private void _OnBackButtonClickEvent(NGUIEventUnit sender, object parameter) {
        UnityEngine.Debug.LogWarning("to implement: change battle formation");
        this.OnStartClick = null;
        this.OnContinueClick = null;
        _Close();

        if(this.uiFriend != null)
            this.uiFriend.gameObject.SetActive(true);
    }

    /// <summary>
    /// During the guide, the start button is moved back to z 0 from the depth ForceClick gave it,
    /// and the arrow and modal collider are removed. The terrain check then decides: 0 sends the
    /// formation, 1 asks for confirmation, and 2 shows a message and goes no further.
    /// </summary>
    private void _OnStartButtonClickEvent(NGUIEventUnit sender, object parameter) {
        if(CDaemon<GameApp>.Instance.GetNewGuide() != null) {
            GameObject modalCollider = base.gameObject.transform.Find("UIWindow/1Content/5StartButton").gameObject;

            modalCollider.transform.localPosition = new Vector3(modalCollider.transform.localPosition.x, modalCollider.transform.localPosition.y, 0);
            GameObject.Destroy(m_goArrowSFX);
            m_goArrowSFX = null;

            DestroyModalCollider();
        }
        UnityEngine.Debug.LogWarning("to implement: change battle formation");
        int id = _GetTerrainErrorID();

        if(id == 0) {
            _OnChangePosition();
            this.OnBackClick = null;
            this.OnContinueClick = null;
        } else if (id == 1) {
            CDaemon<GameApp>.Instance.UIDialog(this.transform, CDaemon<CommonData>.Instance.UIContent(10011), this.gameObject, "CallWhenStartButtonResult");
        } else {
            CDaemon<GameApp>.Instance.UIMessage(this.transform, CDaemon<CommonData>.Instance.UIContent(10012));
        }
    }

    /// <summary>
    /// Dialog callback. An odd m_id carries on as if there were no terrain problem; any other value
    /// leaves the window open with Back still set.
    /// </summary>
    private void CallWhenStartButtonResult(ResultPacket result) {
        if((result.m_id & 1) == 1) {
            _OnChangePosition();
            this.OnBackClick = null;
            this.OnContinueClick = null;
        }
    }

    /// <summary>
    /// Clears Back and Start so only OnContinueClick fires on dispose. The window closes only if
    /// the ChangePosition callback reports 0.
    /// </summary>
    private void _OnContinueButtonClickEvent(NGUIEventUnit sender, object parameter) {
        this.OnBackClick = null;
        this.OnStartClick = null;

        // NOTES: do not [Close] window if it is in Battle
        _OnChangePosition();
    }

    /// <summary>
    /// Sends the working card group and assistant to the player's ChangePosition. The window closes
    /// only when the callback reports 0; otherwise it stays open with the edits kept.
    /// </summary>
    private void _OnChangePosition() {
        if(m_MainPlayerRef) {
            // NOTE: close this window when response have done
            m_MainPlayerRef.ChangePosition(m_FormationCardGroup, m_FormationAssistant, delegate(int result) {
                if(result == 0) {
                    this._Close();
                }
            });
        }
    }

    private void _OnInfoButtonClickEvent(NGUIEventUnit sender, object parameter) {
        _OnChangeInfo();
    }

    // NOTES: redirect all visible card's info
    private void _OnShowInfo(UIBattleFormationCardContainer container) {
        // Hides all five stat displays, then shows only the one for m_InfoType, so exactly one
        // stays visible. _OnChangeInfo relies on this when it toggles just the current and the
        // next display.
        container.LvTextField.enabled = false;
        container.AttackTextField.enabled = false;
        container.HpTextField.enabled = false;
        container.JobIcon.SetActive(false);
        container.MainElementIcon.SetActive(false);

        switch(m_InfoType) {
        case InfoType.Level: container.LvTextField.enabled = true; break;
        case InfoType.Attack: container.AttackTextField.enabled = true; break;
        case InfoType.HP: container.HpTextField.enabled = true; break;
        case InfoType.Job: container.JobIcon.SetActive(true); break;
        case InfoType.MainElement: container.MainElementIcon.SetActive(true); break;
        }
    }

    /// <summary>
    /// Applies _OnShowInfo to each enemy container and skips entries of another container type.
    /// </summary>
    private void _OnShowEnemyInfo() {
        if(this.UIProperty.EnemyCards == null) {
            return;
        }

        foreach(UICardContainer uiCard in this.UIProperty.EnemyCards) {
            UIBattleFormationCardContainer container = uiCard as UIBattleFormationCardContainer;
            if(container == null) {
                continue;
            }

            _OnShowInfo(container);
        }
    }

    /// <summary>
    /// Moves m_InfoType one step (Level, Attack, HP, Job, MainElement, then back to Level), saves
    /// it to OptionSetting and updates the button text. On own and enemy slots it hides the old
    /// display and shows the new one. Example: from HP, the HP labels are disabled, the job icons
    /// activated, and Job is saved.
    /// </summary>
    private void _OnChangeInfo() {
        switch(m_InfoType) {
        case InfoType.Level:

            this.InfoButtonText = CDaemon<CommonData>.Instance.UIContent(8013);

            m_InfoType = InfoType.Attack;
            CDaemon<OptionSetting>.Instance.FormationDisplay = (int)m_InfoType;

            for(int i = 0; i < 6; ++i) {
                UIBattleFormationCardContainer container = this.UIProperty.FormationCards[i] as UIBattleFormationCardContainer;
                container.LvTextField.enabled = false;
                container.AttackTextField.enabled = true;
            }

            if(this.UIProperty.EnemyCards != null) {
                foreach(UICardContainer uiCard in this.UIProperty.EnemyCards) {
                    UIBattleFormationCardContainer container = uiCard as UIBattleFormationCardContainer;
                    if(container == null) {
                        continue;
                    }

                    container.LvTextField.enabled = false;
                    container.AttackTextField.enabled = true;
                }
            }
            break;
        case InfoType.Attack:

            this.InfoButtonText = CDaemon<CommonData>.Instance.UIContent(8014);

            m_InfoType = InfoType.HP;
            CDaemon<OptionSetting>.Instance.FormationDisplay = (int)m_InfoType;

            for(int i = 0; i < 6; ++i) {
                UIBattleFormationCardContainer container = this.UIProperty.FormationCards[i] as UIBattleFormationCardContainer;
                container.AttackTextField.enabled = false;
                container.HpTextField.enabled = true;
            }

            if(this.UIProperty.EnemyCards != null) {
                foreach(UICardContainer uiCard in this.UIProperty.EnemyCards) {
                    UIBattleFormationCardContainer container = uiCard as UIBattleFormationCardContainer;
                    if(container == null) {
                        continue;
                    }

                    container.AttackTextField.enabled = false;
                    container.HpTextField.enabled = true;
                }
            }
            break;
        case InfoType.HP:

            this.InfoButtonText = CDaemon<CommonData>.Instance.UIContent(8015);

            m_InfoType = InfoType.Job;
            CDaemon<OptionSetting>.Instance.FormationDisplay = (int)m_InfoType;

            for(int i = 0; i < 6; ++i) {
                UIBattleFormationCardContainer container = this.UIProperty.FormationCards[i] as UIBattleFormationCardContainer;
                container.HpTextField.enabled = false;
                container.JobIcon.SetActive(true);
            }

            if(this.UIProperty.EnemyCards != null) {
                foreach(UICardContainer uiCard in this.UIProperty.EnemyCards) {
                    UIBattleFormationCardContainer container = uiCard as UIBattleFormationCardContainer;
                    if(container == null) {
                        continue;
                    }

                    container.HpTextField.enabled = false;
                    container.JobIcon.SetActive(true);
                }
            }
            break;
        case InfoType.Job:

            this.InfoButtonText = CDaemon<CommonData>.Instance.UIContent(8016);

            m_InfoType = InfoType.MainElement;
            CDaemon<OptionSetting>.Instance.FormationDisplay = (int)m_InfoType;

            for(int i = 0; i < 6; ++i) {
                UIBattleFormationCardContainer container = this.UIProperty.FormationCards[i] as UIBattleFormationCardContainer;
                container.JobIcon.SetActive(false);
                container.MainElementIcon.SetActive(true);
            }

            if(this.UIProperty.EnemyCards != null) {
                foreach(UICardContainer uiCard in this.UIProperty.EnemyCards) {
                    UIBattleFormationCardContainer container = uiCard as UIBattleFormationCardContainer;
                    if(container == null) {
                        continue;
                    }

                    container.JobIcon.SetActive(false);
                    container.MainElementIcon.SetActive(true);
                }
            }
            break;
        case InfoType.MainElement:

            this.InfoButtonText = CDaemon<CommonData>.Instance.UIContent(8012);

            m_InfoType = InfoType.Level;
            CDaemon<OptionSetting>.Instance.FormationDisplay = (int)m_InfoType;

            for(int i = 0; i < 6; ++i) {
                UIBattleFormationCardContainer container = this.UIProperty.FormationCards[i] as UIBattleFormationCardContainer;
                container.MainElementIcon.SetActive(false);
                container.LvTextField.enabled = true;
            }

            if(this.UIProperty.EnemyCards != null) {
                foreach(UICardContainer uiCard in this.UIProperty.EnemyCards) {
                    UIBattleFormationCardContainer container = uiCard as UIBattleFormationCardContainer;
                    if(container == null) {
                        continue;
                    }

                    container.MainElementIcon.SetActive(false);
                    container.LvTextField.enabled = true;
                }
            }
            break;
        }
    }

    /// <summary>
    /// Acts only in fight and only for a dead card. It blocks input and opens a repair dialog whose
    /// %cost token is replaced with the cost. The cost comes from the player's card whose key
    /// matches the container, or, when no such card exists, from the assistant's robot card;
    /// otherwise it stays 0.
    /// </summary>
    private void _OnCardClick(UICardContainer sender) {
        m_container = sender as UIBattleFormationCardContainer;
        if(m_container == null) {
            return;
        }

        FightingUIController controller = m_MainUI as FightingUIController;
        if(controller == null) {
            return;
        }

        if(!m_container.Dead) {
            return;
        }

        MainController main = controller.MainContrl;
        if(main == null) {
            return;
        }

        // Input is blocked here and turned back on in CallWhenCardClickResult.
        _EnableUI(false);
        int cost = 0;
        UIBattleFormationCardContainer container = sender as UIBattleFormationCardContainer;
        if(container != null) {
            CCard card = CDaemon<GameApp>.Instance.GetMainPlayer().GetCardInfo(container.KeyText);
            if(card != null) {
                cost = CDaemon<CommonData>.Instance.m_pCharacterDataTable.GetRepairCost(card.infoID, card.level);
            }
            else if(CDaemon<GameApp>.Instance.GetMainPlayer().m_Assistant != null) {
                CCard assistCard = CDaemon<GameApp>.Instance.GetMainPlayer().m_Assistant.m_RobotCard;
                if(assistCard != null) {
                    cost = CDaemon<CommonData>.Instance.m_pCharacterDataTable.GetRepairCost(assistCard.infoID, assistCard.level);
                }
            }
        }

        CDaemon<GameApp>.Instance.UIDialog(this.transform, CDaemon<CommonData>.Instance.UIContent(10002).Replace("%cost", cost.ToString()), this.gameObject, "CallWhenCardClickResult");
    }

    /// <summary>
    /// Re-checks the same conditions because the dialog answer arrives later. An odd m_id revives
    /// the card through MainController, whose callback clears the dead mark; any other answer just
    /// forgets the selection.
    /// </summary>
    private void CallWhenCardClickResult(ResultPacket result) {
        if(m_container == null) {
            return;
        }

        FightingUIController controller = m_MainUI as FightingUIController;
        if(controller == null) {
            return;
        }

        if(!m_container.Dead) {
            return;
        }

        MainController main = controller.MainContrl;
        if(main == null) {
            return;
        }

        _EnableUI(true);

        if((result.m_id & 1) == 1) {
            main.ReliveCharacter(m_container.KeyText, () => {
                m_container.Dead = false;
                m_container = null;
            });
        } else {
            m_container = null;
        }
    }

    /// <summary>
    /// Each loaded card picture is scaled to 150 and its local y set to 37, whatever the prefab
    /// held.
    /// </summary>
    private void _OnCardLoaded(UICardContainer sender) {
        UIBattleFormationCardContainer container = sender as UIBattleFormationCardContainer;
        if(container == null) {
            return;
        }

        // setup pilot's & robot's bg's size
        container.CardWidget.cachedTransform.localScale = new Vector2(150.0f, 150.0f);

        // reset cardIocn' localPosition
        Vector3 iconPos = container.CardWidget.cachedTransform.localPosition;
        iconPos.y = 37;
        container.CardWidget.cachedTransform.localPosition = iconPos;
    }

    /// <summary>
    /// Greys the dragged card. _OnCardSwitch sets it back to white when the drop ends.
    /// </summary>
    private void _OnCardStartDrag(UICardContainer sender) {
        if(sender == null) {
            return;
        }

        sender.CardColor = Color.gray;
    }

    /// <summary>
    /// Drop handler. Parameter holds each slot's card group index: 5 for the assistant, null for an
    /// empty slot. Two filled slots swap their pair positions, while a drop on an empty slot moves
    /// the dragged pair there and redraws its old slot empty using index -1. Both slots are redrawn
    /// by position and each keeps its own dead flag.
    /// </summary>
    private void _OnCardSwitch(UICardContainer fromContainer, UICardContainer toContainer) {
        UIBattleFormationCardContainer fromCardContainer = fromContainer as UIBattleFormationCardContainer;
        UIBattleFormationCardContainer toCardContainer = toContainer as UIBattleFormationCardContainer;

        object fromIndex = fromCardContainer.Parameter;
        object toIndex = toContainer.Parameter;

        CPairRobotInfo fromPairInfo = null;
        CPairRobotInfo toPairInfo = null;

        // The dragged slot must hold a card, since its Parameter is unboxed directly.
        if((int)fromIndex == 5) {
            fromPairInfo = m_FormationAssistant.m_PairInfo;
        } else {
            fromPairInfo = m_FormationCardGroup[(int)fromIndex];
        }

        if(toIndex != null) {
            if((int)toIndex == 5) {
                toPairInfo = m_FormationAssistant.m_PairInfo;
            } else {
                toPairInfo = m_FormationCardGroup[(int)toIndex];
            }
        }

        // check any position change or not, if yes change to new UI place
        bool fromDead = fromCardContainer.Dead;
        bool toDead = toCardContainer.Dead;

        // Example: group 1 at position 2 dropped on group 3 at position 4 gives group 1 position 4
        // and group 3 position 2. Dropped on an empty position 4 instead, group 1 moves to 4 and
        // an empty card is drawn at 2. A card dropped on its own slot finds the same pair, so
        // nothing changes.
        if(fromPairInfo != toPairInfo) {
            if(toPairInfo != null) {
                int temp = fromPairInfo.position;
                int position = toPairInfo.position;

                fromPairInfo.position = position;
                toPairInfo.position = temp;
            } else {
                toPairInfo = new CPairRobotInfo();
                toPairInfo.position = fromCardContainer.PositionIndex;
                toIndex = -1;

                fromPairInfo.position = toCardContainer.PositionIndex;
            }

            _AssignCardToUI(fromPairInfo, (int)fromIndex, fromDead);
            // With toIndex -1, _AssignCardToUI takes its empty branch, which always clears the
            // dead flag.
            _AssignCardToUI(toPairInfo, (int)toIndex, toDead);
        }

        // recover fromCard's color no matter drag is effective or not.
        fromContainer.CardColor = Color.white;
    }

    /// <summary>
    /// None is always applied, even when it is already set. PreFight and InFight are ignored when
    /// already current, so _Show is not replayed.
    /// </summary>
    protected void _ChangeControlMode(ControlModeType mode) {
        if(mode == ControlModeType.None || m_ControlMode != mode) {
            m_ControlMode = mode;
        } else {
            return;
        }

        if(m_ControlMode == ControlModeType.None) {
            Vector3 localPos = this.gameObject.transform.localPosition;
            // While hidden, the window is parked at local y 3000 with z -5.
            localPos.z = -5.0f;
            localPos.y = 3000;
            this.gameObject.transform.localPosition = localPos;

            if(UIProperty.BackButton != null) {
                UIProperty.BackButton.SetActive(false);
            }

            if(UIProperty.StartButton != null) {
                UIProperty.StartButton.SetActive(false);
            }

            UIProperty.ContinueButton.SetActive(false);
        } else if(m_ControlMode == ControlModeType.PreFight) {
            // Centres the window in x and y and plays the open tween. Back and Start are shown and
            // Continue is hidden.
            Vector3 localPos = this.gameObject.transform.localPosition;
            localPos.x = 0;
            localPos.y = 0;
            localPos.z = -5.0f;
            this.gameObject.transform.localPosition = localPos;

            if(UIProperty.BackButton != null) {
                UIProperty.BackButton.SetActive(true);
            }

            if(UIProperty.StartButton != null) {
                UIProperty.StartButton.SetActive(true);
            }

            UIProperty.ContinueButton.SetActive(false);
            _Show();
        } else if(m_ControlMode == ControlModeType.InFight) {
            // Same placement as PreFight, but only Continue is shown.
            Vector3 localPos = this.gameObject.transform.localPosition;
            localPos.x = 0;
            localPos.y = 0;
            localPos.z = -5.0f;
            this.gameObject.transform.localPosition = localPos;
            if(UIProperty.BackButton != null) {
                UIProperty.BackButton.SetActive(false);
            }

            if(UIProperty.StartButton != null) {
                UIProperty.StartButton.SetActive(false);
            }

            UIProperty.ContinueButton.SetActive(true);
            _Show();
        }
    }

    /// <summary>
    /// Blanks all slots, then lays the working pairs into them. Each pair's position is checked
    /// against a pool of free positions 0-5, and a position already used or out of range is
    /// replaced by the lowest free one. The loop stops when one position is left, so that position
    /// stays for the assistant. Example: two pairs both at 2 give the first 2 and the second 0, if
    /// 0 is free.
    /// </summary>
    private void _LoadFormation() {
        // there must be 6 positions occupied (fill space with blank if data not send from server)
        List<int> positionPool = new List<int>();

        for(int i = 0; i < 6; ++i) {
            positionPool.Add(i);
        }

        _EmptyFormation();
        bool dead = false;

        // NOTE: position mal allocated by server data so verify here
        foreach(KeyValuePair<int, CPairRobotInfo> kPair in m_FormationCardGroup) {
            if(positionPool.Count == 1) {
                break;
            }

            CPairRobotInfo pairInfo = kPair.Value;

            if(positionPool.IndexOf(pairInfo.position) == -1) {
                pairInfo.position = positionPool[0];
            }

            // Removing the used position keeps later pairs and the assistant from taking it.
            positionPool.Remove(pairInfo.position);
            dead = false;

            // recover dead state
            if(m_StoredDeadList.IndexOf(pairInfo.position) != -1) {
                dead = true;
            }

            _AssignCardToUI(pairInfo, kPair.Key, dead);
        }

        // The assistant keeps its position only if that position is still free; otherwise it takes
        // the lowest one left. It is drawn with group index 5.
        if(positionPool.IndexOf(m_FormationAssistant.m_PairInfo.position) == -1) {
            m_FormationAssistant.m_PairInfo.position = positionPool[0];
        }

        positionPool = null;
        dead = false;

        // recover dead state
        if(m_StoredDeadList.IndexOf(m_FormationAssistant.m_PairInfo.position) != -1) {
            dead = true;
        }

        _AssignCardToUI(m_FormationAssistant.m_PairInfo, 5, dead);
    }

    /// <summary>
    /// Overload without a dead flag, used by _EmptyFormation with index -1.
    /// </summary>
    private void _AssignCardToUI(CPairRobotInfo PairInfo, int iCardGroupIndex) {
        _AssignCardToUI(PairInfo, iCardGroupIndex, false);
    }

    /// <summary>
    /// Draws one pair into the slot at PairInfo.position. Null pairs and positions outside the slot
    /// array are ignored. Group indices 0-5 draw a card, and any other index draws an empty slot
    /// with the normal background.
    /// </summary>
    private void _AssignCardToUI(CPairRobotInfo PairInfo, int iCardGroupIndex, bool bDead) {
        if(PairInfo == null || PairInfo.position < 0 || PairInfo.position >= this.UIProperty.FormationCards.Length) {
            return;
        }

        // NOTES: -1 meas generate empty card
        if(iCardGroupIndex >= 0 && iCardGroupIndex <= 5) {
            CCard cardInfo = null;
            CCharacterDataEntry characterData = null;

            // The assistant's robot card comes from the stored assistant, while ordinary pairs
            // look up their robotCard key in the player's album. A missing card leaves cardInfo
            // null, and the slot is drawn without picture or stats.
            if(iCardGroupIndex == 5) {
                if(m_StoredAssistant != null) {
                    cardInfo = m_StoredAssistant.m_RobotCard;
                }
            } else {
                m_MainPlayerRef.m_CardAlbum.TryGetValue(PairInfo.robotCard, out cardInfo);
            }

            if(cardInfo != null) {
                // characterData is set only when cardInfo was found, so the stat lines below can
                // read cardInfo.level whenever characterData is non-null.
                m_CharacterDataMap.TryGetValue(cardInfo.infoID, out characterData);
            }

            UIBattleFormationCardContainer container = this.UIProperty.FormationCards[PairInfo.position] as UIBattleFormationCardContainer; ;

            if(container == null) {
                return;
            }

            CardPilotType cardType = CardPilotType.Normal;

            // The group index picks the background set: 0 is the leader, 5 the assistant, and 1-4
            // normal.
            cardType = iCardGroupIndex == 0 ? CardPilotType.Leader : cardType;
            cardType = iCardGroupIndex == 5 ? CardPilotType.Assistant : cardType;
            container.Dead = bDead;
            container.TerrainError = false;

            // A terrain error is set when the stage landform is ground, sea or sky and the
            // character lacks the matching flag. Any other landform, or a stage missing from the
            // table, leaves it false. _GetTerrainErrorID counts these flags when Start is pressed.
            if(characterData != null && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(m_MainPlayerRef.currentStageID)) {
                StageEntry entry = CDaemon<CommonData>.Instance.Stage.Entries[m_MainPlayerRef.currentStageID];
                container.TerrainError = entry.Landform == ELandform.GROUND && !characterData.m_bLand ||
                                         entry.Landform == ELandform.SEA && !characterData.m_bSea ||
                                         entry.Landform == ELandform.SKY && !characterData.m_bAir;
            }

            container.IconID = characterData != null ? characterData.CardPic : string.Empty;
            container.LvText = cardInfo != null ? "LV." + cardInfo.level : string.Empty;
            // Attack and HP come from the attribute row that the character's GetAttrID picks for
            // the card level.
            container.AttackText = characterData != null ? "ATK:" + CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[characterData.GetAttrID(cardInfo.level)].m_iAttack : string.Empty;
            container.HpText = characterData != null ? "HP:" + CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[characterData.GetAttrID(cardInfo.level)].m_iHP : string.Empty;

            if(characterData != null) {
                // Icon loaders are added to the job and element objects, and each icon is scaled
                // to 39 by 39 once its texture has loaded.
                UIIconTextureLoader jobIconLoader = container.JobIcon.AddComponent<UIIconTextureLoader>();
                jobIconLoader.OnIconLoaded = delegate(UIIconTextureLoader loader) {
                    container.JobIcon.transform.localScale = new UnityEngine.Vector3(39, 39, 1);
                };
                jobIconLoader.UIIconID = characterData.m_sJobTypeString;

                UIIconTextureLoader elementLoader = container.MainElementIcon.AddComponent<UIIconTextureLoader>();
                elementLoader.OnIconLoaded = delegate(UIIconTextureLoader loader) {
                    container.MainElementIcon.transform.localScale = new UnityEngine.Vector3(39, 39, 1);
                };
                elementLoader.UIIconID = "card_p" + characterData.m_iMainElement;
            } else {
                // With no character data, texture components left on the icon objects by an
                // earlier card are destroyed so no old icon remains.
                UITexture[] icons = container.JobIcon.GetComponents<UITexture>();
                if(icons.Length != 0) {
                    for(int i = 0; i < icons.Length; ++i){
                        Destroy(icons[i]);
                    }
                }

                icons = container.MainElementIcon.GetComponents<UITexture>();
                if(icons.Length != 0) {
                    for(int i = 0; i < icons.Length; ++i){
                        Destroy(icons[i]);
                    }
                }
            }

            // Parameter carries the group index that _OnCardSwitch reads back. KeyText carries the
            // robot card key used by the revive and terrain-count code.
            container.Parameter = iCardGroupIndex;
            container.KeyText = PairInfo.robotCard;

            if(cardType == CardPilotType.Normal) {
                // The sprite name is the slot's header plus the tail for the state. The header
                // depends on position, so a slot keeps its header whatever card moves into it.
                container.ImageButton.normalSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundNormalTails[0];
                container.ImageButton.hoverSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundNormalTails[1];
                container.ImageButton.pressedSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundNormalTails[2];
                container.ImageButton.target.spriteName = container.ImageButton.normalSprite;
            } else if(cardType == CardPilotType.Leader) {
                container.ImageButton.normalSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundLeaderTails[0];
                container.ImageButton.hoverSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundLeaderTails[1];
                container.ImageButton.pressedSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundLeaderTails[2];
                container.ImageButton.target.spriteName = container.ImageButton.normalSprite;
            } else if(cardType == CardPilotType.Assistant) {
                container.ImageButton.normalSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundFriendTails[0];
                container.ImageButton.hoverSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundFriendTails[1];
                container.ImageButton.pressedSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundFriendTails[2];
                container.ImageButton.target.spriteName = container.ImageButton.normalSprite;
            }
        }
        // empty
        else {
            // Empty slot: texts, flags and Parameter are cleared. A null Parameter is how
            // _OnCardSwitch recognises an empty target.
            UIBattleFormationCardContainer container = this.UIProperty.FormationCards[PairInfo.position] as UIBattleFormationCardContainer;

            container.IconID = null;
            container.LvText = null;
            container.AttackText = null;
            container.HpText = null;
            container.Parameter = null;
            container.StateText = null;
            container.TerrainError = false;
            container.Dead = false;
            container.ImageButton.normalSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundNormalTails[0];
            container.ImageButton.hoverSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundNormalTails[1];
            container.ImageButton.pressedSprite = m_BackgroundNameHeaders[PairInfo.position] + m_BackgroundNormalTails[2];
            container.ImageButton.target.spriteName = container.ImageButton.normalSprite;
        }
    }

    /// <summary>
    /// Draws every slot as empty, reusing one pair object whose position is stepped from 0 to
    /// count-1.
    /// </summary>
    private void _EmptyFormation() {
        int count = this.UIProperty.FormationCards.Length;
        CPairRobotInfo empty = new CPairRobotInfo();

        for(int i = 0; i < count; ++i) {
            empty.position = i;
            _AssignCardToUI(empty, -1);
        }
    }

    // NOTE: assgin enemy cards
    private void _LoadEnemyGroup(Dictionary<int, EnemySet> enemyGroup) {
        // Ignores a null group. Otherwise it clears all enemy slots, draws each entry in the slot
        // given by its key, then shows the current stat display, which _AssignEnemyCardToUI leaves
        // hidden.
        if(enemyGroup == null) {
            return;
        }

        _EmptyEnemyGroup();

        foreach(KeyValuePair<int, EnemySet> kPair in enemyGroup) {
            _AssignEnemyCardToUI(kPair.Value, kPair.Key);
        }

        _OnShowEnemyInfo();
    }

    /*
     *  this method is similar as _AssignCardToUI except that don't need transfer allbum's key to get CCard
     *  but  directly use int for m_iInfoID coz enemies have no id
    */
    private void _AssignEnemyCardToUI(EnemySet enemyData, int positionID) {
        // Entries whose key lies beyond the enemy slot array are skipped.
        if(enemyData == null || m_UIProperty.EnemyCards == null || m_UIProperty.EnemyCards.Length <= positionID) {
            return;
        }

        CCharacterDataEntry characterData = null;

        m_CharacterDataMap.TryGetValue(enemyData.m_iInfoID, out characterData);
        UIBattleFormationCardContainer container = (this.UIProperty.EnemyCards[positionID]) as UIBattleFormationCardContainer;

        if(container == null) {
            return;
        }

        container.Dead = enemyData.m_bDead;
        container.TerrainError = false;
        container.IconID = characterData != null ? characterData.CardPic : string.Empty;
        // Enemy level and attack are shown as placeholders; only HP carries a value.
        container.LvText = characterData != null ? "LV." + "??" : string.Empty;
        container.AttackText = characterData != null ? "ATK:" + "??" : string.Empty;

        // HP is shown as a truncated percentage of max HP, and as 100 when max HP is 0. Example:
        // 30 of 120 gives 25, so the label reads HP:25%; 1 of 3 gives 33.
        int maxHP = 100;

        if(enemyData.m_iMaxHP != 0) {
            maxHP = (int)(((float)enemyData.m_iHP / (float)enemyData.m_iMaxHP) * 100.00f);
        }

        container.HpText = characterData != null ? "HP:" + maxHP + "%" : string.Empty;
        // Boss enemies get a state text from UI content; for all others it is cleared.
        container.StateText = enemyData.m_bBoss ? CDaemon<CommonData>.Instance.UIContent(8017) : string.Empty;

        if(characterData != null) {
            UIIconTextureLoader jobIconLoader = container.JobIcon.AddComponent<UIIconTextureLoader>();

            jobIconLoader.OnIconLoaded = delegate(UIIconTextureLoader loader) {
                container.JobIcon.transform.localScale = new UnityEngine.Vector3(39, 39, 1);
            };
            jobIconLoader.UIIconID = characterData.m_sJobTypeString;

            UIIconTextureLoader elementLoader = container.MainElementIcon.AddComponent<UIIconTextureLoader>();
            elementLoader.OnIconLoaded = delegate(UIIconTextureLoader loader) {
                container.MainElementIcon.transform.localScale = new UnityEngine.Vector3(39, 39, 1);
            };
            elementLoader.UIIconID = "card_p" + characterData.m_iMainElement;
        } else {
            UITexture[] icons = container.JobIcon.GetComponents<UITexture>();
            if(icons.Length != 0) {
                for(int i = 0; i < icons.Length; ++i){
                    Destroy(icons[i]);
                }
            }

            icons = container.MainElementIcon.GetComponents<UITexture>();
            if(icons.Length != 0) {
                for(int i = 0; i < icons.Length; ++i){
                    Destroy(icons[i]);
                }
            }
        }

        // All stat displays end hidden, and _LoadEnemyGroup turns the current one on afterwards.
        container.LvTextField.enabled = false;
        container.AttackTextField.enabled = false;
        container.HpTextField.enabled = false;
        container.JobIcon.SetActive(false);
        container.MainElementIcon.SetActive(false);
    }

    /// <summary>
    /// Clears the text, parameter and flags of each enemy slot and removes texture components from
    /// its icons. Does nothing when there are no enemy slots.
    /// </summary>
    private void _EmptyEnemyGroup() {
        if(this.UIProperty.EnemyCards == null || this.UIProperty.EnemyCards.Length <= 0) {
            return;
        }

        foreach(UICardContainer uiCard in this.UIProperty.EnemyCards) {
            UIBattleFormationCardContainer container = uiCard as UIBattleFormationCardContainer;
            if(container == null) {
                continue;
            }

            container.IconID = null;
            container.LvText = null;
            container.AttackText = null;
            container.HpText = null;
            container.Parameter = null;
            container.StateText = null;
            container.TerrainError = false;
            container.Dead = false;

            UITexture[] icons = container.JobIcon.GetComponents<UITexture>();
            if(icons.Length != 0) {
                for(int i = 0; i < icons.Length; ++i){
                    Destroy(icons[i]);
                }
            }

            icons = container.MainElementIcon.GetComponents<UITexture>();
            if(icons.Length != 0) {
                for(int i = 0; i < icons.Length; ++i){
                    Destroy(icons[i]);
                }
            }
        }
    }

    /// <summary>
    /// Blocks input, stretches the overlay to the screen size in pixels, plays the tween forward,
    /// and turns input back on in _TweenShow when it ends.
    /// </summary>
    private void _Show() {
        _EnableUI(false);

        Vector3 ds = UnityEngine.Vector3.one;
        ds.x = Screen.width;
        ds.y = Screen.height;
        m_UIProperty.OverLay.transform.localScale = ds;
        m_CachedTweenScale.Play(true);
        m_CachedTweenScale.onFinished = _TweenShow;
    }

    /// <summary>
    /// Removes the callback so a later tween does not run it again.
    /// </summary>
    private void _TweenShow(UITweener tweener) {
        m_CachedTweenScale.onFinished = null;
        _EnableUI(true);
    }

    /// <summary>
    /// Reverses the tween's range and rewinds it, keeping input blocked. _TweenClose destroys the
    /// window when the shrink completes.
    /// </summary>
    private void _Close() {
        _EnableUI(false);

        m_CachedTweenScale.from = Vector3.one;
        m_CachedTweenScale.to = Vector3.one * 1e-20f;
        m_CachedTweenScale.Reset();
        m_CachedTweenScale.Play(true);
        m_CachedTweenScale.onFinished = _TweenClose;
    }

    /// <summary>
    /// Unregisters from the guide and ignores any exception, so the window is destroyed in every
    /// case. It then disables the overlay and destroys the GameObject.
    /// </summary>
    private void _TweenClose(UITweener tweener) {

        try {
            if(CDaemon<GameApp>.Instance.GetNewGuide() != null) {
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
            }
        } catch {
        }

        m_CachedTweenScale.onFinished = null;
        m_UIProperty.OverLay.enabled = false;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Turns the overlay on in both cases and only moves it in depth: z 0 when enabled,
    /// ModalColliderZOrder (-10) when disabled.
    /// </summary>
    private void _EnableUI(bool enabled) {
        if(m_UIProperty != null && m_UIProperty.OverLay != null) {
            m_UIProperty.OverLay.enabled = true;
        }

        if(enabled) {
            Vector3 localPos = m_UIProperty.OverLay.transform.localPosition;
            localPos.z = 0;
            m_UIProperty.OverLay.transform.localPosition = localPos;
        } else if(m_UIProperty != null) {
            Vector3 localPos = m_UIProperty.OverLay.transform.localPosition;
            localPos.z = ModalColliderZOrder;
            m_UIProperty.OverLay.transform.localPosition = localPos;
        }
    }

    /// <summary>
    /// Counts slots holding a card (non-empty KeyText) and those with a terrain error. Returns 0
    /// with no errors, 1 when some but not all cards have one, and 2 when every card does. Example:
    /// four cards with one error give 1; three cards with three errors give 2.
    /// </summary>
    private int _GetTerrainErrorID() {
        int errors = 0;
        int cards = 0;

        foreach(UICardContainer container in this.UIProperty.FormationCards) {
            UIBattleFormationCardContainer cardContainer = container as UIBattleFormationCardContainer;
            // Slots with no key are not counted as cards, so an empty formation returns 0.
            if(cardContainer.KeyText == null || cardContainer.KeyText == string.Empty) {
                continue;
            }

            ++cards;

            if(cardContainer.TerrainError) {
                ++errors;
            }
        }

        if(errors == 0) {
            return 0;
        }

        if(errors < cards) {
            return 1;
        }

        return 2;
    }

    /// <summary>
    /// The %skill token is removed from the label template. The skill name goes into the separate
    /// name label, wrapped in NGUI colour codes, and LeaderSkillText places that label after the
    /// text.
    /// </summary>
    protected void _SetLeaderSkillText(int iSkillID) {
        this.LeaderSkillText = CDaemon<CommonData>.Instance.UIContent(8002).Replace("%skill", string.Empty);
        this.LeaderSkillNameText = "[00ff18]" + CDaemon<CommonData>.Instance.PassiveSkillTip(iSkillID) + "[ffffff]";
    }

    /// <summary>
    /// Uses the player's current assistant. A non-friend assistant shows fixed UI text that pulses
    /// through a ping-pong alpha tween, a friend assistant shows its robot's passive skill in
    /// colour, and no assistant leaves the name empty.
    /// </summary>
    protected void _SetFriendSkillText() {
        string skillName = string.Empty;
        CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();

        if(player.m_Assistant != null && !player.m_Assistant.m_bFriend) {
            skillName = CDaemon<CommonData>.Instance.UIContent(8009);
            if(m_FriendSkillTextNameField) {
                TweenAlpha tween = m_FriendSkillTextNameField.gameObject.AddComponent<TweenAlpha>();
                tween.style = UITweener.Style.PingPong;
                tween.from = 0; // base 0-0.5
                tween.to = 1; // acc 0.5-1
            }
        } else if(player.m_Assistant != null) {
            CCard card = player.m_Assistant.m_RobotCard;
            if(card != null && CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(card.infoID)) {
                skillName = CDaemon<CommonData>.Instance.PassiveSkillTip(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[card.infoID].m_iPassiveSkill);
            }
            skillName = "[00ff18]" + skillName + "[ffffff]";
        }

        this.FriendSkillText = CDaemon<CommonData>.Instance.UIContent(8003).Replace("%skill", string.Empty);
        this.FriendSkillNameText = skillName;
    }

    public static UIBattleFormationControl Instance {
        get { return m_Instance; }
    }

    public UIBattleFormationProperty UIProperty {
        get { return m_UIProperty; }
    }

    /// <summary>
    /// Setting goes through _ChangeControlMode, which applies the layout and plays the open tween.
    /// </summary>
    public ControlModeType ControlMode {
        get { return m_ControlMode; }
        set { _ChangeControlMode(value); }
    }

    /// <summary>
    /// Each text setter ignores the value when its label was never resolved.
    /// </summary>
    public string BackButtonText {
        set {
            if(m_BackButtonTextField) {
                m_BackButtonTextField.text = value;
            }
        }
    }

    public string StartButtonText {
        set {
            if(m_StartButtonTextField) {
                m_StartButtonTextField.text = value;
            }
        }
    }

    public string ContinueButtonText {
        set {
            if(m_ContinueButtonTextField) {
                m_ContinueButtonTextField.text = value;
            }
        }
    }

    public string InfoButtonText {
        set {
            if(m_InfoButtonTextField) {
                m_InfoButtonTextField.text = value;
            }
        }
    }

    public string PowerText {
        set {
            if(m_PowerTextField) {
                m_PowerTextField.text = value;
            }
        }
    }

    public string PowerValueText {
        set {
            if(m_PowerValueTextField) {
                m_PowerValueTextField.text = value;
            }
        }
    }

    public string FirstHandText {
        set {
            if(m_FirstHandTextField) {
                m_FirstHandTextField.text = value;
            }
        }
    }

    public string FirstHandValueText {
        set {
            if(m_FirstHandValueTextField) {
                m_FirstHandValueTextField.text = value;
            }
        }
    }

    /// <summary>
    /// After setting the text, the name label is placed right after it: the label's relative size
    /// times its scale, with y zeroed, is added to its position. Example: a relative size of (5, 1)
    /// at scale 20 moves the name label 100 to the right on the same line.
    /// </summary>
    public string LeaderSkillText {
        set {
            if(m_LeaderSkillTextField) {
                m_LeaderSkillTextField.text = value;

                if(m_LeaderSkillTextNameField) {
                    Vector3 textSize = m_LeaderSkillTextField.relativeSize;

                    textSize.Scale(m_LeaderSkillTextField.cachedTransform.localScale);
                    textSize.y = 0;

                    m_LeaderSkillTextNameField.cachedTransform.localPosition = m_LeaderSkillTextField.cachedTransform.localPosition + textSize;
                }
            }
        }
    }

    public string LeaderSkillNameText {
        set {
            if(m_LeaderSkillTextNameField) {
                m_LeaderSkillTextNameField.text = value;
            }
        }
    }

    /// <summary>
    /// Places the friend skill name the same way LeaderSkillText does.
    /// </summary>
    public string FriendSkillText {
        set {
            if(m_FriendSkillTextField) {
                m_FriendSkillTextField.text = value;

                if(m_FriendSkillTextNameField) {
                    Vector3 textSize = m_FriendSkillTextField.relativeSize;

                    textSize.Scale(m_FriendSkillTextField.cachedTransform.localScale);
                    textSize.y = 0;

                    m_FriendSkillTextNameField.cachedTransform.localPosition = m_FriendSkillTextField.cachedTransform.localPosition + textSize;
                }
            }
        }
    }

    public string FriendSkillNameText {
        set {
            if(m_FriendSkillTextNameField) {
                m_FriendSkillTextNameField.text = value;
            }
        }
    }

    /// <summary>
    /// Positions of dead slots. Only _LoadFormation reads them, so the list must be set before it
    /// runs for the marks to appear. AddRange copies the elements, so later changes to the caller's
    /// list are not seen.
    /// </summary>
    public void SetDeadList(List<int> list) {
        m_StoredDeadList.Clear();
        m_StoredDeadList.AddRange(list);
    }

    public void LoadEnemyGroup(Dictionary<int, EnemySet> enemyGroup) {
        _LoadEnemyGroup(enemyGroup);
    }

    /// <summary>
    /// Loads the battle scene named in the stage content for the current stage's monster group.
    /// Does nothing while CommonData is quitting or when either table lacks the entry.
    /// </summary>
    public void StartFight() {

        if(CDaemon<CommonData>.isQuitting == false &&
            CDaemon<CommonData>.Instance &&
            CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(m_MainPlayerRef.currentStageID)) {

            int monsterID = CDaemon<CommonData>.Instance.Stage.Entries[m_MainPlayerRef.currentStageID].MonsterGroupID;
            if(CDaemon<CommonData>.Instance.StageContent.Entries.ContainsKey(monsterID))
            {
               string sceneName = CDaemon<CommonData>.Instance.StageContent.Entries[monsterID].SceneName;
               CDaemon<CommonData>.Instance.LoadScene(sceneName);
            }
        }
    }

    /// <summary>
    /// Name this listener reports to the new-guide system.
    /// </summary>
    public string GetInterfaceName() {
        return "UIBattleFormationControl";
    }

    public GameObject GetGameObject() {
        return gameObject;
    }

    /// <summary>
    /// These listener callbacks do nothing here.
    /// </summary>
    public void BeforePlayAVG() {
    }

    public void AfterPlayAVG() {
    }

    public void EnableUI(int iUIID) {
    }

    /// <summary>
    /// Tutorial hook, used only when at least one component path is given. It adds the modal
    /// collider, moves each named child to ModalColliderZOrder - 1, places an arrow effect near the
    /// first child, and routes each found child's click through the given handlers. Paths that are
    /// not found are skipped; if the first one is missing, no arrow and no handlers are set.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler) {
        if(lstUIComponentName.Count == 0) {
            return;
        }

        GameObject UIComponentObject = null;
        CreateModalCollider(this.gameObject);

        // Instances whose name contains _1 also get a 500 by 300 collider on UIWindow at the modal
        // depth.
        if(this.gameObject.name.Contains("_1")) {
            GameObject uiWindow = base.gameObject.transform.Find("UIWindow").gameObject;
            BoxCollider uiCollider = uiWindow.AddComponent<BoxCollider>();

            uiCollider.size = new Vector3(500, 300.0f, 0);
            uiCollider.center = new Vector3(196, 66, ModalColliderZOrder);
        }

        for(int i = 0; i < lstUIComponentName.Count; ++i) {
            Transform child = base.gameObject.transform.Find(lstUIComponentName[i]);
            if(child != null) {
                UIComponentObject = child.gameObject;
                // z becomes -11, one step past the -10 of the modal collider.
                UIComponentObject.transform.localPosition = new Vector3(UIComponentObject.transform.localPosition.x, UIComponentObject.transform.localPosition.y, ModalColliderZOrder - 1);
            }
        }

        Transform firstChild = base.gameObject.transform.Find(lstUIComponentName[0]);
        if(firstChild == null) {
            return;
        }

        UIComponentObject = firstChild.gameObject;
        if(UIComponentObject == null) {
            return;
        }

        /// 添加箭头
        GameObject arrowUI = Assets.Load<GameObject>("SFX/arrow_UI");
        if(arrowUI) {
            m_goArrowSFX = GameObject.Instantiate(arrowUI) as GameObject;
            if(m_goArrowSFX != null) {
                // The arrow is parented to the first component's parent, so its position, rotation
                // and scale are local to that parent.
                m_goArrowSFX.transform.parent = UIComponentObject.transform.parent.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }

        /// 控件劫持
        for(int i = 0; i < lstUIComponentName.Count; ++i) {
            Transform child = base.gameObject.transform.Find(lstUIComponentName[i]);
            if(child != null) {
                UIComponentObject = child.gameObject;
                NGUIEventUnit eventUnit = UIComponentObject.GetComponent<NGUIEventUnit>();
                if(eventUnit != null) {
                    // Handlers go only on children that already have an NGUIEventUnit.
                    eventUnit.triggerClickHandler = triggerHandler;
                    eventUnit.hookClickHandler = hookHandler;
                }
            }
        }
    }

    /// <summary>
    /// Works like the arrow part of ForceClick, but loads any prefab by name and parents it to the
    /// first named component itself. No collider or click hooks are set.
    /// </summary>
    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize) {
        if(lstUIComponentName.Count == 0) {
            return;
        }

        GameObject UIComponentObject = null;
        Transform firstChild = base.gameObject.transform.Find(lstUIComponentName[0]);
        if(firstChild == null) {
            return;
        }

        UIComponentObject = firstChild.gameObject;
        if(UIComponentObject == null) {
            return;
        }

        /// 添加箭头
        GameObject arrowUI = Assets.Load<GameObject>(prefabName);
        if(arrowUI) {
            m_goPrefab = GameObject.Instantiate(arrowUI) as GameObject;
            if(m_goPrefab != null) {
                m_goPrefab.transform.parent = UIComponentObject.transform;
                m_goPrefab.transform.localPosition = arrowPosition;
                m_goPrefab.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goPrefab.transform.localScale = arrowSize;
            }
        }
    }

    /// <summary>
    /// Adds the modal collider only once; later calls reuse it until DestroyModalCollider removes
    /// it.
    /// </summary>
    private void CreateModalCollider(GameObject parent) {
        if(m_modalCollider == null) {
            m_modalCollider = parent.AddComponent<BoxCollider>();
            m_modalCollider.size = new Vector3(1366.0f, 300.0f, 0);
            m_modalCollider.center = new Vector3(0, -237, ModalColliderZOrder);
        }
    }

    /// <summary>
    /// Removes the collider at once with DestroyImmediate and clears the field, so a later
    /// ForceClick can create a new one.
    /// </summary>
    private void DestroyModalCollider() {
        if(m_modalCollider != null) {
            DestroyImmediate(m_modalCollider);
            m_modalCollider = null;
        }
    }
}
