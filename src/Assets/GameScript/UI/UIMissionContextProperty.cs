/*
 * Holds the inspector-assigned NGUI widgets of a mission detail panel and exposes mostly
 * write-only properties that push text, a state sprite and visibility onto them, each setter
 * skipping a widget that is not assigned. Awake falls back to a UIMissionContextControl on the
 * same GameObject, blanks every text label and clears the reward list. OnDestroy drops most widget
 * references. Getters hand out the reward panel, reward list, action button and scroll bar so
 * other code can fill and drive them.
 */
using UnityEngine;

public class UIMissionContextProperty : MonoBehaviour
{
	// Properties
	[SerializeField] private UIMissionContextControl m_UIControl;
	
	// Mission Name
	[SerializeField] private UILabel m_MissionNameLabel;
	
	// Mission Goal
	[SerializeField] private UILabel m_MissionGoalLabel;
	[SerializeField] private UILabel m_MissionGoalContextLabel;
	[SerializeField] private UISprite m_MissionStateSprite;
	
	// Reward
	[SerializeField] private UILabel m_MissionRewardLabel;
	
	// Description
	[SerializeField] private UILabel m_MissionDescriptionLabel;
	[SerializeField] private UILabel m_MissionDescriptionContextLabel;
	[SerializeField] private UISprite[] m_MissionContextBackgrounds;
	
	// Reward List
	[SerializeField] private UIDraggablePanel m_MissionRewardPanel;
	[SerializeField] private NGUIDynamicMenuControlExBase m_MissionRewardDMenu;
	
	// ActionButton
	[SerializeField] private UISprite	m_ActionButtonSprite;
	[SerializeField] private UILabel	m_ActionButtonLabel;
	[SerializeField] private GameObject m_ActionButton;
    [SerializeField] private UIScrollBar m_UIScrollBar;
	
	// SpriteName List
	private string[] m_MissionStateSpriteNames = {
		"M06_p11", // Disable
		string.Empty, // Done
		string.Empty, // Progress
		string.Empty, // Undone
	};
	
	// Methods
	private void Awake()
	{
		if (m_UIControl == null)
		{
			m_UIControl = gameObject.GetComponent<UIMissionContextControl>();
		}
		
		// Goes through the setters, so unassigned labels are skipped and assigned ones start blank
		// instead of showing inspector text.
		MissionName 			= string.Empty;
		MissionGoal 			= string.Empty;
		MissionGoalContext 		= string.Empty;
		MissionReward 			= string.Empty;
		MissionDescription 		= string.Empty;
		MissionDescriptionContext 	= string.Empty;
		// Read through the property, so the list is cleared only when a menu is assigned.
		if (MissionRewardDMenu != null)
		{
			MissionRewardDMenu.Clear();
		}
	}
	
	private void OnDestroy()
	{
		m_MissionNameLabel = null;
		m_MissionGoalLabel = null;
		m_MissionGoalContextLabel = null;
		m_MissionStateSprite = null;
		m_MissionRewardLabel = null;
		m_MissionContextBackgrounds = null;
		m_MissionDescriptionLabel = null;
		m_MissionDescriptionContextLabel = null;
		m_MissionRewardPanel = null;
		m_MissionRewardDMenu = null;
		m_ActionButtonLabel = null;
	}
	
	// Properties
	public UIMissionContextControl UIControl 
	{ 
		get { return m_UIControl; }
		set { m_UIControl = value; }
	}
	
	// Mission Name
	public string MissionName
	{
		set
		{
			if (m_MissionNameLabel != null)
			{
				m_MissionNameLabel.text = value;
			}
		}
	}
	
	// Mission Goal
	public string MissionGoal
	{
		set
		{
			if (m_MissionGoalLabel != null)
			{
				m_MissionGoalLabel.text = value;
			}
		}
	}
	
	/// <summary>
	/// Setting the text also moves the state sprite to follow the label's new size.
	/// </summary>
	public string  MissionGoalContext
	{
		set
		{
			if (m_MissionGoalContextLabel != null)
			{
				m_MissionGoalContextLabel.text = value;
				
				if (m_MissionStateSprite != null)
				{
					// relativeSize times the label's localScale gives its extent in parent space;
					// for example size (3,1) at scale (20,20) gives (60,20), then y is forced to
					// 1, so the sprite lands at the label position plus 60 in x and 1 in y, while
					// the scaled z is kept.
					var labelOffset = ((Vector3)m_MissionGoalContextLabel.relativeSize);
					labelOffset.Scale(m_MissionGoalContextLabel.cachedTransform.localScale);
					labelOffset.y = 1.0f;
					m_MissionStateSprite.cachedTransform.localPosition = m_MissionGoalContextLabel.cachedTransform.localPosition + labelOffset;
				}
			}
		}
	}
	
	public int MissionState
	{
		set
		{
			if (m_MissionStateSprite != null)
			{
				// -1 clears and hides the sprite; any other value is used as an index into
				// m_MissionStateSpriteNames, so it must be 0 to 3.
				if (value == -1)
				{
					m_MissionStateSprite.spriteName = string.Empty;
					m_MissionStateSprite.enabled 	= false;
				}
				else
				{
					var spriteName = m_MissionStateSpriteNames[value];
					m_MissionStateSprite.spriteName = m_MissionStateSpriteNames[value];
					// An empty name disables the sprite, so states 1 to 3 look the same as -1.
					if (string.IsNullOrEmpty(spriteName))
					{
						m_MissionStateSprite.enabled = false;
					}
					else
					{
						m_MissionStateSprite.enabled = true;
					}
				}
			}
		}
	}
	
	// Reward
	public string MissionReward
	{
		set
		{
			if (m_MissionRewardLabel != null)
			{
				m_MissionRewardLabel.text = value;
			}
		}
	}
	
	// Description
	public bool MissionContextBackgroundsEnable
	{
		set
		{
			// Null entries are skipped, so a partly filled array only toggles the assigned
			// backgrounds.
			if (m_MissionContextBackgrounds != null)
			{
				foreach (var background in m_MissionContextBackgrounds)
				{
					if (background != null)
					{
						background.enabled = value;
					}
				}
			}
		}
	}
	
	public string MissionDescription
	{
		set
		{
			if (m_MissionDescriptionLabel != null)
			{
				m_MissionDescriptionLabel.text = value;
			}
		}
	}
	
	public string MissionDescriptionContext
	{
		set
		{
			if (m_MissionDescriptionContextLabel != null)
			{
				m_MissionDescriptionContextLabel.text = value;
			}
		}
	}
	
	public UIDraggablePanel MissionRewardPanel
	{
		get { return m_MissionRewardPanel; }
	}
	
	public NGUIDynamicMenuControlExBase MissionRewardDMenu
	{
		get { return m_MissionRewardDMenu; }
	}
	
	// ActionButton
	public bool ActiveButtonSpriteEnable
	{
		set
		{
			// Unity's object bool test is false for null and for destroyed objects alike.
			if (m_ActionButtonSprite)
			{
				m_ActionButtonSprite.enabled = value;
			}
		}
	}
	
	public string ActionButtonCaption
	{
		set
		{
			if (m_ActionButtonLabel)
			{
				m_ActionButtonLabel.text = value;
			}
		}
	}
	
	public bool ActionButtonActive
	{
		set
		{
			if (m_ActionButton)
			{
				// Toggles the whole button GameObject, unlike ActiveButtonSpriteEnable, which only
				// toggles its sprite renderer.
				m_ActionButton.SetActive(value);
			}
		}
	}
	
	public GameObject ActionButton
	{
		get { return m_ActionButton; }
	}
    
    public UIScrollBar ScrollBar
    {
        get { return m_UIScrollBar; }
    }
}
