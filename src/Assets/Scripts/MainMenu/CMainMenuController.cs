/*
 * Drives the main menu screen of a Unity/NGUI scene. Awake caches the menu's buttons, labels and
 * tip badges by hierarchy path; Start hides them, starts a player-data refresh and streams the
 * scene assets in the background. A flag set by the asset-finish callback and another set by the
 * player-update callback together gate CheckLoadingFinished, which closes the loading screen and
 * then chains the bulletin, daily sign-in and login activity windows. When a new-player guide is
 * active, the guide decides which buttons are enabled and forces clicks through ForceClick, using
 * full-screen colliders to block other input and an arrow effect whose presence each guided button
 * handler checks in order to undo the forced layout. Button handlers open dialogs under a shared
 * dialog root or load other scenes, and the mail handlers keep m_CurMailList in step with the
 * server inbox and the open mail list view.
 */
using System;
using System.Collections.Generic;
using GLib;
using MiniJSON;
using UnityEngine;
using WebService;

/// <summary>
/// The asset-finish callback registers this as the guide's listener, and OnDestroy removes it; the
/// guide then calls EnableUI, ForceClick and the AVG hooks back on it.
/// </summary>
public class CMainMenuController : MonoBehaviour, INewGuideListener
{
    public UIRoot m_UIRoot;//for UI size 1024x768, 1366x768

	/// <summary>
	/// Set by the asset download's onFinish. Together with m_bUpdatePlayerFinished it gates
	/// CheckLoadingFinished, so the loading screen closes only once the later of the two callbacks
	/// arrives.
	/// </summary>
	bool m_bDownloadFinished;
	/// <summary>
	/// Set by OnPlayerUpdate once the player data refresh returns, after the HUD is filled.
	/// </summary>
	bool m_bUpdatePlayerFinished;
	
    /// <summary>
    /// The mail list view last opened by OnMail. The delete and detail callbacks rebuild or
    /// re-enable it, and OnMail stores it in the same response handler that wires those callbacks.
    /// </summary>
    UIMailListController m_UIMailListController;
    /// <summary>
    /// Local copy of the inbox as parsed from the server. Entries are found by matching their
    /// m_iIndex against a mail ID, and an entry is removed only after the server answers a delete
    /// with result 0.
    /// </summary>
    List<UIMailListController.MailInfo> m_CurMailList = new List<UIMailListController.MailInfo>();
    /// <summary>
    /// Base depth for guide input blocking: the modal collider sits at -10, lifted colliders at
    /// -11, guided dialogs at -6 (this plus 4) and the screen collider at -20 (this minus 10).
    /// </summary>
    const int ModalColliderZOrder = -10;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before Awake and after this menu
    /// is destroyed.
    /// </summary>
    private static CMainMenuController m_Inst;
    public static CMainMenuController Instance
    {
        get
        {
            return m_Inst;
        }
    }

    CUIMainPlayerHUD m_uiMainPlayerHUD;
    /// <summary>
    /// Full-screen collider on this object. It exists only from ForceClick until a guided button
    /// handler or the sign-in close handler removes it.
    /// </summary>
    BoxCollider m_modalCollider;
    /// <summary>
    /// Full-screen collider on the parent object. Start creates it when a guide is active; the AVG
    /// hooks or the end of ForceClick remove it.
    /// </summary>
    BoxCollider m_screenCollider;
    Transform m_tfUIDialog;
    UILoading m_uiLoading;
    GameObject m_goShoppingMall;
    GameObject m_goReward;
    GameObject m_goFacebook;
    GameObject m_goGeneralToolbar;
    GameObject m_goStretchControl;
    GameObject m_goBackpack;
    GameObject m_goGroup;
    GameObject m_goCommunity;
    GameObject m_goMail;
    GameObject m_goSetting;
    UIImageButton m_btnBackpack;
    UIImageButton m_btnGroup;
    UIImageButton m_btnCommunity;
    UIImageButton m_btnMail;
    UIImageButton m_btnSetting;
    GameObject m_goGarage;
    GameObject m_goMission;
    GameObject m_goWorldMap;
    GameObject m_goActivity;
    GameObject m_goGacha;
    UILabel m_lblGarage;
    UILabel m_lblMission;
    UILabel m_lblWorldMap;
    UILabel m_lblActivity;
    UILabel m_lblGacha;
    /// <summary>
    /// Collider added to the grandparent object in Start during a guide; only EndNewGuide removes
    /// it.
    /// </summary>
    BoxCollider m_bcUIRoot;
    CUIGeneralToolbar m_generalToolbar;
    /// <summary>
    /// Arrow effect shown by ForceClick. While it is non-null, each guided button handler treats
    /// the click as the forced one and undoes its layout changes.
    /// </summary>
    GameObject m_goArrowSFX;

    // Reference to UITexture
    readonly UITexture[] m_imgTipTexture = new UITexture[3];

    /// <summary>
    /// Each Find path must exist in the prefab. A missing path makes Find return null, and the
    /// chained GetComponent or .gameObject then throws, which stops Awake before the later fields
    /// are set.
    /// </summary>
    void Awake()
    {
        // Assigned before the lookups, so Instance is set even if a lookup below throws.
        m_Inst = this;

        m_uiMainPlayerHUD = gameObject.transform.Find("1AnchorTopLeft/UIMainPlayerHUD").GetComponent<CUIMainPlayerHUD>();
        m_tfUIDialog = gameObject.transform.Find("0AnchorCenter/1UIDialog");
        m_uiLoading = gameObject.transform.Find("0AnchorCenter/UILoading").GetComponent<UILoading>();
        m_goFacebook = gameObject.transform.Find("2AnchorTopRight/0DaemonToolbar/Grid/0Facebook").gameObject;
        m_goReward = gameObject.transform.Find("2AnchorTopRight/0DaemonToolbar/Grid/1Reward").gameObject;
        m_goShoppingMall = gameObject.transform.Find("2AnchorTopRight/0DaemonToolbar/Grid/2ShoppingMall").gameObject;
        m_goGeneralToolbar = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar").gameObject;
        m_goStretchControl = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/1StretchControl").gameObject;
        m_goBackpack = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/0Backpack").gameObject;
        m_goGroup = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/1Group").gameObject;
        m_goCommunity = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/2Community").gameObject;
        m_goMail = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/3Mail").gameObject;
        m_goSetting = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/4Setting").gameObject;

        // These are the same toolbar objects as above, read again for their buttons; HideUI and
        // EnableUI toggle isEnabled on these.
        m_btnBackpack = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/0Backpack").GetComponent<UIImageButton>();
        m_btnGroup = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/1Group").GetComponent<UIImageButton>();
        m_btnCommunity = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/2Community").GetComponent<UIImageButton>();
        m_btnMail = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/3Mail").GetComponent<UIImageButton>();
        m_btnSetting = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/4Setting").GetComponent<UIImageButton>();

        // Centre menu buttons. Their labels are filled in the asset onFinish, and the guided
        // handlers change their z.
        m_goGarage = gameObject.transform.Find("0AnchorCenter/0MainMenu/0Garage").gameObject;
        m_goMission = gameObject.transform.Find("0AnchorCenter/0MainMenu/1Mission").gameObject;
        m_goWorldMap = gameObject.transform.Find("0AnchorCenter/0MainMenu/2WorldMap").gameObject;
        m_goActivity = gameObject.transform.Find("0AnchorCenter/0MainMenu/3Activity").gameObject;
        m_goGacha = gameObject.transform.Find("0AnchorCenter/0MainMenu/4Gacha").gameObject;
        m_lblGarage = gameObject.transform.Find("0AnchorCenter/0MainMenu/0Garage/Text").GetComponent<UILabel>();
        m_lblMission = gameObject.transform.Find("0AnchorCenter/0MainMenu/1Mission/Text").GetComponent<UILabel>();
        m_lblWorldMap = gameObject.transform.Find("0AnchorCenter/0MainMenu/2WorldMap/Text").GetComponent<UILabel>();
        m_lblActivity = gameObject.transform.Find("0AnchorCenter/0MainMenu/3Activity/Text").GetComponent<UILabel>();
        m_lblGacha = gameObject.transform.Find("0AnchorCenter/0MainMenu/4Gacha/Text").GetComponent<UILabel>();
        m_generalToolbar = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar").GetComponent<CUIGeneralToolbar>();
        // The toolbar calls back into OnStretchOpen and OnStretchClose, which undo a pending
        // guided click on the stretch control.
        m_generalToolbar.OnStretchOpenHandler = OnStretchOpen;
        m_generalToolbar.OnStretchCloseHandler = OnStretchClose;

        // Tip badge slots: slot 0 on the stretch control shows whenever another badge shows, slot
        // 1 is on the community button and slot 2 on the mail button. UpdateTips and ShowTipIcon
        // depend on this order.
        m_imgTipTexture[0] = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/1StretchControl/TipTexture").GetComponent<UITexture>();
        m_imgTipTexture[1] = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/2Community/TipTexture").GetComponent<UITexture>();
        m_imgTipTexture[2] = gameObject.transform.Find("4AnchorBottomRight/UIGeneralToolbar/0DraggablePanel/Grid/3Mail/TipTexture").GetComponent<UITexture>();

        m_modalCollider = null;

        m_goArrowSFX = null;

        // Started in Awake, which Unity runs before Start; Start reads the CommonData asset list
        // and scene-model tables.
        CDaemon<CommonData>.Instance.LoadTableAsync();
        CDaemon<CommonData>.Instance.LoadBsc();
    }

    /// <summary>
    /// Called from both the asset onFinish and OnPlayerUpdate, each after setting its own flag, so
    /// whichever of the two finishes last does the work. With a guide active, only the loading
    /// screen is closed. Otherwise the order is: bulletin if it is new and not yet opened, then
    /// sign-in if the player hasn't signed in today, then the login activity window.
    /// </summary>
    void CheckLoadingFinished()
    {
		if (m_bDownloadFinished && m_bUpdatePlayerFinished)
		{
			if (m_uiLoading != null)
			{
                m_uiLoading.Close();
			}

            if (CDaemon<GameApp>.Instance.GetNewGuide() == null)
            {
                
                if (!CDaemon<GameApp>.Instance.GetMainPlayer().m_bOpenBulletin && CBulltinSystem.Instance.IsNewBulltin)
                {
                    // The sign-in or activity step waits for the bulletin's close callback, so the
                    // windows open one after another.
                    CBulltinSystem.Instance.Show(delegate()
                    {                        
                        if (!CDaemon<GameApp>.Instance.GetMainPlayer().IsPlayerSignInToday())
                        {
                            CheckOpenSignIn();
                        }
                        else
                        {
                            CheckLoginOpenActivity();
                        }
                    });
                }
                else if (!CDaemon<GameApp>.Instance.GetMainPlayer().IsPlayerSignInToday())
                {
                    CheckOpenSignIn();
                }
                else
                {
                    CheckLoginOpenActivity();
                }
            }			
		}
    }

    /// <summary>
    /// Opens the sign-in gift window when the player hasn't signed in today. Its close handler
    /// releases the window asset, removes any modal collider and moves on to the login activity
    /// window. If OnReward returns null, no close handler is attached and the chain stops here.
    /// Returns whether a sign-in was due.
    /// </summary>
    bool CheckOpenSignIn()
    {
        if (!CDaemon<GameApp>.Instance.GetMainPlayer().IsPlayerSignInToday())
        {
            UISignInGift onRewardUI = OnReward();
            if (onRewardUI != null)
            {
                onRewardUI.onClose = delegate()
                {
                    CDaemon<CUITool>.Instance.OnRelease("ScenePageData/UISignInGift/UISignInGift");
                    DestroyModalCollider();
                    CheckLoginOpenActivity();
                };
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// m_bLogin is cleared before anything opens, so the activity window appears at most once each
    /// time the flag is set. With a guide active, the flag is still cleared but no window opens.
    /// </summary>
    bool CheckLoginOpenActivity()
    {
        if (CDaemon<GameApp>.Instance.GetMainPlayer().m_bLogin)
        {
            CDaemon<GameApp>.Instance.GetMainPlayer().m_bLogin = false;

            if (CDaemon<GameApp>.Instance.GetNewGuide() == null)
            {
                OnActivity();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The order of steps matters. HideUI runs before any EnableUI. UpdateMainPlayerHUD starts the
    /// player refresh alongside the asset download. AutoClose is turned off so the loading screen
    /// stays up until CheckLoadingFinished closes it.
    /// </summary>
    void Start()
    {
        CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();

        if (m_UIRoot)
        {
            m_UIRoot.manualHeight = CDaemon<CommonData>.Instance.ScreenHeight;
        }

        // During a guide, the screen collider and a grandparent collider both cover the screen and
        // block input until the guide calls ForceClick or plays an AVG; the bulletin news request
        // is skipped.
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().m_mainMenuController = this;
            CreateScreenCollider();

            // Two levels above this object. EndNewGuide removes the collider added here.
            GameObject screen = gameObject.transform.parent.parent.gameObject;
            m_bcUIRoot = screen.AddComponent<BoxCollider>();
            m_bcUIRoot.size = new Vector3(1366, 768, 0);
            m_bcUIRoot.center = new Vector3(0, 0, ModalColliderZOrder);
        }
        else if (!player.m_bOpenBulletin)
        {
            // Without a guide, the bulletin is requested only if the player hasn't opened it yet;
            // CheckLoadingFinished later shows it when IsNewBulltin is set.
            CBulltinSystem.Instance.News();
        }

        //MainPlayerHUD
        HideUI();
        UpdateMainPlayerHUD();

        if (m_uiLoading != null)
        {
            m_uiLoading.AutoClose = false;
        }
        
        //預先下載場景
        List<string> prefetchAssetPathnameList = CDaemon<CommonData>.Instance.GetAssetList("MainMenu");
        // For each formation slot, prefetches the assets of the character that will stand there.
        // That is the pilot card of the slot's pair, or the slot's default card when the slot has
        // no pair or its pilot card isn't found. Example: slot 1 with no key in m_CardPairGroup
        // leaves cardID 0, so the default card from the scene-model entry for slot 1 is used; if
        // that entry is missing too, cardID 0 is passed on unchanged.
        if (player != null)
        {
            for (int i = 0; i < CDaemon<CommonData>.Instance.groupSize; ++i)
            {
                int cardID = 0;
                if(player.m_CardPairGroup.ContainsKey(i))
                {
                    CCard pilotCard = player.GetCardInfo(player.m_CardPairGroup[i].pilotCard);
                    if(pilotCard != null)
                        cardID = pilotCard.infoID;
                }
                if(cardID == 0)
                {
                    //如果主角不在第i編隊裡，cardID就會被設成0(場景中無角色)，轉指定此slot的預設卡
                    CSceneModelPlaceEntry entry = CDaemon<CommonData>.Instance.m_pSceneModelPlaceTable.GetEntry(ESceneModelType.eMainMenu, i);
                    if(entry != null)
                        cardID = entry.m_sDefaultCardID;
                }

                CDaemon<CommonData>.Instance.GetCharacterAssetList(cardID, ref prefetchAssetPathnameList, EPoseType.eMainMenu, false, false);
            }
        }
        // The scene's music track and the scene prefab are added to the same list, so onFinish can
        // load the prefab and play that track once everything is fetched.
        prefetchAssetPathnameList.Add("Sound/bgm/" + CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName));
        prefetchAssetPathnameList.Add("Scene/MainMenuScene");

        //// Handle Connector
        GameObject connector = null;

        // The three callbacks share the captured connector. onError shows a connection indicator
        // only while none exists, and the next progress or finish callback destroys it, so it is
        // visible only while downloads are failing. After Destroy, Unity's null comparison lets
        // onError create a new one.
        Assets.InceptTasks(prefetchAssetPathnameList,
            new Assets.Listener
            {
                onProgress = (float progress) =>
                {
                    if (m_uiLoading != null)
                    {
                        m_uiLoading.LoadingProgress(progress);
                    }
                    /// remove connector
                    if (connector)
                    {
                        Destroy(connector);
                    }
                },
                onFinish = () =>
                {
                    // The scene prefab is instantiated before RefreshCharacter places the
                    // characters.
                    UnityEngine.Object sceneObj = Assets.Load("Scene/MainMenuScene");
                    if (sceneObj)
                    {
                        Instantiate(sceneObj);
                    }

                    /// remove connector
                    if (connector)
                    {
                        Destroy(connector);
                    }

                    RefreshCharacter();

                    CDaemon<GameSoundManager>.Instance.PlayBGM(CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName));

                    // Completes the download half of the loading gate; CheckLoadingFinished at the
                    // end of this callback reads it.
                    m_bDownloadFinished = true;

                    // Setup UI Label
                    m_lblGarage.text = CDaemon<CommonData>.Instance.UIContent(1007);
                    m_lblMission.text = CDaemon<CommonData>.Instance.UIContent(1008);
                    m_lblWorldMap.text = CDaemon<CommonData>.Instance.UIContent(1009);
                    m_lblActivity.text = CDaemon<CommonData>.Instance.UIContent(1010);
                    m_lblGacha.text = CDaemon<CommonData>.Instance.UIContent(1011);

                    // With a guide, the guide is told the menu is ready and decides what to
                    // enable. Otherwise 0xFBFF (binary 1111 1011 1111 1111, with bit 1024 clear)
                    // turns on every element EnableUI tests except the Group button.
                    if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                    {
                        CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
                        CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_TO_MAIN_MENU,SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        EnableUI(0xFBFF);
                    }

                    CheckLoadingFinished();
                },
                onError = (string error) =>
                {
                    /// show connector
                    if (connector == null)
                    {
                        connector = CDaemon<GameApp>.Instance.UIConnect();
                    }
                }
            });

        // Runs at once rather than after the download, so the badge counts are fetched in parallel
        // with the assets.
        UpdateTips();
    }

    /// <summary>
    /// For each formation slot that has a scene-model entry, uses the team character GetPlayerTeam
    /// returns. If there is none, it creates one from the slot's default card. It then loops the
    /// slot's pose and applies its position, rotation and scale. Slots without an entry are
    /// skipped, including any team character returned for them.
    /// </summary>
    public void RefreshCharacter()
    {
        //角色
        CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (player != null)
        {
            for (int i = 0; i < CDaemon<CommonData>.Instance.groupSize; ++i)
            {
                CCharacter character = CDaemon<GameApp>.Instance.GetPlayerTeam(i, 2, EPoseType.eMainMenu);
                CSceneModelPlaceEntry modelPlaceEntry = CDaemon<CommonData>.Instance.m_pSceneModelPlaceTable.GetEntry(ESceneModelType.eMainMenu, i);
                if (modelPlaceEntry != null)
                {
                    if (character == null)
                    {
                        character = CDaemon<GameApp>.Instance.CreateCharacter(0, modelPlaceEntry.m_sDefaultCardID, 2, EPoseType.eMainMenu);
                    }
                    if (character != null)
                    {
                        character.PlayAnimationLoop(modelPlaceEntry.m_iPoseID);
                        character.SetTransform(modelPlaceEntry.m_vPos, modelPlaceEntry.m_vRotation, modelPlaceEntry.m_vScale);
                    }
                }
            }
        }
    }

    #region implement INewGuideListener methods

    /// <summary>
    /// Identifier the guide sees for this listener. It is a string literal, so renaming the class
    /// doesn't change it.
    /// </summary>
    public String GetInterfaceName()
    {
        return "CMainMenuController";
    }
    public GameObject GetGameObject()
    {
        return gameObject;
    }
    /// <summary>
    /// Removes the screen collider that has been blocking clicks across the screen since Start.
    /// </summary>
    public void BeforePlayAVG()
    {
        DestroyScreenCollider();
    }
    /// <summary>
    /// Tells the guide the step is finished, then removes the screen collider.
    /// DestroyScreenCollider does nothing if BeforePlayAVG already removed it.
    /// </summary>
    public void AfterPlayAVG()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_NEW_GUIDE_FINISH,SendMessageOptions.DontRequireReceiver);
        }

        DestroyScreenCollider();
    }

    /// <summary>
    /// Bitmask of elements to switch on: 1 WorldMap, 2 Garage, 4 Reward, 8 Mission, 16 Backpack, 32
    /// Gacha, 64 Community, 128 Mail, 256 Setting, 512 ShoppingMall, 1024 Group, 16384 Activity,
    /// 32768 m_goFacebook. Bits only switch things on, so HideUI must run first for a mask to mean
    /// "only these". Example: 0x11 (17) shows WorldMap and the toolbar, with only Backpack enabled.
    /// </summary>
    public void EnableUI(int iUIID)
    {
        if ((iUIID & 1) == 1)
        {
            NGUITools.SetActive(m_goWorldMap, true);
        }
        if ((iUIID & 2) == 2)
        {
            NGUITools.SetActive(m_goGarage, true);
        }
        if ((iUIID & 4) == 4)
        {
            NGUITools.SetActive(m_goReward, true);
        }
        if ((iUIID & 8) == 8)
        {
            NGUITools.SetActive(m_goMission, true);
        }
        if ((iUIID & 32) == 32)
        {
            NGUITools.SetActive(m_goGacha, true);
        }
        if ((iUIID & 512) == 512)
        {
            NGUITools.SetActive(m_goShoppingMall, true);
        }
        if ((iUIID & 16384) == 16384)
        {
            NGUITools.SetActive(m_goActivity, true);
        }
        if ((iUIID & 32768) == 32768)
        {
            NGUITools.SetActive(m_goFacebook, true);
        }
        // Each toolbar bit also activates the whole toolbar, which HideUI deactivated; buttons
        // whose bit is absent stay disabled.
        if ((iUIID & 16) == 16)
        {
            NGUITools.SetActive(m_goGeneralToolbar, true);
            m_btnBackpack.isEnabled = true;
        }
        if ((iUIID & 64) == 64)
        {
            NGUITools.SetActive(m_goGeneralToolbar, true);
            m_btnCommunity.isEnabled = true;
        }
        if ((iUIID & 128) == 128)
        {
            NGUITools.SetActive(m_goGeneralToolbar, true);
            m_btnMail.isEnabled = true;
        }
        if ((iUIID & 256) == 256)
        {
            NGUITools.SetActive(m_goGeneralToolbar, true);
            m_btnSetting.isEnabled = true;
        }
        if ((iUIID & 1024) == 1024)
        {
            NGUITools.SetActive(m_goGeneralToolbar, true);
            m_btnGroup.isEnabled = true;
        }
    }

    /// <summary>
    /// Covers the menu with a modal collider and lifts each named component above it. It then
    /// points the arrow effect at the first component and routes the components' click handlers to
    /// the guide. Names are paths below this object, and paths that aren't found are skipped. An
    /// empty list returns before anything is created.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        if (lstUIComponentName.Count == 0) return;

        GameObject uiComponentGameObject = null;

        // Created before the components are lifted, so only the lifted components, which sit in
        // front of it, can take clicks.
        CreateModalCollider();

        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            Transform clickableUIComponent = gameObject.transform.Find(lstUIComponentName[i]);
            if (clickableUIComponent != null)
            {
                uiComponentGameObject = clickableUIComponent.gameObject;
                // Paths containing "MainMenu" are centre menu buttons, which are moved as a whole.
                // Other paths keep their position, and only their collider is brought forward.
                int startIndex = lstUIComponentName[i].IndexOf("MainMenu");

                //only topleft,topright,bottom are supported
                if (startIndex == -1)
                {
                    BoxCollider boxCollider = uiComponentGameObject.GetComponent<BoxCollider>();
                    // The collider centre z is set so that, at unit scale, it plus the object's
                    // local z equals -11, one step in front of the modal collider at -10. Example:
                    // localPosition.z 2 gives center.z -13, which sums to -11. The guided handlers
                    // later reset it to -0.75.
                    boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y, ModalColliderZOrder - 1 - 1 * clickableUIComponent.localPosition.z);
                }
                else
                {
                    // Centre menu buttons are moved to z -125, far in front of the modal collider;
                    // the guided handlers later set their z to 150.
                    uiComponentGameObject.transform.localPosition = new Vector3(uiComponentGameObject.transform.localPosition.x, uiComponentGameObject.transform.localPosition.y, -125);
                }
            }
        }

        // The arrow is placed under the parent of the first named component. If that first path
        // isn't found, the method returns here: the modal collider stays, no handlers are hooked
        // and the screen collider isn't removed.
        Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
        uiComponentGameObject = firstTransform != null ? firstTransform.gameObject : null;
        if (uiComponentGameObject == null) return;

        GameObject arrowGameObject = Assets.Load<GameObject>("SFX/arrow_UI");
        if (arrowGameObject)
        {
            // Kept in m_goArrowSFX so the next guided button handler can destroy it and undo the
            // layout changes.
            m_goArrowSFX = Instantiate(arrowGameObject) as GameObject;

            if (m_goArrowSFX != null)
            {
                m_goArrowSFX.transform.parent = uiComponentGameObject.transform.parent.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }

        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            Transform clickableUIComponent = gameObject.transform.Find(lstUIComponentName[i]);
            if (clickableUIComponent != null)
            {
                uiComponentGameObject = clickableUIComponent.gameObject;
                // Only the first OnClick UIButtonMessage on each component gets the guide's
                // handlers. Other triggers and any later OnClick messages are left unchanged.
                UIButtonMessage[] messages = uiComponentGameObject.GetComponents<UIButtonMessage>();
                foreach (UIButtonMessage message in messages)
                {
                    if (message.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        message.triggerClickHandler = triggerHandler;
                        message.hookClickHandler = hookHandler;
                        break;
                    }
                }
            }
        }

        // Removing the screen collider last leaves the modal collider as the only blocker, so the
        // lifted components become clickable.
        DestroyScreenCollider();
    }

    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {
    }


    #endregion

    /// <summary>
    /// Runs two chained requests. The inviter count sets the community badge; inside that callback,
    /// the new-mail count sets the mail badge. Only after both does the summary badge in slot 0 get
    /// set. Nothing happens when there is no main player. Also called when the friend and mail
    /// windows close.
    /// </summary>
    public void UpdateTips()
    {
        CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (player)
        {
            player.LoadInviterCount(delegate(int count)
            {
                ShowCommunityTip(count);
                player.LoadNewMailCount(delegate(int count2)
                {
                    ShowMailTip(count2);
                    bool allTip = false;
                    // Scans slots 1 and up and stops at the first active badge; the summary badge
                    // shows if any was found.
                    for (int i = 1; i < m_imgTipTexture.Length && !allTip; allTip |= m_imgTipTexture[i].gameObject.activeSelf, i++) ;
                    ShowTipIcon(0, allTip ? "ohoh" : string.Empty);
                });
            });
        }
    }

    /// <summary>
    /// Any positive count shows the badge; zero or a negative count hides it.
    /// </summary>
    public void ShowCommunityTip(int value)
    {
        ShowTipIcon(1, value > 0 ? "ohoh" : string.Empty);
    }

    public void ShowMailTip(int value)
    {
        ShowTipIcon(2, value > 0 ? "ohoh" : string.Empty);
    }

    /// <summary>
    /// An empty or null icon name hides the slot at once. Otherwise the slot is shown only once its
    /// icon has loaded with a texture, and until then it keeps its current state. Indices outside 0
    /// to 2 are ignored.
    /// </summary>
    public void ShowTipIcon(int index, string iconName)
    {
        if (index >= 0 && index < m_imgTipTexture.Length)
        {
            if (string.IsNullOrEmpty(iconName))
            {
                m_imgTipTexture[index].gameObject.SetActive(false);
                return;
            }

            // The load callback puts this scale back once the icon has loaded.
            Vector3 originalSize = m_imgTipTexture[index].transform.localScale;
            
            // An existing loader is reused so repeated calls don't stack components, and assigning
            // OnIconLoaded replaces any earlier callback.
            UIIconTextureLoader texLoader = m_imgTipTexture[index].GetComponent<UIIconTextureLoader>();
            if (texLoader == null)
                texLoader = m_imgTipTexture[index].gameObject.AddComponent<UIIconTextureLoader>();

            texLoader.OnIconLoaded = delegate(UIIconTextureLoader sender)
            {
                bool validIcon = sender && sender.UIIconTexture && sender.UIIconTexture.mainTexture;
                m_imgTipTexture[index].transform.localScale = originalSize;
                m_imgTipTexture[index].gameObject.SetActive(validIcon);
            };

            // Set after the callback, so a load started by this assignment reports to the callback
            // above.
            texLoader.UIIconID = iconName;
        }
    }

    /// <summary>
    /// Hides the daemon toolbar items, the centre menu and the general toolbar, and disables every
    /// toolbar button; EnableUI then turns on only what its mask names.
    /// </summary>
    void HideUI()
    {
        NGUITools.SetActive(m_goShoppingMall, false);
        NGUITools.SetActive(m_goReward, false);
        NGUITools.SetActive(m_goFacebook, false);
        m_btnBackpack.isEnabled = false;
        m_btnGroup.isEnabled = false;
        m_btnCommunity.isEnabled = false;
        m_btnMail.isEnabled = false;
        m_btnSetting.isEnabled = false;
        NGUITools.SetActive(m_goGeneralToolbar, false);        
        NGUITools.SetActive(m_goGarage, false);
        NGUITools.SetActive(m_goMission, false);
        NGUITools.SetActive(m_goWorldMap, false);
        NGUITools.SetActive(m_goActivity, false);
        NGUITools.SetActive(m_goGacha, false);
    }

    /// <summary>
    /// Hands the HUD reference to the purchase window's controller; nothing else happens if the
    /// window can't be opened.
    /// </summary>
    void OnShoppingMall()
    {
        GameObject goUIDialog = CDaemon<CUITool>.Instance.OpenWindow(
            "ScenePageData/UIInGamePurchase/UIInGamePurchase"
            , m_tfUIDialog.gameObject
            , CUITool.WindowType.WT_INGAMEPURCHASE
            , Vector2.zero
            , Vector3.one);

        if (goUIDialog == null)
            return;

        UIInGamePurchaseControl uiShoppingMallControl = goUIDialog.GetComponent<UIInGamePurchaseControl>();
        if(uiShoppingMallControl)
            uiShoppingMallControl.m_MainPlayerHUD = m_uiMainPlayerHUD;

    }
    /// <summary>
    /// During a guided click on Reward, resets its collider depth and removes the arrow and modal
    /// collider before opening the window. With a guide, the window is placed at z -6. Returns the
    /// sign-in component so CheckOpenSignIn can attach its close handler, or null if the window or
    /// component is missing.
    /// </summary>
    UISignInGift OnReward()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
        {
            BoxCollider boxCollider = m_goReward.GetComponent<BoxCollider>();
            boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y, -0.75f);
            Destroy(m_goArrowSFX);
            m_goArrowSFX = null;
            DestroyModalCollider();
        }

        GameObject goUIDialog = CDaemon<CUITool>.Instance.OpenWindow(
            "ScenePageData/UISignInGift/UISignInGift"
            , m_tfUIDialog.gameObject
            , CUITool.WindowType.WT_WINODW
            , Vector2.zero
            , Vector3.one);

        if (goUIDialog == null)
            return null;

        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            goUIDialog.transform.localPosition = new Vector3(goUIDialog.transform.localPosition.x, goUIDialog.transform.localPosition.y, ModalColliderZOrder + 4);
        }

        UISignInGift signInGiftControl = goUIDialog.GetComponent<UISignInGift>();
        if (signInGiftControl)
            return signInGiftControl;

        return null;
    }

    void OnFacebook()
    {
        // The setting is read as a JSON list and its first element is opened as a URL; an empty
        // list makes GetList()[0] throw.
        CJsonValue joFBGroupURL = CDaemon<CommonData>.Instance.GetSettingAsJsonValue("FBGroupURL");

        ServerInterface.OpenURL(Convert.ToString(joFBGroupURL.GetList()[0]));        
    }
    /// <summary>
    /// Opens the announcement window, which CheckLoginOpenActivity also uses as the login activity
    /// window.
    /// </summary>
    void OnActivity()
    {
        GameObject goUIDialog = CDaemon<CUITool>.Instance.OpenWindow(
            "ScenePageData/UIAnnouncement/UIAnnouncement"
            , m_tfUIDialog.gameObject
            , CUITool.WindowType.WT_WINODW
            , Vector2.zero
            , Vector3.one);

        if (goUIDialog == null)
            return;
    }

    /// <summary>
    /// Uses the same guided-click undo as OnReward, applied to the backpack collider, and the same
    /// z -6 for the window during a guide. The backpack controller receives this object, its window
    /// and the HUD.
    /// </summary>
    void OnBackpack()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
        {
            BoxCollider boxCollider = m_goBackpack.GetComponent<BoxCollider>();
            boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y, -0.75f);
            Destroy(m_goArrowSFX);
            m_goArrowSFX = null;
            DestroyModalCollider();
        }

        GameObject goUIDialog = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIBackpack/UIBackpack",
                                                    m_tfUIDialog.gameObject,
                                                    CUITool.WindowType.WT_WINODW, Vector2.zero, Vector3.one);
        if (goUIDialog == null)
            return;

        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            goUIDialog.transform.localPosition = new Vector3(goUIDialog.transform.localPosition.x, goUIDialog.transform.localPosition.y, ModalColliderZOrder + 4);
        }

        CUIBackpack uiBackpackControl = goUIDialog.GetComponent<CUIBackpack>();
        if (uiBackpackControl != null)
        {
            uiBackpackControl.Init(gameObject, goUIDialog);
            uiBackpackControl.MainPlayerHUD = m_uiMainPlayerHUD;
        }
    }
    /// <summary>
    /// The Group button opens no window; it only shows a message box.
    /// </summary>
    void OnGroup()
    {
        ShowMessageBox(CDaemon<CommonData>.Instance.UIContent(1013), 1);
        return;
    }
    /// <summary>
    /// Asks the friend window to load its list, and has it call UpdateTips when it closes so the
    /// community badge reflects any changes made there.
    /// </summary>
    void OnCommunity()
    {
        GameObject goUIDialog = CDaemon<CUITool>.Instance.OpenWindow(
            "ScenePageData/UIFriend/UIFriend"
            , m_tfUIDialog.gameObject
            , CUITool.WindowType.WT_WINODW
            , Vector2.zero
            , Vector3.one);

        if (goUIDialog == null)
            return;

        UIFriend friendController = goUIDialog.GetComponent<UIFriend>();
        if (friendController)
        {
            friendController.FriendListRequest();
            friendController.onClose = UpdateTips;
        }
    }

    /// <summary>
    /// Handles the detail view closing with delete chosen. Finds the list position for the server
    /// mail index and asks the server to delete the mail. On result 0, it removes the entry
    /// locally, rebuilds the list view from m_CurMailList, reactivates every row and re-enables the
    /// view that OnGetDetailMail disabled. An unknown index returns without a request, and a
    /// non-zero result changes nothing.
    /// </summary>
    void _DeleteMailAndRefreshMailList(int srcMailIndx)
    {
        int mailIndex = -1;
        for (int i = 0; i < m_CurMailList.Count; ++i)
        {
            if (srcMailIndx == m_CurMailList[i].m_iIndex)
            {
                mailIndex = i;
                break;
            }
        }
        if (mailIndex < 0)
            return;

        //Request to delete such mail index from server
        Dictionary<string, object> jdMailDeleteRequest = new Dictionary<string, object>();
        // The server is given the mail's own index, not its position in the list.
        jdMailDeleteRequest.Add(@"index", m_CurMailList[mailIndex].m_iIndex);
        CWebService.RequestWithConnectUI(@"mail/delete", Json.Serialize(jdMailDeleteRequest), true, true,
            delegate(CWebServiceResult result)
            {
                int code = result.jsonValue.Get<int>(@"result");
                if (0 == code)
                {
                    //Do the above job when get response from server
                    m_CurMailList.RemoveAt(mailIndex);
                    m_UIMailListController.ClearMailInfo();
                    for (int i = 0; i < m_CurMailList.Count; ++i)
                        m_UIMailListController.AddMailInfo(m_CurMailList[i]);
                    m_UIMailListController.ApplyMailInfoListToUI();
                    for (int i = 0; i < m_UIMailListController.m_MailList.transform.childCount; ++i)
                        m_UIMailListController.m_MailList.transform.GetChild(i).gameObject.SetActive(true);
                    m_UIMailListController.SetMailAmountInfo(m_CurMailList.Count, 50);
                    m_UIMailListController.EnableUI(true);
                }
            });
    }

    /// <summary>
    /// The list is cleared before the request and again in its callback, so it holds only this
    /// response's entries. The window opens only once the inbox arrives; if it can't be opened,
    /// m_UIMailListController keeps its previous value.
    /// </summary>
    void OnMail()
    {
        m_CurMailList.Clear();

        CWebService.RequestWithConnectUI(@"mail/inbox", @"{}", true, true,
            delegate(CWebServiceResult result)
            {
                GameObject goUIDialog = CDaemon<CUITool>.Instance.OpenWindow(
                    "ScenePageData/UIMail/UIMailList"
                    , m_tfUIDialog.gameObject
                    , CUITool.WindowType.WT_WINODW
                    , Vector2.zero
                    , Vector3.one);
                if (goUIDialog == null)
                    return;

                m_CurMailList.Clear();
                // Each element must be a JSON object. Unknown keys are ignored, and missing keys
                // leave the MailInfo defaults.
                List<object> lst = result.jsonValue.Get<object>(@"maillist") as List<object>;

                UIMailListController mailListController = goUIDialog.GetComponent<UIMailListController>();
                mailListController.ClearMailInfo();

                foreach (Dictionary<string, object> j in lst)
                {
                    UIMailListController.MailInfo mailInfo = new UIMailListController.MailInfo();
                    foreach (KeyValuePair<string, object> r in j)
                    {
                        switch (r.Key)
                        {
                            case @"index":
                                {mailInfo.m_iIndex = Convert.ToInt32(r.Value); break;}
                            case @"senderid":
                                {mailInfo.m_iSenderID = Convert.ToInt32(r.Value); break;}
                            case @"sender":
                                {mailInfo.m_strSenderName = GLib.GUtJsSerializeRead.HexUTF8Decode(Convert.ToString(r.Value)); break;}
							// senderIcon -1 takes the icon ID from a UI text entry, 0 and 1 pick
							// fixed icon IDs, and any other value leaves the icon ID unset.
							case @"senderIcon":
                                {
                                    int senderIconType = Convert.ToInt32(r.Value);
                                    if (senderIconType == -1)
                                        mailInfo.m_strIconID = CDaemon<CommonData>.Instance.UIContent(25011);
                                    else if (senderIconType == 0)
                                        mailInfo.m_strIconID = "pc1_007_H";
                                    else if (senderIconType == 1)
                                        mailInfo.m_strIconID = "pc2_007_H";

                                    break;
                                }                                
                            case @"receiverid":
                                {mailInfo.m_iReceiverID = Convert.ToInt32(r.Value); break;}
                            case @"receiver":
                                {mailInfo.m_strReceiver = Convert.ToString(r.Value); break;}
                            case @"title":
                                {mailInfo.m_strTitle = GLib.GUtJsSerializeRead.HexUTF8Decode(Convert.ToString(r.Value)); break;}
                            case @"context":
                                {mailInfo.m_strContext = GLib.GUtJsSerializeRead.HexUTF8Decode(Convert.ToString(r.Value)); break;}
                            case @"timeSend":
                                {mailInfo.m_iTimeSend = Convert.ToInt32(r.Value); break;}
                            case @"timeRead":
                                {mailInfo.m_iTimeRead = Convert.ToInt32(r.Value); break;}
                            case @"isattachmentgot":
                                {mailInfo.m_bIsAttachmentGot = Convert.ToBoolean(r.Value); break;}
                            case @"attachmenttype":
                                {mailInfo.m_iAttachmentType = Convert.ToInt32(r.Value); break;}
                            case @"attachmentid":
                                {mailInfo.m_iAttachmentID = Convert.ToInt32(r.Value); break;}
                            case @"attachment":
                                {mailInfo.m_iAttachmentAmount = Convert.ToInt32(r.Value); break;}
                            default:break;
                        }
                    }

                    // Checked after all keys are read, so the system sender's display name
                    // replaces whatever "sender" held, regardless of key order.
                    if(mailInfo.m_iSenderID == -1) // -1 mean fromSystem
                    {
                        mailInfo.m_strSenderName = CDaemon<CommonData>.Instance.UIContent(25012);
                    }

                    mailListController.AddMailInfo(mailInfo);
                    m_CurMailList.Add(mailInfo);
                }

                // The row callbacks are wired after the rows are added. The controller is stored
                // last, and the delete and detail callbacks use it.
                mailListController.onUIEnd = OnMailListClose;
                mailListController.onDeleteMail = OnDeleteMail;
                mailListController.onGetDetailMail = OnGetDetailMail;
                mailListController.ApplyMailInfoListToUI();
                mailListController.SetMailAmountInfo(m_CurMailList.Count, 50);

                m_UIMailListController = mailListController;
            });
    }

    /// <summary>
    /// Refreshes the badges so the mail badge reflects mail read or deleted while the list was
    /// open.
    /// </summary>
    void OnMailListClose()
    {
        UpdateTips();
    }

    /// <summary>
    /// Deletes a mail from a list row. It sends the same request and does the same rebuild on
    /// result 0 as _DeleteMailAndRefreshMailList, but doesn't re-enable the view, since only the
    /// detail path disables it.
    /// </summary>
    void OnDeleteMail(UIMailSlotController sender)
    {
        //Search mail index
        int mailIndex = -1;
        for (int i = 0; i < m_CurMailList.Count; ++i)
            if (sender.m_iMailID == m_CurMailList[i].m_iIndex)
            {
                mailIndex = i; break;
            }
        if (mailIndex < 0)
            return;

        //Request to delete such mail index from server
        Dictionary<string, object> jdMailDeleteRequest = new Dictionary<string, object>();
        jdMailDeleteRequest.Add(@"index", sender.m_iMailID);
        CWebService.RequestWithConnectUI(@"mail/delete", Json.Serialize(jdMailDeleteRequest), true, true,
        delegate(CWebServiceResult result)
        {
            int code = result.jsonValue.Get<int>(@"result");
            if (0 == code)
            {
                //Do the above job when get response from server
                m_CurMailList.RemoveAt(mailIndex);
                m_UIMailListController.ClearMailInfo();
                for (int i = 0; i < m_CurMailList.Count; ++i)
                    m_UIMailListController.AddMailInfo(m_CurMailList[i]);
                m_UIMailListController.ApplyMailInfoListToUI();
                for (int i = 0; i < m_UIMailListController.m_MailList.transform.childCount; ++i)
                    m_UIMailListController.m_MailList.transform.GetChild(i).gameObject.SetActive(true);
                m_UIMailListController.SetMailAmountInfo(m_CurMailList.Count, 50);
            }
        });
    }
    /// <summary>
    /// Opens the detail view for a row immediately. If the mail is unread or its attachment hasn't
    /// been taken, it also sends a read-and-claim request, whose reply updates curInfo and the
    /// player. The detail view is filled from curInfo before that reply arrives.
    /// </summary>
    void OnGetDetailMail(UIMailSlotController sender)
    {
        //Search mail index
        int mailIndex = -1;
        for (int i = 0; i < m_CurMailList.Count; ++i)
            if (sender.m_iMailID == m_CurMailList[i].m_iIndex)
            {
                mailIndex = i; break;
            }
        if (mailIndex < 0)
            return;

        UIMailListController.MailInfo curInfo = m_CurMailList[mailIndex];

        // An unread mail (read time 0) or an untaken attachment triggers the request; only a read
        // mail whose attachment flag is set skips it.
        if (curInfo.m_iTimeRead == 0 || !curInfo.m_bIsAttachmentGot)
        {
            //Request to read such mail index from server
            Dictionary<string, object> jdMailReadRequest = new Dictionary<string, object>();
            jdMailReadRequest.Add(@"index", curInfo.m_iIndex);
            CWebService.RequestWithConnectUI(@"mail/readattach", Json.Serialize(jdMailReadRequest), false, true,
            delegate(CWebServiceResult result)
            {
                int code = result.jsonValue.Get<int>(@"result");

                curInfo.m_iTimeRead = result.jsonValue.Get<int>(@"time");
                // The read time comes from the reply's "time" field whatever the result; the
                // attachment counts as taken only on result 0.
                curInfo.m_bIsAttachmentGot = (code == 0);

                CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
                if (0 == code && player)
                {
                    // Applies the claimed attachment by type. Type 1 reloads the card album, 2 to
                    // 5 add the amount to friend points, silver, gold or activity points and
                    // refresh the HUD, and 6 reloads the item bag; any other type changes nothing.
                    // Example: type 3 with amount 500 adds 500 to Silver.
                    if (curInfo.m_iAttachmentType == 1)
                        player.LoadCardAlbum(null);
                    else if (curInfo.m_iAttachmentType == 2)
                    {
                        player.FriendPoint += curInfo.m_iAttachmentAmount;
                        player.UpdateHUD();
                    }
                    else if (curInfo.m_iAttachmentType == 3)
                    {
                        player.Silver += curInfo.m_iAttachmentAmount;
                        player.UpdateHUD();
                    }
                    else if (curInfo.m_iAttachmentType == 4)
                    {
                        player.Gold += curInfo.m_iAttachmentAmount;
                        player.UpdateHUD();
                    }
                    else if (curInfo.m_iAttachmentType == 5)
                    {
                        player.ActivityPoint += curInfo.m_iAttachmentAmount;
                        player.UpdateHUD();
                    }
                    else if (curInfo.m_iAttachmentType == 6)
                        player.LoadItemBag(null);
                }

                // Runs whatever the result code.
                m_UIMailListController.RefreshUnreadFlag();
            });
        }

        // The list view stays disabled while the detail view is open; OnDetailMailBeforeEnd either
        // re-enables it or deletes the mail.
        if (m_UIMailListController != null)
        {
            m_UIMailListController.EnableUI(false);
        }

        GameObject goUIDetailMail = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMail/UIMailDetail");
        if (goUIDetailMail == null)
            return;

        // The detail view is added as a child of the dialog root directly rather than through
        // OpenWindow.
        GameObject goDetailMail = NGUITools.AddChild(m_tfUIDialog.gameObject, goUIDetailMail);

        if (goDetailMail)
        {
            UIMailDetailController detailMailController = goDetailMail.GetComponent<UIMailDetailController>();
            detailMailController.onUIBeforeEnd = OnDetailMailBeforeEnd;
            detailMailController.m_iMailID = curInfo.m_iIndex;
            detailMailController.m_iAttachmentType = curInfo.m_iAttachmentType;
            detailMailController.m_iAttachmentID = curInfo.m_iAttachmentID;
            detailMailController.m_iAttachmentAmount = curInfo.m_iAttachmentAmount;
            // A mail with attachment type 0 is always passed as having no attachment taken.
            detailMailController.m_bIsAttachmentGot = (curInfo.m_iAttachmentType == 0) ? false : curInfo.m_bIsAttachmentGot;            
            detailMailController.SetDownloadIcon(curInfo.m_strIconID);
            detailMailController.SetSenderName(curInfo.m_strSenderName);
            detailMailController.SetMailTitle(curInfo.m_strTitle);
            detailMailController.SetMailContent(curInfo.m_strContext);
        }
    }

    /// <summary>
    /// Runs before the detail view closes. If the user chose delete, the mail is deleted, and the
    /// list is rebuilt and re-enabled once the server confirms; otherwise the list is re-enabled
    /// now.
    /// </summary>
    void OnDetailMailBeforeEnd(UIMailDetailController sender)
    {
        if (sender.m_bIsUserDeleteMail)
        {
            _DeleteMailAndRefreshMailList(sender.m_iMailID);
        }
        else
        {
            m_UIMailListController.EnableUI(true);
        }
    }

    /// <summary>
    /// Re-enables the list view, the same as the non-delete branch above.
    /// </summary>
    void OnDetailMailEnd()
    {
        m_UIMailListController.EnableUI(true);
    }

    /// <summary>
    /// The window offset is 28 on the web player and in the editor, and 67 elsewhere.
    /// </summary>
    void OnSetting()
    {
        Vector2 offsetVector2;
        if (Application.isWebPlayer || Application.isEditor)
            offsetVector2 = new Vector2(0, 28);
        else
            offsetVector2 = new Vector2(0, 67);

        GameObject goUIDialog = CDaemon<CUITool>.Instance.OpenWindow(
            "ScenePageData/UIOptionSetting/UIOptionSetting"
            , m_tfUIDialog.gameObject
            , CUITool.WindowType.WT_WINODW
            , offsetVector2
            , Vector3.one);

        if (goUIDialog == null)
            return;
    }

    /// <summary>
    /// A true result from CheckPlayerState stops the mission window from opening.
    /// </summary>
    void OnMission()
    {
        if (CDaemon<GameApp>.Instance.CheckPlayerState(m_tfUIDialog, true, true))
        {
            return;
        }

        GameObject goUIDialog = CDaemon<CUITool>.Instance.OpenWindow(
            "ScenePageData/UIMission/MissionMainUI"
            , m_tfUIDialog.gameObject
            , CUITool.WindowType.WT_WINODW
            , Vector2.zero
            , Vector3.one);

        if (goUIDialog == null)
            return;
    }

    /// <summary>
    /// Guided-click undo for the garage: the button is pushed to z 150 rather than reset, then the
    /// arrow and modal collider are removed before the scene loads.
    /// </summary>
    void OnGarage()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
        {
            m_goGarage.transform.localPosition = new Vector3(m_goGarage.transform.localPosition.x, m_goGarage.transform.localPosition.y, 150);//最高樓層
            Destroy(m_goArrowSFX);
            m_goArrowSFX = null;
            DestroyModalCollider();
        }

        CDaemon<CommonData>.Instance.LoadScene("robot_room");
    }

    /// <summary>
    /// Uses the same player-state check as missions; when it passes, stage info is cleared before
    /// the world map scene loads.
    /// </summary>
    void OnWorldMap()
    {
        if (CDaemon<GameApp>.Instance.CheckPlayerState(m_tfUIDialog, true, true))
        {
            return;
        }

        if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
        {
            m_goWorldMap.transform.localPosition = new Vector3(m_goWorldMap.transform.localPosition.x, m_goWorldMap.transform.localPosition.y, 150);//最高樓層
            Destroy(m_goArrowSFX);
            m_goArrowSFX = null;
            DestroyModalCollider();
        }

        CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (mainPlayer != null)
        {
            mainPlayer.ClearStageInfo();
        }

        CDaemon<CommonData>.Instance.LoadScene("WorldMap");
    }
    /// <summary>
    /// The player-state check here passes false as its third argument, unlike mission and world
    /// map.
    /// </summary>
    void OnGacha()
    {
        if (CDaemon<GameApp>.Instance.CheckPlayerState(m_tfUIDialog, true, false))
        {
            return;
        }

        if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
        {
            m_goGacha.transform.localPosition = new Vector3(m_goGacha.transform.localPosition.x, m_goGacha.transform.localPosition.y, 150);//最高樓層
            Destroy(m_goArrowSFX);
            m_goArrowSFX = null;
            DestroyModalCollider();
        }

        CDaemon<CommonData>.Instance.LoadScene("Gacha");
    }

    /// <summary>
    /// 更新使用者主要資料HUD
    /// </summary>
    public void UpdateMainPlayerHUD()
    {
        // OnPlayerUpdate receives the result, fills the HUD and completes the player half of the
        // loading gate.
        CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
        player.UpdateData(OnPlayerUpdate);
    }

    /// <summary>
    /// Both stretch callbacks do the same thing: during a guided click, the stretch control's
    /// collider goes back to z -0.75 and the arrow and modal collider are removed, so either
    /// opening or closing the toolbar counts as the click.
    /// </summary>
    void OnStretchOpen()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
        {
            BoxCollider boxCollider = m_goStretchControl.GetComponent<BoxCollider>();
            boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y, -0.75f);
            Destroy(m_goArrowSFX);
            m_goArrowSFX = null;
            DestroyModalCollider();
        }
    }

    void OnStretchClose()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
        {
            BoxCollider boxCollider = m_goStretchControl.GetComponent<BoxCollider>();
            boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y, -0.75f);
            Destroy(m_goArrowSFX);
            m_goArrowSFX = null;
            DestroyModalCollider();
        }
    }

    /// <summary>
    /// The cast throws InvalidCastException if the update passes a player that isn't a CMainPlayer.
    /// </summary>
    void OnPlayerUpdate(CPlayer player)
    {
        CMainPlayer mainPlayer = (CMainPlayer)player;
        m_uiMainPlayerHUD.Sex = mainPlayer.Sex;
        m_uiMainPlayerHUD.Name = mainPlayer.Name;
        m_uiMainPlayerHUD.Lv = mainPlayer.LV;
        m_uiMainPlayerHUD.MaxExp = mainPlayer.MaxExp;
        m_uiMainPlayerHUD.Exp = mainPlayer.Exp;
        m_uiMainPlayerHUD.MaxStamina = mainPlayer.MaxStamina;
        m_uiMainPlayerHUD.Stamina = mainPlayer.Stamina;
        m_uiMainPlayerHUD.SilverCoin = mainPlayer.Silver;
        m_uiMainPlayerHUD.GoldCoin = mainPlayer.Gold;
        m_uiMainPlayerHUD.FriendPoint = mainPlayer.FriendPoint;

        // Set only after the HUD is filled, so CheckLoadingFinished runs with the data already
        // shown.
        m_bUpdatePlayerFinished = true;
        CheckLoadingFinished();
    }

    /// <summary>
    /// The message box is parented to this object rather than the dialog root.
    /// </summary>
    void ShowMessageBox(string message, int buttonKind)
    {
        GameObject goMessageBox = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICommon/UIMessageBox",
                                                    gameObject,
                                                    CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
        if (goMessageBox == null)
            return;

        CUIMessageBox uiMessageBox = goMessageBox.GetComponent<CUIMessageBox>();
        if (uiMessageBox != null)
        {
            uiMessageBox.Init(gameObject, goMessageBox, buttonKind);
            uiMessageBox.Message = message;
        }
    }

    #region ModalCollider methods

    /// <summary>
    /// Adds a single full-screen 1366x768 collider on this object at z -10. Guided components are
    /// placed in front of it, so only they get clicks. A second call while one exists does nothing.
    /// </summary>
    void CreateModalCollider()
    {
        if (m_modalCollider == null)
        {
            m_modalCollider = gameObject.AddComponent<BoxCollider>();
            m_modalCollider.size = new Vector3(1366, 768, 0);
            m_modalCollider.center = new Vector3(0, 0, ModalColliderZOrder);
        }
    }

    void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            // DestroyImmediate removes the collider at once instead of at frame end. The field is
            // cleared so the next CreateModalCollider makes a fresh one.
            DestroyImmediate(m_modalCollider);
            m_modalCollider = null;
        }
    }

    /// <summary>
    /// Full-screen collider on the parent at z -20, behind the modal collider. It blocks input
    /// during a guide until ForceClick or an AVG hook removes it; a second call while one exists
    /// does nothing.
    /// </summary>
    void CreateScreenCollider()
    {
        if (m_screenCollider == null)
        {
            m_screenCollider = gameObject.transform.parent.gameObject.AddComponent<BoxCollider>();
            m_screenCollider.size = new Vector3(1366, 768, 0);
            m_screenCollider.center = new Vector3(0, 0, ModalColliderZOrder - 10);
        }
    }

    void DestroyScreenCollider()
    {
        if (m_screenCollider != null)
        {
            DestroyImmediate(m_screenCollider);
            m_screenCollider = null;
        }
    }

    #endregion

    /// <summary>
    /// Clears the singleton and cached references, then unregisters from the guide. The guide call
    /// is skipped while the app is quitting, and any exception from it is swallowed so the rest of
    /// OnDestroy has already run and nothing propagates.
    /// </summary>
    void OnDestroy()
    {
        m_Inst = null;
        m_uiMainPlayerHUD = null;
        m_modalCollider = null;
        m_tfUIDialog = null;
        m_uiLoading = null;
        m_goShoppingMall = null;
        m_goReward = null;
        m_goFacebook = null;
        m_goGeneralToolbar = null;        
        m_goBackpack = null;
        m_goGroup = null;
        m_goCommunity = null;
        m_goMail = null;
        m_goSetting = null;
        m_btnBackpack = null;
        m_btnGroup = null;
        m_btnCommunity = null;
        m_btnMail = null;
        m_btnSetting = null;        
        m_goGarage = null;
        m_goMission = null;
        m_goWorldMap = null;
        m_goActivity = null;
        m_goGacha = null;
        m_lblGarage = null;
        m_lblMission = null;
        m_lblWorldMap = null;
        m_lblActivity = null;
        m_lblGacha = null;
        m_generalToolbar = null;
        m_goArrowSFX = null;
        m_imgTipTexture[0] = null;
        m_imgTipTexture[1] = null;

        MRelease.ClearAllObjectPoint(this);

        try
        {
            if (!CDaemon<GameApp>.isQuitting && CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
            }
        }
        catch
        {
        }
    }

    #region Release methods
    /// <summary>
    /// Removes the grandparent collider Start added for the guide; does nothing if it is already
    /// gone.
    /// </summary>
    public void EndNewGuide()
    {
        if (m_bcUIRoot != null)
        {
            DestroyImmediate(m_bcUIRoot);
            m_bcUIRoot = null;
        }

    }
    #endregion
}
