/*
 * Holds the inspector-assigned widgets of the formation adjustment screen and hands them out
 * through read-only getters, so other code can reach the window, labels, buttons and card slots
 * without searching the hierarchy. The references are set only in the inspector: nothing in the
 * class assigns them at runtime. OnDestroy nulls every field and then passes the component to
 * MRelease.ClearAllObjectPoint.
 */
using UnityEngine;

/// <summary>
/// UIBattleFormationProperty
/// 战棋系统的调整阵型界面的属性类
/// </summary>
public class UIBattleFormationProperty : MonoBehaviour
{
	/// <summary>
	/// Typed as a Collider here, while the repair window's property class keeps its overlay as a
	/// GameObject.
	/// </summary>
	[SerializeField] private Collider m_OverLay;
    [SerializeField] private GameObject m_UIWindow;
	[SerializeField] private GameObject m_TitleSprite;

	/// <summary>
	/// These text slots are plain GameObjects rather than UILabels, so a caller that wants to set
	/// text must get the label component itself.
	/// </summary>
	[SerializeField] private GameObject m_ExitButton;
	[SerializeField] private GameObject m_PowerTextField;
	[SerializeField] private GameObject m_PowerValueTextField;
	[SerializeField] private GameObject m_FirstHandTextField;
	[SerializeField] private GameObject m_FirstHandValueTextField;
	[SerializeField] private GameObject m_LeaderSkillTextField;
	[SerializeField] private GameObject m_LeaderSkillNameTextField;
	[SerializeField] private GameObject m_FriendSkillTextField;
	[SerializeField] private GameObject m_FriendSkillNameTextField;	

	/// <summary>
	/// Each button is paired with the UILabel that shows its caption, and the caption is exposed
	/// through its own getter.
	/// </summary>
	[SerializeField] private GameObject m_BackButton;
	[SerializeField] private UILabel m_BackButtonTextField;
	[SerializeField] private GameObject m_StartButton;
	[SerializeField] private UILabel m_StartButtonTextField;
	[SerializeField] private GameObject m_ContinueButton;
	[SerializeField] private UILabel m_ContinueButtonTextField;
	
	/// <summary>
	/// The length depends on how many containers are assigned in the inspector, and the array may
	/// be empty.
	/// </summary>
	[SerializeField] private UICardContainer[] m_FormationCards;

	[SerializeField] private GameObject m_InfoButton;
	[SerializeField] private UILabel m_InfoButtonTextField;
	[SerializeField] private UICardContainer[] m_EnemyCards;

	/// <summary>
	/// Clears every serialized reference before handing the component to MRelease, so later reads
	/// through the getters return null.
	/// </summary>
	void OnDestroy()
	{
		m_OverLay = null;
		m_UIWindow = null;
		m_TitleSprite = null;
		m_ExitButton = null;
		m_PowerTextField = null;
		m_PowerValueTextField = null;
		m_FirstHandTextField = null;
		m_FirstHandValueTextField = null;
		m_LeaderSkillTextField = null;
		m_LeaderSkillNameTextField = null;
		m_FriendSkillTextField = null;
		m_FriendSkillNameTextField = null;
		m_BackButton = null;
		m_BackButtonTextField = null;
		m_StartButton = null;
		m_StartButtonTextField = null;
		m_ContinueButton = null;
		m_ContinueButtonTextField = null;
		m_FormationCards = null;
		m_InfoButton = null;
		m_InfoButtonTextField = null;
		m_EnemyCards = null;

        MRelease.ClearAllObjectPoint(this);
	}

	public Collider OverLay
	{
		get{ return m_OverLay; }
	}

	public GameObject UIWindow
	{
		get{ return m_UIWindow; }
	}

	public GameObject TitleSprite
	{
		get{ return m_TitleSprite; }
	}

	public GameObject ExitButton
	{
		get{ return m_ExitButton; }
	}

	public GameObject PowerTextField
	{
		get{ return m_PowerTextField; }
	}

	public GameObject PowerValueTextField
	{
		get{ return m_PowerValueTextField; }
	}

	public GameObject FirstHandTextField
	{
		get{ return m_FirstHandTextField; }
	}

	public GameObject FirstHandValueTextField
	{
		get{ return m_FirstHandValueTextField; }
	}

	public GameObject LeaderSkillTextField
	{
		get{ return m_LeaderSkillTextField; }
	}

	public GameObject LeaderSkillNameTextField
	{
		get{ return m_LeaderSkillNameTextField; }
	}

	public GameObject FriendSkillTextField
	{
		get{ return m_FriendSkillTextField; }
	}

	public GameObject FriendSkillNameTextField
	{
		get{ return m_FriendSkillNameTextField; }
	}

	public GameObject BackButton
	{
		get{ return m_BackButton; }
	}

	/// <summary>
	/// The getter name drops the "Field" suffix of its backing field, and so do StartButtonText,
	/// ContinueButtonText and InfoButtonText.
	/// </summary>
	public UILabel BackButtonText
	{
		get{ return m_BackButtonTextField; }
	}

	public GameObject StartButton
	{
		get{ return m_StartButton; }
	}

	public UILabel StartButtonText
	{
		get{ return m_StartButtonTextField; }
	}

	public GameObject ContinueButton
	{
		get{ return m_ContinueButton; }
	}

	public UILabel ContinueButtonText
	{
		get{ return m_ContinueButtonTextField; }
	}

	/// <summary>
	/// Returns the array itself, so a caller that writes an element changes what this component
	/// holds.
	/// </summary>
	public UICardContainer[] FormationCards
	{
		get{ return m_FormationCards; }
	}

	public GameObject InfoButton
	{
		get{ return m_InfoButton; }
	}

	public UILabel InfoButtonText
	{
		get{ return m_InfoButtonTextField; }
	}

	public UICardContainer[] EnemyCards
	{
		get{ return m_EnemyCards; }
	}
}
