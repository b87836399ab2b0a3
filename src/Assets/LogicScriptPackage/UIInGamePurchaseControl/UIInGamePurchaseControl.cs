/*
 * Runs an in-game purchase window. Awake checks the assigned property component and wires its
 * buttons and card-manager callbacks. A coroutine then waits for the card manager to be ready,
 * scales the window up from near zero, and raises OnControlInitialize. Store purchases go through
 * AppStore with a prefixed product ID. Stamina and capacity purchases open one confirmation dialog
 * at a time and spend money through the main player. Results refresh the crystal text from the
 * player's Gold and, when a HUD is cached, reload player data into it. Closing scales the window
 * back down and destroys the object.
 */
using UnityEngine;
using System.Collections;

using MiniJSON;
using System;
using System.Collections.Generic;


public class UIInGamePurchaseControl : NGUIControlExBase
{
	//===============================================================================
	public DelegateCloseEvent OnUIControlClose;
	public delegate void DelegateCloseEvent(UIInGamePurchaseControl sender, object parameter);
	
	/// <summary>
	/// Raised with false when Awake validation fails, just before the object is destroyed, and with
	/// true once the opening tween finishes.
	/// </summary>
	public DelegateEvent OnControlInitialize;
	public delegate void DelegateEvent(UIInGamePurchaseControl sender, object parameter);

	public delegate void ExternalPlayerUpdateHandler(CPlayer player);
	/// <summary>
	/// Called by OnExternalPlayerUpdate, which promo-code redemption uses instead of OnPlayerUpdate
	/// when no HUD is cached.
	/// </summary>
	public ExternalPlayerUpdateHandler OnExternalPlayerUpdateHandler;
	//===============================================================================		

	[SerializeField]
	protected UIInGamePurchaseProperty m_UIProperty = null;

	/// <summary>
	/// One tween is reused for both opening and closing; its from, to and onFinished are rewritten
	/// before each play.
	/// </summary>
	private TweenScale m_CachedTweenScale;

	public UIPanel m_DialogPanel;
	public UILabel m_RecoverAPButtonLabel;
	public UILabel m_ExtendRobotRoomButtonLabel;
	public UILabel m_ExtendBackpackButtonLabel;
	public UILabel m_AddMaxFriendButtonLabel;

	public CUIMainPlayerHUD m_MainPlayerHUD;

	/// <summary>
	/// Filled by the chained web requests in Start; until they answer, the friend dialog shows 0 as
	/// the current count.
	/// </summary>
	private int m_PlayerFriendAmount = 0;

	/// <summary>
	/// Set in Start only when the main player exists; the recover-stamina and robot-room paths
	/// check it before spending.
	/// </summary>
	private CMainPlayer m_PC;

	public GameObject m_BuyBackground1;
	public GameObject m_BuyBackground2;
	public GameObject m_BuyBackground3;

	/// <summary>
	/// Holds the open dialog; while it is non-null both dialog openers return null, so only one
	/// dialog can be opened.
	/// </summary>
	private GameObject m_Message;

	/// <summary>
	/// Marks the pending money spend as a backpack extension so that a successful result notifies
	/// the backpack UI; _OnExpendMoneyEnd clears it after every result.
	/// </summary>
	private bool m_bExtendBackpack = false;
	//===============================================================================
	private void _AssignUIContent()
	{
		m_RecoverAPButtonLabel.text = CDaemon<CommonData>.Instance.UIContent(18008);
		m_ExtendRobotRoomButtonLabel.text = CDaemon<CommonData>.Instance.UIContent(18009);
		m_ExtendBackpackButtonLabel.text = CDaemon<CommonData>.Instance.UIContent(18010);
		m_AddMaxFriendButtonLabel.text = CDaemon<CommonData>.Instance.UIContent(18011);
	}
	//===============================================================================	
	protected override bool _OnControlAwake()
	{	
		base._OnControlAwake();
		
		// Short-circuit order matters: _EventInitialize dereferences the property's buttons and
		// card manager, so it only runs once the property has been validated.
		if(!_UIPropertyInitialize() ||
		   !_EventInitialize())
		{
			if(OnControlInitialize != null)
			{
				OnControlInitialize(this, false);
			}
			
			Destroy(gameObject);
			return false;
		}		
		
		// Showing is deferred until the card manager reports ready.
		StartCoroutine(_WaitedCardManageInitialized());

		return true;
	}
	//===============================================================================
	protected override bool _OnControlDespose()
	{
		base._OnControlDespose();

		m_UIProperty = null;		
		
		if(OnUIControlClose != null)
		{
			OnUIControlClose(this, true);
		}		
		
		return true;
	}
	//===============================================================================
	protected bool _UIPropertyInitialize()
	{
		// A serialized reference takes priority; otherwise the component on the same object is
		// used.
		if(m_UIProperty == null)
		{
			m_UIProperty = gameObject.GetComponent<UIInGamePurchaseProperty>();
		}
				
		if(m_UIProperty == null)
		{
			Debug.LogError("unassigned UIProperty, self destroy");
			return false;
		}

		if(m_UIProperty.UIWindow == null)
		{
			Debug.LogError("unassigned UIProperty.UIWindow, self destroy");
			return false;			
		}

		if(m_UIProperty.OverLay == null)
		{
			Debug.LogError("unassigned UIProperty.OverLay, self destroy");
			return false;						
		}

		if(m_UIProperty.CardManager == null)
		{
			Debug.LogError("unassigned UIProperty.CardManager, self destroy");
			return false;				
		}		
		
		// Reuses a TweenScale already on the window or adds one, so later shows and closes always
		// have a tweener.
		m_CachedTweenScale = m_UIProperty.UIWindow.GetComponent<TweenScale>();
		
		if(m_CachedTweenScale == null)
		{
			m_CachedTweenScale = m_UIProperty.UIWindow.AddComponent<TweenScale>();
		}

		// The window starts at a near-zero, not zero, scale with a tween whose from and to are
		// equal, so nothing is visible until _Show sets a real target.
		Vector3 scaleValue = Vector3.one * 0.00000000000000000001f;
		m_UIProperty.UIWindow.transform.localScale = scaleValue;		
		m_CachedTweenScale.from = scaleValue;
		m_CachedTweenScale.to = scaleValue;
		m_CachedTweenScale.method = UITweener.Method.EaseInOut;		
		m_CachedTweenScale.duration = 0.3f;		
		m_CachedTweenScale.Reset();
		
		m_MainPlayerHUD = CDaemon<GameApp>.Instance.GetMainPlayer().UIMainPlayerHUD;

		return true;		
	}
	//===============================================================================
	protected bool _EventInitialize()
	{
		NGUIEventUnit eventUnit;
		
		eventUnit = NGUIEventUnit.AccquireComponent(m_UIProperty.ExitButton);
		eventUnit.onClick = _OnCancelButtonClickEvent;
		
		// The card manager calls back into this control for page text, for refreshes after Tapjoy
		// earnings, and for item purchases.
		UIProperty.CardManager.onPageRefresh = _OnCardManagerRefresh;
		
		UIProperty.CardManager.onTapjoyRefresh = _OnTapjoyRefresh;
		
		eventUnit = NGUIEventUnit.AccquireComponent(m_UIProperty.PrevButton);
		eventUnit.onClick = _OnPrevButtonClickEvent;
				
		eventUnit = NGUIEventUnit.AccquireComponent(m_UIProperty.NextButton);
		eventUnit.onClick = _OnNextButtonClickEvent;

		UIProperty.CardManager.onBuyItem = _OnBuyItem;

		return true;
	}
	//===============================================================================
	private IEnumerator _WaitedCardManageInitialized()
	{
		// Polls once per frame until ManagerReady is true; there is no timeout.
		while(!UIProperty.CardManager.ManagerReady)
		{
			yield return null;
		}
		
		// Stretches the overlay to the screen size in pixels; z stays 1 from Vector3.one.
		Vector3 screenSize = Vector3.one;
		screenSize.x = Screen.width;
		screenSize.y = Screen.height;
		
		m_UIProperty.OverLay.transform.localScale = screenSize;		

		_Show();
	}
	//===============================================================================
	private void _EnableUI(bool enabled)
	{
		// The overlay is activated in both states; only its local z changes, to 0 when enabled and
		// to -10 when disabled.
		m_UIProperty.OverLay.SetActive(true);
		
		if(enabled)
		{
			Vector3 position = m_UIProperty.OverLay.transform.localPosition;
			position.z = 0.0f;
			m_UIProperty.OverLay.transform.localPosition = position;
		}
		else
		{
			Vector3 position = m_UIProperty.OverLay.transform.localPosition;
			position.z = -10.0f;
			m_UIProperty.OverLay.transform.localPosition = position;
		}
	}
	//===============================================================================
	private void _OnCancelButtonClickEvent(NGUIEventUnit sender, object parameter)
	{
		_Close();
	}
	//===============================================================================
	private void _OnConfirmButtonClickEvent(NGUIEventUnit sender, object parameter)
	{
		_Close();		
	}
	//===============================================================================
	private void _OnCardManagerRefresh(UIInGamePurchaseCardManager sender)
	{
		// CurrentPageIndex is zero-based, so index 2 of 12 pages gives "3 / 12". The "##" format
		// prints zero as an empty string, so a total of 0 shows as "1 / ".
		int page = sender.CurrentPageIndex + 1;
		int totalPage = sender.TotalPageCount;

		string pageText = page.ToString("##") + " / " + totalPage.ToString("##");

		m_UIProperty.AmountText = pageText;
	}
	
	private void _OnTapjoyRefresh(UIInGamePurchaseCardManager sender)
	{
		// Player data is reloaded only when a HUD exists. The crystal text below is set at once
		// from m_PC's current gold, and OnPlayerUpdate sets it again when UpdateData calls back.
		if(m_MainPlayerHUD != null)
		{
			CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
			player.UpdateData(OnPlayerUpdate);
		}

		if(m_PC != null)
		{
			m_UIProperty.CrystalText = m_PC.Gold.ToString();
		}
	}

	private void _OnPrevButtonClickEvent(NGUIEventUnit sender, object parameter)
	{
		// m_UIProperty is null after disposal, so page clicks arriving then are ignored.
		if(m_UIProperty == null)
		{
			return;
		}

		m_UIProperty.CardManager.target.PrevPage();
	}
	//===============================================================================
	private void _OnNextButtonClickEvent(NGUIEventUnit sender, object parameter)
	{
		if(m_UIProperty == null)
		{
			return;
		}

		m_UIProperty.CardManager.target.NextPage();
	}
	//===============================================================================
	private void _Show()
	{
		// The overlay is pushed to z -10 for the length of the tween and restored in
		// _OnShowFinish.
		_EnableUI(false);
		
		m_CachedTweenScale.from = Vector3.one * 0.00000000000000000001f;		
		m_CachedTweenScale.to = Vector3.one;
		m_CachedTweenScale.Reset();
		m_CachedTweenScale.Play(true);
		// _OnShowFinish clears this handler, so the closing tween does not rerun the show logic.
		m_CachedTweenScale.onFinished = (UITweener tweener) => { _OnShowFinish(); };
	}
	//===============================================================================
	private void _OnShowFinish()
	{
		_EnableUI(true);

		m_CachedTweenScale.onFinished = null;	
		// Card creation is requested only after the window has fully opened.
		m_UIProperty.CardManager.CreateManager = true;
		
		if(OnControlInitialize != null)
		{
			OnControlInitialize(this, true);
		}		
	}	
	//===============================================================================
	private void _Close()
	{
		_EnableUI(false);
		
		m_CachedTweenScale.from = Vector3.one;
		// Mirrors _Show in reverse, scaling from full size back to near zero before _OnCloseFinish
		// destroys the object.
		m_CachedTweenScale.to = Vector3.one * 0.00000000000000000001f;
		m_CachedTweenScale.Reset();
		m_CachedTweenScale.Play(true);
		m_CachedTweenScale.onFinished = (UITweener tweener) => { _OnCloseFinish(); };
	}
	//===============================================================================
	private void _OnCloseFinish()
	{
		m_CachedTweenScale.onFinished = null;
		m_UIProperty.OverLay.SetActive(false);
		Destroy(gameObject);
	}
	//===============================================================================
	private void _OnBuyItem(UIInGamePurchaseItemProperty sender)
	{
		// The connecting indicator is created before the purchase and destroyed inside the handler
		// when the store reports back.
		GameObject uiConnect = CDaemon<GameApp>.Instance.UIConnect();

		// The store ID is the item's ProductID with a "MW" prefix; for example, ProductID 100
		// becomes "MW100".
		string ID = "MW" + sender.ProductID;

		// Assigning replaces any earlier handler, so only the latest purchase's callback is kept.
		AppStore.Instance.PurchaseHanlder = delegate(string code) {

			if(uiConnect != null)
			{
				Destroy(uiConnect);
			}
			
			// A non-empty code counts as success and refreshes gold and the HUD; an empty code
			// shows the other message. Both branches hide the dialog panel.
			if(code.Length != 0)
			{        
				m_UIProperty.CrystalText = CDaemon<GameApp>.Instance.GetMainPlayer().Gold.ToString();

				if(m_MainPlayerHUD != null)
				{
					CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
					player.UpdateData(OnPlayerUpdate);
				}

				CUIMessageBox pMsgBox = CDaemon<GameApp>.Instance.UIMessage(CDaemon<GameApp>.Instance._GetDialogParent(), CDaemon<CommonData>.Instance.UIContent(18020), null, string.Empty);
				// Result message boxes in this class are all placed at local z -500.
				pMsgBox.transform.localPosition = new Vector3(0.0f, 0.0f, -500.0f);

				m_DialogPanel.gameObject.SetActive(false);
			}
			else
			{
				CUIMessageBox pMsgBox =  CDaemon<GameApp>.Instance.UIMessage(CDaemon<GameApp>.Instance._GetDialogParent(), CDaemon<CommonData>.Instance.UIContent(18021), null, string.Empty);
				pMsgBox.transform.localPosition = new Vector3(0.0f, 0.0f, -500.0f);

				m_DialogPanel.gameObject.SetActive(false);
			}
		};
		
		AppStore.Instance.PurchaseItem(ID);
	}
	//===============================================================================
	private UIPurchaseMessageDialogControl _OpenUIPurchaseMessageDialog()
	{
		if(m_Message != null)
		{
			return null;
		}

		UIPurchaseMessageDialogControl pControl = null;		
		GameObject pDialog = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIInGamePurchase/UIPurchaseMessageDialog");
		
		if (pDialog)
		{
			// The dialog is parented under the dialog panel, which is then activated; the result
			// handlers deactivate the panel again.
			m_Message = NGUITools.AddChild(m_DialogPanel.gameObject, pDialog);

			if (m_Message)
			{
				pControl = m_Message.GetComponent<UIPurchaseMessageDialogControl>();

				m_DialogPanel.gameObject.SetActive(true);
			}
		}

		return pControl;
	}
	//===============================================================================
	private void _OnExpendMoneyEnd(int result)
	{
		string text = string.Empty;

		// Result 0 is success and refreshes the HUD, the crystal text and, for backpack
		// extensions, the backpack UI. Results 1 and 2 pick their own messages. Any other value
		// shows an empty message.
		switch(result)
		{
		case 0:
			{
				CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();

				if(m_MainPlayerHUD != null)
				{
					player.UpdateData(OnPlayerUpdate);
				}

				text = CDaemon<CommonData>.Instance.UIContent(18020);

				if(m_PC != null)
				{
					m_UIProperty.CrystalText = m_PC.Gold.ToString();
				}

				if(m_bExtendBackpack && player.UIBackpack != null)
				{
					player.UIBackpack.OnInGamePurchaseExtendSucc();
				}
			}			
			break;

		case 1:
			text = CDaemon<CommonData>.Instance.UIContent(10007);
			break;

		case 2:
			text = CDaemon<CommonData>.Instance.UIContent(11025);
			break;
		}

		CUIMessageBox pMsgBox =  CDaemon<GameApp>.Instance.UIMessage(CDaemon<GameApp>.Instance._GetDialogParent(), text, null, string.Empty);
		pMsgBox.transform.localPosition = new Vector3(0.0f, 0.0f, -500.0f);
		
		m_DialogPanel.gameObject.SetActive(false);

		m_bExtendBackpack = false;
	}
	//===============================================================================
	private void _OnRecoverAPDialogBeforeEnd(UIPurchaseMessageDialogControl sender)
	{
		if(sender.IsOK && m_PC != null)
		{
			// Uses an inline result handler instead of _OnExpendMoneyEnd. Success refreshes only
			// the crystal text, and result 2 uses message 18023 rather than 11025.
			m_PC.ExpendMoneyByType(ExpendMoneyType.eRecoverStamina, 
			                       delegate(int result) 
			                       {
									   string text = string.Empty;
				
				switch(result)
				{
				case 0:
					text = CDaemon<CommonData>.Instance.UIContent(18020);

					if(m_PC != null)
					{
						m_UIProperty.CrystalText = m_PC.Gold.ToString();
					}					
					break;

					case 1:
					text = CDaemon<CommonData>.Instance.UIContent(10007);
					break;
					
				case 2:
					text = CDaemon<CommonData>.Instance.UIContent(18023);
					break;							
				}
				
				CUIMessageBox pMsgBox =  CDaemon<GameApp>.Instance.UIMessage(CDaemon<GameApp>.Instance._GetDialogParent(), text, null, string.Empty);
				pMsgBox.transform.localPosition = new Vector3(0.0f, 0.0f, -500.0f);
							
				m_DialogPanel.gameObject.SetActive(false);
				
			});
		}
		else
		{
			// Cancelling, or having no cached player, only hides the dialog panel.
			m_DialogPanel.gameObject.SetActive(false);
		}
	}
	//===============================================================================
	private void _OnRecoverAPDialogEnd()
	{		
	}
	//===============================================================================
	private void _OnRecoverAPButtonClick()
	{
		UIPurchaseMessageDialogControl pControl = _OpenUIPurchaseMessageDialog();
		
		if(pControl == null)
		{
			return;
		}
		
		CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();		
		
		pControl.onUIBeforeEnd = _OnRecoverAPDialogBeforeEnd ;
		pControl.onUIEnd = _OnRecoverAPDialogEnd;		
		
		// The %cost placeholder is replaced with the raw setting string.
		string strUICost = CDaemon<CommonData>.Instance.GetSetting("StaminaRecoveryPrice");	

		pControl.m_UIMainMessage.text = CDaemon<CommonData>.Instance.UIContent(18012).Replace("%cost", strUICost);
		pControl.m_UISecondMessage.text = CDaemon<CommonData>.Instance.UIContent(18013) + player.Stamina + "/" + player.MaxStamina;		
	}
	//===============================================================================
	private void _OnExtendRobotRoomDialogBeforeEnd(UIPurchaseMessageDialogControl sender)
	{
		if(sender.IsOK && m_PC != null)
		{
			m_PC.ExpendMoneyByType(ExpendMoneyType.eExtendCardCapacity, _OnExpendMoneyEnd);
		}
		else
		{
			m_DialogPanel.gameObject.SetActive(false);
		}
	}
	//===============================================================================
	private void _OnExtendRobotRoomDialogEnd()
	{		
	}
	//===============================================================================
	private void _OnExtendRobotRoomButtonClick()
	{
		UIPurchaseMessageDialogControl pControl = _OpenUIPurchaseMessageDialog();
		
		if(pControl == null)
		{
			return;
		}
		
		CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();		
		
		pControl.onUIBeforeEnd = _OnExtendRobotRoomDialogBeforeEnd;
		pControl.onUIEnd = _OnExtendRobotRoomDialogEnd;		
		
		string strUICost = CDaemon<CommonData>.Instance.GetSetting("CardCapacityPrice");
		string strUISize = CDaemon<CommonData>.Instance.GetSetting("CardCapacityExtension");

		pControl.m_UIMainMessage.text = CDaemon<CommonData>.Instance.UIContent(18014).Replace("%cost", strUICost).Replace("%size", strUISize);
		// The second line reads as current/maximum; for example, 45 cards with a capacity of 50
		// appends "45/50" to the prefix text.
		pControl.m_UISecondMessage.text = CDaemon<CommonData>.Instance.UIContent(18015) + player.m_CardAlbum.Count + "/" + player.MaxCardCapacity;		
	}
	//===============================================================================
	private void _OnExtendBackpackDialogBeforeEnd(UIPurchaseMessageDialogControl sender)
	{
		if(sender.IsOK)
		{
			// Set before spending so the shared result handler knows to notify the backpack UI.
			m_bExtendBackpack = true;
			m_PC.ExpendMoneyByType(ExpendMoneyType.eExtendItemCapacity, _OnExpendMoneyEnd);
		}
		else
		{
			m_DialogPanel.gameObject.SetActive(false);
		}
	}
	//===============================================================================
	private void _OnExtendBackpackDialogEnd()
	{		
	}
	//===============================================================================
	private void _OnExtendBackpackButtonClick()
	{
		UIPurchaseMessageDialogControl pControl = _OpenUIPurchaseMessageDialog();
		
		if(pControl == null)
		{
			return;
		}
		
		CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();		
		
		pControl.onUIBeforeEnd = _OnExtendBackpackDialogBeforeEnd;
		pControl.onUIEnd = _OnExtendBackpackDialogEnd;
		
		// Element 3 of the MaxItemCapacity list is used as the cost and element 2 as the size; the
		// list needs at least four entries or indexing throws.
		List<object> backpackPriceList = CDaemon<CommonData>.Instance.GetSettingAsJsonValue("MaxItemCapacity").GetList();
		string strUICost = Convert.ToString(backpackPriceList[3]);
		string strUISize = Convert.ToString(backpackPriceList[2]);

		pControl.m_UIMainMessage.text = CDaemon<CommonData>.Instance.UIContent(18016).Replace("%cost", strUICost).Replace("%size", strUISize);
		pControl.m_UISecondMessage.text = CDaemon<CommonData>.Instance.UIContent(18017) + player.m_ItemBag.Count + "/" + player.MaxItemBag;		
	}
	//===============================================================================
	private void _OnAddMaxFriendDialogBeforeEnd(UIPurchaseMessageDialogControl sender)
	{
		if(sender.IsOK)
		{
			m_PC.ExpendMoneyByType(ExpendMoneyType.eExtendFriendCapacity, _OnExpendMoneyEnd);
		}
		else
		{
			m_DialogPanel.gameObject.SetActive(false);
		}
	}
	//===============================================================================
	private void _OnAddMaxFriendDialogEnd()
	{		
	}
	//===============================================================================
	private void _OnAddMaxFriendButtonClick()
	{
		UIPurchaseMessageDialogControl pControl = _OpenUIPurchaseMessageDialog();
		
		if(pControl == null)
		{
			return;
		}
		
		CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();		
		
		pControl.onUIBeforeEnd = _OnAddMaxFriendDialogBeforeEnd;
		pControl.onUIEnd = _OnAddMaxFriendDialogEnd;
		
		string strUICost = CDaemon<CommonData>.Instance.GetSetting("FriendCapacityPrice");
		string strUISize = CDaemon<CommonData>.Instance.GetSetting("FriendCapacityExtension");
		
		pControl.m_UIMainMessage.text = CDaemon<CommonData>.Instance.UIContent(18018).Replace("%cost", strUICost).Replace("%size", strUISize);
		// The current friend count comes from m_PlayerFriendAmount, not from the player object.
		pControl.m_UISecondMessage.text = CDaemon<CommonData>.Instance.UIContent(18019) + m_PlayerFriendAmount + "/" + player.MaxFriend;		
	}
	//===============================================================================
	private CUIMessageBox _OpenUIMessageBox(int buttonKind)
	{
		if(m_Message != null)
		{
			return null;
		}
		
		CUIMessageBox pControl = null;

		GameObject pDialog = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICommon/UIMessageBox", gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
		
		if (pDialog == null)
		{
			return null;
		}

		pControl = pDialog.GetComponent<CUIMessageBox>();
		
		pControl.Init(m_DialogPanel.gameObject, pDialog, buttonKind);
		pControl.CloseEventReceiver = gameObject;
		// Close and result callbacks are stored as method-name strings, so renaming
		// _OnMessageBoxClose or _OnMessageBoxResult breaks them without a compile error.
		pControl.CallWhenClose = "_OnMessageBoxClose";
		pControl.ResultEventReceiver = gameObject;
		pControl.CallWhenResult = "_OnMessageBoxResult";

		m_DialogPanel.gameObject.SetActive(true);
		
		return pControl;
	}
	//===============================================================================
	private void _OnMessageBoxClose()
	{
		m_DialogPanel.gameObject.SetActive(false);
	}
	//===============================================================================
	private void _OnMessageBoxResult(ResultPacket result)
	{

	}
	//===============================================================================
	public UIInGamePurchaseProperty UIProperty
	{
		get{return m_UIProperty;}
	}

	private void _OnTabButton1Click()
	{
		// Each tab handler shows exactly one of the three purchase backgrounds.
		m_BuyBackground1.SetActive(true);
		m_BuyBackground2.SetActive(false);
		m_BuyBackground3.SetActive(false);
	}

	private void _OnTabButton2Click()
	{
		m_BuyBackground1.SetActive(false);
		m_BuyBackground2.SetActive(true);
		m_BuyBackground3.SetActive(false);
	}

	private void _OnTabButton3Click()
	{
		m_BuyBackground1.SetActive(false);
		m_BuyBackground2.SetActive(false);
		m_BuyBackground3.SetActive(true);
	}

	private void OnPlayerUpdate(CPlayer player)
	{
		// The cast assumes the updated player is the main player.
		CMainPlayer pc = (CMainPlayer)player;
		
		if(m_MainPlayerHUD != null)
		{
			m_MainPlayerHUD.Lv	= pc.LV;
			m_MainPlayerHUD.MaxExp  = pc.MaxExp;
			m_MainPlayerHUD.Exp = pc.Exp;
			m_MainPlayerHUD.MaxStamina	= pc.MaxStamina;
			m_MainPlayerHUD.Stamina	= pc.Stamina;
			m_MainPlayerHUD.SilverCoin = pc.Silver;
			m_MainPlayerHUD.GoldCoin = pc.Gold;
			m_MainPlayerHUD.FriendPoint = pc.FriendPoint;
		}

		// The crystal text is refreshed whether or not a HUD is present.
		m_UIProperty.CrystalText = pc.Gold.ToString();
	}

	void Start()
	{
		CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();

		if(player != null)
		{
			m_UIProperty.CrystalText = player.Gold.ToString();
			m_PC = CDaemon<GameApp>.Instance.GetMainPlayer();
		}

		_AssignUIContent();
		
		// Two chained requests: the first fetches the player's id, then, if that id is non-zero,
		// the contact-state Count becomes m_PlayerFriendAmount.
		WebService.CWebService.Request("contact/getmyid", "{}", delegate(WebService.CWebServiceResult result) {
			
			int playerID = result.jsonValue.Get<int>("id");
			
			if(playerID != 0)
			{
				Dictionary<string, object> pairs = new Dictionary<string, object>();
				pairs.Add("playerID",playerID);
				
				WebService.CWebService.Request("contact/contactstate", pairs, delegate(WebService.CWebServiceResult result1) {
					
					m_PlayerFriendAmount = result1.jsonValue.Get<int>("Count");
					
				});
			}
		});

		// Tab buttons at indexes 1 and 2 are hidden.
		m_UIProperty.TabButtons[1].SetActive(false);
		m_UIProperty.TabButtons[2].SetActive(false);
	}

	private void OnSequence()
	{
		GameObject pDialog = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIInGamePurchase/UISequence", gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
		
		if (pDialog == null)
		{
			return;
		}
		
		CUISequence pControl = pDialog.GetComponent<CUISequence>();
		
		if (pControl == null)
		{
			return;
		}
		
		// "SendSequence" is passed by name as the callback that receives the entered code, so
		// renaming that method breaks the link.
		pControl.Init(pDialog, gameObject, "SendSequence");
	}

	private void SendSequence(string sSequence)
	{
		Dictionary<string, string> requestJson = new Dictionary<string, string>();
		requestJson.Add("code", sSequence);
		// The code is sent as a JSON object with a single "code" field, with the connecting UI
		// shown.
		WebService.CWebService.RequestWithConnectUI("player/redeemedpromocode", Json.Serialize(requestJson), true, OnSequenceResponse);
	}

	private void OnSequenceResponse(WebService.CWebServiceResult result)
	{
		if(result != null)
		{
			// A non-empty reward list opens the present window; an empty or missing list shows
			// message 24003 instead.
			List<object> valueList = result.jsonValue.GetList();
			
			if(valueList != null && valueList.Count > 0)
			{
				GameObject pUIPresentDialog = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIPresent/UIPresent", gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
				
				if (pUIPresentDialog != null)
				{
					UIPresent pControl = pUIPresentDialog.GetComponent<UIPresent>();
					
					if (pControl != null)
					{
						List<Present> present = new List<Present>();
						
						for(int i = 0; i < valueList.Count; i++)
						{
							Dictionary<string, object> valueMap = (Dictionary<string, object>)valueList[i];
							// Missing keys become -1.
							int iAction = valueMap.ContainsKey("action")? Convert.ToInt32(valueMap["action"]) : -1;
							int iType = valueMap.ContainsKey("type")? Convert.ToInt32(valueMap["type"]) : -1;
							int iValue = valueMap.ContainsKey("value")? Convert.ToInt32(valueMap["value"]) : -1;
							
							Present pres = new Present();
							pres.m_iID = iType;
							pres.m_iAmount = iValue;
							
							// For example, action 0 with type 1 and value 50 gives eGold with
							// amount 50. Unmatched actions or money types leave m_eType at its
							// default, but the present is still added.
							switch(iAction)
							{
								case 0: // Money
								{ 
									if(pres.m_iID == 0) // Silver
									{ 
										pres.m_eType = EPresentType.eSilver;
									}
									else if(pres.m_iID == 1) // Gold
									{
										pres.m_eType = EPresentType.eGold;
									}
									else if(pres.m_iID == 2) // SilverBean
									{
										pres.m_eType = EPresentType.eFriendPoint;
									}
								} break;
								
								case 1: // Card
								{
									pres.m_eType = EPresentType.eCard;
								} break;
								
								case 2: // Item
								{
									pres.m_eType = EPresentType.eItem;
								} break;
							}
							
							present.Add(pres);
						}
						
						pControl.SetPresent(present);
						
						CMainPlayer pc = CDaemon<GameApp>.Instance.GetMainPlayer();
						
						// Player data is reloaded into the HUD, or through OnExternalPlayerUpdate
						// when no HUD is cached.
						if(m_MainPlayerHUD != null)
						{
							pc.UpdateData(OnPlayerUpdate);
						}
						else
						{
							pc.UpdateData(OnExternalPlayerUpdate);
						}
					}
				}
			}
			else
			{
				GameObject pDialog = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICommon/UIMessageBox", gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
				
				if (pDialog == null)
				{
					return;
				}
				
				CUIMessageBox pControl = pDialog.GetComponent<CUIMessageBox>();
				
				if (pControl != null)
				{
					pControl.Init(gameObject, pDialog, 1);
					pControl.Message = CDaemon<CommonData>.Instance.UIContent(24003);
				}
			}
		}
	}

	private void OnExternalPlayerUpdate(CPlayer player)
	{
		// The external handler runs first, then the crystal text is updated from the player's
		// gold.
		if(OnExternalPlayerUpdateHandler != null)
		{
			OnExternalPlayerUpdateHandler(player);
		}

		CMainPlayer pc = (CMainPlayer)player;
		m_UIProperty.CrystalText = pc.Gold.ToString();
	}
}
