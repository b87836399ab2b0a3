/*
 * Shows a scrollable mail list window that builds one slot per mail record and passes slot clicks
 * on to subscribers of its delegates. Callers fill the records with AddMailInfo, or empty them
 * with ClearMailInfo, and then call ApplyMailInfoListToUI, which replaces every slot under the
 * list object. The record list and the slot list stay index-aligned, and RefreshUnreadFlag relies
 * on that. Opening, closing, showing and hiding all reuse one scale tween with different end
 * points, and the tween's finish message drives the next step.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIMailListController : MonoBehaviour {

	public delegate void DelegateBeforeEndEvent( UIMailListController sender );
	public delegate void DelegateEndEvent();
	public delegate void DelegateDeleteMailEvent( UIMailSlotController sender );
	public delegate void DelegateGetDetailMailEvent( UIMailSlotController sender );
	
	/// <summary>
	/// One mail record. A zero m_iTimeRead marks the mail as unread, m_iTimeSend is a timestamp
	/// converted to local time for display, and m_iIndex becomes the slot's mail ID.
	/// </summary>
	public class MailInfo{
		public int m_iIndex = 0;	
		public int m_iSenderID = 0;	
		public int m_iReceiverID = 0;	
		public int m_iTimeSend = 0;		
		public int m_iTimeRead = 0;	
		public bool m_bIsAttachmentGot = false;
		public int m_iAttachmentType = 0;
		public int m_iAttachmentID = 0;
		public int m_iAttachmentAmount = 0;
		public string m_strSenderName = string.Empty;
		public string m_strReceiver = string.Empty;
		public string m_strTitle = string.Empty;
		public string m_strContext = string.Empty;
		public string m_strIconID = string.Empty;
	}

	public DelegateBeforeEndEvent 	onUIBeforeEnd;
	public DelegateEndEvent 		onUIEnd;
	public DelegateDeleteMailEvent 	onDeleteMail;
	public DelegateGetDetailMailEvent 	onGetDetailMail;

	public UIGrid 			m_UIMailGrid 			= null;
	public UIDraggablePanel m_UIMailPanel 			= null;
	public UIScrollBar 		m_UIScrollBar 			= null;
	public GameObject 		m_MailList 				= null;
	public BoxCollider 		m_ScrollBarForegroundCollider 	= null;
	public BoxCollider		m_ScrollBarBackgroundCollider 	= null;
	public TweenScale 		m_UITweenScale					= null;
	public UILabel 			m_UITabWindowMailList			= null;
	public UILabel 			m_UIMailAmountTitle				= null;
	public UILabel			m_UIMailAmountInfo				= null;

	/// <summary>
	/// Entry i feeds slot i, so this list and m_MailSlotList must keep the same order.
	/// </summary>
	private List<MailInfo> 					m_MailInfoList 			= new List<MailInfo>();
	private List<UIMailSlotController>		m_MailSlotList			= new List<UIMailSlotController>();		

	void _AssignUIContent()
	{
		m_UITabWindowMailList.text 			= CDaemon<CommonData>.Instance.UIContent(25001);
		m_UIMailAmountTitle.text 			= CDaemon<CommonData>.Instance.UIContent(25002);
	}
	
	/// <summary>
	/// For example, 3 and 50 display as "3/50".
	/// </summary>
	public void SetMailAmountInfo(int amount, int maxAmount)
	{
		m_UIMailAmountInfo.text = amount.ToString() + "/" + maxAmount.ToString();
	}

	/// <summary>
	/// Scales from zero to full size over 0.3 seconds, then sends OnUIStartTweenScale to this
	/// object. The scale is set to zero right away so the window doesn't flash at full size before
	/// the tween's first update.
	/// </summary>
	void _UIStartTweenScale()
	{
		if (m_UITweenScale != null)
		{
			m_UITweenScale.Reset();
			m_UITweenScale.enabled = true;
			
			m_UITweenScale.duration = 0.3f;
			m_UITweenScale.from = new Vector3(0f, 0f, 0f);
            m_UITweenScale.to = new Vector3(1f, 1f, 1f);
			
			m_UITweenScale.eventReceiver = gameObject;
			m_UITweenScale.callWhenFinished = "OnUIStartTweenScale";
			
			transform.localScale = Vector3.zero;			
		}
	}

	/// <summary>
	/// Its finish message OnUIEndTweenScale leads to _EndUI, so the window is destroyed only after
	/// it has shrunk.
	/// </summary>
	void _UIEndTweenScale()
	{
		if (m_UITweenScale != null)
		{
			m_UITweenScale.Reset();
			m_UITweenScale.enabled = true;
			
			m_UITweenScale.duration = 0.3f;
			m_UITweenScale.from = new Vector3(1f, 1f, 1f);
            m_UITweenScale.to = new Vector3(0f, 0f, 0f);
			
			m_UITweenScale.eventReceiver = gameObject;
			m_UITweenScale.callWhenFinished = "OnUIEndTweenScale";
			
			transform.localScale = new Vector3(1f, 1f, 1f);			
		}
	}

	/// <summary>
	/// The object is activated first because an inactive object's tween doesn't update. The empty
	/// finish message means no handler runs afterwards.
	/// </summary>
	void _UIEnableTweenScale()
	{
		gameObject.SetActive(true);
		if (m_UITweenScale != null)
		{
			m_UITweenScale.Reset();
			m_UITweenScale.enabled = true;
			
			m_UITweenScale.duration = 0.3f;
			m_UITweenScale.from = new Vector3(0f, 0f, 0f);
			m_UITweenScale.to = new Vector3(1f, 1f, 1f);
			
			m_UITweenScale.eventReceiver = gameObject;
			m_UITweenScale.callWhenFinished = string.Empty;
			
			transform.localScale = Vector3.zero;			
		}			
	}
	
	/// <summary>
	/// Hides rather than destroys: OnUIDisableTweenScale deactivates the object after it shrinks,
	/// so EnableUI(true) can show it again with its slots intact.
	/// </summary>
	void _UIDisableTweenScale()
	{
		if (m_UITweenScale != null)
		{
			m_UITweenScale.Reset();
			m_UITweenScale.enabled = true;
			
			m_UITweenScale.duration = 0.3f;
			m_UITweenScale.from = new Vector3(1f, 1f, 1f);
			m_UITweenScale.to = new Vector3(0f, 0f, 0f);
			
			m_UITweenScale.eventReceiver = gameObject;
			m_UITweenScale.callWhenFinished = "OnUIDisableTweenScale";
			
			transform.localScale = new Vector3(1f, 1f, 1f);			
		}			
	}

	void _SelfDestory()
	{
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so onUIEnd still runs while the object exists.
	/// </summary>
	void _EndUI()
	{		
		if (onUIBeforeEnd != null)
	        onUIBeforeEnd(this);
		
		_SelfDestory();
		
		if (onUIEnd != null)
			onUIEnd();		
	}

	public void EnableUI(bool enable)
	{
		if (enable)
		{
			_UIEnableTweenScale();			
		}
		else
		{
			_UIDisableTweenScale();
		}
	}

	public void AddMailInfo(MailInfo info)
	{
		m_MailInfoList.Add(info);
	}

	public void ClearMailInfo()
	{
		m_MailInfoList.Clear();
	}

	/// <summary>
	/// Updates the unread icons without rebuilding the slots. It does nothing when the slot and
	/// record counts differ, for example when a slot failed to instantiate.
	/// </summary>
	public void RefreshUnreadFlag()
	{
		if (( m_MailInfoList.Count != m_MailSlotList.Count ))
			return;

		for (int i = 0; i < m_MailInfoList.Count; ++i)
		{
			m_MailSlotList[i].UnreadFlag = ( m_MailInfoList[i].m_iTimeRead == 0 );
		}
	}

	// Apply mail info list to the UI
	public void ApplyMailInfoListToUI()
	{
		// If the prefab is missing, nothing changes and the old slots are kept.
		GameObject uiPrefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMail/UIMailSlot");
		
		if (uiPrefab == null)
			return;

		// The scroll bar takes clicks and drags only when there are more than 5 mails.
		if (m_MailInfoList.Count > 5)
		{
			this.m_ScrollBarForegroundCollider.enabled = true;
			this.m_ScrollBarBackgroundCollider.enabled = true;
		}
		else
		{
			this.m_ScrollBarForegroundCollider.enabled = false;
			this.m_ScrollBarBackgroundCollider.enabled = false;
		}

		// Destroy all original mails
		List<GameObject> destroyList = new List<GameObject>();
		foreach (Transform child in m_MailList.transform)
		{
			destroyList.Add( child.gameObject );
		}
		destroyList.ForEach( ( child ) => {
			Destroy( child );
		});
		m_MailSlotList.Clear();

		// Create mail UIs
		for (int i = 0; i < m_MailInfoList.Count; ++i)
		{
			GameObject newObj = NGUITools.AddChild(m_MailList, uiPrefab);
			if (newObj)
			{
				UIMailSlotController uiMailSlot = newObj.GetComponent<UIMailSlotController>();

				// Slots are stacked downward one grid cell apart; a cellHeight of 80 puts slot 2
				// at y = -160. They start inactive and are shown by OnUIStartTweenScale.
				uiMailSlot.gameObject.transform.localPosition = new Vector3(0f, m_UIMailGrid.cellHeight * i * -1f, -1f);
				uiMailSlot.gameObject.SetActive(false);

				uiMailSlot.m_iMailID	= m_MailInfoList[i].m_iIndex;
				uiMailSlot.SenderIcon	= m_MailInfoList[i].m_strIconID;
				uiMailSlot.UnreadFlag	= (m_MailInfoList[i].m_iTimeRead == 0);
				uiMailSlot.Tile			= m_MailInfoList[i].m_strSenderName;
                System.DateTime date = GLib.GUtTime.TimeStampToLocalTime((long)m_MailInfoList[i].m_iTimeSend);
				// Each part is padded to two digits, so 5 March at 9:07 becomes "03/05 09:07".
				string month = (date.Month >= 10) ? date.Month.ToString() : "0" + date.Month.ToString();
				string day = (date.Day >= 10) ? date.Day.ToString() : "0" + date.Day.ToString();
				string hour = (date.Hour >= 10) ? date.Hour.ToString() : "0" + date.Hour.ToString();
				string minute = (date.Minute >= 10) ? date.Minute.ToString() : "0" + date.Minute.ToString();
				uiMailSlot.TimeString	= month + "/" + day + " " + hour + ":" + minute;
				uiMailSlot.Content		= m_MailInfoList[i].m_strTitle;				

				// Slot clicks come back through OnDeleteMail and OnGetDetailMail, which forward
				// them to this controller's subscribers.
				uiMailSlot.onDeleteMailEvent	= this.OnDeleteMail;
				uiMailSlot.onGetDetailMailEvent = this.OnGetDetailMail;

				m_MailSlotList.Add( uiMailSlot );
			}
		}
	}

	void Start ()
	{
		_AssignUIContent();
		_UIStartTweenScale();
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// Runs when the opening tween ends and shows every child of the list object, including the
	/// slots created inactive.
	/// </summary>
	void OnUIStartTweenScale()
	{
		for (int i = 0; i < m_MailList.transform.childCount; i++)
		{
			Transform child = m_MailList.transform.GetChild(i);
			child.gameObject.SetActive(true);
		}
	}
	
	void OnUIEndTweenScale()
	{
		_EndUI();
	}
	
	void OnUIDisableTweenScale()
	{
		this.gameObject.SetActive(false);
	}
	void OnCloseButtonClick()
	{
		_UIEndTweenScale();
	}

	void OnScrollUp()
	{
		int childCount 		= m_UIMailGrid ? m_UIMailGrid.transform.childCount : 0;
		UIPanel panel 		= m_UIMailPanel ? m_UIMailPanel.GetComponent<UIPanel>() : null;

		// only raise when there are at least 5 mails
		if (panel && m_UIScrollBar && childCount >= 5)
		{
			// Moves one row as a fraction of the scrollable height: cellHeight / (rows ×
			// cellHeight − clip height). With cellHeight 80, 8 mails and a clip height of 400,
			// each press subtracts 80 / 240 ≈ 0.33.
			m_UIScrollBar.scrollValue -= m_UIMailGrid.cellHeight / ( m_UIMailGrid.cellHeight * childCount - panel.clipRange.w );
		}
	}

	void OnScrollDown()
	{
		int childCount 		= m_UIMailGrid ? m_UIMailGrid.transform.childCount : 0;
		UIPanel panel 		= m_UIMailPanel ? m_UIMailPanel.GetComponent<UIPanel>() : null;

		// only raise when there are at least 5 mails
		if (panel && m_UIScrollBar && childCount >= 5)
		{
			m_UIScrollBar.scrollValue += m_UIMailGrid.cellHeight / ( m_UIMailGrid.cellHeight * childCount - panel.clipRange.w );
		}
	}

	void OnDeleteMail(UIMailSlotController sender)
	{
		if (onDeleteMail != null)
			onDeleteMail(sender);
	}

	void OnGetDetailMail(UIMailSlotController sender)
	{
		if (onGetDetailMail != null)
			onGetDetailMail(sender);
	}

	/// <summary>
	/// Only the first touch counts, and only over the scroll bar with more than 5 slots. Its
	/// vertical pixel delta is divided by the scrollable height, so a 24-pixel drag with the
	/// numbers above adds 0.1. Any exception, such as no UICamera being found, is swallowed, and
	/// that frame's scrolling is skipped.
	/// </summary>
	void Update ()
	{
		try 
		{
			UICamera mailCam 		= (UICamera)GameObject.FindObjectOfType(typeof(UICamera));
			Camera usedCam 			= mailCam.GetComponent<Camera>();

			if (Input.touchCount > 0)
			{
				Touch touch 	= Input.GetTouch(0);
				float y 		= touch.deltaPosition.y;
				Ray ray 		= usedCam.ScreenPointToRay( touch.position );
				RaycastHit info = new RaycastHit();

				if (m_UIMailGrid.transform.childCount > 5)
				{
					if (Physics.Raycast(ray, out info))
					{
						if (info.collider.gameObject == m_UIScrollBar.gameObject)
						{
							float scrollValue = y / ( m_UIMailGrid.cellHeight * m_UIMailGrid.transform.childCount - m_UIMailPanel.GetComponent<UIPanel>().clipRange.w );
							m_UIScrollBar.scrollValue += scrollValue;
						}
					}
				}
			}
		}
		catch (System.Exception)
		{
		}
	}
}
