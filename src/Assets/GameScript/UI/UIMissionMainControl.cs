/*
 * Runs the mission window: it waits for mission data to sync, grows the window in with a scale
 * tween, and passes the player's selection from the category list to the context panel. The awake
 * step checks the required references and wires the exit, select and activate handlers. The start
 * step loads the categories, syncs records and starts _PreCreate, which shows a connect indicator
 * only if syncing lasts longer than half a second. _EnableUI moves the overlay in depth to block
 * or unblock input while syncs, reward popups or the close tween run. As a new guide listener it
 * can add a modal collider and an arrow that steer the player to named buttons; selecting,
 * activating or exiting removes both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.MissionDefines;
using System.Linq;

/// <summary>
/// Only one instance is reachable through Instance; it is set in awake and cleared when the control
/// is disposed.
/// </summary>
public class UIMissionMainControl : NGUIVisibleControlExBase, INewGuideListener
{
	// Properties
    // -20 < alpha < 0 will not receive any button callback, z-index -20
    private const int ModalColliderZOrder = -20;

	/// <summary>
	/// Signature of OnUIControlClose, which is raised once during disposal with true as its
	/// parameter.
	/// </summary>
	public delegate void DelegateEvent(UIMissionMainControl sender, object parameter);

	// TriggerSyncing: 等待任务同步; SYNCING_REWARD 于同步后显示任务奖励
	public enum eSyncingMode
	{
		SYNCING_ALL = 1,
		SYNCING_REWARD = 2,
	}
	public DelegateEvent OnUIControlClose = null;

	private static UIMissionMainControl 	m_Inst = null;

	[SerializeField] private UIMissionMainProperty 	m_UIProperty 	= null;
	[SerializeField] private UIAVGDialoggerControl  m_AVGPrefab 	= null;
	[SerializeField] private UIPresent              m_PresentPrefab = null;
	[SerializeField] private GameObject				m_uiConnect 	= null;
	
	private TweenScale 								m_CachedTweenScale	= null;
	private int 									m_iSelectedMissionID	= -1;

	private BoxCollider m_modalCollider = null;
	private GameObject 	m_goArrowSFX 	= null;    

	/// <summary>
	/// Registering with the new guide after start lets the guide call ForceClick on this control;
	/// _OnControlDespose unregisters it.
	/// </summary>
	private void Start()
	{
		_OnControlStart();
        
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
	}
	
	// Useful
	protected override bool _OnControlAwake()
	{
	    base._OnControlAwake();
		
		// Component setup.
		if (m_UIProperty == null)
		{
			m_UIProperty = gameObject.GetComponent<UIMissionMainProperty>();
		}
		
		// Each required reference is checked in turn, and the first one missing destroys the
		// object and returns false, so no handler is wired.
		if (m_UIProperty == null)
		{
			Debug.LogWarning("unassign UIProperty, self destroy");
			GameObject.Destroy(gameObject);
			return false;
		}
		
		if (m_UIProperty.MissionCategory == null)
		{
			Debug.LogWarning("unassign UIProperty.MissionGategory, self destroy");
			GameObject.Destroy(gameObject);
			return false;
		}
		
		if (m_UIProperty.MissionContext == null)
		{
			Debug.LogWarning("unassign UIProperty.MissionContext, self destroy");
			GameObject.Destroy(gameObject);
			return false;
		}
		
		if (m_UIProperty.ExitButton == null)
		{
			Debug.LogWarning("unassign UIProperty.ExitButton, self destroy");
			GameObject.Destroy(gameObject);
			return false;
		}
		
		if (m_UIProperty.UIWindow == null)
		{
			Debug.LogWarning("unassign UIProperty.UIWindow, self destroy");
			GameObject.Destroy(gameObject);
			return false;
		}
		
		if (m_UIProperty.OverLay == null)
		{
			Debug.LogWarning("unassign UIProperty.OverLay, self destroy");
			GameObject.Destroy(gameObject);
			return false;
		}
			
		// Event handler.
		m_UIProperty.MissionCategory.OnMissionSelect 
				= new UIMissionCategoryControl.DelegateEvent(_OnMissionSelect);
		
		// The context panel is cleared before its activate handler is set, so it shows nothing
		// until a mission is loaded.
		m_UIProperty.MissionContext.ClearUP();
		m_UIProperty.MissionContext.OnActiveButtonClick = new UIMissionContextControl.DelegateEvent(_OnActiveButtonClick);
		
		NGUIEventUnit unit = NGUIEventUnit.AccquireComponent(m_UIProperty.ExitButton);
		if (unit != null)
		{
			unit.onClick = new NGUIEventUnit.DelegateEvent(_OnExitButtonClick);
		}
		
		// Singleton.
		m_Inst = this;
		
		// Checking.
		if (CMissionDataStorage.Instance == null || !CMissionDataStorage.Instance.IsInitialized)
		{
			Debug.LogError("CMissionDataStorage is not initialized, self destroy");
			GameObject.Destroy(gameObject);
			return false;
		}
		
		// Setup tween.
		var zeroVector = Vector3.one * 0.00000000000000000001f;
		m_UIProperty.UIWindow.transform.localScale = zeroVector;
		m_CachedTweenScale = m_UIProperty.UIWindow.GetComponent<TweenScale>();
		if (m_CachedTweenScale == null)
		{
			m_CachedTweenScale = m_UIProperty.UIWindow.AddComponent<TweenScale>();
		}
		m_CachedTweenScale.from = zeroVector;
		m_CachedTweenScale.to 	= Vector3.one;
		m_CachedTweenScale.method = UITweener.Method.EaseInOut;
		m_CachedTweenScale.duration = 0.3f;
		m_CachedTweenScale.Reset();
		
		var position = gameObject.transform.localPosition;
		// Puts the whole control at a depth of -5.
		position.z = -5.0f;
		gameObject.transform.localPosition = position;
		
		return m_UIProperty != null;
	}
	
	protected override bool _OnControlStart()
	{
		base._OnControlStart();
		
		_InitializeMissionCategories();
        
        // Scaling the overlay by the screen size in pixels makes it cover the full screen.
        var screenSize = Vector3.one;
        screenSize.x = Screen.width;
        screenSize.y = Screen.height;
        m_UIProperty.OverLay.transform.localScale = screenSize;
		
		// Setup.
		m_CachedTweenScale.enabled = false;
		// Input stays blocked until the open tween finishes and _TweenShow re-enables it.
		_EnableUI(false);

		// Sync step.
		CMissionDataStorage.Instance.SyncMissionRecord(true);
		
		StartCoroutine(_PreCreate());
		
		return true;
	}
	
	private System.Collections.IEnumerator _PreCreate()
	// The default value is less than tween finished.
	{
		// Waits up to 0.5 seconds with no indicator; for example, if syncing ends after 0.2
		// seconds, no connect UI appears, but if it ends after 1.5 seconds, the indicator shows
		// from the 0.5 second mark until the sync ends.
		var timeGap = 0.5f;
		var timeStamp = Time.time + timeGap;
		while (CMissionDataStorage.Instance.IsSyncing)
		{
			if (timeStamp < Time.time)
			{
				break;
			}
			
			yield return null;
		}
		
		// If the UI is creating.
		if (CMissionDataStorage.Instance.IsSyncing && m_uiConnect == null)
		{
			m_uiConnect = CDaemon<GameApp>.Instance.UIConnect();
		}
		
		// Waiting for data sync.
		while (CMissionDataStorage.Instance.IsSyncing)
		{
			yield return null;
		}

		GameObject.Destroy(m_uiConnect);
		m_uiConnect = null;
		
		// The open tween starts only once the data has synced, and _TweenShow runs when it ends.
		m_CachedTweenScale.Play(true);
		m_CachedTweenScale.onFinished = new UITweener.OnFinished(_TweenShow);
	}
	
	/// <summary>
	/// Waits one frame before checking IsSyncing, then keeps the connect indicator up until the
	/// sync ends. The UI is not re-enabled here.
	/// </summary>
	private System.Collections.IEnumerator _WaitingSyncing()
	{
		yield return null;
		
		if (CMissionDataStorage.Instance.IsSyncing && m_uiConnect == null)
		{
			m_uiConnect = CDaemon<GameApp>.Instance.UIConnect();
		}
		
		while (CMissionDataStorage.Instance.IsSyncing)
		{
			yield return null;
		}
		
		GameObject.Destroy(m_uiConnect);
		m_uiConnect = null;
	}
	
	/// <summary>
	/// Does the same wait as _WaitingSyncing, then shows the reward popup for the mission. If the
	/// mission or its reward is not found, no popup appears and the UI stays in its current state.
	/// </summary>
	private System.Collections.IEnumerator _WaitingSyncingPresent(int missionID)
	{
		yield return null;
		
		if (CMissionDataStorage.Instance.IsSyncing && m_uiConnect == null)
		{
			m_uiConnect = CDaemon<GameApp>.Instance.UIConnect();
		}
		
		while (CMissionDataStorage.Instance.IsSyncing)
		{
			yield return null;
		}
		
		GameObject.Destroy(m_uiConnect);
		m_uiConnect = null;
		
		CMissionInfo missionInfo = null;
		if (CMissionDataStorage.Instance.MissionInfos.TryGetValue(missionID, out missionInfo))
		{
			// Next instantiate an mission's awards GUI.
			CMissionReward missionReward = null;
			if (CMissionDataStorage.Instance.MissionRewards.TryGetValue(missionInfo.MissionRewardID, out missionReward))
			{
				_EnableUI(false);
				
				// fetch the window
				CUIControlOrderer order = new CUIControlOrderer(m_UIProperty.UIWindow);
				
				// if the resource of the UIPresent didn't load, load it now!
				if( m_PresentPrefab == null )
				{
					// try to find if it is already in uiContainer
					GameObject presentGameObject = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIPresent/UIPresent");
					if ( presentGameObject )
					{
						m_PresentPrefab = presentGameObject.GetComponent<UIPresent>();
					}
				}
				
				GameObject controlObject = null;
				if( m_PresentPrefab ) // use m_presentPrefab instead to assign
				{
					// The prefab is either a serialized reference or the one cached from the UI
					// asset lookup, so the asset is looked up at most once while it is found.
					controlObject = NGUITools.AddChild(m_UIProperty.UIWindow, m_PresentPrefab.gameObject);
				}
				
				// If no prefab is available, input is unblocked again so the window is not left
				// disabled.
				if (controlObject == null)
				{
					Debug.LogWarning("UIPresent asset is not available");
					_EnableUI(true);
					yield break;
				}
				
				Vector3 v3 = controlObject.transform.localPosition;
				// The popup is placed 15 units below the MaximumZ reported by the orderer.
				v3.z = (float)order.MaximumZ - 15.0f;
				controlObject.transform.localPosition = v3;
				
				UIPresent control = controlObject.GetComponent<UIPresent>();
				// The popup keeps input blocked until it closes; closing unblocks input and
				// destroys the popup.
				control.onClose = delegate()
				{
					_EnableUI(true);
					
					GameObject.Destroy(controlObject);
				};
				
				control.SetMissionReward(missionReward.RewardID);
			}
		}
	}
	
	protected override bool _OnControlDespose()
	{
		base._OnControlDespose();
		
		if (m_UIProperty.MissionCategory != null)
		{
			m_UIProperty.MissionCategory.OnMissionSelect = null;
		}
		
		// The property references are cleared after the select handler is detached, because that
		// detach step needs MissionCategory.
		m_UIProperty.MissionCategory 	= null;
		m_UIProperty.MissionContext	 	= null;
		m_UIProperty					= null;
		
		m_Inst = null;
		
		if (OnUIControlClose != null)
		{
			OnUIControlClose(this, true);
		}
		
        // Any exception from removing the guide listener is swallowed, so disposal still returns
        // true.
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
        }
        catch
        {
        }
        
		return true;
	}
	
	// Private
	private void _TweenShow(UITweener tweener)
	{
		// When the open tween finishes, the scroll text is created at a fixed local position in
		// the window with a 3000 value; the handler is then cleared so later tweens do not call it
		// again.
		CDaemon<GameApp>.Instance.CreateScrollText(m_UIProperty.UIWindow.gameObject, new Vector3(127, 271, 0), 3000);
		
		m_CachedTweenScale.onFinished = null;
		_EnableUI(true);
	}
	
	/// <summary>
	/// Runs when the close tween ends; destroying the object leads to the disposal path.
	/// </summary>
	private void _TweenClose(UITweener tweener)
	{
		GameObject.Destroy(gameObject);
	}
	
	private void _EnableUI(bool enabled)
	{
		// The overlay component is enabled in both cases; blocking is done only by its depth, 0
		// when enabled and ModalColliderZOrder when disabled.
		m_UIProperty.OverLay.enabled	= true;
		
		if (enabled)
		{
            var pos = m_UIProperty.OverLay.transform.localPosition;
            pos.z = 0.0f;
            m_UIProperty.OverLay.transform.localPosition = pos;
			
			// During application quit no main player is fetched; when the main menu controller
			// exists, its HUD update is used in place of the player's own.
			CMainPlayer mainPlayer = !CDaemon<GameApp>.isQuitting ? CDaemon<GameApp>.Instance.GetMainPlayer() : null;
			if (CMainMenuController.Instance != null)
			{
				CMainMenuController.Instance.UpdateMainPlayerHUD();
			}
			else if (mainPlayer)
			{
				mainPlayer.UpdateData(null);
			}
		}
        else
        // If the UI is disable, the position must under the ModuleLayer at least 20.0f.
        {
            var pos = m_UIProperty.OverLay.transform.localPosition;
            pos.z = ModalColliderZOrder;
            m_UIProperty.OverLay.transform.localPosition = pos;
		}
	}
	
	public void Initialize()
	{
		_InitializeMissionCategories();
	}
	
	/// <summary>
	/// If the selected mission no longer has a record or can no longer be tracked, a replacement ID
	/// is taken from the storage, based on the current one. The selection is updated before the
	/// context and category are reloaded.
	/// </summary>
	public void Refresh()
	{
		// Reload the mission when something is changed.
		CMissionRecord missionRecord;
		CMissionDataStorage.Instance.MissionRecords.TryGetValue(m_iSelectedMissionID, out missionRecord);
		if (missionRecord == null || !missionRecord.IsTrackable)
		{
			m_iSelectedMissionID = CMissionDataStorage.Instance.GetFirstLoadMissionID(m_iSelectedMissionID);
		}
		m_UIProperty.MissionContext.LoadMission();
		
		m_UIProperty.MissionCategory.Refresh();
	}
	
	public void ShowAVG(int DialogSequenceID, UIAVGDialoggerControl.DelegateEvent onFinishCallback)
	// Don't create, set alpha to 0 if you want it invisible.
	{
		// An existing dialogger is reused; otherwise one is added as a child of this object, from
		// the serialized prefab or the cached UI asset.
		if (UIAVGDialoggerControl.Instance == null)
		{
			if( m_AVGPrefab == null ) // if the resource is not loaded!
			{
                GameObject obj=CDaemon<CUITool>.Instance.GetUIAsset( "ScenePageData/AVGDialogger/AVGDialoggerMainUI");
                if ( obj )
                {
				    m_AVGPrefab = obj.GetComponent<UIAVGDialoggerControl>();
                }
			}
			
			if( m_AVGPrefab ) // use this to instantiate to prevent create a new!
			{
				NGUITools.AddChild(gameObject, m_AVGPrefab.gameObject);
			}
		}
		
		// The dialogger is moved to the MaximumZ of this control's hierarchy, and then the
		// callback is set and the sequence is started.
		CUIControlOrderer order = new CUIControlOrderer(gameObject);
		Vector3 v3 = UIAVGDialoggerControl.Instance.transform.localPosition;
		v3.z = (float)order.MaximumZ;
		UIAVGDialoggerControl.Instance.transform.localPosition = v3;
		order = null;
		
		UIAVGDialoggerControl.Instance.OnDialogFinish = onFinishCallback;
		UIAVGDialoggerControl.Instance.LoadAndDisplaySequence(DialogSequenceID);
	}
	
	public void EnableUI(bool enable)
	{
		_EnableUI(enable);
	}
	
	/// <summary>
	/// SYNCING_REWARD waits and then shows the mission's reward; any other value only waits for the
	/// sync.
	/// </summary>
	public void TriggerSyncing(eSyncingMode type, int missionID)
	{
		if (type == eSyncingMode.SYNCING_REWARD) // MissionCompleted
		{
			StartCoroutine(_WaitingSyncingPresent(missionID));
		}
		else
		{
			StartCoroutine(_WaitingSyncing());
		}
	}
	
	public bool CheckPlayerState()
	{
		return CDaemon<GameApp>.Instance.CheckPlayerState(m_UIProperty.UIWindow.transform, true, true);
	}
	
	// Internal
	protected bool _InitializeMissionCategories()
	{
		// A mission is selected only if the category initializes and the storage returns an ID
		// other than -1; otherwise the previous selection is kept.
		var bSucceed = m_UIProperty.MissionCategory.Initialize();
		if (bSucceed)
		{
			// Force default selection.
			var missionID = CMissionDataStorage.Instance.GetFirstLoadMissionID();
			if (missionID != -1)
			{
				m_iSelectedMissionID = missionID;
				m_UIProperty.MissionCategory.LoadMission();
				m_UIProperty.MissionContext.LoadMission();
			}
		}
		return bSucceed;
	}
	
	// Callback
	protected void _OnExitButtonClick(NGUIEventUnit sender, object parameter)
	{
		if (sender == null)
		{
			return;
		}
		
		// Input is blocked first so nothing can be clicked while the window shrinks.
		_EnableUI(false);
        
        // if forced click is in progress, destroy forced click arrow SFX
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
        {
            // The arrow's parent collider goes back to depth -0.75, and then the arrow and the
            // modal collider are removed. The same steps follow activate and select, so any of
            // these clicks ends a guided step.
            BoxCollider collider = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
            collider.center = new Vector3(collider.center.x, collider.center.y, -0.75f);

            GameObject.Destroy(m_goArrowSFX);
			m_goArrowSFX = null;

			DestroyModalCollider();
        }
		
		// Setup tween.
		m_CachedTweenScale.from = Vector3.one;
		m_CachedTweenScale.to 	= Vector3.one * 0.00000000000000000001f;
		m_CachedTweenScale.Reset();
		m_CachedTweenScale.Play(true);
		m_CachedTweenScale.onFinished = new UITweener.OnFinished(_TweenClose);
	}

    protected void _OnActiveButtonClick(UIMissionContextControl sender, object parameter)
    {
        if (sender == null)
        {
            return;
        }
		
		// Send package to server.
		CMissionDataStorage.Instance.ActivateMission(m_iSelectedMissionID);

		if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
        {
            BoxCollider collider = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
            collider.center = new Vector3(collider.center.x, collider.center.y, -0.75f);

            GameObject.Destroy(m_goArrowSFX);
			m_goArrowSFX = null;

			DestroyModalCollider();
        }
    }
	
	protected void _OnMissionSelect(UIMissionCategoryControl sender, object parameter)
	{
		if (sender == null)
		{
			return;
		}
		
		// Ignores events without a parameter or from a category other than this window's own; a
		// parameter that is not an int would throw at the cast below.
		if (parameter == null)
		{
			return;
		}
		
		if (sender != m_UIProperty.MissionCategory)
		{
			return;
		}
        
		if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
        {
			BoxCollider collider = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
			collider.center = new Vector3(collider.center.x, collider.center.y, -0.75f);
			
			GameObject.Destroy(m_goArrowSFX);
			m_goArrowSFX = null;

			DestroyModalCollider();
		}
        
		// Update contents.
		m_iSelectedMissionID	= (int)parameter;
		m_UIProperty.MissionContext.LoadMission();
	}

	// Properties.
	public static UIMissionMainControl Instance
	{
		get { return m_Inst; }
	}
	
	public UIMissionMainProperty UIProperty
	{
		get { return m_UIProperty; }
		set { m_UIProperty = value; }
	}
	
	public int SelectedMissionID
	{
		get { return m_iSelectedMissionID; }
	}

    // Interface
    public string GetInterfaceName()
    {
        return "UIMissionMainControl";
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    public void BeforePlayAVG() { }
    public void AfterPlayAVG() { }
    public void EnableUI(int iUIID) { }

    /// <summary>
    /// Guides a click: a full-window modal collider is added at depth -20, and each named child's
    /// collider is moved to -21 so only those children get clicks. The arrow is attached to the
    /// first name, and the trigger and hook handlers are set on each name that is found. Names are
    /// paths under this object, and unknown names are skipped.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        // check if component name list is empty! In this Control, an Arrow must be created!
        if (lstUIComponentName.Count == 0)
            return;

        Transform UIWindowTransform = this.gameObject.transform.Find("UIWindow");

        GameObject obj = null;
        
        obj = UIWindowTransform.gameObject;

        //create collider
		CreateModalCollider(obj);
        
        // for all UIObjectName, change their collider's depth to (ModalColliderZOrder - 1) for receiving button click event
        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            Transform transform = this.gameObject.transform.Find(lstUIComponentName[i]);
            if (transform != null)
            {
                obj = transform.gameObject;
                BoxCollider objCollider = obj.GetComponent<BoxCollider>();
                objCollider.center = new Vector3(objCollider.center.x, objCollider.center.y, ModalColliderZOrder - 1);
            }
        }

        // The arrow needs the first name to resolve; if it does not, the handlers are not set
        // either.
        Transform firstTransform = this.gameObject.transform.Find(lstUIComponentName[0]);
        if(firstTransform == null)
            return;
        obj = firstTransform.gameObject;        
        if(obj == null)
            return;
        
        // Create arrow
        GameObject assetObj = Assets.Load<GameObject>("SFX/arrow_UI");
        if (assetObj)
        {
            m_goArrowSFX = GameObject.Instantiate(assetObj) as GameObject;
            if(m_goArrowSFX != null)
            {
                m_goArrowSFX.transform.parent = obj.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }

        // if a trigger event handler and a hook event handler is available, set the two handlers
        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            Transform transform = this.gameObject.transform.Find(lstUIComponentName[i]);
            if (transform != null)
            {
                obj = transform.gameObject;
                NGUIEventUnit eventUnit = obj.GetComponent<NGUIEventUnit>();
                if (eventUnit != null)
                {
                    eventUnit.triggerClickHandler = triggerHandler;
                    eventUnit.hookClickHandler = hookHandler;
                }
            }
        }
    }

    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {
    }

    /// <summary>
    /// The collider is created only once, so repeat calls keep the first one; its size is fixed at
    /// 1366 by 768 rather than taken from the screen.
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

	private void DestroyModalCollider()
	{
		if (m_modalCollider != null)
		{
			// The collider is removed at once rather than at the end of the frame, so it stops
			// blocking clicks right away.
			GameObject.DestroyImmediate(m_modalCollider);
			m_modalCollider = null;
		}
	}
}
