using UnityEngine;

/// <summary>
/// Holds the tracker's editor-assigned references. On destroy it clears the title label and passes
/// itself to MRelease.ClearAllObjectPoint.
/// </summary>
public class UIMissionTrackerProperty : MonoBehaviour
{
	public		UIMissionTrackerControl	m_UIControl;
	// category group
	public		UICategoryGroupControl	m_CategoryGroupControl;
	// tracker
	public		UILabel					m_MissionTrackerTitle;

	#region FPerformanceTrick
	private void OnDestroy()
	{
		m_MissionTrackerTitle = null;
		MRelease.ClearAllObjectPoint(this);
	}
	#endregion

	// Getter & Setter
	public UIMissionTrackerControl UIControl
	{
		get { return m_UIControl;    }
		set { m_UIControl = value;   }
	}

	public UICategoryGroupControl CategoryGroupControl
	{
		get { return m_CategoryGroupControl; }
	}

	public string MissionTrackerTitle
	{
		set
		{
			// Unity's null check skips the write when no label is assigned or the label has been
			// destroyed.
			if (m_MissionTrackerTitle)
				m_MissionTrackerTitle.text = value;
		}
	}
}
