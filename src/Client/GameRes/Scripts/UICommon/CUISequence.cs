/*
 * Runs a small input popup. Awake finds its text, input field and OK button by child path, Init
 * names the object to destroy and the receiver method, and Start fills the labels from UI content.
 * When OK is pressed with non-empty input, the popup shrinks over 0.3 seconds, sends the text with
 * SendMessage, destroys the instance and raises OnCloseEventHandler.
 */
using UnityEngine;

/// <summary>
/// 页面片段
/// </summary>
public class CUISequence : MonoBehaviour {
	public CloseEventHandler OnCloseEventHandler;

	private bool m_bChangePos;
	private Vector3 m_v3Position = Vector3.zero;

	private GameObject m_instance;
	private GameObject m_eventReceiver;

	private string m_sCallWhenOK;

	private UILabel m_lblText;
	private UILabel m_lblInputText;
	private UILabel m_lblOKText;
	private UIImageButton m_btnOK;
	private UIInput m_input;
	void Awake()
	{
		// Child names must match exactly; a missing child makes Find return null and the
		// GetComponent call throw.
		m_lblText = this.gameObject.transform.Find("2Text").GetComponent<UILabel>() as UILabel;
		m_input = this.gameObject.transform.Find("3Input").GetComponent<UIInput>() as UIInput;
		m_lblInputText = this.gameObject.transform.Find("3Input/Label").GetComponent<UILabel>() as UILabel;
		m_lblOKText = this.gameObject.transform.Find("4OK/Label").GetComponent<UILabel>() as UILabel;
		m_btnOK = this.gameObject.transform.Find("4OK").GetComponent<UIImageButton>() as UIImageButton;
	}
	
	/// <summary>
	/// Must be called before OK is pressed, because the close tween uses the receiver and method
	/// name set here.
	/// </summary>
	public void Init(GameObject instance, GameObject goEventReceiver, string callWhenOK)
	{
		m_instance = instance;
		m_eventReceiver = goEventReceiver;
		m_sCallWhenOK = callWhenOK;
	}

	// Use this for initialization
	void Start () 
	{
		m_lblText.text=CDaemon<CommonData>.Instance.UIContent(24001);
		m_lblOKText.text=CDaemon<CommonData>.Instance.UIContent(24002);
		m_v3Position = this.gameObject.transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnOK()
	{
		// A click with empty input is ignored.
		if (m_lblInputText.text.Length > 0)
		{
			OnCloseTweenEnd();
		}
	}
	
	void OnCloseTweenEnd()
	{
		TweenScale.Begin(this.gameObject, 0.3f, new Vector3(0.001f, 0.001f, 0.001f));
		// The input is rechecked when the tween finishes and sent before OnClose destroys the
		// instance.
		this.gameObject.GetComponent<TweenScale>().onFinished = delegate(UITweener a) 
		{
			if (m_lblInputText.text.Length > 0)
			{
				m_eventReceiver.SendMessage(m_sCallWhenOK, m_lblInputText.text, SendMessageOptions.DontRequireReceiver);
			}
			OnClose();
		};
	}

	void OnClose()
	{
		// The handler fires only while an instance is still held, so a repeated close raises it
		// once.
		if (m_instance)
		{
			Destroy(m_instance);
			m_instance = null;
			if(OnCloseEventHandler != null)
			{
				OnCloseEventHandler();
			}
		}
		MRelease.ClearAllObjectPoint(this);
	}

	public delegate void CloseEventHandler();
}
