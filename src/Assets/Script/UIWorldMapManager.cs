/*
 * Drives the world-map screen. Awake indexes each UIWorldMap under Groups by its WorldID. Start
 * queues the map's assets, builds the scene when they finish, and after the level record loads
 * chooses between the stage result, a guide step or the plain map. Selection is stored on the main
 * player, so the setters here write through to it and refresh the description. Rotating the earth
 * hides every group, and when the DragRotation finishes, ShowGroup shows the reached group and
 * re-selects a world. As an INewGuideListener it lets the guide pin an arrow and a modal collider
 * over named controls, and clicks on the map or Go button remove them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWorldMapManager : MonoBehaviour, INewGuideListener
{
    /// <summary>
    /// Z centre of the guide's modal collider; ForceClick moves each highlighted control to
    /// ModalColliderZOrder - 1, that is -11.
    /// </summary>
    private const float ModalColliderZOrder = -10.0f;
    /// <summary>
    /// WorldID to index into Groups, filled once in Awake; Show uses it to find the group holding a
    /// world.
    /// </summary>
    private readonly Dictionary<int, int> m_mapWorldToGroup = new Dictionary<int, int>();
    /// <summary>
    /// WorldID to its UIWorldMap; OnDestroy nulls the values but keeps the keys.
    /// </summary>
    private readonly Dictionary<int, UIWorldMap> m_mapWorldMaps = new Dictionary<int, UIWorldMap>();

    [SerializeField]
    UILabel BackText;

    [SerializeField]
    UILabel GoText;

    [SerializeField]
    UILabel DescriptionText;

    [SerializeField]
    DragRotation Drag;

    [SerializeField]
    UIStageManager StageManager;

    [SerializeField]
    UILoading uiLoading;

    [SerializeField]
    GameObject connector;

    [SerializeField]
    GameObject[] RotateButtons;

    [SerializeField]
    GameObject[] relativeObjects;

    [SerializeField]
    GameObject[] Groups;

    [SerializeField]
    BoxCollider modalCollider;

    [SerializeField]
    BoxCollider screenCollider;

    [SerializeField]
    GameObject arrowSFX;

    /// <summary>
    /// Returns null once the GameApp daemon is quitting, so code that may run during teardown tests
    /// it first.
    /// </summary>
    internal CMainPlayer mainPlayer
    {
        get { return CDaemon<GameApp>.isQuitting ? null : CDaemon<GameApp>.Instance.GetMainPlayer(); }
    }

    internal CNewGuide newGuide
    {
        get { return CDaemon<GameApp>.isQuitting ? null : CDaemon<GameApp>.Instance.GetNewGuide(); }
    }

    /// <summary>
    /// Backed by the main player, not by this object; setting it also ticks the matching UIWorldMap
    /// and rewrites the description, and reading without a player gives 0.
    /// </summary>
    public int selectedWorldID
    {
        set
        {
            if (mainPlayer) mainPlayer.currentWorldID = value;
            if (m_mapWorldMaps.ContainsKey(value)) m_mapWorldMaps[value].isChecked = true;

            _UpdateTexts();
        }
        get { return mainPlayer ? mainPlayer.currentWorldID : 0; }
    }

    /// <summary>
    /// Also backed by the main player; without one, writes are dropped and reads give 0.
    /// </summary>
    public int selectedStageID
    {
        set { if (mainPlayer) mainPlayer.currentStageID = value; }
        get { return mainPlayer ? mainPlayer.currentStageID : 0; }
    }

    /// <summary>
    /// Runs before Start, so the world-to-group maps exist before any Show call, and the stage
    /// panel starts hidden.
    /// </summary>
    void Awake()
    {
        StageManager.Hide();

        _InitialRotateButtons();
        _InitialWorldToGroup();
    }

    void Start()
    {
        // While the new-player guide exists, two 1366x768 colliders cover the screen: one on the
        // parent at z -20 and one on the grandparent at z -4.
        if (newGuide)
        {
            CreateScreenCollider();
            var modalScreen = gameObject.transform.parent.parent.gameObject;
            var modalScreenCollider = modalScreen.AddComponent<BoxCollider>();
            modalScreenCollider.size = new Vector3(1366, 768, 0);
            modalScreenCollider.center = new Vector3(0, 0, -4);
        }

        BackText.text = CDaemon<CommonData>.Instance.UIContent(1012);
        GoText.text = CDaemon<CommonData>.Instance.UIContent(1007);

        // The loading screen is kept open here and closed by hand once the map has decided what to
        // show.
        uiLoading = FindObjectOfType(typeof(UILoading)) as UILoading;
        if (uiLoading) uiLoading.AutoClose = false;
        // Adds this scene's BGM, the map scene and the earth prefab to the map's asset list;
        // _InitialScene later loads the last two by the same paths.
        var assets = CDaemon<CommonData>.Instance.GetAssetList("WorldMap");
        assets.Add("Sound/bgm/" + CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName));
        assets.Add("Scene/WorldMapScene");
        assets.Add("Scene/Earth");

        // Adds the assets of the first card pair's pilot; any failure (no player, no pair, unknown
        // card) is swallowed, so loading still goes ahead without them.
        try
        {
            var pilot = mainPlayer.m_CardAlbum[mainPlayer.m_CardPairGroup[0].pilotCard];
            CDaemon<CommonData>.Instance.GetCharacterAssetList(pilot.infoID, ref assets, EPoseType.eStage);
        }
        catch { }

        Assets.InceptTasks(assets, new Assets.Listener
                {
                    onProgress = progress =>
                    {
                        if (uiLoading) uiLoading.LoadingProgress(progress);
                        // Progress means loading is running, so a connector left by an earlier
                        // onError is removed.
                        ShowConnector(false);
                    },

                    onFinish = () =>
                    {
                        ShowConnector(false);
                        _InitialScene();
                        CDaemon<GameSoundManager>.Instance.PlayBGM(CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName));

                        // Captured before the level record is reloaded; true means the current
                        // stage was not cleared at this point, and ShowStageOrAVG then advances
                        // the selection after a win.
                        var getNextStage = !mainPlayer.IsWorldOrStageClear(selectedStageID);

                        mainPlayer.LoadLevelRecord((a) =>
                        {
                            if (newGuide) newGuide.AddListener(this); // 防止重登入時會有 Null Reference 問題

                            // A non-zero clearStageID means the player has just come back from a
                            // stage; ShowStageOrAVG handles the result and resets the ID to 0.
                            if (mainPlayer.clearStageID > 0)
                            {
                                ShowStageOrAVG(getNextStage);
                            }else if (newGuide && newGuide.GuideID == 4 && newGuide.Step == 2 )
                            {
                                Hide();
                            newGuide.SendMessage("OnEvent", NewGuideMessage.NGM_TO_WORLDMAP, SendMessageOptions.DontRequireReceiver);
                                if (uiLoading) uiLoading.Close();                            
                            }
                            else
                            {
                                // Otherwise the map opens at the stored world.
                                Show();
                                if (uiLoading) uiLoading.Close();
                            }
                        });

                    },

                    onError = error => { ShowConnector(true); },
                });
    }

    /// <summary>
    /// Unregisters from the guide, destroys the scene objects this screen owns and nulls the array
    /// slots and map values, so these fields stop referencing them.
    /// </summary>
    void OnDestroy()
    {
        if (newGuide) newGuide.RemoveListener(this);

        for (var i = 0; i < RotateButtons.Length; i++)
        {
            Destroy(RotateButtons[i]);
            RotateButtons[i] = null;
        }

        for (var i = 0; i < relativeObjects.Length; i++)
        {
            Destroy(relativeObjects[i]);
            relativeObjects[i] = null;
        }

        for (var i = 0; i < Groups.Length; i++)
        {
            Destroy(Groups[i]);
            Groups[i] = null;
        }

        // The keys are copied first because writing through the indexer while enumerating Keys
        // would invalidate the enumerator.
        foreach (var key in new List<int>(m_mapWorldMaps.Keys))
            m_mapWorldMaps[key] = null;

        CDaemon<CUITool>.Instance.OnRelease("Anchor/UIInGamePurchase");
        ShowConnector(false);

        MRelease.ClearAllObjectPoint(this);
    }

    void OnEnable()
    {
        // relativeObjects follow this component's enabled state.
        foreach (var obj in relativeObjects)
            obj.SetActive(true);
    }

    void OnDisable()
    {
        foreach (var obj in relativeObjects)
            obj.SetActive(false);
    }

    public void Show() { Show(selectedWorldID); }

    /// <summary>
    /// An ID with no group falls back to the default world. If that one has no group either, the
    /// object is only activated and the selection is unchanged.
    /// </summary>
    public void Show(int worldID)
    {
        gameObject.SetActive(true);

        if (!m_mapWorldToGroup.ContainsKey(worldID)) worldID = WorldMapData.GetDefaultWorldID();
        if (m_mapWorldToGroup.ContainsKey(worldID))
        {
            ShowGroup(m_mapWorldToGroup[worldID]);
            selectedWorldID = worldID;
        }

        // Dragging is allowed only while the map is active.
        if (Drag) Drag.isDraggable = gameObject.activeSelf;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        if (Drag) Drag.isDraggable = false;
    }

    public void ShowConnector(bool show)
    {
        // Creates the connector only when asked to show and none exists; destroys it only when
        // asked to hide and one exists.
        if (show && !connector)
            connector = CDaemon<GameApp>.Instance.UIConnect();
        else if (!show && connector)
            Destroy(connector);
    }

    /// <summary>
    /// step indexes Groups and is also the DragRotation step, which is why this method can serve
    /// directly as onRotateFinish. The group is activated only if the map itself is active.
    /// </summary>
    public void ShowGroup(int step)
    {
        HideGroups();
        Groups[step].SetActive(gameObject.activeSelf);

        foreach (var world in m_mapWorldMaps.Values)
        {
            var lastWorldID = WorldMapData.GetPreviousWorldID(world.WorldID);
            // A world whose previous world ID is 0 or less is never locked here.
            if (lastWorldID > 0 && !mainPlayer.IsWorldOrStageClear(lastWorldID))
            {
                world.isEnabled = false;
            }
        }

        // Keeps the selected world if it is enabled in this group, otherwise the first enabled
        // one. Example: enabled children 101 and 102 with 102 selected, so 101 is taken first and
        // then replaced by 102.
        UIWorldMap defaultWorldID = null;
        foreach (var world in Groups[step].GetComponentsInChildren<UIWorldMap>())
        {
            if (!world.isEnabled) continue;
            if (world.WorldID == selectedWorldID || defaultWorldID == null)
                defaultWorldID = world;
        }

        if (Drag)
        {
            Drag.SetStep(step, true);
            Drag.isDraggable = gameObject.activeSelf;
        }

        // If no world in the group is enabled, the selection is kept and the description shows a
        // fixed UI string.
        if (defaultWorldID)
            selectedWorldID = defaultWorldID.WorldID;
        else
            DescriptionText.text = CDaemon<CommonData>.Instance.UIContent(2021);
    }

    public void HideGroups()
    {
        foreach (var group in Groups)
            if (group)
                group.SetActive(false);
    }

    public void ShowStage()
    {
        // While a guide arrow is present, the guided GoButton is put back at z 0, and the arrow
        // and modal collider are removed. Dragging is restored before the stage panel opens.
        if(newGuide && arrowSFX)
        {
            var pos = transform.parent.parent.Find("AnchorBottomRight/GoButton");
            var posScene = pos.localPosition;
            posScene.z = 0;
            pos.localPosition = posScene;
            Destroy(arrowSFX);
            arrowSFX = null;
            DestroyModalCollider();

            if (Drag)
            {
                Drag.isDraggable = gameObject.activeSelf;
            }
        }

        var isOpen = CDaemon<CUITool>.Instance.OpenWindow("Anchor/UIStagePanel");
        // If the window cannot be opened, StageManager is not shown.
        if (!isOpen)
            return;

        StageManager.Show(selectedWorldID);
    }

    /// <summary>
    /// Uses mainPlayer.clearStageID to choose between a guide step, the stage's end-event AVG and
    /// the stage panel, then clears the ID. An exception is logged, and clearStageID then stays
    /// set.
    /// </summary>
    public void ShowStageOrAVG(bool showNextStage)
    {
        try
        {
            var endEvent = StageData.GetEndEvent(mainPlayer.clearStageID);
            if (newGuide && mainPlayer.clearStageID == 1010103)   //如果是新手，且打贏了1-3，顯示關卡勝利訊息、戰鬥力提升，才能秀旁白
            {
                Hide();
                newGuide.SendMessage("OnEvent", NewGuideMessage.NGM_LEVEL_1_3_OK, SendMessageOptions.DontRequireReceiver);
                uiLoading.Close();
            }
            else if (mainPlayer.m_eFightingResult == EFightingResult.eWin)
            {
                if (showNextStage)
                {
                    // After a win on a stage that was not cleared before, the selection advances:
                    // to the next world if it was the world's last stage, otherwise to the next
                    // stage. A negative last-stage ID leaves it alone.
                    var lastStageID = WorldMapData.GetLastStageID(selectedWorldID);
                    if (lastStageID >= 0)
                    {
                        if (lastStageID == selectedStageID)
                            selectedWorldID = WorldMapData.GetNextWorldID(selectedWorldID, selectedWorldID);
                        else
                            selectedStageID = StageData.GetNextStageID(selectedStageID, selectedStageID);
                    }
                }

                if (endEvent > 0)
                {
                    Hide();
                    if (newGuide) DestroyScreenCollider();
                    // The AVG is placed under the parent at z -4, and ShowStage runs from its end
                    // callback.
                    UIAVGDialoggerControl.ShowAVG(transform.parent.gameObject, endEvent, (UIAVGDialoggerControl sender, object parameter) => { ShowStage(); }).transform.localPosition = new Vector3(0f, 0f, -4f);
                    uiLoading.Close();
                }
                else
                {
                    ShowStage();
                }
            }
            else
            {
                ShowStage();
            }

            // Reset so that a later Start does not show this result again.
            mainPlayer.clearStageID = 0;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Loads from the assets fetched in Start. The earth's DragRotation replaces the serialized
    /// Drag, or sets it to null if the earth has none, and dragging stays off until a Show.
    /// </summary>
    void _InitialScene()
    {
        var world = Assets.Load("Scene/WorldMapScene");
        if (world) Instantiate(world);

        var earth = Assets.Load("Scene/Earth");
        if (earth)
        {
            var earthObj = Instantiate(earth) as GameObject;
            // This is an assignment inside the condition, so Drag is overwritten in either case.
            if (Drag = earthObj ? earthObj.GetComponent<DragRotation>() : null)
            {
                Drag.onRotateStart = _RotationStart;
                Drag.onRotateFinish = ShowGroup;
                Drag.isDraggable = false;
            }
        }
    }

    void _InitialRotateButtons()
    {
        // hover 做成客制方便客戶端調整
        foreach (var button in RotateButtons)
        {
            // Hovering any button makes every button's sprite transparent and sets its alpha tween
            // to !isOver. The hovered one is then drawn solid white with its tween stopped.
            var listener = UIEventListener.Get(button);
            var tween = button.GetComponentInChildren<TweenAlpha>();
            var sprite = button.GetComponentInChildren<UISprite>();

            listener.onHover = (sender, isOver) =>
            {
                var disappear = new Color(1, 1, 1, 0);
                foreach (var obj in RotateButtons)
                {
                    try { obj.GetComponentInChildren<TweenAlpha>().enabled = !isOver; }
                    catch { }

                    try { obj.GetComponentInChildren<UISprite>().color = disappear; }
                    catch { }
                }

                if (isOver)
                {
                    if (sprite) sprite.color = Color.white;
                    if (tween) tween.enabled = false;
                }
            };

            listener.onClick = sender =>
            {
                _RotationStart(0);
                // A tiny rotation whose sign follows the sprite's x scale, so a mirrored button
                // turns the other way; for example, scale -1 gives +1e-6.
                if (sprite && Drag) Drag.Rotate(-1e-6f * sprite.transform.localScale.x);
            };
        }
    }

    void _InitialWorldToGroup()
    {
        // A duplicate WorldID throws on the first Add and is logged, so the first group holding an
        // ID wins. Because the try wraps each world, the remaining worlds still register.
        for (var i = 0; i < Groups.Length; i++)
        {
            foreach (var world in Groups[i].GetComponentsInChildren<UIWorldMap>())
            try
            {
                m_mapWorldToGroup.Add(world.WorldID, i);
                m_mapWorldMaps.Add(world.WorldID, world);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // All groups start hidden until Show picks one.
        HideGroups();
    }

    void _UpdateTexts()
    {
        // Activity worlds get an empty description; IDs that do not exist keep the current text.
        if (WorldMapData.IsWorldExist(selectedWorldID))
        {
            DescriptionText.text = WorldMapData.IsActivity(selectedWorldID) ? string.Empty : WorldMapData.GetDetail(selectedWorldID, string.Empty);
        }
    }

    /// <summary>
    /// Clicking a new world only selects it; clicking the world already selected opens its stage
    /// panel. During the guide the click also removes the arrow and the modal collider, and for
    /// world 101 it puts Group0/Button1 back at z 0.
    /// </summary>
    public void OnWorldMapClicked(int worldID)
    {
        if( newGuide && arrowSFX)
        {
            if (worldID == 101)
            {
                var Button1 = transform.Find("Group0/Button1");
                var posScene = Button1.localPosition;
                posScene.z = 0;
                Button1.localPosition = posScene;
            }
            Destroy(arrowSFX);
            arrowSFX = null;
            DestroyModalCollider();

            if (Drag)
            {
                Drag.isDraggable = gameObject.activeSelf;
            }
        }

        if (selectedWorldID == worldID)
        {
            if (WorldMapData.IsWorldExist(worldID))
                ShowStage();
        }
        else
        {
            selectedWorldID = worldID;
        }
    }

    void _RotationStart(int step)
    {
        HideGroups();
    }

    private void OnBackClick()
    {
        CDaemon<CommonData>.Instance.LoadScene("MainMenu");
    }

    private void OnGoClick()
    {
        CDaemon<CommonData>.Instance.LoadScene("robot_room");
    }

    private void OnPurchaseButtonClick()
    {
        var isOpen = CDaemon<CUITool>.Instance.OpenWindow("Anchor/UIInGamePurchase");
        if (!isOpen)
            return;

        // Dragging is locked while the window opens; the callback sets the close handler and
        // restores dragging to match the map's active state.
        Drag.isDraggable = false;
        CDaemon<GameApp>.Instance._OpenInGamePurchase(transform, (UIInGamePurchaseControl obj) =>
        {
            obj.OnUIControlClose = PurchaseClose;
            Drag.isDraggable = gameObject.activeSelf;
        });
    }

    private void PurchaseClose(UIInGamePurchaseControl sender, object parameter)
    {
        CDaemon<CUITool>.Instance.OnRelease("Anchor/UIInGamePurchase");
    }

    public string GetInterfaceName()
    {
        return "UIWorldMapManager";
    }

    public GameObject GetGameObject()
    {
        // Returns the parent, not this object.
        return gameObject.transform.parent.gameObject;
    }

    public void BeforePlayAVG()
    {
        //嘗試解決：新手引導回報時，引導相關元件已被料理掉了
        DestroyScreenCollider();
    }

    /// <summary>
    /// Once the guide's AVG has finished, this opens the stage panel and drops the screen collider.
    /// </summary>
    public void AfterPlayAVG()
    {
        var player = CDaemon<GameApp>.Instance.GetMainPlayer();
        ShowStage();
        DestroyScreenCollider();
    }

    public void EnableUI(int iUIID)
    {
    }



    /// <summary>
    /// Focuses the guide on the named controls: it locks dragging, adds the modal collider and
    /// moves each control it finds to z -11. The arrow goes under the first name. Handlers go on
    /// each UIWorldMap up to the first control with an OnClick UIButtonMessage, which gets them
    /// too.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        // An empty list leaves everything unchanged.
        if (lstUIComponentName.Count == 0)
            return;

        GameObject obj = null;

        if (Drag != null)
        {
            Drag.isDraggable = false;
        }

        CreateModalCollider(gameObject);

        for ( int  i = 0; i < lstUIComponentName.Count; i ++)
        {
            var find = gameObject.transform.parent.parent.Find(lstUIComponentName[i]);
            if (find != null)
            {
                obj = find.gameObject;
                obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, UIWorldMapManager.ModalColliderZOrder - 1);
            }
        }

        var first = gameObject.transform.parent.parent.Find(lstUIComponentName[0]);
        // If the first name is not found, the collider and z changes stay, but no arrow or
        // handlers are set.
        if( first == null )
        {
            return;
        }
        obj = first.gameObject;

        var arrow = Assets.Load<GameObject>("SFX/arrow_UI");
        if (arrow)
        {
            arrowSFX = Instantiate(arrow) as GameObject;
            if (arrowSFX)
            {
                arrowSFX.transform.parent = obj.transform;
                arrowSFX.transform.localPosition = arrowPosition;
                arrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                arrowSFX.transform.localScale = arrowSize;
            }
        }

        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            var find = gameObject.transform.parent.parent.Find(lstUIComponentName[i]);
            if (find != null)
            {
                obj = find.gameObject;

                bool bIsButton = false;
                var buttonMeg = obj.GetComponents<UIButtonMessage>();
                foreach (var bm in buttonMeg)
                {
                    if (bm.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        bm.triggerClickHandler = triggerHandler;
                        bm.hookClickHandler = hookHandler;
                        bIsButton = true;
                        break;
                    }
                }

                if (bIsButton == true)
                    break;

                var map = obj.GetComponent<UIWorldMap>();
                if (map != null)
                {
                    map.triggerClickHandler = triggerHandler;
                    map.hookClickHandler = hookHandler;
                }
            }
        }

        // Drops the screen collider, so only the modal one blocks input around the guided
        // controls.
        DestroyScreenCollider();
    }

    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {
    }

    private void CreateModalCollider(GameObject parent)
    {
        // Only one modal collider exists at a time; another call while one exists does nothing.
        if (modalCollider == null)
        {
            modalCollider = parent.AddComponent<BoxCollider>();
            modalCollider.size = new Vector3(1366, 768, 0);
            modalCollider.center = new Vector3(0, 0, ModalColliderZOrder);
        }
    }

    private void DestroyModalCollider()
    {
        if (modalCollider)
        {
            // DestroyImmediate removes the collider at once instead of at the end of the frame.
            DestroyImmediate(modalCollider);
            modalCollider = null;
        }
    }

    private void CreateScreenCollider()
    {
        // Same size as the modal collider, but placed on the parent at z -20.
        if (screenCollider == null)
        {
            screenCollider = gameObject.transform.parent.gameObject.AddComponent<BoxCollider>();
            screenCollider.size = new Vector3(1366, 768, 0);
            screenCollider.center = new Vector3(0, 0, -20);
        }
    }

    private void DestroyScreenCollider()
    {
        if (screenCollider)
        {
            DestroyImmediate(screenCollider);
            screenCollider = null;
        }
    }
}
