/*
 * A modal message box built from NGUI widgets. Init chooses which of the OK and Cancel buttons
 * show and stores caller data; Start then fills the button texts, lays the buttons out, adds a
 * full-screen blocking collider and registers with the new-guide system, so Init has to run before
 * Start. Each *TweenEnd method shrinks the box and then runs OnOK, OnCancel or OnClose. Each of
 * those sends CallWhenClose to CloseEventReceiver, sends a ResultPacket with the button id and
 * stored data to ResultEventReceiver, and destroys m_instance. The guide system can call
 * ForceClick to block everything but named controls, point an arrow at one and hook their clicks,
 * and OnOK undoes that.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIMessageBox : MonoBehaviour, INewGuideListener
{
	/// <summary>
	/// Button ids are bit flags and can be combined: buttonKind 3 (IDOK | IDCANCEL) shows both
	/// buttons. IDCLOSE is only ever reported as a result id, never tested in Init.
	/// </summary>
	public const int IDOK = 1;
	public const int IDCANCEL = 2;
	public const int IDCLOSE = 4;

	public enum MessageBoxButton { MBB_OK = IDOK }
	public enum MessageBoxStyle { MBS_OK = IDOK }
	public static class Style { public const int UMBS_ALERT = IDOK; }
	
    /// <summary>
    /// Depth of the force-click blocker. ForceClick moves each target's collider to z -11, so
    /// targets and blocker sit at different depths.
    /// </summary>
    private const int ModalColliderZOrder = -10;
	
    public delegate void CloseEventHandler();

	public CloseEventHandler closeEventHandler;
	
	public GameObject CloseEventReceiver;
	public string CallWhenClose;
	
	public GameObject ResultEventReceiver;
	public string CallWhenResult;
	
	private GameObject m_parent;
	
	/// <summary>
	/// Nulled after it is destroyed, so at most one of OnOK, OnCancel or OnClose reports a result;
	/// later calls find null and do nothing.
	/// </summary>
	private GameObject m_instance;
	private BoxCollider m_modalCollider;

	private UILabel		m_lblMessage;
	
	private GameObject  m_goOK;
	private GameObject  m_goCancel;
	private UILabel		m_lblOK;
	private UILabel		m_lblCancel;

	private string		m_sOK = string.Empty;
	private string		m_sCancel = string.Empty;

	/// <summary>
	/// Opaque caller data that is not read here, only echoed back in every ResultPacket.
	/// </summary>
	private object		m_objData = null;

	private BoxCollider m_modalForceClickCollider;
	/// <summary>
	/// Set by ForceClick; OnOK treats a non-null value as a pending forced click that must be
	/// undone.
	/// </summary>
	private GameObject  m_goArrowSFX;
	
	void Awake()
	{		
		// The prefab must contain these exact child paths: a failed Find returns null, and the
		// chained call then throws.
		m_lblMessage = gameObject.transform.Find("2Message").GetComponent<UILabel>();
		m_goOK = gameObject.transform.Find("3OK").gameObject;
		m_lblOK = gameObject.transform.Find("3OK/Text").GetComponent<UILabel>();
		m_goCancel = gameObject.transform.Find("4Cancel").gameObject;
		m_lblCancel = gameObject.transform.Find("4Cancel/Text").GetComponent<UILabel>();

        m_modalCollider = null;

		m_objData = null;
	}
	
	// Use this for initialization
	public void Init(GameObject parent, GameObject instance, int buttonKind)
	{	
		Init(parent, instance, string.Empty, string.Empty, buttonKind, null);
	}

	public void Init(GameObject parent, GameObject instance, int buttonKind, object objData)
	{	
		Init(parent, instance, string.Empty, string.Empty, buttonKind, objData);
	}

	/// <summary>
	/// Empty sOK or sCancel later selects the localized default text. Example: buttonKind 1 gives 1
	/// &amp; IDOK == IDOK and 1 &amp; IDCANCEL == 0, so only OK is shown.
	/// </summary>
	public void Init(GameObject parent, GameObject instance, string sOK, string sCancel, int buttonKind, object objData)
	{	
		m_parent = parent;
		m_instance = instance;

		m_sOK = sOK;
		m_sCancel = sCancel;
		m_objData = objData;

		if((buttonKind & IDOK) == IDOK)
		{
			m_goOK.SetActive(true);
		}
		else
		{
			m_goOK.SetActive(false);
		}
		
		if((buttonKind &IDCANCEL) == IDCANCEL)
		{
			m_goCancel.SetActive(true);
		}
		else
		{
			m_goCancel.SetActive(false);
		}
	}
	
	void Start () 
	{
        CreateModalCollider();
		
		// Texts are set here rather than in Init because Awake and Init must have stored the
		// labels and strings first.
		m_lblOK.text = m_sOK == string.Empty ? CDaemon<CommonData>.Instance.UIContentLocal(100001) : m_sOK;
		m_lblCancel.text = m_sCancel == string.Empty ? CDaemon<CommonData>.Instance.UIContentLocal(100002) : m_sCancel;
		
		// With both buttons visible they are spread to x = 100 and x = -100. A lone button keeps
		// its prefab position.
		if(m_goOK.activeSelf && m_goCancel.activeSelf)
		{
			m_goOK.transform.localPosition = new Vector3(100f, -80f, 0f);
			m_goCancel.transform.localPosition = new Vector3(-100f, -80f, 0f);
		}
		
		if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
			CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
		}
	}

    private void CreateModalCollider()
    {
        if (m_modalCollider == null)
        {
            // 创建背景
            m_modalCollider = gameObject.AddComponent<BoxCollider>();
            // Sized in screen pixels and centred on the box, so clicks outside the box hit this
            // collider instead of the controls behind it. It is removed only in OnDestroy.
            m_modalCollider.size = new Vector3(Screen.width, Screen.height, 1.0f);
            m_modalCollider.center = new Vector3(0.0f, 0.0f, 0.0f);
        }
    }

    private void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            // 销毁背景
            Destroy(m_modalCollider);
            m_modalCollider = null;
        }
    }

	public string Message
	{
		set
		{
			m_lblMessage.text = value;
		}
	}

	void OnCloseTweenEnd()
	{
		// Scales to 0.001 over 0.3 seconds. onFinished is set after Begin because Begin supplies
		// the TweenScale component that GetComponent then finds.
		TweenScale.Begin(this.gameObject, 0.3f, new Vector3(0.001f, 0.001f, 0.001f));
		gameObject.GetComponent<TweenScale>().onFinished = delegate(UITweener tween)
		{
			OnClose();
		};
	}
	
	void OnOKTweenEnd()
	{
		TweenScale.Begin(this.gameObject, 0.3f, new Vector3(0.001f, 0.001f, 0.001f));
		gameObject.GetComponent<TweenScale>().onFinished = delegate(UITweener tween)
		{
			OnOK();
		};
	}

	void OnCancelTweenEnd()
	{
		TweenScale.Begin(this.gameObject, 0.3f, new Vector3(0.001f, 0.001f, 0.001f));
		gameObject.GetComponent<TweenScale>().onFinished = delegate(UITweener tween)
		{
			OnCancel();
		};
	}

	void OnClose()
	{
		if(m_instance != null)
		{
			if(CloseEventReceiver != null)
			{
				CloseEventReceiver.SendMessage(CallWhenClose, SendMessageOptions.DontRequireReceiver);
			}
			if(ResultEventReceiver != null)
			{
				// Declared without new, so both fields must be assigned before the packet is
				// passed.
				ResultPacket pac;
				pac.m_id = IDCLOSE;
				pac.m_objData = m_objData;
				ResultEventReceiver.SendMessage(CallWhenResult, pac, SendMessageOptions.DontRequireReceiver);
			}

			Destroy(m_instance);
			m_instance = null;
		}	
	}
	
	void OnOK()
	{
		if(m_instance != null)
		{		
			// Undo the forced-click state before notifying receivers: restore the arrow's parent
			// collider depth, remove the arrow and remove the blocker.
			if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
			{
				if(m_goArrowSFX != null)
				{
					// The arrow's parent is the first named control from ForceClick, so only that
					// control's collider is reset, to z -0.75; the other targets keep z -11.
					BoxCollider backCollider = m_goArrowSFX.transform.parent.GetComponent<BoxCollider>();
					backCollider.center = new Vector3(backCollider.center.x, backCollider.center.y, -0.75f);

					DestroyImmediate(m_goArrowSFX);
					m_goArrowSFX = null;

					DestroyForceClickModalCollider();
				}
			}

			if(CloseEventReceiver != null)
			{
				CloseEventReceiver.SendMessage(CallWhenClose, SendMessageOptions.DontRequireReceiver);
			}
			if(ResultEventReceiver != null)
			{
				ResultPacket pac;
				pac.m_id = IDOK;
				pac.m_objData = m_objData;
				ResultEventReceiver.SendMessage(CallWhenResult, pac, SendMessageOptions.DontRequireReceiver);
			}

			Destroy(m_instance);
			m_instance = null;
		}
	}
	
	void OnCancel()
	{
		if(m_instance != null)
		{
			if(CloseEventReceiver != null)
			{
				CloseEventReceiver.SendMessage(CallWhenClose, SendMessageOptions.DontRequireReceiver);
			}
			if(ResultEventReceiver != null)
			{
				ResultPacket pac;
				pac.m_id = IDCANCEL;
				pac.m_objData = m_objData;
				ResultEventReceiver.SendMessage(CallWhenResult, pac, SendMessageOptions.DontRequireReceiver);
			}

			Destroy(m_instance);
			m_instance = null;
		}
	}

	/// <summary>
	/// Errors from reaching the guide system during teardown are swallowed so that the pointer
	/// clearing below still runs.
	/// </summary>
	void OnDestroy()
	{
        DestroyModalCollider();
		
		try
		{
			if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
			{
				CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
			}
		}
		catch{}
		
		MRelease.ClearAllObjectPoint(this);
	}

	#region INewGuideListener implementation
	public string GetInterfaceName ()
	{
		return "CUIMessageBox";
	}

	public GameObject GetGameObject ()
	{
		return this.gameObject;
	}

	public void BeforePlayAVG ()
	{

	}

	public void AfterPlayAVG ()
	{
	}

	public void EnableUI(int iUIID)
	{
	}

	/// <summary>
	/// An empty list returns before anything changes. Names that are not found are skipped. If the
	/// first name is not found, the method stops after moving colliders and adds no arrow and no
	/// hooks. Every found target must carry a BoxCollider.
	/// </summary>
	public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
	{
		if(lstUIComponentName.Count == 0)
			return;
		
		GameObject goTemp = null;
		goTemp = gameObject.transform.Find("0Background").gameObject;
		CreateForceClickModalCollider(goTemp);		    
		
		for(int i = 0; i < lstUIComponentName.Count; ++i)
		{
			Transform temp = gameObject.transform.Find(lstUIComponentName[i]);
			if(temp != null)
			{
				goTemp = temp.gameObject;
				BoxCollider backCollider = goTemp.GetComponent<BoxCollider>();
				backCollider.center = new Vector3(backCollider.center.x, backCollider.center.y, -11f);
			}
		}			
		
		Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
		goTemp = firstTransform != null ? firstTransform.gameObject : null;
		
		if(goTemp == null)
			return;	

		GameObject arrowPrefab = Assets.Load<GameObject>("SFX/arrow_UI");

		if(arrowPrefab)
		{
			m_goArrowSFX = Instantiate(arrowPrefab) as GameObject;
			if(m_goArrowSFX != null)
			{
				m_goArrowSFX.transform.parent = goTemp.transform;			
				m_goArrowSFX.transform.localPosition = arrowPosition;
				m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
				m_goArrowSFX.transform.localScale = arrowSize;			
			}
		}
		
		// Only the first UIButtonMessage with an OnClick trigger on each target receives the
		// guide's handlers; the break stops at that one.
		for(int i = 0; i < lstUIComponentName.Count; ++i)
		{
			Transform temp = gameObject.transform.Find(lstUIComponentName[i]);
			if(temp != null)
			{
				goTemp = temp.gameObject;
				
				//触发消息一定存在！
				UIButtonMessage[] arrUIButtonMessage = goTemp.GetComponents<UIButtonMessage>();
				foreach(UIButtonMessage ins_UIButtonMessage in arrUIButtonMessage)
				{
					if(ins_UIButtonMessage.trigger == UIButtonMessage.Trigger.OnClick)
					{
						ins_UIButtonMessage.triggerClickHandler = triggerHandler;
						ins_UIButtonMessage.hookClickHandler = hookHandler;
						break;
					}
				}
			}
		}
	}

	public void AddPrefab (List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
	{		
	}
	#endregion

	#region ModalCollider
	private void CreateForceClickModalCollider(GameObject obj)
	{
		if(m_modalForceClickCollider == null)
		{
			// 创建背景
			m_modalForceClickCollider = obj.AddComponent<BoxCollider>();
			// A fixed 1366 by 768 size, unlike the screen-sized modal collider, and attached to
			// "0Background" rather than to the box itself.
			m_modalForceClickCollider.size = new Vector3(1366f, 768f, 0);
			m_modalForceClickCollider.center = new Vector3(0.0f, 0.0f, ModalColliderZOrder);
		}            
	}
	
    private void DestroyForceClickModalCollider()
    {
        if (m_modalForceClickCollider != null)
        {
			// 销毁背景
            DestroyImmediate(m_modalForceClickCollider);
            m_modalForceClickCollider = null;
        }
    }
	#endregion
}
