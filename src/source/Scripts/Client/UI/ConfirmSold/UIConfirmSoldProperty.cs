/*
 * Holds the Inspector-assigned parts of a confirmation window (overlay, window root, card manager,
 * collision mask, labels and buttons) and hands them out, mostly read-only, to whatever drives it.
 * The two button-text properties are write-only and push the string straight into their label.
 * Awake hides the RareAttentionTextField label, and OnDestroy clears held references before
 * calling MRelease.ClearAllObjectPoint on this component.
 */
using UnityEngine;

public class UIConfirmSoldProperty : MonoBehaviour
{
	[SerializeField]
	private UIConfirmSoldControl					m_UIControl;

	/// <summary>
	/// Control UI.
	/// </summary>
	public	UIConfirmSoldControl					UIControl{ get{ return m_UIControl;}set{ m_UIControl = value; } }

	[SerializeField]
	private GameObject								m_OverLay;
    public GameObject OverLay { get { return m_OverLay; } }

	[SerializeField]
	private GameObject								m_UIWindow;
	public GameObject UIWindow { get { return m_UIWindow; } }

	[SerializeField]
	private UIConfirmSoldCardsManager				m_ConfirmSoldCardsManager;
	public	UIConfirmSoldCardsManager				ConfirmSoldCardsManager{ get{ return m_ConfirmSoldCardsManager;}}

	[SerializeField]
	private UISprite								m_CollideMask;
	public	UISprite								CollideMask{ get{ return m_CollideMask;}}

	[SerializeField]
	private UILabel									m_RareAttentionTextField;
	public UILabel RareAttentionTextField{ get{ return m_RareAttentionTextField;}}

	[SerializeField]
	private GameObject								m_CountTextField;
	public GameObject CountTextField{ get{ return m_CountTextField;}}

	[SerializeField]
	private GameObject								m_CancelButton;
	public GameObject CancelButton { get { return m_CancelButton; } }

	[SerializeField]
	private UILabel 								m_CancelButtonTextField;
	/// <summary>
	/// There is no getter, and assigning while the label is unassigned in the Inspector throws
	/// rather than being ignored.
	/// </summary>
	public	string									CancelButtonTextField{ set{ m_CancelButtonTextField.text = value; } }

	[SerializeField]
	private GameObject 								m_ConfirmButton;
	public GameObject ConfirmButton { get { return m_ConfirmButton; } }

	[SerializeField]
	private UILabel									m_ConfirmButtonTextField;
	public	string 									ConfirmButtonTextField{ set{ m_ConfirmButtonTextField.text = value; } }

	private	void Awake()
	{
		// Unity's object truth test also treats a destroyed label as absent, so the label is
		// disabled only when it exists.
		if( m_RareAttentionTextField){
			m_RareAttentionTextField.enabled = false;
		}
	}

	private void OnDestroy()
	{
		m_UIControl = null;
		m_ConfirmSoldCardsManager = null;
		m_CollideMask = null;
		m_RareAttentionTextField = null;
		m_CountTextField = null;
		m_CancelButton = null;
		m_ConfirmButton = null;
		MRelease.ClearAllObjectPoint(this);
	}
}
