/*
 * Holds the inspector-assigned references of the team arrangement screen and hands them out
 * through properties. Most of the properties are read-only getters. UIControl can also be
 * assigned, and the two button text properties are write-only and push a string straight into a
 * label. OnDestroy drops the stored references before passing the component to
 * MRelease.ClearAllObjectPoint.
 */
using UnityEngine;

public class UITeamArrangeMainProperty : MonoBehaviour
{
    [SerializeField]
    private UITeamArrangeMainControl m_UIControl = null;
	[SerializeField]
	private GameObject	m_OverLay = null;
	[SerializeField]
	private GameObject m_UIWindow = null;
	[SerializeField]
	private GameObject m_TitleSprite = null;
	[SerializeField]
	private GameObject m_ExitButton = null;
	[SerializeField]
	private UITeamArrangeCardsManager m_TeamArrangeCardsManager = null;
	[SerializeField]
	private GameObject m_RobotButton = null;
	[SerializeField]
	private GameObject m_RobotButtonTab = null;
	[SerializeField]
	private UILabel m_RobotButtonTextField = null;
	[SerializeField]
	private GameObject m_HumanButton = null;
	[SerializeField]
	private GameObject m_HumanButtonTab = null;
	[SerializeField]
	private UILabel m_HumanButtonTextField = null;
	[SerializeField]
	private GameObject[] m_LeftTabButtons = null;
	[SerializeField]
	private GameObject m_SortGroup = null;
	[SerializeField]
	private GameObject m_SortButton = null;
	/// <summary>
	/// Several text fields are typed as GameObject rather than UILabel, so their getters return the
	/// object, and any label on it has to be fetched by the caller.
	/// </summary>
	[SerializeField]
	private GameObject m_SortButtonTextField = null;
	[SerializeField]
	private GameObject m_SortMethodTextField = null;
	[SerializeField]
	private GameObject m_LeftButton = null;
	[SerializeField]
	private GameObject m_RightButton = null;
	[SerializeField]
	private GameObject m_PagesTextField = null;
	[SerializeField]
	private GameObject m_StoredAmount = null;
	[SerializeField]
	private GameObject m_AmountTextField = null;
	[SerializeField]
	private GameObject m_StrikerTextField = null;
	[SerializeField]
	private GameObject m_StrikerDescriptionTextField = null;
	[SerializeField]
	private GameObject m_StrikerCostTextField = null;
	[SerializeField]
	private GameObject m_RemoveAllButton = null;
	[SerializeField]
	private GameObject m_SaleModeMask = null;

	/// <summary>
	/// Nulls the listed references one by one, then hands the component to
	/// MRelease.ClearAllObjectPoint.
	/// </summary>
	void OnDestroy ()
	{
		m_UIControl = null;
		m_TitleSprite = null;
		m_ExitButton = null;
		m_TeamArrangeCardsManager = null;
		m_RobotButton = null;
		m_RobotButtonTextField = null;
		m_HumanButton = null;
		m_HumanButtonTextField = null;
		m_LeftTabButtons = null;
		m_SortButton = null;
		m_SortButtonTextField = null;
		m_SortMethodTextField = null;
		m_LeftButton = null;
		m_RightButton = null;
		m_PagesTextField = null;
		m_StoredAmount = null;
		m_AmountTextField = null;
		m_StrikerTextField = null;
		m_StrikerDescriptionTextField = null;
		m_StrikerCostTextField = null;
		m_RemoveAllButton = null;

		MRelease.ClearAllObjectPoint (this);
	}
    public UITeamArrangeMainControl UIControl
    { 
        set { m_UIControl = value; }
		get { return m_UIControl; }
    }

	public GameObject OverLay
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

	public UITeamArrangeCardsManager TeamArrangeCardsManager
	{
		get{ return m_TeamArrangeCardsManager; }
	}

	public GameObject RobotButton
	{
		get{ return m_RobotButton; }
	}

	public GameObject RobotButtonTab
	{
		get{ return m_RobotButtonTab; }
	}

	/// <summary>
	/// Write-only property that sets the robot label's text directly with no null check, so
	/// m_RobotButtonTextField must be assigned before anything writes to it.
	/// </summary>
	public string RobotButtonText
	{
		set{ m_RobotButtonTextField.text = value; }
	}

	public GameObject HumanButton
	{
		get{ return m_HumanButton; }
	}

	public GameObject HumanButtonTab
	{
		get{ return m_HumanButtonTab; }
	}

	/// <summary>
	/// Works like RobotButtonText, but targets the human button's label and has the same
	/// precondition.
	/// </summary>
	public string HumanButtonText
	{
		set{ m_HumanButtonTextField.text = value; }
	}

	/// <summary>
	/// Returns the serialized array itself rather than a copy, so element changes made through this
	/// property change the stored array.
	/// </summary>
	public GameObject[] LeftTabButtons
	{
		get{ return m_LeftTabButtons; }
	}

	public GameObject SortGroup
	{
		get{ return m_SortGroup; }
	}

	public GameObject SortButton
	{
		get{ return m_SortButton; }
	}

	public GameObject SortButtonTextField
	{
		get{ return m_SortButtonTextField; }
	}

	public GameObject SortMethodTextField
	{
		get{ return m_SortMethodTextField; }
	}

	public GameObject LeftButton
	{
		get{ return m_LeftButton; }
	}

	public GameObject RightButton
	{
		get{ return m_RightButton; }
	}

	public GameObject PagesTextField
	{
		get{ return m_PagesTextField; }
	}

	public GameObject StoredAmount
	{
		get{ return m_StoredAmount; }
	}

	public GameObject AmountTextField
	{
		get{ return m_AmountTextField; }
	}

	public GameObject StrikerTextField
	{
		get{ return m_StrikerTextField; }
	}

	public GameObject StrikerDescriptionTextField
	{
		get{ return m_StrikerDescriptionTextField; }
	}

	public GameObject StrikerCostTextField
	{
		get{ return m_StrikerCostTextField; }
	}

	public GameObject RemoveAllButton
	{
		get{ return m_RemoveAllButton;}
	}

	public GameObject SaleModeMask
	{
		get{ return m_SaleModeMask; }
	}
}
