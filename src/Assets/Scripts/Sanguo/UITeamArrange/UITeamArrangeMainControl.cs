/*
 * Runs a team-arrangement window over a UITeamArrangeCardsManager, which lists robot or human
 * cards. On awake it checks every required reference in UITeamArrangeMainProperty and hooks up the
 * click handlers, then plays a scale tween to open the window once the manager reports ready. The
 * window has two modes. Arrange lets the player build robot/pilot pairs, buy more card capacity
 * and clear the team; Sale lets the player pick cards and sell them through a web request. On exit
 * it checks the pair group and submits it through the main player, closing with the reverse tween
 * only on success. It also acts as a new-guide listener that places an arrow and a modal collider
 * to steer clicks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using WebService;

/// <summary>
/// Instance points at the most recently awakened window and is set back to null in
/// _OnControlDespose. Other scripts should read it only while this window exists. An overlay moved
/// along z blocks input during dialogs and tweens.
/// </summary>
public class UITeamArrangeMainControl : NGUIControlExBase, INewGuideListener
{
    /// <summary>
    /// m_ControlMode starts at None, so the first assignment to Arrange in awake counts as a
    /// change. _ChangeControlMode rejects None, which means the mode only ever moves between
    /// Arrange and Sale after that.
    /// </summary>
    public enum ControlModeType
    {
         None = 0
        ,Arrange
        ,Sale
    }
    // RemoveMode: 0 清空整组, 1 退回选中的卡
    public enum RemoveModeType
    {
         /// <summary>
         /// The RemoveMode property stores this choice as a plain int, forced to 0 or 1.
         /// </summary>
         Delete = 0
        ,Back = 1
    }
    /// <summary>
    /// _ShowErrorMessage casts each value to int and passes it to UIContent as a text ID. The
    /// numbers therefore select a message and are not sent anywhere.
    /// </summary>
    private enum ErrorMessageEnum
    {
         eLeaderValueOver    = 9012
        ,eTeamSizeZero       = 9021
        ,eTeamLeaderNull     = 9022
        ,ePairError          = 9023
    }
    /// <summary>
    /// This is the z of the full-screen guide collider's center. ForceClick moves each target
    /// collider's center to -21, one step past it, and OnDropItemClick moves a dropped target back
    /// to -0.75.
    /// </summary>
    private const int ModalColliderZOrder = -20;

    /// <summary>
    /// This flag stays true until the opening tween finishes and _OnCardManagerInitialized clears
    /// it. While it is true, _ChangeControlMode starts the opening coroutine instead of assigning
    /// the manager's kind.
    /// </summary>
    protected bool m_bFirstInitialize = true;

    //display
    protected CUIRobotRoomMainController m_UIRoomController;
    /// <summary>
    /// Can be assigned in the inspector. Otherwise _UIPropertyInitialize looks for the component on
    /// the same GameObject.
    /// </summary>
    [SerializeField]
    protected UITeamArrangeMainProperty m_UIProperty;
    /// <summary>
    /// Change it only through the ControlMode property, so that the labels, mask and tab visuals
    /// are rebuilt together with it.
    /// </summary>
    protected ControlModeType m_ControlMode;
    protected CUISort.SortKind m_sortKind;
    /// <summary>
    /// Indexes both m_SortMethodNames and m_LeftTabs. The MainElement setter keeps it within 0..6,
    /// matching the seven names built in awake.
    /// </summary>
    protected int m_iMainElementID;
    /// <summary>
    /// Holds only 0 or 1. It chooses which sprite set the remove button shows.
    /// </summary>
    protected int m_iRemoveMode;
    /// <summary>
    /// These two counts are a snapshot taken by RefreshAmount. They feed CardAlbumCount,
    /// MaxCardCapacity and AvailableCardCapacity, and go stale until RefreshAmount runs again.
    /// </summary>
    protected int m_iCardAlbumCount;
    protected int m_iMaxCardCapacity;
    /// <summary>
    /// Maps a slot index to a robot/pilot pair. Slot 0 must hold a non-empty pair before the team
    /// can be submitted. The remove actions replace the whole dictionary with the one returned by
    /// the manager's Reset.
    /// </summary>
    protected Dictionary<int, CPairRobotInfo> m_TeamArrangeCardPairGroup = null;

    //reference
    protected UIImageButton m_RobotImageButton;
    protected UIImageButton m_HumanImageButton;
    protected UIImageButton m_RemoveImageButton;

    protected UILabel m_LeftButtonTextField;
    protected UILabel m_RightButtonTextField;
    protected UILabel m_PagesTextField;
    protected UILabel m_AmountTextField;
    protected UILabel m_StrikerTextField;
    protected UILabel m_StrikerDescriptionTextField;
    protected UILabel m_StrikerCostTextField;
    /// <summary>
    /// Built in the same order as UIProperty.LeftTabButtons. A clicked tab's position in this list
    /// becomes the main element ID.
    /// </summary>
    protected List<NGUIEventUnit> m_LeftTabs;
    protected UILabel m_SortButtonTextField;
    protected UILabel m_SortMethodTextField;

    /// <summary>
    /// Both arrays are read in the order normal, hover, pressed, disabled, the same order the
    /// RemoveMode setter assigns them in.
    /// </summary>
    protected string[] m_RemoveAllSpriteNames = { "M07_p17_Normal", "M07_p17_hover", "M07_p17_Press", string.Empty };
    protected string[] m_RemoveOneSpriteNames = { "M07_p17_Normal_2", "M07_p17_hover_2", "M07_p17_Press_2", string.Empty };

    /// <summary>
    /// Y scales for the top tabs. _ChangeCardManagerMode gives index 3 (55) to the tab of the
    /// active kind and index 0 (47) to the other tab.
    /// </summary>
    protected float[] m_TopTabSpriteYSize = { 47, 47, 47, 55 };
    protected string[] m_TopTabSpriteNames = { "M03_p8_Normal", "M03_p8_hover", "M03_p8_Press", "M03_p8_Fixed" };
    protected string[] m_LeftTabSpriteNames = { "M07_p12_Normal", "M07_p12_hover", "M07_p12_Press", "M07_p12_Fixed" };
    /// <summary>
    /// Filled in awake with seven UIContent texts. Index i is the label for main element i.
    /// </summary>
    protected string[] m_SortMethodNames;

    /// <summary>
    /// The open and close animations share this one tween. _ControlClose swaps its from and to
    /// values before playing it in reverse.
    /// </summary>
    private TweenScale m_CachedTweenScale;

    #region IMPLEMENT OF INTERFACE

    /// <summary>
    /// Returns the window that set itself in _OnControlAwake. It is null again after
    /// _OnControlDespose.
    /// </summary>
    public static UITeamArrangeMainControl Instance
    { get { return m_Instance; } }
    private static UITeamArrangeMainControl m_Instance = null;
    /// <summary>
    /// _UIPropertyInitialize must succeed before _EventInitialize runs, because the event setup
    /// reads UIProperty. The || chain runs left to right, so both initializers run before the
    /// main-player check. If any of the three fails, the GameObject is destroyed and false is
    /// returned.
    /// </summary>
    protected override bool _OnControlAwake()
    {
        base._OnControlAwake();
		
		m_Instance = this;
	
        // RefreshAmount further down reads the main player directly, so the null test in the
        // condition below has to pass before it runs.
        CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();

        // initialize UI Property, Event
        if (!_UIPropertyInitialize()
            || !_EventInitialize()||mp==null)
        {
            GameObject.Destroy(gameObject);
            return false;
        }

        // Seven labels for main elements 0..6. Text 9032 is left out here because it becomes the
        // sort button's caption further down.
        m_SortMethodNames = new string[]{
             CDaemon<CommonData>.Instance.UIContent(9028)
            ,CDaemon<CommonData>.Instance.UIContent(9029)
            ,CDaemon<CommonData>.Instance.UIContent(9030)
            ,CDaemon<CommonData>.Instance.UIContent(9031)
            ,CDaemon<CommonData>.Instance.UIContent(9033)
            ,CDaemon<CommonData>.Instance.UIContent(9034)
            ,CDaemon<CommonData>.Instance.UIContent(9035)
        };

        // Empty until the manager's Reset fills it or callers change it through
        // TeamArrangeCardPairGroup. With no entries, _PreControlClose refuses to close.
        m_TeamArrangeCardPairGroup =new Dictionary<int, CPairRobotInfo>();

        // _TextColor reads the manager's current kind. At this point that kind is whatever the
        // manager started with, and any kind other than Human is shown as robot-active.
        _TextColor();
        PagesText = string.Empty;
        RefreshAmount();
        StrikerMainText = string.Empty;
        StrikerDescriptionText = string.Empty;

        m_iMainElementID = 0;

        // Going through the property calls _ChangeControlMode. Because m_bFirstInitialize is still
        // true, this starts _WaitedCardManageInitialized, which plays the opening tween once the
        // manager is ready.
        ControlMode = ControlModeType.Arrange;
        SortButtonText = CDaemon<CommonData>.Instance.UIContent(9032);
        SortMethodText = m_SortMethodNames[m_iMainElementID];

        // Created here so that ForceClick and OnDropItemClick can use it as soon as the guide
        // calls in.
        m_selectIconList = new List<string>();

        return true;
    }
    /// <summary>
    /// Clears the static instance and the cached references, then tells the new guide that the
    /// window is leaving and unregisters this listener. Any exception from the guide calls is
    /// caught and dropped, so the method still returns true.
    /// </summary>
    protected override bool _OnControlDespose()
    {
        base._OnControlDespose();

		m_Instance = null;
		
        m_UIProperty = null;
        m_RobotImageButton = null;
        m_HumanImageButton = null;
        m_RemoveImageButton = null;
        m_PagesTextField = null;
        m_AmountTextField = null;
        m_StrikerTextField = null;
        m_StrikerDescriptionTextField = null;
        m_StrikerCostTextField = null;
        m_LeftButtonTextField = null;
        m_RightButtonTextField = null;
        m_SortButtonTextField = null;
        m_SortMethodTextField = null;
        // The guide is fetched again for each call instead of being cached.
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_TO_GARAGE, SendMessageOptions.DontRequireReceiver);
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
            }
        }
        catch
        {
        }
        return true;
    }

    #endregion

    #region MANAGE PROPERTY

    /// <summary>
    /// Each required reference is checked in turn. The first one missing logs an error and returns
    /// false, and awake then destroys the window. When all are present, the window is shrunk and
    /// the tween and top-tab sprites are prepared.
    /// </summary>
    protected bool _UIPropertyInitialize()
    {
        // The room controller is looked up by scene object name and may stay null.
        // _PreControlClose checks it before asking it to refresh characters.
        if (m_UIRoomController == null)
        {
            GameObject ui_root = GameObject.Find("UI_Root(2D)");
            if (ui_root)
            {
                m_UIRoomController = ui_root.GetComponent<CUIRobotRoomMainController>();
            }
        }

        if (m_UIProperty == null)
        {
            m_UIProperty = gameObject.GetComponent<UITeamArrangeMainProperty>();
        }
        if (m_UIProperty == null)
        {
            Debug.LogError("unassigned UIProperty, self destroy");
            return false;
        }

        // TitleSprite, ExitButton and TeamArrangeCardsManager are only checked for presence here.
        // No component is taken from them.
        if (m_UIProperty.TitleSprite == null)
        {
            Debug.LogError("unassigned UIProperty.TitleSprite, self destroy");
            return false;
        }
        if (m_UIProperty.ExitButton == null)
        {
            Debug.LogError("unassigned UIProperty.ExitButton, self destroy");
            return false;
        }
        if (m_UIProperty.TeamArrangeCardsManager == null)
        {
            Debug.LogError("unassigned UIProperty.TeamArrangeCardsManager, self destroy");
            return false;
        }

        // overall robot/human array
        if (m_UIProperty.RobotButton == null)
        {
            Debug.LogError("unassigned UIProperty.RobotButton, self destroy");
            return false;
        }
        m_RobotImageButton = m_UIProperty.RobotButton.GetComponent<UIImageButton>();
        if (m_RobotImageButton == null)
        {
            Debug.LogError("unassigned UIImageButton on UIProperty.RobotButton, self destroy");
            return false;
        }

        if (m_UIProperty.HumanButton == null)
        {
            Debug.LogError("unassigned UIProperty.HumanButton, self destroy");
            return false;
        }
        m_HumanImageButton = m_UIProperty.HumanButton.GetComponent<UIImageButton>();
        if (m_HumanImageButton == null)
        {
            Debug.LogError("unassigned UIImageButton on UIProperty.HumanButton, self destroy");
            return false;
        }

        if (m_UIProperty.SortButtonTextField == null)
        {
            Debug.LogError("unassigned UIProperty.SortButtonTextField, self destroy");
            return false;
        }
        m_SortButtonTextField = m_UIProperty.SortButtonTextField.GetComponent<UILabel>();
        if (m_SortButtonTextField == null)
        {
            Debug.LogError("unassigned UILabel in UIProperty.SortButtonTextField, self destroy");
            return false;
        }

        if (m_UIProperty.SortMethodTextField == null)
        {
            Debug.LogError("unassigned UIProperty.SortMethodTextField, self destroy");
            return false;
        }
        m_SortMethodTextField = m_UIProperty.SortMethodTextField.GetComponent<UILabel>();
        if (m_SortMethodTextField == null)
        {
            Debug.LogError("unassigned UILabel in UIProperty.SortMethodTextField, self destroy");
            return false;
        }

        if (m_UIProperty.LeftButton == null)
        {
            Debug.LogError("unassigned UIProperty.LeftButton, self destroy");
            return false;
        }
        m_LeftButtonTextField = m_UIProperty.LeftButton.GetComponentInChildren<UILabel>();
        if (m_LeftButtonTextField == null)
        {
            Debug.LogError("unassigned UILabel in UIProperty.LeftButton, self destroy");
            return false;
        }

        if (m_UIProperty.RightButton == null)
        {
            Debug.LogError("unassigned UIProperty.RightButton, self destroy");
            return false;
        }
        m_RightButtonTextField = m_UIProperty.RightButton.GetComponentInChildren<UILabel>();
        if (m_RightButtonTextField == null)
        {
            Debug.LogError("unassigned UILabel in UIProperty.RightButton, self destroy");
            return false;
        }

        if (m_UIProperty.PagesTextField == null)
        {
            Debug.LogError("unassigned UIProperty.PagesTextField, self destroy");
            return false;
        }
        m_PagesTextField = m_UIProperty.PagesTextField.GetComponent<UILabel>();
        if (m_PagesTextField == null)
        {
            Debug.LogError("unassigned UILabel on UIProperty.PagesTextField, self destroy");
            return false;
        }

        if (m_UIProperty.StoredAmount == null)
        {
            Debug.LogError("unassigned UIProperty.StoredAmount, self destroy");
            return false;
        }
        if (m_UIProperty.AmountTextField == null)
        {
            Debug.LogError("unassigned UIProperty.AmountTextField, self destroy");
            return false;
        }
        m_AmountTextField = m_UIProperty.AmountTextField.GetComponent<UILabel>();
        if (m_AmountTextField == null)
        {
            Debug.LogError("unassigned UILabel on UIProperty.AmountTextField, self destroy");
            return false;
        }

        if (m_UIProperty.StrikerTextField == null)
        {
            Debug.LogError("unassigned UIProperty.StrikerTextField, self destroy");
            return false;
        }
        m_StrikerTextField = m_UIProperty.StrikerTextField.GetComponent<UILabel>();
        if (m_StrikerTextField == null)
        {
            Debug.LogError("unassigned UILabel on UIProperty.StrikerTextField, self destroy");
            return false;
        }

        if (m_UIProperty.StrikerDescriptionTextField == null)
        {
            Debug.LogError("unassigned UIProperty.StrikerDescriptionTextField, self destroy");
            return false;
        }
        m_StrikerDescriptionTextField = m_UIProperty.StrikerDescriptionTextField.GetComponent<UILabel>();
        if (m_StrikerDescriptionTextField == null)
        {
            Debug.LogError("unassigned UILabel on UIProperty.StrikerDescriptionTextField, self destroy");
            return false;
        }

        if (m_UIProperty.StrikerCostTextField == null)
        {
            Debug.LogError("unassigned UIProperty.StrikerCostTextField, self destroy");
            return false;
        }
        m_StrikerCostTextField = m_UIProperty.StrikerCostTextField.GetComponent<UILabel>();
        if (m_StrikerCostTextField == null)
        {
            Debug.LogError("unassigned UILabel on UIProperty.StrikerCostTextField, self destroy");
            return false;
        }

        if (m_UIProperty.RemoveAllButton == null)
        {
            Debug.LogError("unassigned UIProperty.RemoveAllButton, self destroy");
            return false;
        }
        m_RemoveImageButton = m_UIProperty.RemoveAllButton.GetComponent<UIImageButton>();
        if (m_RemoveImageButton == null)
        {
            Debug.LogError("unassigned UIImageButton on UIProperty.RemoveAllButton, self destroy");
            return false;
        }

        if (m_UIProperty.SaleModeMask == null)
        {
            Debug.LogError("unassigned UIProperty.SaleModeMask, self destroy");
            return false;
        }

        if (m_UIProperty.UIWindow == null)
        {
            Debug.LogWarning("unassign UIProperty.UIWindow, self destroy");
            return false;
        }
        if (m_UIProperty.OverLay == null)
        {
            Debug.LogWarning("unassign UIProperty.OverLay, self destroy");
            return false;
        }

        // tween properties
        Vector3 _fromScale = Vector3.one * 1e-20f;

        // The window starts at a scale of 1e-20 per axis, so nothing is visible before the opening
        // tween scales it up to one.
        m_UIProperty.UIWindow.transform.localScale = _fromScale;

        // Reuses a TweenScale already on the window if there is one, and adds one otherwise.
        m_CachedTweenScale = m_UIProperty.UIWindow.GetComponent<TweenScale>();
        if (m_CachedTweenScale == null)
        {
            m_CachedTweenScale = m_UIProperty.UIWindow.AddComponent<TweenScale>();
        }

        m_CachedTweenScale.from = _fromScale;
        m_CachedTweenScale.to = Vector3.one;
        m_CachedTweenScale.method = UITweener.Method.EaseInOut;
        m_CachedTweenScale.duration = 0.3f;
        // Reset rewinds the tween. It does not play until _WaitedCardManageInitialized calls Play.
        m_CachedTweenScale.Reset();


        // Both top tabs use the same sprite set. _ChangeCardManagerMode disables the tab of the
        // active kind, so that tab shows the disabled sprite, index 3.
        m_RobotImageButton.normalSprite = m_TopTabSpriteNames[0];
        m_RobotImageButton.hoverSprite = m_TopTabSpriteNames[1];
        m_RobotImageButton.pressedSprite = m_TopTabSpriteNames[2];
        m_RobotImageButton.disabledSprite = m_TopTabSpriteNames[3];

        m_HumanImageButton.normalSprite = m_TopTabSpriteNames[0];
        m_HumanImageButton.hoverSprite = m_TopTabSpriteNames[1];
        m_HumanImageButton.pressedSprite = m_TopTabSpriteNames[2];
        m_HumanImageButton.disabledSprite = m_TopTabSpriteNames[3];
		
        return true;
    }

    /// <summary>
    /// Assigning onClick replaces any earlier handler on that NGUIEventUnit. LeftTabButtons and
    /// SortButton are optional, and the other buttons were already checked by
    /// _UIPropertyInitialize. The method has no failing path and returns true.
    /// </summary>
    protected bool _EventInitialize()
    {
        NGUIEventUnit nguiEvent = NGUIEventUnit.AccquireComponent(UIProperty.ExitButton);
        nguiEvent.onClick = _OnExitButtonClickEvent;

        nguiEvent = NGUIEventUnit.AccquireComponent(UIProperty.RobotButton);
        nguiEvent.onClick = _OnRobotButtonClickEvent;

        nguiEvent = NGUIEventUnit.AccquireComponent(UIProperty.HumanButton);
        nguiEvent.onClick = _OnHumanButtonClickEvent;


        // When LeftTabButtons is null, m_LeftTabs stays null. Every use of it checks for null
        // first.
        if (UIProperty.LeftTabButtons != null)
        {
            m_LeftTabs = new List<NGUIEventUnit>();

            foreach (GameObject _tab in UIProperty.LeftTabButtons)
            {
                nguiEvent = NGUIEventUnit.AccquireComponent(_tab);
                nguiEvent.onClick = _OnLeftTabClick;

                m_LeftTabs.Add(nguiEvent);
            }
        }
        if (m_UIProperty.SortButton != null)
        {
            nguiEvent = NGUIEventUnit.AccquireComponent(UIProperty.SortButton);
            nguiEvent.onClick = _OnSortButtonClick;
        }

        nguiEvent = NGUIEventUnit.AccquireComponent(UIProperty.LeftButton);
        nguiEvent.onClick = _OnLeftButtonClickEvent;

        nguiEvent = NGUIEventUnit.AccquireComponent(UIProperty.RightButton);
        nguiEvent.onClick = _OnRightButtonClickEvent;

        nguiEvent = NGUIEventUnit.AccquireComponent(UIProperty.RemoveAllButton);
        nguiEvent.onClick = _OnRemoveAllButtonClickEvent;

        // Keeps the "current/total" page label in step with the manager's paging.
        UIProperty.TeamArrangeCardsManager.onPageRefresh = _OnCardManagerRefresh;

        return true;
    }

    /// <summary>
    /// Waits one frame at a time until the card manager reports ready, then blocks input and plays
    /// the opening tween. _TweenShow runs when the tween ends.
    /// </summary>
    IEnumerator _WaitedCardManageInitialized()
    {
		while (!UIProperty.TeamArrangeCardsManager.ManagerReady)
		{
			yield return null;
		}

        // disable ui
        _EnableUI(false);

        // start tween gui
        Vector3 _screenSize = Vector3.one;
        // The overlay is scaled to the screen size in pixels so that it covers the whole window
        // area while it blocks input.
        _screenSize.x = Screen.width;
        _screenSize.y = Screen.height;
        m_UIProperty.OverLay.transform.localScale = _screenSize;

        // Play(true) runs the tween forward from the tiny scale to one.
        m_CachedTweenScale.Play(true);
        m_CachedTweenScale.onFinished = _TweenShow;		
    }

    // onCompleted callback-method
    private void _OnCardManagerInitialized()
    {
        // init sequence: robot
        if (m_bFirstInitialize)
        {
            // On the first open, the manager is set to Robot. The kind was left at None by
            // _ChangeControlMode while the window opened.
            UIProperty.TeamArrangeCardsManager.ManagerKind = UITeamArrangeCardsManager.ArrangeKind.Robot;
        }

        // Once the flag is cleared, later mode changes assign the manager's kind directly instead
        // of starting the opening coroutine.
        m_bFirstInitialize = false;
    }

    #endregion

    #region EVENTS

    /// <summary>
    /// Closing is not immediate. _Close validates and submits the team first, and the window closes
    /// only when the server accepts it.
    /// </summary>
    private void _OnExitButtonClickEvent(NGUIEventUnit sender, object parameter)
    {
        _Close();
    }

    #region  TopTabs

    /// <summary>
    /// _ChangeCardManagerMode returns early when the manager already has the requested kind. It
    /// must therefore run before the kind is assigned on the next line, or the tab visuals would
    /// not change.
    /// </summary>
    private void _OnRobotButtonClickEvent(NGUIEventUnit sender, object parameter)
    {
        // The same order of calls is used for the human tab below.
        _ChangeCardManagerMode(UITeamArrangeCardsManager.ArrangeKind.Robot);
        UIProperty.TeamArrangeCardsManager.ManagerKind = UITeamArrangeCardsManager.ArrangeKind.Robot;
        // Called after the kind changes, because _TextColor reads the new kind to pick the
        // colours.
        _TextColor();
    }

    private void _OnHumanButtonClickEvent(NGUIEventUnit sender, object parameter)
    {
        _ChangeCardManagerMode(UITeamArrangeCardsManager.ArrangeKind.Human);
        UIProperty.TeamArrangeCardsManager.ManagerKind = UITeamArrangeCardsManager.ArrangeKind.Human;
        _TextColor();
    }

    /// <summary>
    /// The colour tags are NGUI markup. The label of the active kind gets [FFFFFF] and the other
    /// label gets [D6D6D6]. Any kind other than Human, None included, colours the robot label as
    /// active.
    /// </summary>
    private void _TextColor()
    {
        if (UIProperty.TeamArrangeCardsManager.ManagerKind == UITeamArrangeCardsManager.ArrangeKind.Human)
        {
            m_UIProperty.RobotButtonText = "[D6D6D6]" + CDaemon<CommonData>.Instance.UIContent(9001);
            m_UIProperty.HumanButtonText = "[FFFFFF]" + CDaemon<CommonData>.Instance.UIContent(9002);
        }
        else
        {
            m_UIProperty.RobotButtonText = "[FFFFFF]" + CDaemon<CommonData>.Instance.UIContent(9001);
            m_UIProperty.HumanButtonText = "[D6D6D6]" + CDaemon<CommonData>.Instance.UIContent(9002);
        }
    }

    #endregion

    #region LeftTabs

    /// <summary>
    /// Ignores clicks when the tabs were never built, and ignores senders that are not in the list.
    /// </summary>
    private void _OnLeftTabClick(NGUIEventUnit sender, object parameter)
    {
        if (m_LeftTabs == null)
        {
            return;
        }

        // For example, clicking the third tab gives index 2. MainElement then shows
        // m_SortMethodNames[2] and disables that tab.
        int _index = m_LeftTabs.IndexOf(sender);

        if (_index == -1)
        {
            return;
        }

        // In the human listing the setter only stores the ID and refreshes nothing else.
        MainElement = _index;
    }

    #endregion

    #region SortButton

    /// <summary>
    /// Opens the sort window as a message box offset 25 units down. It returns quietly if the
    /// window or its CUISort component is missing.
    /// </summary>
    private void _OnSortButtonClick(NGUIEventUnit sender, object parameter)
    {
        GameObject go = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechLevelUp/UISort", gameObject, CUITool.WindowType.WT_MESSAGEBOX, new Vector2(0f, -25f), Vector3.one);

        if (go == null)
        {
            return;
        }

        CUISort sort = go.GetComponent<CUISort>();

        if (sort == null)
        {
            return;
        }

        // The string passed here is the same as the name of the private Sort method below, which
        // takes a SortKind and applies it through the SortKind property.
        sort.Init(gameObject, go, "Sort");
    }

    /// <summary>
    /// Any refresh happens in the SortKind setter. Choosing the kind that is already set does
    /// nothing.
    /// </summary>
    private void Sort(CUISort.SortKind sortKind)
    {
        SortKind = sortKind;
    }

    #endregion

    #region LeftButton

    /// <summary>
    /// In Sale mode the left button goes back to Arrange. In Arrange mode it blocks input and asks
    /// whether to buy more card capacity. Input is unblocked by the dialog result or by the message
    /// box that follows a purchase.
    /// </summary>
    private void _OnLeftButtonClickEvent(NGUIEventUnit sender, object parameter)
    {
        if (m_ControlMode == ControlModeType.Sale)
        {
            ControlMode = ControlModeType.Arrange;
        }
        else if (m_ControlMode == ControlModeType.Arrange)
        {
            _EnableUI(false);

            // The %cost and %size placeholders in the text are replaced with the CardCapacityPrice
            // and CardCapacityExtension settings.
            string _flushMessage = CDaemon<CommonData>.Instance.UIContent(9020);
            _flushMessage = _flushMessage.Replace("%cost", CDaemon<CommonData>.Instance.GetSetting("CardCapacityPrice"));
            _flushMessage = _flushMessage.Replace("%size", CDaemon<CommonData>.Instance.GetSetting("CardCapacityExtension"));
            // The dialog result comes back by method name, to CallWhenLeftButtonClickResult.
            CDaemon<GameApp>.Instance.UIDialog(transform, _flushMessage, gameObject, "CallWhenLeftButtonClickResult");
        }
    }

    /// <summary>
    /// Any odd m_id counts as acceptance, because only bit 0 is tested. For example, m_id 1 or 3
    /// buys, while 0 or 2 unblocks the window.
    /// </summary>
    private void CallWhenLeftButtonClickResult(ResultPacket result)
    {
        // Acceptance leaves input blocked. BuyCardCapacity's message boxes unblock it when they
        // close.
        if ((result.m_id & 1) == 1)//ok or yes
        {
            BuyCardCapacity();
        }
        else
        {
            _EnableUI(true);
        }
    }

    /// <summary>
    /// The message box calls this by name to unblock input after a failure or an error.
    /// </summary>
    private void CallWhenMsgBoxClose()
    {
        _EnableUI(true);
    }

    /// <summary>
    /// Used after a successful purchase. The capacity changed, so the amount label is refreshed
    /// before input is unblocked.
    /// </summary>
    private void CallWhenMsgBoxClose2()
    {
        RefreshAmount();
        _EnableUI(true);
    }

    /// <summary>
    /// Compares the player's gold with the CardCapacityPrice setting, parsed as an int. With too
    /// little gold, the failure text is shown after a short delay. Otherwise the spend goes through
    /// ExpendMoneyByType, and its callback treats result 0 as success.
    /// </summary>
    private void BuyCardCapacity()
    {
        CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();

        if (mp != null)
        {
            //gold not enough
            if (mp.Gold < int.Parse(CDaemon<CommonData>.Instance.GetSetting("CardCapacityPrice")))
            {
                // The failure message is delayed by 0.3 seconds instead of being shown at once.
                StartCoroutine(WaitForExtendResult(0.3f));
            }
            else
            {
                // On success the HUD is updated and CallWhenMsgBoxClose2 refreshes the amount
                // label. Any non-zero result shows the same failure text as not having enough
                // gold.
                mp.ExpendMoneyByType(ExpendMoneyType.eExtendCardCapacity, delegate(int result)
                {
                    if (result == 0)
                    {
                        CUIMainPlayerHUD.Instance.UpdateMainPlayerHUD();

                        CDaemon<GameApp>.Instance.UIMessage(transform, CDaemon<CommonData>.Instance.UIContent(9018), gameObject, "CallWhenMsgBoxClose2");
                    }
                    else
                    {
                        CDaemon<GameApp>.Instance.UIMessage(transform, CDaemon<CommonData>.Instance.UIContent(9019), gameObject, "CallWhenMsgBoxClose");
                    }
                });
            }
        }
    }

    /// <summary>
    /// Waits the given number of seconds, then shows the failure message. Its close callback
    /// unblocks input.
    /// </summary>
    private IEnumerator WaitForExtendResult(float duration)
    {
        yield return new WaitForSeconds(duration);

        CDaemon<GameApp>.Instance.UIMessage(transform, CDaemon<CommonData>.Instance.UIContent(9019), gameObject, "CallWhenMsgBoxClose");
    }

    #endregion

    #region RightButton

    /// <summary>
    /// In Sale mode the right button confirms the sale. In Arrange mode it switches to Sale.
    /// </summary>
    private void _OnRightButtonClickEvent(NGUIEventUnit sender, object parameter)
    {
        if (m_ControlMode == ControlModeType.Sale)
        {
            _ShowConfirmSoldControl();
        }
        else if (m_ControlMode == ControlModeType.Arrange)
        {
            ControlMode = ControlModeType.Sale;
        }
    }

    /// <summary>
    /// With no strike card selected, an alert box asks first and its result goes to OnRemoveResult.
    /// With one selected, the team is reset at once.
    /// </summary>
    private void _OnRemoveAllButtonClickEvent(NGUIEventUnit sender, object parameter)
    {
        if (UIProperty.TeamArrangeCardsManager.SelectedStrikeCard == null)
        {
            GameObject _uiAsset = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICommon/UIMessageBox", gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);

            if (_uiAsset != null)
            {
                CUIMessageBox _msgBox = _uiAsset.GetComponent<CUIMessageBox>();

                if (_msgBox != null)
                {
                    _msgBox.Init(gameObject, _uiAsset, CUIMessageBox.Style.UMBS_ALERT);
                    _msgBox.ResultEventReceiver = gameObject;
                    _msgBox.CallWhenResult = "OnRemoveResult";
                    _msgBox.Message = CDaemon<CommonData>.Instance.UIContent(9036);
                }
            }
        }
        else
        {
            // The manager's Reset returns the new pair group, which replaces the field. Any
            // reference to the old dictionary taken through TeamArrangeCardPairGroup is not
            // updated.
            m_TeamArrangeCardPairGroup = UIProperty.TeamArrangeCardsManager.Reset();
        }
    }

    /// <summary>
    /// Only an m_id of exactly 1 resets the team here, unlike the odd-number test in
    /// CallWhenLeftButtonClickResult.
    /// </summary>
    private void OnRemoveResult(ResultPacket result)
    {
        if (result.m_id == 1)
        {
            m_TeamArrangeCardPairGroup = UIProperty.TeamArrangeCardsManager.Reset();
        }
    }
    #endregion

    #region StoredCards

    /// <summary>
    /// The manager's page index is zero-based, so one is added. For example, index 0 of 3 pages
    /// shows "1/3".
    /// </summary>
    private void _OnCardManagerRefresh(UITeamArrangeCardsManager sender)
    {
        int _currentPage = sender.CurrentPageIndex + 1;
        int _totalPage = sender.TotalPageCount;

        PagesText = _currentPage.ToString() + "/" + _totalPage;
    }

    #endregion

    #endregion

    #region VIEW METHODS

    #region ControlMode
    /// <summary>
    /// Does nothing for the current mode or for None. It sets the button texts, the sale mask, the
    /// stored-amount block and the remove button for the new mode, then rebuilds the tab visuals
    /// for the manager's kind.
    /// </summary>
    private void _ChangeControlMode(ControlModeType mode)
    {
        // Because the field starts at None, the Arrange assignment in awake gets past this check.
        if (m_ControlMode == mode
            || mode == ControlModeType.None)
        {
            return;
        }

        m_ControlMode = mode;

        // The remove button is turned off in both ways: the UIImageButton is disabled and its
        // NGUIEventUnit is disabled, so it also stops receiving clicks.
        if (m_ControlMode == ControlModeType.Arrange)
        {
            // components
            LeftButtonText = CDaemon<CommonData>.Instance.UIContent(9003);
            RightButtonText = CDaemon<CommonData>.Instance.UIContent(9004);
            UIProperty.SaleModeMask.SetActive(false);
            UIProperty.StoredAmount.SetActive(true);
            m_RemoveImageButton.isEnabled = true;
            NGUIEventUnit nguiEvent = UIProperty.RemoveAllButton.GetComponent<NGUIEventUnit>();

            if (nguiEvent != null)
            {
                nguiEvent.enabled = true;
            }
        }
        else
        {
            // components
            LeftButtonText = CDaemon<CommonData>.Instance.UIContent(9007);
            RightButtonText = CDaemon<CommonData>.Instance.UIContent(9008);
            UIProperty.SaleModeMask.SetActive(true);
            UIProperty.StoredAmount.SetActive(false);
            m_RemoveImageButton.isEnabled = false;
            NGUIEventUnit nguiEvent = UIProperty.RemoveAllButton.GetComponent<NGUIEventUnit>();

            if (nguiEvent != null)
            {
                nguiEvent.enabled = false;
            }
        }

        // The current kind is saved before it is cleared, so it can be restored after the visuals
        // are rebuilt.
        UITeamArrangeCardsManager.ArrangeKind _kind = UIProperty.TeamArrangeCardsManager.ManagerKind;

        // Setting the kind to None makes _ChangeCardManagerMode, which CardManagerKindUI calls,
        // see a different kind, so it does not return early.
        UIProperty.TeamArrangeCardsManager.ManagerKind = UITeamArrangeCardsManager.ArrangeKind.None;

        // On the first open the kind may still be None. Robot is then used, matching
        // _OnCardManagerInitialized.
        _kind = _kind == UITeamArrangeCardsManager.ArrangeKind.None ? UITeamArrangeCardsManager.ArrangeKind.Robot : _kind;

        // This only restyles the tabs for the new mode. It does not set the manager's kind.
        CardManagerKindUI = _kind;

        // After the first open, restoring the kind makes the manager list cards for the new mode.
        // On the first open the kind stays None until _OnCardManagerInitialized sets Robot.
        if (!m_bFirstInitialize)
        {
            UIProperty.TeamArrangeCardsManager.ManagerKind = _kind;
        }
        else
        {
            StartCoroutine(_WaitedCardManageInitialized());
        }
    }

    /// <summary>
    /// Changes only the visuals: the left tabs, the sort group, and the state and height of the top
    /// tabs. It does not change the manager's kind; its callers assign that. A kind of None, or a
    /// ControlMode of None, matches no branch and changes nothing.
    /// </summary>
    private void _ChangeCardManagerMode(UITeamArrangeCardsManager.ArrangeKind mode)
    {
        // Callers that want a rebuild for the same kind first set the manager to None, as
        // _ChangeControlMode does.
        if (UIProperty.TeamArrangeCardsManager.ManagerKind == mode)
        {
            return;
        }

        // The Arrange and Sale branches differ only in the robot case. Arrange marks the current
        // main-element tab as disabled, while Sale resets the sort label to the main element's
        // name.
        if (ControlMode == ControlModeType.Arrange)
        {
            if (mode == UITeamArrangeCardsManager.ArrangeKind.Robot)
            {
                if (m_LeftTabs != null)
                {
                    int _count = m_LeftTabs.Count;
                    for (int i = 0; i < _count; i++)
                    {
                        m_LeftTabs[i].gameObject.SetActive(true);

                        UIImageButton _imageButton = m_LeftTabs[i].gameObject.GetComponent<UIImageButton>();

                        if (_imageButton == null)
                        {
                            continue;
                        }

                        // The tab for the current main element is disabled and the others are
                        // enabled, the same as the MainElement setter does.
                        if (i == m_iMainElementID)
                        {
                            _imageButton.isEnabled = false;
                        }
                        else
                        {
                            _imageButton.isEnabled = true;
                        }
                    }
                }

                if (m_UIProperty.SortGroup != null)
                {
                    m_UIProperty.SortGroup.SetActive(true);
                }

                if (m_SortMethodTextField != null)
                {
                    m_SortMethodTextField.enabled = true;
                }

                // The active kind's button is disabled and given a y scale of 55. The other kind's
                // button is enabled at 47.
                m_RobotImageButton.isEnabled = false;
                Vector3 _tempScale = m_RobotImageButton.target.cachedTransform.localScale;
                _tempScale.y = m_TopTabSpriteYSize[3];
                m_RobotImageButton.target.cachedTransform.localScale = _tempScale;

                m_HumanImageButton.isEnabled = true;
                _tempScale = m_HumanImageButton.target.cachedTransform.localScale;
                _tempScale.y = m_TopTabSpriteYSize[0];
                m_HumanImageButton.target.cachedTransform.localScale = _tempScale;

                // The clickable button of the active kind is hidden, and its tab object is shown
                // in its place.
                m_UIProperty.RobotButton.SetActive(false);
                m_UIProperty.RobotButtonTab.SetActive(true);
                m_UIProperty.HumanButton.SetActive(true);
                m_UIProperty.HumanButtonTab.SetActive(false);
            }
            else if (mode == UITeamArrangeCardsManager.ArrangeKind.Human)
            {
                if (m_LeftTabs != null)
                {
                    int _count = m_LeftTabs.Count;
                    for (int i = 0; i < _count; i++)
                    {
                        m_LeftTabs[i].gameObject.SetActive(false);
                    }
                }

                if (m_UIProperty.SortGroup != null)
                {
                    m_UIProperty.SortGroup.SetActive(false);
                }

                m_RobotImageButton.isEnabled = true;

                Vector3 _tempScale = m_RobotImageButton.target.cachedTransform.localScale;
                _tempScale.y = m_TopTabSpriteYSize[0];
                m_RobotImageButton.target.cachedTransform.localScale = _tempScale;

                m_HumanImageButton.isEnabled = false;
                _tempScale = m_HumanImageButton.target.cachedTransform.localScale;
                _tempScale.y = m_TopTabSpriteYSize[3];
                m_HumanImageButton.target.cachedTransform.localScale = _tempScale;

                m_UIProperty.RobotButton.SetActive(true);
                m_UIProperty.RobotButtonTab.SetActive(false);
                m_UIProperty.HumanButton.SetActive(false);
                m_UIProperty.HumanButtonTab.SetActive(true);
            }
        }
        else if (ControlMode == ControlModeType.Sale)
        {
            // The Sale branches repeat the Arrange layout apart from the differences noted above.
            if (mode == UITeamArrangeCardsManager.ArrangeKind.Robot)
            {
                if (m_LeftTabs != null)
                {
                    int _count = m_LeftTabs.Count;
                    for (int i = 0; i < _count; i++)
                    {
                        m_LeftTabs[i].gameObject.SetActive(true);
                    }
                }
                if (m_UIProperty.SortGroup != null)
                {
                    m_UIProperty.SortGroup.SetActive(true);
                }
                if (m_SortMethodTextField != null)
                {
                    // Overwrites any label set by the SortKind setter with the current main
                    // element's name.
                    SortMethodText = m_SortMethodNames[m_iMainElementID];
                    m_SortMethodTextField.enabled = true;
                }

                m_RobotImageButton.isEnabled = false;
                Vector3 _tempScale = m_RobotImageButton.target.cachedTransform.localScale;
                _tempScale.y = m_TopTabSpriteYSize[3];
                m_RobotImageButton.target.cachedTransform.localScale = _tempScale;

                m_HumanImageButton.isEnabled = true;
                _tempScale = m_HumanImageButton.target.cachedTransform.localScale;
                _tempScale.y = m_TopTabSpriteYSize[0];
                m_HumanImageButton.target.cachedTransform.localScale = _tempScale;

                m_UIProperty.RobotButton.SetActive(false);
                m_UIProperty.RobotButtonTab.SetActive(true);
                m_UIProperty.HumanButton.SetActive(true);
                m_UIProperty.HumanButtonTab.SetActive(false);
            }
            else if (mode == UITeamArrangeCardsManager.ArrangeKind.Human)
            {
                if (m_LeftTabs != null)
                {
                    int _count = m_LeftTabs.Count;
                    for (int i = 0; i < _count; i++)
                    {
                        m_LeftTabs[i].gameObject.SetActive(false);
                    }
                }
                if (m_UIProperty.SortGroup != null)
                {
                    m_UIProperty.SortGroup.SetActive(false);
                }

                m_RobotImageButton.isEnabled = true;
                Vector3 _tempScale = m_RobotImageButton.target.cachedTransform.localScale;
                _tempScale.y = m_TopTabSpriteYSize[0];
                m_RobotImageButton.target.cachedTransform.localScale = _tempScale;

                m_HumanImageButton.isEnabled = false;

                _tempScale = m_HumanImageButton.target.cachedTransform.localScale;
                _tempScale.y = m_TopTabSpriteYSize[3];
                m_HumanImageButton.target.cachedTransform.localScale = _tempScale;

                m_UIProperty.RobotButton.SetActive(true);
                m_UIProperty.RobotButtonTab.SetActive(false);
                m_UIProperty.HumanButton.SetActive(false);
                m_UIProperty.HumanButtonTab.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The message box from _ShowConfirmSoldControl calls this by name to switch to the human
    /// listing. The click handler ignores its sender and parameter, so passing nulls works.
    /// </summary>
    private void CallWhenHumanTooMany()
    {
        _OnHumanButtonClickEvent(null, null);
    }

    private void CallWhenRobotTooMany()
    {
        _OnRobotButtonClickEvent(null, null);
    }

    /// <summary>
    /// Does nothing when no cards are selected. It checks the manager's AbleSaleID flags, and if
    /// neither is set it opens the UIConfirmSold prefab as a child of this window.
    /// </summary>
    private void _ShowConfirmSoldControl()
    {
        if (UIProperty.TeamArrangeCardsManager.SaleCardUUIDs.Count == 0)
        {
            return;
        }

        // Bit 0 means too many human cards and bit 1 means too many robot cards. The human case is
        // checked first, so with AbleSaleID 3 only the human message appears.
        int canSale = UIProperty.TeamArrangeCardsManager.AbleSaleID;
        bool overHuman = (canSale & 0x00000001) == 1 ? true : false;
        bool overRobot = (canSale & 0x00000002) == 2 ? true : false;

        if (overHuman)
        {
            CDaemon<GameApp>.Instance.UIMessage(transform, CDaemon<CommonData>.Instance.UIContent(9026), gameObject, "CallWhenHumanTooMany");

            return;
        }
        if (overRobot)
        {
            CDaemon<GameApp>.Instance.UIMessage(transform, CDaemon<CommonData>.Instance.UIContent(9027), gameObject, "CallWhenRobotTooMany");

            return;
        }
		

        // The prefab is added under this window with NGUITools.AddChild instead of CUITool's
        // OpenWindow.
        GameObject _UIAsset=CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UITeamArrange/UIConfirmSold");

        GameObject _uiObject= NGUITools.AddChild(gameObject, _UIAsset);
        UIConfirmSoldControl _uiScript = _uiObject.GetComponent<UIConfirmSoldControl>();
		
        // The child calls this back once it has initialized, and then receives the selected card
        // UUIDs.
        _uiScript.OnControlInitialize = _OnConfirmSoldControlInitialized;
    }

    private void _OnConfirmSoldControlInitialized(UIConfirmSoldControl sender, object parameter)
    {
        sender.ShowSaleCards(UIProperty.TeamArrangeCardsManager.SaleCardUUIDs);
    }
    #endregion
    /// <summary>
    /// Caches the album size and the maximum capacity, then writes "&lt;text&gt;: count / max". For
    /// example, 45 cards with a capacity of 50 shows "…: 45 / 50" and makes AvailableCardCapacity
    /// 5.
    /// </summary>
    public void RefreshAmount()
    {
        CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();
        m_iCardAlbumCount = mp.m_CardAlbum.Count;
        m_iMaxCardCapacity = mp.MaxCardCapacity;
        AmountText = CDaemon<CommonData>.Instance.UIContent(9005) + ": " + mp.m_CardAlbum.Count + " / " + mp.MaxCardCapacity;
    }

    /// <summary>
    /// Changes the caller's dictionary: pairs with both cards empty are removed. The rest have
    /// their robot and pilot lead values summed and shown against the player's LeadingCapacity.
    /// When the total is over capacity the label turns red and pulses.
    /// </summary>
    public void RefreshLeadingValue(Dictionary<int, CPairRobotInfo> team)
    {
        CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();

        if (mp == null)
        {
            return;
        }

        // The keys are copied first, because removing entries from a Dictionary while enumerating
        // it would throw.
        List<int> _keys = new List<int>();
        _keys.AddRange(team.Keys);

        foreach (int index in _keys)
        {
            CPairRobotInfo _pair = team[index];

            if (string.IsNullOrEmpty(_pair.pilotCard) && string.IsNullOrEmpty(_pair.robotCard))
            {
                team.Remove(index);
            }
        }
        _keys.Clear();
        _keys = null;

        // Cards for which GetCardData returns no entry add nothing to the sum.
        int _sumLead = 0;

        foreach (CPairRobotInfo pair in team.Values)
        {
            if (!string.IsNullOrEmpty(pair.robotCard))
            {
                CCharacterDataEntry _robotEntry = mp.GetCardData(pair.robotCard);

                if (_robotEntry != null)
                {
                    _sumLead += _robotEntry.m_iLeadValue;
                }
            }

            if (!string.IsNullOrEmpty(pair.pilotCard))
            {
                CCharacterDataEntry _pilotEntry = mp.GetCardData(pair.pilotCard);

                if (_pilotEntry != null)
                {
                    _sumLead += _pilotEntry.m_iLeadValue;
                }
            }
        }

        // For example, a robot with lead 12 and a pilot with lead 8, plus a second pair of 5 and
        // 3, gives 28. With a capacity of 25 that shows "…: 28 / 25" and takes the over-capacity
        // branch.
        StrikerCostText = CDaemon<CommonData>.Instance.UIContent(9006) + ": " + _sumLead.ToString() + " / " + mp.LeadingCapacity;
        TweenAlpha _tweenAlpha = m_StrikerCostTextField.gameObject.GetComponent<TweenAlpha>();

        // Only a total strictly over capacity turns red. A total equal to capacity stays white.
        if (_sumLead > mp.LeadingCapacity)
        {            
            m_StrikerCostTextField.color = Color.red;

            if (_tweenAlpha != null)
            {
                _tweenAlpha.enabled = true;
            }
        }
        else
        {
            // Alpha is set back to 1 because a pulse that was running may have stopped at partial
            // transparency.
            m_StrikerCostTextField.color = Color.white;
            m_StrikerCostTextField.alpha = 1;

            if (_tweenAlpha != null)
            {
                _tweenAlpha.enabled = false;
            }
        }
    }

    /// <summary>
    /// Looks up the card by UUID in the player's album, then its data entry by infoID. It returns
    /// quietly on any miss, and also when the attribute window or its component cannot be made.
    /// </summary>
    public void ShowCardAttribute(string cardUUID)
    {
        CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();

        if (mp == null)
        {
            return;
        }

        Dictionary<string, CCard> _album = mp.m_CardAlbum;

        if (_album == null)
        {
            return;
        }

        CCard _targetCard;
        bool _bFlag_1 = _album.TryGetValue(cardUUID, out _targetCard);

        if (!_bFlag_1)
        {
            return;
        }

        CCharacterDataEntry _dataEntry;
        Dictionary<int, CCharacterDataEntry> _dataTable = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry;
        // The type of the character data entry decides which view is shown, not anything stored on
        // the card itself.
        bool _bFlag_2 = _dataTable.TryGetValue(_targetCard.infoID, out _dataEntry);

        if (!_bFlag_2)
        {
            return;
        }

        GameObject _UIAsset = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICharacterAttr/UICharacterAttr", gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);

        if (_UIAsset == null)
        {
            return;
        }

        UICharacterAttr _uiCharacterAttr = _UIAsset.GetComponent<UICharacterAttr>();

        if (_uiCharacterAttr == null)
        {
            return;
        }

        // Character type 1 is shown as a robot, with level, skill level and experience. Every
        // other type goes to ShowHuman with only the infoID.
        if (_dataEntry.m_iCharacterType == 1)
        {
            _uiCharacterAttr.ShowRobot(_targetCard.infoID, _targetCard.level, _targetCard.skillLevel, _targetCard.experience);
        }
        else
        {
            _uiCharacterAttr.ShowHuman(_targetCard.infoID);
        }
    }

    #region ANIMATION METHODS
    /// <summary>
    /// Runs when the opening tween finishes. It adds the scroll text at a fixed local position,
    /// clears the callback so the closing animation on the same tween does not run this again, and
    /// unblocks input.
    /// </summary>
    private void _TweenShow(UITweener tweener)
    {
        CDaemon<GameApp>.Instance.CreateScrollText(m_UIProperty.UIWindow.gameObject, new Vector3(127f, 271f, 0.0f), 4000);
        m_CachedTweenScale.onFinished = null;

        _EnableUI(true);
        // The first-open setup runs only now, after the window is fully shown.
        _OnCardManagerInitialized();

        // Registers as a guide listener only after opening. _OnControlDespose removes the
        // registration.
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
        }
    }

    /// <summary>
    /// Input stays blocked until either the closing tween destroys the window or an error message
    /// box closes and calls CallWhenMsgBoxClose.
    /// </summary>
    private void _Close()
    {
        // disable ui
        _EnableUI(false);

        _PreControlClose();
    }

    /// <summary>
    /// Checks the team in order: it must not be empty, slot 0 must hold a card, and no pair may be
    /// half filled. Each failure shows its message and leaves the window open. A team that passes
    /// goes to the main player's ChangePairGroup.
    /// </summary>
    private void _PreControlClose()
    {
        // An empty group stops here, before the slot-0 test below.
        int _numberOfTeam = m_TeamArrangeCardPairGroup.Count;

        if (_numberOfTeam == 0)
        {
            _ShowErrorMessage(ErrorMessageEnum.eTeamSizeZero);
            return;
        }
		
		
        // Slot 0 fails if it is missing, null, or has neither card. For example, {0: robot "",
        // pilot ""} shows eTeamLeaderNull.
        if (!m_TeamArrangeCardPairGroup.ContainsKey(0)
            || (m_TeamArrangeCardPairGroup.ContainsKey(0) && (m_TeamArrangeCardPairGroup[0] == null
                || (string.IsNullOrEmpty(m_TeamArrangeCardPairGroup[0].robotCard) && string.IsNullOrEmpty(m_TeamArrangeCardPairGroup[0].pilotCard)))))

        {
            _ShowErrorMessage(ErrorMessageEnum.eTeamLeaderNull);
            return;
        }

        // The loop runs over a copy so that empty pairs can be removed from the field while
        // iterating. Null values are skipped.
        foreach (KeyValuePair<int, CPairRobotInfo> pair in new List<KeyValuePair<int, CPairRobotInfo>>(m_TeamArrangeCardPairGroup))
        {
            int _key = pair.Key;
            CPairRobotInfo _value = pair.Value;

            if (_value != null)
            {
                if (string.IsNullOrEmpty(_value.robotCard) && string.IsNullOrEmpty(_value.pilotCard))
                {
                    m_TeamArrangeCardPairGroup.Remove(_key);
                }
                else if (string.IsNullOrEmpty(_value.robotCard) && !string.IsNullOrEmpty(_value.pilotCard) || !string.IsNullOrEmpty(_value.robotCard) && string.IsNullOrEmpty(_value.pilotCard))
                {
                    // A pair with exactly one of robot and pilot set stops the check here. Empty
                    // pairs already removed earlier in the loop stay removed.
                    _ShowErrorMessage(ErrorMessageEnum.ePairError);
                    return;
                }
            }
        }

        // The callback reads change_result through the closure. It sees the value returned by
        // ChangePairGroup only if it runs after that call has returned.
        EChangePairGroupResult change_result = EChangePairGroupResult.eNotChange;

        CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (mp)
        {
            // A callback result of 0 closes the window, and result 2 shows the leader-value error.
            // Other results show nothing, so input stays blocked.
            change_result = mp.ChangePairGroup(m_TeamArrangeCardPairGroup, delegate(int result_value)
            {
                if (result_value == 0)
                {
                    _ControlClose();

                    // Characters in the room are refreshed only when the returned value says the
                    // group changed and the room controller was found.
                    if ((change_result != EChangePairGroupResult.eNotChange) && m_UIRoomController)
                    {
                        m_UIRoomController.ReflushCharacter(false);
                    }

                    if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                    {
                        CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_TEAM_FINISH, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else if (result_value == 2)
                {
                    _ShowErrorMessage(ErrorMessageEnum.eLeaderValueOver);
                }
            });

            // The over-limit case can also be reported by the return value itself, not only by the
            // callback.
            if (change_result == EChangePairGroupResult.eLeaderValueOver)
            {
                _ShowErrorMessage(ErrorMessageEnum.eLeaderValueOver);
            }
        }
    }

    /// <summary>
    /// Every error uses CallWhenMsgBoxClose as its close callback, which unblocks the input that
    /// _Close blocked.
    /// </summary>
    private void _ShowErrorMessage(ErrorMessageEnum eEnum)
    {
        CDaemon<GameApp>.Instance.UIMessage(transform, CDaemon<CommonData>.Instance.UIContent((int)eEnum), gameObject, "CallWhenMsgBoxClose");
    }

    // tween methods
    private void _ControlClose()
    {
        // Reverses the opening tween, from full size down to the same tiny scale, and destroys the
        // window when it ends.
        m_CachedTweenScale.from = Vector3.one;
        m_CachedTweenScale.to = Vector3.one * 1e-20f;
        m_CachedTweenScale.Reset();
        m_CachedTweenScale.Play(true);
        m_CachedTweenScale.onFinished = _TweenClose;
    }

    /// <summary>
    /// Clears the callback before destroying, then hides the overlay and destroys this window's
    /// GameObject.
    /// </summary>
    private void _TweenClose(UITweener tweener)
    {
        m_CachedTweenScale.onFinished = null;

        m_UIProperty.OverLay.SetActive(false);
        Destroy(gameObject);
    }

    /// <summary>
    /// Input is blocked or released only by moving the overlay on z: -10 when disabling and 0 when
    /// enabling. The overlay is set active in both cases.
    /// </summary>
    private void _EnableUI(bool enabled)
    {
        if (enabled)
        {
            m_UIProperty.OverLay.SetActive(true);
            Vector3 _tempPos = m_UIProperty.OverLay.transform.localPosition;
            _tempPos.z = 0.0f;
            m_UIProperty.OverLay.transform.localPosition = _tempPos;
        }
        else
        {
            // Blocking keeps the overlay active and only pushes it to z -10.
            m_UIProperty.OverLay.SetActive(true);
            Vector3 _tempPos = m_UIProperty.OverLay.transform.localPosition;
            _tempPos.z = -10.0f;
            m_UIProperty.OverLay.transform.localPosition = _tempPos;
        }
    }

    #endregion

    #endregion

    #region BACK-TIER METHODS

    /// <summary>
    /// 向服务器发送出售卡片的请求，并从本地卡册中移除已出售的卡片
    /// web-param cardids=xxx xxx
    /// web-return cardNotFound = cardUUID list //卡片没有找到
    /// web-return totalprice = { int } //总共获得的金钱
    /// </summary>
    public void SaleCards()
    {
        //Fetching sellable cards' uuid joint the stirng
        string _cardsUUID = string.Empty;

        // Builds a space-separated list with a trailing space. For example, UUIDs a and b give "a
        // b ".
        foreach (string str in UIProperty.TeamArrangeCardsManager.SaleCardUUIDs)
        {
            _cardsUUID = _cardsUUID + str + " ";
        }

        //Send a request to the server
        string url = "card/soldCard";
        Dictionary<string, string> Form = new Dictionary<string, string>();
        Form.Add("cardids", _cardsUUID);
        // The album is changed straight after the request is issued, without waiting for
        // _SaleCardsCallback.
        CWebService.Request(url, Form, _SaleCardsCallback, null);

        //Local data update
        CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();

        // Every selected UUID is removed from the album, then the manager reloads its listing from
        // the new album.
        if (mp != null)
        {
            foreach (string str in UIProperty.TeamArrangeCardsManager.SaleCardUUIDs)
            {
                mp.m_CardAlbum.Remove(str);
            }

            UIProperty.TeamArrangeCardsManager.ReloadData();
        }
    }

    /// <summary>
    /// Does nothing for a null result. Otherwise it adds the sale price to the player's silver,
    /// removes any UUIDs the server reports as not found that are still in the album, refreshes the
    /// HUD and updates the amount label.
    /// </summary>
    private void _SaleCardsCallback(CWebServiceResult result)
    {
        if (result == null)
        {
            return;
        }

        CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();

        if (mp != null)
        {
            // The sale pays out in Silver, while buying capacity is checked against Gold.
            mp.Silver += result.jsonValue.Get<int>("totalprice");

            // The server's cardNotFound value is read as a List<object> whose items are enumerated
            // as strings.
            List<object> CardsNotFind = (result.jsonValue.Get<object>("cardNotFound")) as List<object>;

            foreach (string str in CardsNotFind)
            {
                if (mp.m_CardAlbum.ContainsKey(str))
                {
                    mp.m_CardAlbum.Remove(str);
                }
            }

            // RefreshAmount below updates the album-count label after these changes.
            CUIMainPlayerHUD.Instance.UpdateMainPlayerHUD();
        }

        RefreshAmount();
    }
	
	#region NEW GUIDE DATA
	/// <summary>
	/// Holds the only guide arrow instance. ForceClick creates it and OnDropItemClick destroys it.
	/// </summary>
	private GameObject m_goArrowSFX = null;
	/// <summary>
	/// IconIDs of card containers already dropped during the guide. ForceClick leaves those
	/// containers out when it hooks up handlers.
	/// </summary>
	private List<string> m_selectIconList;
    /// <summary>
    /// The modal collider that covers the window while the guide waits for a click. Only one exists
    /// at a time.
    /// </summary>
    private BoxCollider m_modalCollider;
    /// <summary>
    /// The listener identifies itself to the guide by this fixed string.
    /// </summary>
    public string GetInterfaceName()
    {
        return "UITeamArrangeMainControl";
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    /// <summary>
    /// These guide hooks, together with EnableUI and AddPrefab, do nothing in this window.
    /// </summary>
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
    /// Does nothing for an empty list. Otherwise it covers UIWindow with the modal collider, moves
    /// each named target's collider in front of it, places an arrow, and hands the guide's click
    /// handlers to the targets.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        if (lstUIComponentName.Count == 0)
            return;

        GameObject go = null;
        // The window is expected to have a child named "UIWindow", which carries the modal
        // collider.
        go = gameObject.transform.Find("UIWindow").gameObject;

        // Calling this again reuses the existing collider.
        CreateModalCollider(go);

        int idxCardPage = -1;
        int idxDropGrid = -1;
        int idxXButton = -1;

        // The three index variables are overwritten on each pass, so after the loop they describe
        // only the last name in the list.
        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            idxCardPage = lstUIComponentName[i].IndexOf("CardPage/");
            idxDropGrid = lstUIComponentName[i].IndexOf("DropGrid/");
            idxXButton = lstUIComponentName[i].IndexOf("XButton");

            Transform trans = this.gameObject.transform.Find(lstUIComponentName[i]);
            if (trans != null)
            {
                go = trans.gameObject;
                BoxCollider diableBoxCollider = go.GetComponent<BoxCollider>();
                // Moving the center to z -21 puts it one step past the modal collider's -20.
                diableBoxCollider.center = new Vector3(diableBoxCollider.center.x, diableBoxCollider.center.y, -21f);
            }
        } 
       
		
		// When the last name contains "DropGrid/", the arrow goes under the grandparent of the
		// first named object. If that object is not found, no arrow is made.
		if (idxDropGrid != -1)
		{
			Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
			go = firstTransform != null ? firstTransform.gameObject : null;
			if (go == null)
				return;
			GameObject goArrowAsset = Assets.Load<GameObject>("SFX/arrow_UI");
			if (goArrowAsset)
			{
				m_goArrowSFX = (GameObject)GameObject.Instantiate(goArrowAsset);
				if (m_goArrowSFX != null)
				{
					m_goArrowSFX.transform.parent = go.transform.parent.parent;
					m_goArrowSFX.transform.localPosition = arrowPosition;
					m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
					m_goArrowSFX.transform.localScale = arrowSize;
				}
			}
		}
		else
		{
			GameObject goArrowAsset = Assets.Load<GameObject>("SFX/arrow_UI");
			if (goArrowAsset)
			{
				m_goArrowSFX = (GameObject)GameObject.Instantiate(goArrowAsset);
				if (m_goArrowSFX != null)
				{
					// Here go is the last target that was found, or UIWindow when none were found.
					m_goArrowSFX.transform.parent = go.transform;
					m_goArrowSFX.transform.localPosition = arrowPosition;
					m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
					m_goArrowSFX.transform.localScale = arrowSize;
				}
			}
		}
		
		//change boxcollider size
		for(int i = 0;i < lstUIComponentName.Count;i++)
		{
			Transform trans = this.gameObject.transform.Find(lstUIComponentName[i]);
			if (trans != null)
			{
				go = trans.gameObject;
				UITeamArrangeCardContainer cardContainer = go.GetComponent<UITeamArrangeCardContainer>();
				if (cardContainer != null)
				{
					bool bJump = false;
					// Containers whose IconID is already in m_selectIconList are skipped entirely,
					// including the NGUIEventUnit hookup below.
					for (int j = 0; j < m_selectIconList.Count; j++)
					{
						if (m_selectIconList[j] == cardContainer.IconID)
						{
							bJump = true;
							break;
						}						
					}
					if (bJump)
						continue;
					

					cardContainer.triggerClickHandler = triggerHandler;
					cardContainer.hookClickHandler = hookHandler;
					// A drop on this container goes to OnDropItemClick, which records it and
					// removes the guide arrow and collider.
					cardContainer.dropItemClickHandler = OnDropItemClick;

					
				}
				NGUIEventUnit batEvent = go.GetComponent<NGUIEventUnit>();
				if (batEvent != null)
				{
					batEvent.triggerClickHandler = triggerHandler;
					batEvent.hookClickHandler = hookHandler;
				}
			}
		}
	
    }


    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {
    }

	
	/// <summary>
	/// Acts only while a guide exists. It moves the dropped target's collider back to z -0.75,
	/// records its IconID, and removes the arrow and the modal collider.
	/// </summary>
	private void OnDropItemClick(GameObject sender)
	{
		if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
			BoxCollider diableBoxCollider = sender.GetComponent<BoxCollider>();
			// -0.75 is the z that drop targets are given back once the guide step is over.
			diableBoxCollider.center = new Vector3(diableBoxCollider.center.x, diableBoxCollider.center.y, -0.75f);
			
			UITeamArrangeCardContainer cardContainer = sender.GetComponent<UITeamArrangeCardContainer>();
			if (cardContainer != null && cardContainer.IconID != null)
			{
				// Recording the IconID makes later ForceClick calls skip this container.
				m_selectIconList.Add(cardContainer.IconID);
			}
			
			Destroy(m_goArrowSFX);
			m_goArrowSFX = null;
			DestroyModalCollider();
		}
	}

	/// <summary>
	/// Adds the collider only once. It is 1366 by 768 in the parent's local units, with its center
	/// at ModalColliderZOrder.
	/// </summary>
	private void CreateModalCollider(GameObject parent)
    {
        if (m_modalCollider == null)
        {
            m_modalCollider = parent.AddComponent<BoxCollider>();
            m_modalCollider.size = new Vector3(1366, 768, 0);
            m_modalCollider.center = new Vector3(0, 0, ModalColliderZOrder);
        }
    }

    /// <summary>
    /// DestroyImmediate removes the collider within the same frame, so a later CreateModalCollider
    /// call sees null and makes a new one.
    /// </summary>
    private void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            DestroyImmediate(m_modalCollider);
            m_modalCollider = null;
        }
    }

    #endregion

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Read by the event setup and the view methods. It becomes null after _OnControlDespose.
    /// </summary>
    public UITeamArrangeMainProperty UIProperty
    {
        get { return m_UIProperty; }
    }

    /// <summary>
    /// Setting the mode goes through _ChangeControlMode, which ignores None and the current mode.
    /// </summary>
    public ControlModeType ControlMode
    {
        get
        {
            return m_ControlMode;
        }
        set
        {
            _ChangeControlMode(value);
        }
    }

    /// <summary>
    /// A value equal to the stored ID is ignored before clamping. In the human listing only the ID
    /// is stored. Otherwise the manager reloads, the sort label changes and the tab states are
    /// updated.
    /// </summary>
    public int MainElement
    {
        get
        {
            return m_iMainElementID;
        }
        set
        {
            if (m_iMainElementID == value)
            {
                return;
            }

            m_iMainElementID = value;

            // IDs outside 0..6 become 0. For example, 9 becomes 0 and shows m_SortMethodNames[0].
            m_iMainElementID = (m_iMainElementID > 6 || m_iMainElementID < 0) ? 0 : m_iMainElementID;

            UITeamArrangeCardsManager.ArrangeKind _manageKind = UIProperty.TeamArrangeCardsManager.ManagerKind;
            
            if (_manageKind == UITeamArrangeCardsManager.ArrangeKind.Human)
            {
                return;
            }

            // The kind is set to None and then back, so the kind setter receives a different value
            // before the original is restored.
            UIProperty.TeamArrangeCardsManager.ManagerKind = UITeamArrangeCardsManager.ArrangeKind.None;
            UIProperty.TeamArrangeCardsManager.ManagerKind = _manageKind;
            SortMethodText = m_SortMethodNames[m_iMainElementID];

            if (m_LeftTabs != null)
            {
                int _count = m_LeftTabs.Count;
                for (int i = 0; i < _count; i++)
                {
                    UIImageButton _imageButton = m_LeftTabs[i].gameObject.GetComponent<UIImageButton>();

                    if (_imageButton == null)
                    {
                        continue;
                    }

                    if (i == m_iMainElementID)
                    {
                        _imageButton.isEnabled = false;
                    }
                    else
                    {
                        _imageButton.isEnabled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The kind is stored even in the human listing, but the listing and label are refreshed only
    /// for other kinds. Kinds with no branch below leave the label unchanged.
    /// </summary>
    public CUISort.SortKind SortKind
    {
        get
        {
            return m_sortKind;
        }
        set
        {
            if (m_sortKind == value)
            {
                return;
            }

            m_sortKind = value;

            UITeamArrangeCardsManager.ArrangeKind _manageKind = UIProperty.TeamArrangeCardsManager.ManagerKind;

            if (_manageKind == UITeamArrangeCardsManager.ArrangeKind.Human)
            {
                return;
            }

            // Same None-then-restore order as in MainElement, so the listing is rebuilt with the
            // new sort.
            UIProperty.TeamArrangeCardsManager.ManagerKind = UITeamArrangeCardsManager.ArrangeKind.None;
            UIProperty.TeamArrangeCardsManager.ManagerKind = _manageKind;

            // Sort kinds are mapped to texts one by one. Several main-element and terrain kinds
            // reuse the texts shown for the left tabs.
            if (m_sortKind == CUISort.SortKind.SK_None)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9028);
            }
            else if (m_sortKind == CUISort.SortKind.SK_HP)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9039);
            }
            else if (m_sortKind == CUISort.SortKind.SK_ATK)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9040);
            }
            else if (m_sortKind == CUISort.SortKind.SK_LEAD)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9041);
            }
            else if (m_sortKind == CUISort.SortKind.SK_MAINELEMENT1)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9029);
            }
            else if (m_sortKind == CUISort.SortKind.SK_MAINELEMENT2)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9030);
            }
            else if (m_sortKind == CUISort.SortKind.SK_MAINELEMENT3)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9031);
            }
            else if (m_sortKind == CUISort.SortKind.SK_JOB1)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9042);
            }
            else if (m_sortKind == CUISort.SortKind.SK_JOB2)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9043);
            }
            else if (m_sortKind == CUISort.SortKind.SK_JOB3)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9044);
            }
            else if (m_sortKind == CUISort.SortKind.SK_JOB4)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9045);
            }
            else if (m_sortKind == CUISort.SortKind.SK_JOB5)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9046);
            }
            else if (m_sortKind == CUISort.SortKind.SK_JOB6)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9047);
            }
            else if (m_sortKind == CUISort.SortKind.SK_LAND)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9033);
            }
            else if (m_sortKind == CUISort.SortKind.SK_SEA)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9034);
            }
            else if (m_sortKind == CUISort.SortKind.SK_SKY)
            {
                SortMethodText = CDaemon<CommonData>.Instance.UIContent(9035);
            }
        }
    }

    /// <summary>
    /// The comparison is done before any value other than 0 is forced to 1. For example, 5 stores 1
    /// and uses the remove-one sprites.
    /// </summary>
    public int RemoveMode
    {
        get
        {
            return m_iRemoveMode;
        }
        set
        {
            if (m_iRemoveMode == value)
            {
                return;
            }

            // Any non-zero value chooses the second sprite set.
            m_iRemoveMode = (value == 0 ? 0 : 1);

            if (m_iRemoveMode == 0)
            {
                m_RemoveImageButton.normalSprite = m_RemoveAllSpriteNames[0];
                m_RemoveImageButton.hoverSprite = m_RemoveAllSpriteNames[1];
                m_RemoveImageButton.pressedSprite = m_RemoveAllSpriteNames[2];
                m_RemoveImageButton.disabledSprite = m_RemoveAllSpriteNames[3];
            }
            else
            {
                m_RemoveImageButton.normalSprite = m_RemoveOneSpriteNames[0];
                m_RemoveImageButton.hoverSprite = m_RemoveOneSpriteNames[1];
                m_RemoveImageButton.pressedSprite = m_RemoveOneSpriteNames[2];
                m_RemoveImageButton.disabledSprite = m_RemoveOneSpriteNames[3];
            }

            // The sprite names have been replaced, so UpdateImage is sent to make the button
            // redraw with them.
            m_RemoveImageButton.SendMessage("UpdateImage");
        }
    }

    /// <summary>
    /// Reading gives the manager's kind, but writing only restyles the tabs through
    /// _ChangeCardManagerMode and leaves the manager's kind as it is.
    /// </summary>
    public UITeamArrangeCardsManager.ArrangeKind CardManagerKindUI
    {
        get
        {
            return UIProperty.TeamArrangeCardsManager.ManagerKind;
        }
        set
        {
            _ChangeCardManagerMode(value);
        }
    }

    /// <summary>
    /// These write-only label setters skip the write when the cached label is missing, for example
    /// after _OnControlDespose has set the fields to null.
    /// </summary>
    protected string SortButtonText
    {
        set
        {
            if (m_SortButtonTextField)
            {
                m_SortButtonTextField.text = value;
            }
        }
    }

    protected string SortMethodText
    {
        set
        {
            if (m_SortMethodTextField)
            {
                m_SortMethodTextField.text = value;
            }
        }
    }

    protected string LeftButtonText
    {
        set
        {
            if (m_LeftButtonTextField)
            {
                m_LeftButtonTextField.text = value;
            }
        }
    }

    protected string RightButtonText
    {
        set
        {
            if (m_RightButtonTextField)
            {
                m_RightButtonTextField.text = value;
            }
        }
    }

    protected string PagesText
    {
        set
        {
            if (m_PagesTextField)
            {
                m_PagesTextField.text = value;
            }
        }
    }

    protected string AmountText
    {
        set
        {
            if (m_AmountTextField)
            {
                m_AmountTextField.text = value;
            }
        }
    }

    protected string StrikerMainText
    {
        set
        {
            if (m_StrikerTextField)
            {
                m_StrikerTextField.text = value;
            }
        }
    }

    protected string StrikerDescriptionText
    {
        set
        {
            if (m_StrikerDescriptionTextField)
            {
                m_StrikerDescriptionTextField.text = value;
            }
        }
    }

    protected string StrikerCostText
    {
        set
        {
            if (m_StrikerCostTextField)
            {
                m_StrikerCostTextField.text = value;
            }
        }
    }

    /// <summary>
    /// Computed from the last RefreshAmount snapshot, with negative values clamped. For example, 52
    /// cards with a capacity of 50 gives -2, which is returned as 0.
    /// </summary>
    public int AvailableCardCapacity
    {
        get
        {
            int _spareCapacity = m_iMaxCardCapacity - m_iCardAlbumCount;
            _spareCapacity = (_spareCapacity > 0 ? _spareCapacity : 0);

            return _spareCapacity;
        }
    }

    /// <summary>
    /// Reflects the album only as of the last RefreshAmount call.
    /// </summary>
    public int CardAlbumCount
    {
        get
        {
            return m_iCardAlbumCount;
        }
    }

    public int MaxCardCapacity
    {
        get
        {
            return m_iMaxCardCapacity;
        }
    }

    /// <summary>
    /// Returns the live dictionary. Changes made through it affect what _PreControlClose checks and
    /// submits, until a remove action replaces the dictionary.
    /// </summary>
    public Dictionary<int, CPairRobotInfo> TeamArrangeCardPairGroup
    {
        get
        {
            return m_TeamArrangeCardPairGroup;
        }
    }
    #endregion

}
