/*
 * Runs the game's app-wide services from a CDaemon singleton. Initialize creates the persistent
 * MainPlayer and AppStore objects and fires eight asynchronous loads. Each load sets one flag in
 * m_bWaitLoading, which IsLoadFinished and GetInitializeString poll. The class also builds
 * characters from robot and pilot IDs, checked against CommonData's character table. It opens
 * message, wait and connect dialogs under an NGUI parent, and sends dialog results back by method
 * name to a receiver GameObject. CheckPlayerState warns when the card or item storage is full, and
 * its result callback opens in-game purchase or loads a scene.
 */
using System;

using UnityEngine;

/// <summary>
/// Travels as the message box's objData so that CallWhenShowPlayerStateResult knows the dialog
/// parent and the scene to load on cancel.
/// </summary>
class UIDialogParam
{
	public Transform m_parent;
	public string m_sScene;
}

public class GameApp : CDaemon<GameApp>
{
	/// <summary>
	/// Each value indexes m_bWaitLoading. eCount sizes that array, so it must stay last.
	/// </summary>
	enum ELoading
	{
		ePlayer,
		eCardGroup,
		eCardAlbum,
		eItem,
		eOnlineGift,
		eOption,
		eAVGRecord,
		eCardRecord,
		eCount
	}

	private CMainPlayer m_PC;

	/// <summary>
	/// Initialize resets every flag to false, and each flag turns true only when its load callback
	/// reports success.
	/// </summary>
	private bool[] m_bWaitLoading = new bool[(int)ELoading.eCount];

	public DateTime m_DateTime;
	private GameObject m_objNewGuide;
	private CNewGuide m_guide;
	/// <summary>
	/// Stops the player-state warning from stacking. ShowPlayerStateDialog clears it, and
	/// CallWhenShowPlayerStateResult sets it back.
	/// </summary>
	public bool m_bStateButton = true;

	private CUIMessageBox.CloseEventHandler m_reconnectCloseEventHander;

	private int m_iActivitySkillUpRate;
	public int ActivitySkillUpRate
	{
		get { return m_iActivitySkillUpRate; }
	}

	public GameApp()
	{
	}

	/// <summary>
	/// Only drops the reference. The next CheckMainPlayer call then builds a new "MainPlayer"
	/// object.
	/// </summary>
	public void Reset()
	{
		m_PC = null;
	}

	/// <summary>
	/// 是否完成載入 MainPlayer
	/// </summary>
	public bool IsLoadFinished()
	{
		// Before any Initialize call the flags are default false, so this returns false.
		foreach (bool bIsFinished in m_bWaitLoading)
		{
			if(bIsFinished == false)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Lazily creates the player on its own GameObject. DontDestroyOnLoad keeps it across scene
	/// loads.
	/// </summary>
	void CheckMainPlayer()
	{
		if( m_PC == null )
		{
			GameObject game = new GameObject("MainPlayer");
			DontDestroyOnLoad(game);
			m_PC = game.AddComponent<CMainPlayer>();
		}
	}

	public void CreateNewGuide()
	{
		if( m_guide == null )
		{
			m_objNewGuide = new GameObject("NewGuide");
			DontDestroyOnLoad(m_objNewGuide);
			m_guide = m_objNewGuide.AddComponent<CNewGuide>();
		}
	}

	public void ReleaseNewGuide()
	{
		if( m_guide != null )
		{
			DestroyImmediate(m_guide);
			m_guide = null;
			DestroyImmediate(m_objNewGuide);
			m_objNewGuide = null;
		}
	}

	/// <summary>
	/// Returns the UI text for the first unfinished load in enum order, or string.Empty once all
	/// are done. For example, if player and card group are loaded but the album is not, index 2
	/// gives UIContent(20003). eOption sits at index 5 yet maps to 20008.
	/// </summary>
	public string GetInitializeString()
	{
		string sInitialize = string.Empty;

		for( int i=0; i<m_bWaitLoading.Length; ++i )
		{
			if(m_bWaitLoading[i] == false )
			{
				switch((ELoading)i)
				{
				case ELoading.ePlayer:
					sInitialize  = CDaemon<CommonData>.Instance.UIContent(20001);
					break;

				case ELoading.eCardGroup:
					sInitialize  = CDaemon<CommonData>.Instance.UIContent(20002);
					break;

				case ELoading.eCardAlbum:
					sInitialize  = CDaemon<CommonData>.Instance.UIContent(20003);
					break;

				case ELoading.eItem:
					sInitialize  = CDaemon<CommonData>.Instance.UIContent(20004);
					break;

				case ELoading.eOnlineGift:
					sInitialize  = CDaemon<CommonData>.Instance.UIContent(20005);
					break;

				case ELoading.eAVGRecord:
					sInitialize  = CDaemon<CommonData>.Instance.UIContent(20006);
					break;

				case ELoading.eCardRecord:
					sInitialize  = CDaemon<CommonData>.Instance.UIContent(20007);
					break;

				case ELoading.eOption:
					sInitialize  = CDaemon<CommonData>.Instance.UIContent(20008);
					break;
				}
				// This break leaves the for loop, so only the first pending load is reported.
				break;
			}
		}

		return sInitialize;
	}

	/// <summary>
	/// 初始化
	/// </summary>
	public void Initialize(Transform parent)
	{
		// The AppStore and player must exist before the loads below call into m_PC.
		SetupAppStore();
		CheckMainPlayer();

		CDaemon<CommonData>.Instance.m_pSignInGiftTable.Initial_SignInGiftInfo();

		for( int i=0; i<m_bWaitLoading.Length; ++i )
		{
			m_bWaitLoading[i] = false;
		}

		// A null player leaves its flag false, so IsLoadFinished stays false. Nothing here retries
		// the load.
		m_PC.UpdateData(
				delegate(CPlayer player)
				{
					if(player != null)
					{
						m_bWaitLoading[(int)ELoading.ePlayer] = true;
					}
				}
				);
		
		m_PC.UpdateCardGroup(
				delegate(CPlayer player)
				{
					if(player != null)
					{
						m_bWaitLoading[(int)ELoading.eCardGroup] = true;
					}
				}
				);
		
		m_PC.LoadCardAlbum(
				delegate(CPlayer player)
				{
					if(player != null)
					{
						m_bWaitLoading[(int)ELoading.eCardAlbum] = true;
					}
				}
				);

		m_PC.LoadItemBag(
				delegate(CPlayer player)
				{
					if(player != null)
					{
						m_bWaitLoading[(int)ELoading.eItem] = true;
					}
				}
				);

		m_PC.UpdateOnlineGift(
				delegate(CPlayer player)
				{
					if(player != null)
					{
						m_bWaitLoading[(int)ELoading.eOnlineGift] = true;
					}
				}
				);

		m_PC.GetAVGRecord(
				delegate(CPlayer player)
				{
					if(player != null)
					{
						m_bWaitLoading[(int)ELoading.eAVGRecord] = true;
					}
				}
				);

		m_PC.UpdateCardRecord(
				delegate(CPlayer player)
				{
					if(player != null)
					{
						m_bWaitLoading[(int)ELoading.eCardRecord] = true;
					}
				}
				);

		// The option load reports a bool instead of a player, so success is tested directly.
		CDaemon<OptionSetting>.Instance.LoadOption(
				delegate(bool result)
				{
					if(result)
					{
						m_bWaitLoading[(int)ELoading.eOption] = true;
					}
				}
				); 
	}

	void SetupAppStore()
	{
		// Looked up by name so that repeated Initialize calls don't create a second AppStore.
		GameObject o = GameObject.Find("AppStore");

		if(o == null)
		{
			o = new GameObject("AppStore");
			o.AddComponent<AppStore>();
			GameObject.DontDestroyOnLoad(o);
		}
	}

	public CMainPlayer GetMainPlayer()
	{	
		// Creates the player on demand, so the result is never null.
		CheckMainPlayer();

		return m_PC;
	}

	public CNewGuide GetNewGuide()
	{
		return m_guide;
	}

	//取得玩家指定隊長 
	public CCharacter GetPlayerLeader(int iMode, EPoseType eType)
	{
		return GetPlayerTeam(0, iMode, eType);
	}
	
	//取得玩家指定隊伍
	public CCharacter GetPlayerTeam(int iIndex, int iMode, EPoseType eType)
	{
		// Team slot 0 is what GetPlayerLeader uses. Both the robot card and the pilot card must
		// resolve, or the result is null.
		if(m_PC != null && m_PC.m_CardPairGroup.ContainsKey( iIndex ))
		{
			CCard robot = m_PC.GetCardInfo(m_PC.m_CardPairGroup[ iIndex ].robotCard);
			CCard human = m_PC.GetCardInfo(m_PC.m_CardPairGroup[ iIndex ].pilotCard);
			
			
			if( robot != null && human != null )
			{
				return CreateCharacter(robot.infoID, human.infoID, iMode, eType);			
			}			
		}
		return null;
	}

    //建立角色
    public CCharacter CreateCharacter(int iRobotID, int iHumanID, int iMode, EPoseType eType)
    {
        return CreateCharacter(iRobotID, iHumanID, iMode, eType, EFightingType.eNormal, true);
    }

    public CCharacter CreateCharacter(int iRobotID, int iHumanID, int iMode, EPoseType eType, bool bWeapon)
    {
        return CreateCharacter(iRobotID, iHumanID, iMode, eType, EFightingType.eNormal, bWeapon);
    }

    //建立角色
    public CCharacter CreateCharacter(int iRobotID, int iHumanID, int iMode, EPoseType eType, EFightingType eFightingType, bool bWeapon)
    {
        // The type check applies only when an ID is in the table. An unknown ID skips it and goes
        // straight to Init. Robots must be type 1 and pilots type 2.
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(iRobotID))
        {
            int iType = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iRobotID].m_iCharacterType;
            if (iType != 1)//不是機器人
            {
                return null;
            }
        }
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(iHumanID))
        {
            int iType = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iHumanID].m_iCharacterType;
            if (iType != 2)//不是駕駛員
            {
                return null;
            }
        }

        // For example, robot 12 and pilot 34 give "Character12:34". If Init returns false, null is
        // returned.
        GameObject objCharacter = new GameObject("Character" + iRobotID.ToString() + ":" + iHumanID.ToString());
        CCharacter character = objCharacter.AddComponent<CCharacter>();
        if (character.Init(iRobotID, iHumanID, iMode, eType, eFightingType, bWeapon))
        {
            return character;
        }
        return null;
    }

	//檢查玩家角色卡牌倉位與道具倉位狀態
	public bool CheckPlayerState(Transform parent, bool bCheckCard = true, bool bCheckItem = true)
	{
		// The && short-circuits, so IsCardFull or IsItemFull isn't called when its check is
		// disabled. m_PC must already exist.
		return ShowPlayerStateDialog(parent, bCheckCard && m_PC.IsCardFull(), bCheckItem && m_PC.IsItemFull());
	}

	/// <summary>
	/// 顯示玩家狀態警告
	/// </summary>
	/// <param name="bCardFull">卡牌倉位是否已滿</param>
	/// <param name="bItemFull">道具倉位是否已滿</param>
	/// <returns>是/否已觸發UI</returns>
	public bool ShowPlayerStateDialog(Transform parent, bool bCardFull, bool bItemFull)
	{
		string warningText = string.Empty;
		// Card storage is checked first, so item storage only produces a warning when cards are
		// not full.
		if( bCardFull == true )
		{
			warningText = CDaemon<CommonData>.Instance.UIContent(100006);
			//必須優先處理卡片倉位不足的狀態
		}
		else if( bItemFull == true )
		{
			warningText = CDaemon<CommonData>.Instance.UIContent(100007);
		}
		
		// True is returned whenever a warning applies, even if m_bStateButton stops a second
		// dialog from being shown.
		if( warningText != string.Empty )
		{
			if( m_bStateButton == true )
			{
				m_bStateButton = false;
				
				UIDialogParam param = new UIDialogParam();
				param.m_parent = parent;
				param.m_sScene = string.Empty;

				// The cancel choice sends the player to the scene where the full storage can be
				// handled.
				if( bCardFull == true )
				{
					param.m_sScene = "robot_room";
				}
				else if( bItemFull == true )
				{
					param.m_sScene = "MainMenu";
				}

				CUIMessageBox active = UIDialog(parent, 
	         	warningText, 
				CDaemon<CommonData>.Instance.UIContent(100008),
				CDaemon<CommonData>.Instance.UIContent(100009),
				param as object, this.gameObject, "CallWhenShowPlayerStateResult");
				if(active != null)
				{
					// Shifts the dialog by -200 on z from where OpenWindow placed it.
					active.transform.localPosition -= new Vector3(0f, 0f, 200f);
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// result.m_id holds flag bits, and OK is tested before CANCEL. On cancel, the scene is loaded
	/// only if it isn't already the current one. The flag is restored and objData released in every
	/// case.
	/// </summary>
	void CallWhenShowPlayerStateResult(ResultPacket result)
	{
		UIDialogParam param = (UIDialogParam)result.m_objData;

		if((result.m_id & (int)ResultPacket.ECommonResult.OK) == (int)ResultPacket.ECommonResult.OK)
		{
			_OpenInGamePurchase(param.m_parent);

		}
		else if((result.m_id & (int)ResultPacket.ECommonResult.CANCEL) == (int)ResultPacket.ECommonResult.CANCEL)
		{
			if( param.m_sScene != string.Empty && Application.loadedLevelName != param.m_sScene )
			{
				CDaemon<CommonData>.Instance.LoadScene(param.m_sScene);
			}
		}
		m_bStateButton = true;
		result.m_objData = null;
	}

	/// <summary>
	/// 建立內購
	/// </summary>
	public void _OpenInGamePurchase(Transform parent)
	{
		_OpenInGamePurchase(parent, null);
	}

	public void _OpenInGamePurchase(Transform parent, Action<UIInGamePurchaseControl> callback)
	{
		// If the window fails to open, this returns without invoking callback.
		GameObject o = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIInGamePurchase/UIInGamePurchase", parent.gameObject, CUITool.WindowType.WT_INGAMEPURCHASE, Vector2.zero, Vector3.one);

		if(o == null)
		{
			return;
		}

		UIInGamePurchaseControl c = o.GetComponent<UIInGamePurchaseControl>();

		if(callback != null)
		{
			callback(c);
		}
	}


	//產生UI對話項目
	public CUIMessageBox UIDialog(Transform parent, string text, GameObject goEventReceiver, string callWhenResult)
	{
		return UIDialog(parent, text, string.Empty, string.Empty, null, goEventReceiver, callWhenResult);
	}
	
	//產生UI對話項目
	public CUIMessageBox UIDialog(Transform parent, string text, object objData, GameObject goEventReceiver, string callWhenResult)
	{
		return UIDialog(parent, text, string.Empty, string.Empty, objData, goEventReceiver, callWhenResult);
	}
	
	//產生UI對話項目
	public CUIMessageBox UIDialog(Transform parent, string text, string sOK, string sCancel, GameObject goEventReceiver, string callWhenResult)
	{
		return UIDialog(parent, text, sOK, sCancel, null, goEventReceiver, callWhenResult);
	}

	public CUIMessageBox UIDialog(Transform parent, string text, string sOK, string sCancel, object objData, GameObject goEventReceiver, string callWhenResult)
	{
		// OK + CANCEL gives a two-button box. Its result goes to the method named callWhenResult
		// on goEventReceiver.
		CUIMessageBox UIMessage = _UIMessage(parent, text, sOK, sCancel, (int)ResultPacket.ECommonResult.OK + (int)ResultPacket.ECommonResult.CANCEL, objData);
		
		if( UIMessage != null )
		{
			UIMessage.ResultEventReceiver = goEventReceiver;
			UIMessage.CallWhenResult = callWhenResult;
		}
		
		return UIMessage;
	}

	//產生UI對話項目
	public CUIMessageBox UIMessage(Transform parent, string text, GameObject goEventReceiver = null, string callWhenClose = "")
	{
		return UIMessage(parent, text, string.Empty, goEventReceiver, callWhenClose);
	}

	//產生UI對話項目
	public CUIMessageBox UIMessage(Transform parent, string text, string sOK, GameObject goEventReceiver, string callWhenClose)
	{
		// An OK-only box. Closing it calls the method named callWhenClose on goEventReceiver.
		CUIMessageBox UIMessage = _UIMessage(parent, text, sOK, string.Empty, (int)ResultPacket.ECommonResult.OK, null);
		
		if( UIMessage != null )
		{
			UIMessage.CloseEventReceiver = goEventReceiver;
			UIMessage.CallWhenClose = callWhenClose;
		}
		return UIMessage;
	}
	
	//產生UI對話項目
	private CUIMessageBox _UIMessage(Transform parent, string text, string sOK, string sCancel, int iKind, object objData)
	{
		CUIMessageBox UIMessage = null;
		GameObject obj = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICommon/UIMessageBox",parent.gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
		if(obj != null)
		{
			UIMessage = obj.GetComponent<CUIMessageBox>();
			if(UIMessage != null)
			{
				UIMessage.Init(parent.gameObject, obj, sOK, sCancel, iKind, objData);
				UIMessage.Message = text;
			}
		}
		return UIMessage;
	}

	public Transform _GetDialogParent()
	{
		// Returns the first centre-anchored UIAnchor found, or null if the scene has none.
		foreach( UIAnchor selecter in FindObjectsOfType(typeof(UIAnchor)))
		{
			if( selecter.side == UIAnchor.Side.Center )
			{
				return selecter.transform;
			}
		}

		return null;
	}

	//產生UI對話項目:連接對話
	public GameObject UIConnect()
	{	
		Transform parent = _GetDialogParent();
		if(parent == null)
		{
			return null;
		}

		Transform objOBJ = (Transform)Instantiate(Resources.Load("ScenePageData/UICommon/UIConnect", typeof(Transform)));
		objOBJ.parent = parent;
		objOBJ.localScale = Vector3.one;
		objOBJ.localPosition = Vector3.zero;
		
		Vector3 vOffest = Vector3.zero;
		// Overrides the zero position with z = -450 relative to the anchor.
		vOffest.z = -450f;
		objOBJ.localPosition = vOffest;
		return objOBJ.gameObject;
	}
	
	/// <summary>
	/// CUIMessageBox invokes this by the name passed in UIReconnect. The handler is cleared so it
	/// runs at most once.
	/// </summary>
	private void CallWhenReconnectClose()
	{
		if( m_reconnectCloseEventHander != null )
		{
			m_reconnectCloseEventHander();
			m_reconnectCloseEventHander = null;
		}
	}
	
	public CUIMessageBox UIReconnect(CUIMessageBox.CloseEventHandler close)
	{
		Transform parent = _GetDialogParent();
		if(parent == null)
		{
			return null;
		}
		
		// Stored here because the message box reports its close only by method name and cannot
		// carry the delegate.
		m_reconnectCloseEventHander = close;
		
		// Text comes from UIContentLocal, and the box is placed at z = -500.
		CUIMessageBox messageBox = UIMessage(parent, CDaemon<CommonData>.Instance.UIContentLocal(100004), gameObject,"CallWhenReconnectClose");
		if(messageBox != null)
		{
			messageBox.transform.localPosition = new Vector3(0,0,-500f);
		}
		return messageBox;
	}
	
	
	//產生UI對話項目:等待連線
	public GameObject UIWaiting(Transform parent, int size)
	{
		return UIWaiting(parent, string.Empty, size);
	}
	
	public GameObject UIWaiting(Transform parent, int contentID, int size)
	{
		// Skips CommonData while the app is quitting and returns null instead.
		if(!CDaemon<CommonData>.isQuitting)
		{
			return UIWaiting(parent, CDaemon<CommonData>.Instance.UIContent(contentID), size);
		}
		return null;
	}
	
	public GameObject UIWaiting(Transform parent, string text, int size)
	{
		GameObject waiting = Resources.Load("ScenePageData/UICommon/UIWaiting") as GameObject;
		if(waiting)
		{
			GameObject objOBJ = Instantiate(waiting) as GameObject;
			if(objOBJ)
			{
				// size scales x and y only. For example, size 2 gives (2, 2, 1).
				Vector3 vScale = Vector3.one * size;
				vScale.z = 1f;
				
				
				objOBJ.name = "UIWaiting";
				// Parented to parent's own parent at parent's local position, so the spinner
				// becomes a sibling laid over the given transform.
				objOBJ.transform.parent = parent.parent;
				objOBJ.transform.localPosition = parent.localPosition;
				objOBJ.transform.localScale = vScale;
				
				UILabel UITitle = objOBJ.GetComponent<UILabel>();			
				if(UITitle)
				{
					UITitle.text = text;
				}
				return objOBJ;
			}
		}
		return null;
	}
	
	public void CreateScrollText( GameObject parent, Vector3 position , int UIID )
	{
		// Cloned as a child of parent, and the UIID is handed to CUIScrollText.
		GameObject text = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UICommon/UIScrollText");
		if( text )
		{
			GameObject obj = NGUITools.AddChild(parent,text);
			if( obj )
			{
				obj.transform.localPosition = position;
				obj.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				
				CUIScrollText messageText = obj.GetComponent<CUIScrollText>();
				if( messageText )
				{
					messageText.UIID = UIID;
				}
			}
		}
	}

	public void LoadActivitySkillUpRate(Action onLoaded)
	{
		// The rate is zeroed before summing, so repeated loads don't accumulate. For example,
		// activities with skillUpRate 5 and 10 give 15. onLoaded runs after the sum.
		m_PC.UpdateActivity(
				delegate(CPlayer player)
				{
					m_iActivitySkillUpRate = 0;

					foreach( int key in m_PC.activityList )
					{
						var activity = CDaemon<CommonData>.Instance.Activity[key];
						m_iActivitySkillUpRate += activity.skillUpRate;
					}

					if(onLoaded != null)
					{
						onLoaded();
					}
				}
		);
	}
}
