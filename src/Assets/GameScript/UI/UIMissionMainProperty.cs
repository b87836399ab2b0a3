/*
 * Holds inspector references for the mission main window (overlay collider, window object, context
 * and category controls, exit button) and exposes them to other code. Awake falls back to a
 * UIMissionMainControl on the same GameObject when none is assigned. OnDestroy nulls every
 * reference and then hands this object to MRelease.ClearAllObjectPoint.
 */
using UnityEngine;

public class UIMissionMainProperty : MonoBehaviour
{
	// Properties
	[SerializeField] private UIMissionMainControl 	m_UIControl 		= null;
	[SerializeField] private Collider 				m_OverLay 			= null;
	[SerializeField] private GameObject				m_UIWindow			= null;
	
	[SerializeField] private UIMissionContextControl m_MissionContext	= null;
	[SerializeField] private UIMissionCategoryControl m_MissionCategory	= null;
	
	[SerializeField] private GameObject				m_ExitButton		= null;
	
	// Methods
	void Awake() 
	{
		if (m_UIControl == null)
		{
			m_UIControl = gameObject.GetComponent<UIMissionMainControl>();
		}
	}
	
	private void OnDestroy()
	{
		m_OverLay           = null;
		m_UIWindow          = null;
		m_MissionCategory   = null;
		m_MissionContext    = null;
		m_ExitButton        = null;
		m_UIControl         = null;
	
		// Runs after the fields above are nulled, so it receives this object with no references
		// left set.
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Properties.
	public UIMissionMainControl UIControl 
	{ 
		get { return m_UIControl; } 
		set { m_UIControl = value; }
	}
	
	public Collider OverLay
	{
		get { return m_OverLay; }
	}
	
	public GameObject UIWindow
	{
		get { return m_UIWindow; }
	}
	
	public UIMissionContextControl MissionContext 
	{ 
		get { return m_MissionContext; } 
		// Setter lets other code swap the context control after Awake.
		set { m_MissionContext = value; }
	}
	
	public UIMissionCategoryControl MissionCategory 
	{ 
		get { return m_MissionCategory; } 
		set { m_MissionCategory = value; }
	}
	
	public GameObject ExitButton
	{
		get { return m_ExitButton; }
	}
}
