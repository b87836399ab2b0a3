/*
 * Runs the gacha (card draw) scene: once the common data reports ready, it loads the scene's
 * assets with a progress bar, builds one GachaState per draw type and shows a menu of gold, friend
 * and (when an activity allows it) activity buttons. Picking a type opens a scaled-in draw window,
 * and a draw sends card/getGacha; returned cards are stored as GachaEntry items, animated, then
 * browsed one by one in the character panel before the window reopens. A full-screen lock collider
 * blocks input while loading or waiting on the server. As an INewGuideListener, it also lets the
 * tutorial force clicks through a modal collider and an arrow effect.
 */
using System.Collections.Generic;
using MiniJSON;
using WebService;
using UnityEngine;

// 扭蛋种类 (card/getGacha 的 gachatype)
public enum EGachaType
{
	GOLD = 1,
	FRIEND = 2,
	ACTIVITY = 3,
}

public class UIGachaManager : MonoBehaviour, INewGuideListener
{
	#region properties

	public UILabel MoneyGoldText;
	public UILabel MoneyFriendText;
	public UILabel MoneyActivityText;

	public UIPanel GachaWindow;
	public UILabel Draw1Text;
	public UILabel DescriptionText1;
	public UILabel Draw11Text;
	public UILabel DescriptionText2;
	public UILabel DescriptionText3;
	public UILabel ReturnText;
	public UILabel TopUpText;
	public UISprite TitleSprite;
	public UISprite PromotionSprite;

	public UICharacterAttr uiCharacterAttr;

	public GameObject goldButton;
	public GameObject friendButton;
	public GameObject activityButton;
	public GameObject uiActivityPoint;
	
	/// <summary>
	/// Cards from the last successful draw, in server order; cleared before each request and
	/// browsed by gachaIndex.
	/// </summary>
	private List<GachaEntry> gachaList = new List<GachaEntry>();
	/// <summary>
	/// Screen-sized collider at z -100 on this object, enabled while waiting for the activity
	/// update or a draw reply so the menu can't be clicked meanwhile.
	/// </summary>
	private BoxCollider lockControl;
	private EGachaType gachaType = EGachaType.GOLD;
	/// <summary>
	/// Index into gachaList of the character shown in the attribute panel; only _ViewCharacter sets
	/// it, so it is always a valid index once set.
	/// </summary>
	private int gachaIndex;
	/// <summary>
	/// Guards Update so _StartLoading runs only once, on the first frame where the common data is
	/// ready.
	/// </summary>
	private bool isInitialized;
	/// <summary>
	/// Set only when the player has an activity of type GachaOpen; _CloseWindow uses it to decide
	/// whether the activity button comes back.
	/// </summary>
	private bool isActivityEnabled;
	public UILoading m_uiLoading;

	/// <summary>
	/// Depth of the tutorial modal collider; forced-click targets are moved to this value minus 2
	/// so they stay clickable through it.
	/// </summary>
	private const int ModalColliderZOrder	= -20;
	
	private Transform[] windowControlsTransform;
	/// <summary>
	/// Holds the positions of the five transforms in windowControlsTransform, by the same index, so
	/// UpdateUI can put them back each time the window is shown.
	/// </summary>
	private Vector3[] windowControlsPosision = new Vector3[5];

	/// <summary>
	/// Filled by _Initialize; UpdateUI and _GetGacha index it by gachaType, so neither may run
	/// before _Initialize.
	/// </summary>
	private Dictionary<EGachaType, GachaState> mGachaStates = new Dictionary<EGachaType, GachaState>();

	private BoxCollider m_modalCollider;			// for tutorial
	private BoxCollider m_screenCollider;		// for AVG scene UI clickable(被遮挡问题)

	/// <summary>
	/// Tutorial arrow effect; while it exists, the guided click handlers restore the clicked
	/// button's collider depth and remove the modal collider.
	/// </summary>
	private GameObject m_goArrowSFX;
	
	#endregion
	
	#region main methods
	
	void Awake()
	{
		// Starts the table load that Update waits on through m_bReady before any assets are
		// requested.
		CDaemon<CommonData>.Instance.LoadTableAsync();
		windowControlsTransform = new Transform[] {Draw1Text.transform.parent , Draw11Text.transform.parent ,DescriptionText1.transform, DescriptionText2.transform, DescriptionText3.transform};

		// Positions are captured while the window is still at its editor scale, before it is
		// shrunk to zero below.
		for (int index = 0;index < windowControlsPosision.Length; ++ index)
		{
			windowControlsPosision[index] = windowControlsTransform[index].position;
		}

		GachaWindow.transform.localScale = Vector3.zero;
		activityButton.SetActive(false);
		uiActivityPoint.SetActive(false);

		// Sized from Screen.width and Screen.height and left enabled from here, so input stays
		// blocked until the activity update callback in _Initialize turns it off.
		lockControl = gameObject.AddComponent<BoxCollider>();
		lockControl.size = new Vector3((float)Screen.width, (float)Screen.height, 1f);
		lockControl.center = new Vector3(0f, 0f, -100f);

		m_uiLoading.gameObject.SetActive(true);
	}

	void Start()
	{
		uiCharacterAttr.m_bSelfDestroy = false;

		// 根据机型分辨率调整UI控件位置
		if(CDaemon<CommonData>.Instance.ScreenHeight == 640)
		{
			goldButton.transform.localPosition = new Vector3(-275, -175);
			friendButton.transform.localPosition = new Vector3(275, -175);
			activityButton.transform.localPosition = new Vector3(0, -155);
		}
	}
	
	void _StartLoading()
	{
		// new guide: make AVG scene UI clickable
		if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
			CreateScreenCollider();
			
			GameObject tempObject = gameObject.transform.parent.parent.gameObject;
			
			BoxCollider tempBoxCollider = tempObject.AddComponent<BoxCollider>();
			
			tempBoxCollider.size = new Vector3(1366, 768, 0.0f);
			tempBoxCollider.center = new Vector3(0.0f, 0.0f, 0.0f);
		}

		if(m_uiLoading != null)
		{
			m_uiLoading.AutoClose = false;
		}

		// The scene's own asset list is extended with this scene's BGM (looked up by the loaded
		// level name), the gacha scene prefab, its sounds and the effects the draw animation uses.
		List<string> assets = CDaemon<CommonData>.Instance.GetAssetList("Gacha");
		assets.AddRange(new List<string>()
                {
                    "Sound/bgm/" + CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName),
                    "Scene/GachaScene", "Sound/Sound_Gacha1", "Sound/Sound_Gacha2",
                    "SFX/r_box_open", "SFX/gacha_silverbox", "SFX/gacha_goldbox", "SFX/type_n", "SFX/type_h", "SFX/type_s"});

		// Shared by the three callbacks: onError creates the connection UI only if none exists,
		// and the next progress or finish call destroys it once loading moves on.
		GameObject connector = null;

		Assets.InceptTasks(assets, new Assets.Listener
   		{
			onProgress = (float progress) =>
			{

				if(m_uiLoading != null)
				{
					m_uiLoading.LoadingProgress(progress);
				}


				if(connector)
					UnityEngine.Object.Destroy(connector);
			},

			onFinish = () =>
			{
				// The scene prefab is instantiated only if it loaded; _Initialize still runs
				// either way.
				Object data = Assets.Load("Scene/GachaScene");
				if(data)
				{
					Instantiate(data);
				}

				if(connector)
					UnityEngine.Object.Destroy(connector);
				
				_Initialize();
				//添加BGM
				CDaemon<GameSoundManager>.Instance.PlayBGM(CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName));
				
				if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
				{
					// Registering as a listener only after loading lets the tutorial call
					// ForceClick once the UI exists.
					CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
				}
			},
			
			onError = (string error) =>
			{
				if(connector == null)
					connector = CDaemon<GameApp>.Instance.UIConnect();
			}
		});
	}
	
	void _Initialize()
	{


		// Each state gets the same title sprite and labels; UpdateUI lets the selected one fill
		// them for its type.
		mGachaStates.Add(EGachaType.GOLD, new GachaGold(TitleSprite,Draw1Text, Draw11Text, DescriptionText1, DescriptionText2, DescriptionText3));
		mGachaStates.Add(EGachaType.ACTIVITY, new GachaActivity(TitleSprite, Draw1Text, Draw11Text, DescriptionText1, DescriptionText2, DescriptionText3));
		mGachaStates.Add(EGachaType.FRIEND,  new GachaFriend(TitleSprite, Draw1Text, Draw11Text, DescriptionText1, DescriptionText2, DescriptionText3));


		// Show calls UpdateUI, which needs the states added above, so this order must stay.
		Show();
		lockControl.enabled = true;

		// Input stays locked until the server returns the player's activities; then the loading
		// screen closes and the activity button shows only if one activity id is in the Activity
		// table with type GachaOpen.
		CDaemon<GameApp>.Instance.GetMainPlayer().UpdateActivity((CPlayer player) =>
		{
			m_uiLoading.Close();

			lockControl.enabled = false;
			
			var table = CDaemon<CommonData>.Instance.Activity.Entries;
			foreach(var id in CDaemon<GameApp>.Instance.GetMainPlayer().activityList)
			{
				if(table.ContainsKey(id) && ((ActivityType)table[id].activityType == ActivityType.GachaOpen))
				{
					activityButton.SetActive(isActivityEnabled = true);
					uiActivityPoint.SetActive(isActivityEnabled);
					break;
				}
			}
		});
	}
	
	// Update is called once per frame
	void Update () {
		// Polled every frame because the table load started in Awake is asynchronous;
		// isInitialized stops a second start.
		if (!isInitialized && CDaemon<CommonData>.Instance.m_bReady)
		{
			isInitialized = true;
			_StartLoading();
		}
	}

	#endregion
	
	#region methods
	
	public void Show()
	{
		// The first child holds the whole menu and window UI; Hide turns the same child off for
		// the draw animation.
		transform.GetChild(0).gameObject.SetActive(true);
		UpdateUI();
	}

	public void Hide()
	{
		transform.GetChild(0).gameObject.SetActive(false);
	}
	
	void _OpenWindow(EGachaType type)
	{
		gachaType = type;
		
		// The window is scaled to one, then back to zero after Show, so the tween always grows it
		// from zero over 0.3 seconds.
		GachaWindow.transform.localScale = Vector3.one;
		// The menu buttons stay hidden while the window is open and come back in the _CloseWindow
		// tween callback.
		goldButton.SetActive(false);
		friendButton.SetActive(false);
		activityButton.SetActive(false);
		
		Show();
		GachaWindow.transform.localScale = Vector3.zero;

		TweenScale tween = TweenScale.Begin(GachaWindow.gameObject, 0.3f, Vector3.one);
		tween.method = UITweener.Method.EaseIn;
	}
	
	void _CloseWindow()
	{

		// Releases the same CUITool path that the matching button click opened, chosen by the type
		// that is currently open.
		if(gachaType == EGachaType.GOLD)
		{
			CDaemon<CUITool>.Instance.OnRelease("UIGachaPanel/UIGacha/Menu/GoldButton");
		}
		else if(gachaType == EGachaType.FRIEND)
		{
			CDaemon<CUITool>.Instance.OnRelease("UIGachaPanel/UIGacha/Menu/FriendButton");
		}
		else if(gachaType == EGachaType.ACTIVITY)
		{
			CDaemon<CUITool>.Instance.OnRelease("UIGachaPanel/UIGacha/Menu/ActivityButton");
		}

		TweenScale tween = TweenScale.Begin(GachaWindow.gameObject, 0.3f, Vector3.zero);
		tween.method = UITweener.Method.EaseIn;
		// Buttons are restored only after the shrink finishes; the activity button keeps its
		// hidden state unless an activity enabled it.
		tween.onFinished = (UITweener tweener) =>
		{
			goldButton.SetActive(true);
			friendButton.SetActive(true);
			activityButton.SetActive(isActivityEnabled);
			
			// new guide
			if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
			{
				// Tells the tutorial that the player is back on the gacha menu.
				CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_TO_GACHA, SendMessageOptions.DontRequireReceiver);
			}
			
		};
	}
	
	public void UpdateUI()
	{
		MoneyGoldText.text = CDaemon<GameApp>.Instance.GetMainPlayer().Gold.ToString();
		MoneyFriendText.text = CDaemon<GameApp>.Instance.GetMainPlayer().FriendPoint.ToString();
		MoneyActivityText.text = CDaemon<GameApp>.Instance.GetMainPlayer().ActivityPoint.ToString();

		// Text comes from the UI content table by numeric id; each menu button's label is its
		// first child.
		System.Func<int, string> GetContent = (int id) => CDaemon<CommonData>.Instance.UIContent(id);
		System.Func<GameObject, UILabel> GetLabel = (GameObject obj) => obj.transform.GetChild(0).GetComponent<UILabel>();

		GetLabel.Invoke(goldButton).text = GetContent.Invoke(4022);
		GetLabel.Invoke(friendButton).text = GetContent.Invoke(4023);
		GetLabel.Invoke(activityButton).text = GetContent.Invoke(4024);

		// Controls the states may move or hide are put back to their Awake positions and shown
		// again before the state updates them.
		for(int index = 0; index < windowControlsPosision.Length; ++ index)
		{
			windowControlsTransform[index].position = windowControlsPosision[index];
			windowControlsTransform[index].gameObject.SetActive(true);
		}
		
		Draw1Text.text = GetContent.Invoke(4001);
		Draw11Text.text = GetContent.Invoke(4002);
		// The promotion sprite shows only for the activity type.
		PromotionSprite.gameObject.SetActive(gachaType == EGachaType.ACTIVITY);
		ReturnText.text = GetContent.Invoke(1012);
		TopUpText.text = GetContent.Invoke(1007);
		
		// Throws if called before _Initialize has filled mGachaStates.
		mGachaStates[gachaType].OnUpdateUI();
	}
	
	void _GetGacha(bool multiple)
	{
		//判断当前玩家所处的状态
		//假如状态正常 return false
		//假如状态不正常 执行相关处理 return true
		if (CDaemon<GameApp>.Instance.CheckPlayerState(transform, true, false))
			return;

		// check enough
		GachaState state = mGachaStates[gachaType];
		if(state.IsEnough(multiple))
		{
			// A multiple draw asks for the state's multipleTimes cards, a single draw for 1; when
			// the state says the player can't afford it, it shows its own alert instead.
			_GetGachaFromServer(gachaType, multiple ? state.multipleTimes : 1);
		}
		else
		{
			state.Alert(transform, multiple);
		}
	}
	
	void _GetGachaFromServer(EGachaType type, int amount)
	{
		if (CDaemon<GameApp>.Instance.CheckPlayerState(transform, true, false))
			return;

		// Cleared before the request so a failed reply leaves an empty list and takes the error
		// branch below.
		gachaList.Clear();
		lockControl.enabled = true;
		
		// Example: a ten-card gold draw with multipleTimes 10 sends {"gachatype":1,"num":10}.
		var param = new Dictionary<string, object>{{"gachatype", (int)type}, {"num", amount}};
		CWebService.RequestWithConnectUI("card/getGacha", Json.Serialize(param), false, (CWebServiceResult result) =>
		{
			lockControl.enabled = false;
			
			// get characters in gacha list
			var cardlist = result.jsonValue.Get<List<object>>("cardlist", null);
			// Each cardlist item must be a string-keyed dictionary; a missing or empty list counts
			// as failure.
			if(cardlist != null)
			{
				foreach(Dictionary<string, object> entry in cardlist)
				{
					gachaList.Add(new GachaEntry(entry));
				}
			}

			if(gachaList.Count == 0)
			{
				// error
				string error = "unknown error";
				// Known server error codes map to UI content messages; any other or missing code
				// shows "unknown error".
				switch(result.jsonValue.Get<string>("error"))
				{
				case "Slots":
					error = CDaemon<CommonData>.Instance.UIContent(4021);// not enough slots
					break;
					
				case "Friendship Value":
					error = CDaemon<CommonData>.Instance.UIContent(4016);// not enough friend points
					break;
					
				case "Gold Coin":
					error = CDaemon<CommonData>.Instance.UIContent(4013);// not enough gold
					break;
					
				case "Activity Point":
					error = CDaemon<CommonData>.Instance.UIContent(4019);// not enough activity points
					break;
				}
				
				CDaemon<GameApp>.Instance.UIMessage(transform, error, null, string.Empty);
			}
			else
			{
				// Player data and card album are refreshed before the animation; both calls pass
				// no callback, so the animation does not wait for them.
				CDaemon<GameApp>.Instance.GetMainPlayer().UpdateData(null);
				CDaemon<GameApp>.Instance.GetMainPlayer().LoadCardAlbum(null);
				
				_PlayGachaAnimation();
			}
		});
	}
	
	void _PlayGachaAnimation()
	{
		Hide();
		
		// The best rank among the drawn cards is passed to the animation; example: ranks 0, 2 and
		// 1 give 2.
		int rank = 0;
		foreach(var character in gachaList)
		{
			rank = System.Math.Max(rank, character.rank);
		}
		
		GachaAnimation.Play(rank, gachaList, _OnGachaAnimationFinished);
		// Fills the character panel with the first card while the animation plays, before the
		// panel is shown.
		_ViewCharacter(0);
	}
	
	void _OnGachaAnimationFinished()
	{
		// view character attr
		uiCharacterAttr.gameObject.SetActive(true);
		uiCharacterAttr.transform.localScale = Vector3.zero;
		TweenScale tween = TweenScale.Begin(uiCharacterAttr.gameObject, 0.3f, Vector3.one);
		tween.method = UITweener.Method.EaseIn;
		// Closing the panel rewinds the animation and reopens the window of the same type, so the
		// player can draw again.
		uiCharacterAttr.onClose = () =>
		{
			uiCharacterAttr.gameObject.SetActive(false);
			GachaAnimation.Rewind();
			_OpenWindow(gachaType);
		};
		
		// Browsing always restarts at the first drawn card.
		_ViewCharacter(0);
	}
	
	void _ViewCharacter(int index)
	{
		// display character 
		if(index >= 0 && index < gachaList.Count)
		{
			GachaEntry entry = gachaList[gachaIndex = index];
			// Type 1 is shown as a robot with level and skill level; every other type is shown by
			// info id alone.
			if(entry.characterType == 1)
			{
				// probe robot
				uiCharacterAttr.ShowRobot(entry.infoID, entry.level, entry.skillLv);
			}
			else
			{
				uiCharacterAttr.ShowHuman(entry.infoID);
			}
			
			// update next/prev button
			foreach(var button in uiCharacterAttr.GetComponentsInChildren<UIImageButton>())
			{
				if(button.name == "PreviousButton")
				{
					button.isEnabled = gachaIndex > 0;
				}
				else if(button.name == "NextButton")
				{
					button.isEnabled = gachaIndex + 1 < gachaList.Count;
				}
			}
		}
	}
	
	private void OnDestroy()
	{
		// Releases the CUITool path for the last selected type, as _CloseWindow does.
		if(gachaType == EGachaType.GOLD)
		{
			CDaemon<CUITool>.Instance.OnRelease("UIGachaPanel/UIGacha/Menu/GoldButton");
		}
		else if(gachaType == EGachaType.FRIEND)
		{
			CDaemon<CUITool>.Instance.OnRelease("UIGachaPanel/UIGacha/Menu/FriendButton");
		}
		else if(gachaType == EGachaType.ACTIVITY)
		{
			CDaemon<CUITool>.Instance.OnRelease("UIGachaPanel/UIGacha/Menu/ActivityButton");
		}

		if(gachaList != null)
		{
			for(int i = 0; i < gachaList.Count; i++)
			{
				gachaList[i] = null;
			}

			gachaList.Clear();
			gachaList = null;
		}

		try
		{
			// new guide
			if (!CDaemon<GameApp>.isQuitting && CDaemon<GameApp>.Instance.GetNewGuide() != null)
			{
				CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
			}
		}
		catch {}

		MRelease.ClearAllObjectPoint(this);
	}
	
	#endregion
	
	# region buttons
	
	void _OnButtonMouseOver(GameObject button)
	{
		TweenScale tween = TweenScale.Begin(button, 0.2f, Vector3.one * 1.3f);
		tween.method = UITweener.Method.EaseIn;
	}
	
	void _OnButtonMouseOut(GameObject button)
	{
		TweenScale tween = TweenScale.Begin(button, 0.2f, Vector3.one);
		tween.method = UITweener.Method.EaseIn;
	}
	
	void _OnGoldButtonClicked() 
    {
		// for新手引导
		if(CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
		{
			BoxCollider boxCollider = goldButton.GetComponent<BoxCollider>();
			// Puts the gold button's collider back to depth -0.75 after a forced click raised it
			// above the modal collider, then removes the arrow and modal collider.
			boxCollider.center = new Vector3(boxCollider.center.x,boxCollider.center.y,-0.75f);
			Destroy(m_goArrowSFX);
			m_goArrowSFX = null;
			DestroyModalCollider();
		}
		
		// If CUITool refuses to open this window path, the gacha window stays closed.
		bool success = CDaemon<CUITool>.Instance.OpenWindow("UIGachaPanel/UIGacha/Menu/GoldButton");
        // 无法打开
        if (!success)
        {
            return;
        }
		
		_OpenWindow(EGachaType.GOLD);
	}
	
	void _OnGoldButtonMouseOver() { _OnButtonMouseOver(goldButton); }
	void _OnGoldButtonMouseOut() { _OnButtonMouseOut(goldButton); }
	
	void _OnFriendButtonClicked()
	{
		bool success = CDaemon<CUITool>.Instance.OpenWindow("UIGachaPanel/UIGacha/Menu/FriendButton");
        // 无法打开
        if (!success)
        {
            return;
        }
		
		_OpenWindow(EGachaType.FRIEND);
	}
	
	void _OnFriendButtonMouseOver() { _OnButtonMouseOver(friendButton); }
	void _OnFriendButtonMouseOut() { _OnButtonMouseOut(friendButton); }
	
	void _OnActivityButtonClicked()
	{
		bool success = CDaemon<CUITool>.Instance.OpenWindow("UIGachaPanel/UIGacha/Menu/ActivityButton");
        // 无法打开
        if (!success)
        {
            return;
        }

		_OpenWindow(EGachaType.ACTIVITY);
	}
	
	void _OnActivityButtonMouseOver() { _OnButtonMouseOver(activityButton); }
	void _OnActivityButtonMouseOut() { _OnButtonMouseOut(activityButton); }
	
	void _OnDrawButtonClicked()
	{
		// for新手引导
		if(CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
		{
			// Same tutorial cleanup as the gold button, for the single-draw button found by its
			// path under this object.
			GameObject tempObject = (GameObject)gameObject.transform.Find("UIGacha/GachaWindow/DrawButton1").gameObject;
			BoxCollider boxCollider = tempObject.GetComponent<BoxCollider>();
			boxCollider.center = new Vector3(boxCollider.center.x,boxCollider.center.y,-0.75f);
			Destroy(m_goArrowSFX);
			m_goArrowSFX = null;
			DestroyModalCollider();
		}
		
		_GetGacha(false);
	}
	
	void _OnDrawButtonClicked11()
	{
		_GetGacha(true);
	}
	
	void _ViewPreviousCharacter()
	{
		_ViewCharacter(gachaIndex - 1);
	}
	
	void _ViewNextCharacter()
	{
		_ViewCharacter(gachaIndex + 1);
	}
	
	void _OnCloseButtonClicked()
	{
		// for新手引导
		if(CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
		{
			GameObject tempObject = (GameObject)gameObject.transform.Find("UIGacha/GachaWindow/CloseButton").gameObject;
			BoxCollider boxCollider = tempObject.GetComponent<BoxCollider>();
			boxCollider.center = new Vector3(boxCollider.center.x,boxCollider.center.y,-0.75f);
			Destroy(m_goArrowSFX);
			m_goArrowSFX = null;
			DestroyModalCollider();
		}
		
		_CloseWindow();
	}
	
	void _OnReturnButtonClicked()
	{
		// for新手引导
		if(CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
		{
			GameObject tempObject = (GameObject)gameObject.transform.Find("UIGacha/3 Anchor BottomLeft/ReturnButton").gameObject;
			BoxCollider boxCollider = tempObject.GetComponent<BoxCollider>();
			boxCollider.center = new Vector3(boxCollider.center.x,boxCollider.center.y,-0.75f);
			Destroy(m_goArrowSFX);
			m_goArrowSFX = null;
			DestroyModalCollider();
		}

		// The card album is reloaded before the main menu scene is loaded, from inside its
		// callback.
		CDaemon<GameApp>.Instance.GetMainPlayer().LoadCardAlbum(player =>
	    {
			CDaemon<CommonData>.Instance.LoadScene("MainMenu");
			return;
		});
	}

	void _OnTopUpClicked()
	{
		// As with return, the album reloads first, then the robot_room scene loads.
		CDaemon<GameApp>.Instance.GetMainPlayer().LoadCardAlbum(player =>
        {
			CDaemon<CommonData>.Instance.LoadScene("robot_room");
			return;
		});
	}
	
	void _OnPurchaseButtonClicked()
	{
		// The purchase popup is parented to this object; if none opens, no handlers are attached.
		GameObject popup = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIInGamePurchase/UIInGamePurchase", gameObject, CUITool.WindowType.WT_INGAMEPURCHASE, Vector2.zero, Vector3.one);
        // 无法打开
        if (popup == null)
        {
            return;
        }

		UIInGamePurchaseControl ingamepurchase = popup.GetComponent<UIInGamePurchaseControl>();
		if (ingamepurchase != null)
		{
			// Currency labels update whenever the popup reports a player change, and the full UI
			// refreshes when the popup closes.
			ingamepurchase.OnExternalPlayerUpdateHandler = new UIInGamePurchaseControl.ExternalPlayerUpdateHandler(OnPlayerUpdate);

			ingamepurchase.OnUIControlClose += (UIInGamePurchaseControl o,System.Object e) =>
			{
				UpdateUI();
			};
		}


	}
	
	void OnPlayerUpdate(CPlayer player)
	{
		MoneyGoldText.text = CDaemon<GameApp>.Instance.GetMainPlayer().Gold.ToString();
		MoneyFriendText.text = CDaemon<GameApp>.Instance.GetMainPlayer().FriendPoint.ToString();
		MoneyActivityText.text = CDaemon<GameApp>.Instance.GetMainPlayer().ActivityPoint.ToString();
	}
	
	void CallWhenAlertResult(ResultPacket result)
	{
		// Result id 1 opens the purchase popup; other ids do nothing.
		if (result.m_id == 1)
		{
			// purchase
			_OnPurchaseButtonClicked();
		}
	}
	#endregion
	
	#region new Guide methods
	public string GetInterfaceName()
	{
		return "UIGachaManager";
	}
	
	public GameObject GetGameObject()
	{
		return gameObject;
	}
	public void BeforePlayAVG()
	{
		// The screen collider added for AVG clicks is removed both before and after an AVG plays.
		DestroyScreenCollider();
	}
	public void AfterPlayAVG()
	{
		DestroyScreenCollider();
	}
	
	public void EnableUI(int iUIID)
	{
		
	}

	public void ForceClick(List<string> lstUIComponentName,
	                       Vector3 arrowPosition,
	                       Vector3 arrowRotation,
	                       Vector3 arrowSize,
	                       TriggerClickHandler triggerHandler,
	                       HookClickHandler hookHandler)
	{
		// An empty list does nothing; otherwise the first name also sets the arrow's parent.
		if(lstUIComponentName.Count == 0)
		{
			return;
		}
		
		GameObject tempObject = null;

		tempObject = (GameObject)gameObject.transform.Find("UIGacha").gameObject;
		// Created at most once on the UIGacha object at depth -20 and 1366x768, blocking clicks on
		// everything not raised above it.
		CreateModalCollider(tempObject);

		for(int i = 0; i < lstUIComponentName.Count ; i++)
		{
			// Names are paths from this object; names that don't resolve are skipped, and every
			// one found must have a BoxCollider.
			Transform tempTransform = gameObject.transform.Find(lstUIComponentName[i]);
			if(tempTransform != null)
			{
				tempObject = (GameObject)tempTransform.gameObject;
				BoxCollider boxCollider = tempObject.GetComponent<BoxCollider>();
				//开始提到上面，但是，为什么现在不行了，估计妈们你们把phygical改了~，因为现在的返回按钮，好象被遮住了。
				boxCollider.center = new Vector3(boxCollider.center.x , boxCollider.center.y, ModalColliderZOrder - 2);
			}
		}
		//取第一个元素，假设 在他前面的，都是“Anchor”
		Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
		if(firstTransform == null)
		{
			return;
		}
		// The arrow becomes a sibling of the first target, so arrowPosition, rotation and size are
		// local to that parent.
		tempObject = (GameObject)firstTransform.gameObject;
		
		GameObject arrowSFX =  Assets.Load<GameObject>("SFX/arrow_UI");
		if(arrowSFX)
		{
			m_goArrowSFX = GameObject.Instantiate(arrowSFX) as GameObject;
			if(m_goArrowSFX != null)
			{
				m_goArrowSFX.transform.parent = tempObject.transform.parent;
				m_goArrowSFX.transform.localPosition = arrowPosition;
				m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
				m_goArrowSFX.transform.localScale = arrowSize;
			}
		}

		// On each target only the first UIButtonMessage with an OnClick trigger gets the
		// tutorial's trigger and hook handlers.
		for(int i = 0; i < lstUIComponentName.Count ; i++)
		{
			Transform tempTransform = gameObject.transform.Find(lstUIComponentName[i]);
			if(tempTransform != null)
			{
				tempObject = (GameObject)tempTransform.gameObject;
				UIButtonMessage[] tempUIButtonMessageArray = tempObject.GetComponents<UIButtonMessage>();
				foreach(UIButtonMessage tempUIButtonMessage in tempUIButtonMessageArray)
				{
					if(tempUIButtonMessage.trigger == UIButtonMessage.Trigger.OnClick)
					{
						tempUIButtonMessage.triggerClickHandler = triggerHandler;
						tempUIButtonMessage.hookClickHandler = hookHandler;
						break;
					}
				}
			}
		}
		
		// The screen collider is removed so the modal collider decides what can be clicked.
		DestroyScreenCollider();
	}
	public void AddPrefab(List<string> lstUIComponentName,
	                      string prefabName, 
	                      Vector3 arrowPosition,
	                      Vector3 arrowRotation,
	                      Vector3  arrowSize)
	{
		
	}
	
	// 缓存
	private void CreateModalCollider(GameObject parent)
	{

		// Reused if one exists; the guided click handlers remove it with DestroyImmediate.
		if(m_modalCollider == null)
		{
			m_modalCollider = parent.AddComponent<BoxCollider>();
			m_modalCollider.size = new Vector3(1366,768,0);
			m_modalCollider.center = new Vector3(0.0f, 0.0f , ModalColliderZOrder);
		}
	}
	
	// 消除layer
	private void DestroyModalCollider()
	{
		if(m_modalCollider != null)
		{
			DestroyImmediate(m_modalCollider);
			m_modalCollider = null;
		}
	}
	
	private void CreateScreenCollider()
	{
		if(m_screenCollider == null)
		{
			// Added on the parent at depth -30, in front of the modal collider's -20;
			// DestroyScreenCollider removes it at once.
			GameObject tempObject = gameObject.transform.parent.gameObject;
			
			m_screenCollider = tempObject.AddComponent<BoxCollider>();
			
			m_screenCollider.size = new Vector3(1366, 768, 0.0f);
			m_screenCollider.center = new Vector3(0.0f, 0.0f , -30);
		}
	}
	
	private void DestroyScreenCollider()
	{
		if(m_screenCollider)
		{
			DestroyImmediate(m_screenCollider);
			m_screenCollider = null;
		}
	}
	
	#endregion
}

/// <summary>
/// One drawn card built from a cardlist item in the card/getGacha reply; the item must have infoID,
/// level and activeSkillLevel keys.
/// </summary>
[System.Serializable]
public class GachaEntry
{
	public int infoID;
	public int level;
	public int skillLv;
	public int rank;
	
	/// <summary>
	/// Stays 1, and rank stays 0, when infoID is not in the character data table, so such cards are
	/// shown as robots.
	/// </summary>
	public int characterType = 1;
	public string modelName = string.Empty;
	
	public GachaEntry(Dictionary<string, object> data)
	{
		infoID = System.Convert.ToInt32(data["infoID"]);
		level = System.Convert.ToInt32(data["level"]);
		skillLv = System.Convert.ToInt32(data["activeSkillLevel"]);
		
		CCharacterDataEntry entry;
		if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.TryGetValue(infoID, out entry))
		{
			modelName = entry.m_sModel;
			// The table's box value starts at 1 while rank starts at 0; example: box 3 gives rank
			// 2.
			rank = entry.m_iBox - 1;
			characterType = entry.m_iCharacterType;
		}
	}
}
