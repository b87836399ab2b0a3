/*
 * Builds the announcement text once on start by appending every announcement from the loaded table
 * that is active at the current local time, each followed by a blank line. Closing shrinks the
 * window, then runs the optional onClose callback and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAnnouncement : MonoBehaviour {

	public UILabel m_Announcement;
	public delegate void DelegateEvent();							// 委托。
		
	public DelegateEvent		onClose;
		/// <summary>
		/// Called by editor.
		/// </summary>
		private void OnClose()
		{
		// Shrinks to near-zero scale over 0.3 seconds before removal.
		TweenScale tween = TweenScale.Begin(this.gameObject, 0.3f, new Vector3(0.001f, 0.001f, 0.001f));
		tween.onFinished = delegate(UITweener tw)
			{

				// The callback runs before the object is destroyed.
				if (onClose != null)
					onClose();

				GameObject.Destroy(this.gameObject);
			};

		}

	/// <summary>
	/// Releases all GameObject references.
	/// </summary>
	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	void Start () {
		CDaemon<CommonData>.Instance.LoadTableAsync();
		// Text is appended to whatever the label already holds, not replaced.
		SetAnnouncement();
	}
		
	void SetAnnouncement() 
		{
		foreach (KeyValuePair<int, CAnnouncementEntry> announcement in CDaemon<CommonData>.Instance.m_pAnnouncementTable.m_mapEntry)
		    {
			// Cycle entries need today's weekday enabled and the current hour in [start, end):
			// with 9 and 18, 17:59 shows, 18:00 does not.
			if (announcement.Value.IsCycleTime())
                {
                 if (announcement.Value.m_OpeningDays[System.DateTime.Today.DayOfWeek])
                    {
                    if (System.DateTime.Now.Hour >= announcement.Value.m_StartHour)
                        {
                        if (System.DateTime.Now.Hour < announcement.Value.m_EndHour)
                            {
                            this.m_Announcement.text += announcement.Value.m_sAnnouncement;
							this.m_Announcement.text += "\n\n";
                            }
                        }
                    }

                }
            else if (System.DateTime.Now >= announcement.Value.m_StartTime && System.DateTime.Now < announcement.Value.m_EndTime)
                {
				this.m_Announcement.text += announcement.Value.m_sAnnouncement;
				this.m_Announcement.text += "\n\n";
                }

		    }
		}

}
