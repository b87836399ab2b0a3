/*
 * Drives one selectable row of the activity list: it fills name, bonus and remaining-time labels
 * from an ActivityEntry, then counts the remaining seconds down every frame and re-formats the
 * time text. UIActivityManager calls Clear and Show on each row; clicking a checked row closes the
 * manager panel and opens the stage view for the stored world. The checkbox state and its pulsing
 * check sprite are kept in step through isChecked and OnActivate.
 */
using UnityEngine;

public class UIActivityEntry : MonoBehaviour
{
	/************************************************************************/
	/* Widget, Other component handle                                       */
	/************************************************************************/
	[SerializeField]
	private UILabel		NameText				= null;
	[SerializeField]
	private UILabel		BonusText				= null;
	[SerializeField]
	private UILabel		RemainTimeText			= null;

	[SerializeField]
	private UIStageManager		StageManager		= null;
	[SerializeField]
	private UIWorldMapManager	WorldMapManager		= null;
	[SerializeField]
	private UIActivityManager	mActivityManager		= null;

	[SerializeField]
	private UICheckbox			checkbox = null;
	/// <summary>
	/// Seconds left until the activity ends; set by Show and lowered in Update, never below zero.
	/// </summary>
	[SerializeField]
	private float countDown = 0.0f;

	public bool isChecked
	{
		get{ return checkbox ? checkbox.isChecked : false; }
		// OnActivate runs even when no checkbox is assigned; it checks for one itself.
		set{ if( checkbox ) checkbox.isChecked = value; OnActivate(); }
	}
	public string title
	{
		get{ return NameText ? NameText.text : string.Empty; }
		set{ if( NameText ) NameText.text = value; }
	}
	public string bonus
	{
		get{ return BonusText ? BonusText.text : string.Empty; }
		set{ if( BonusText ) BonusText.text = value; }
	}
	public string remained
	{
		get{ return RemainTimeText ? RemainTimeText.text : string.Empty; }
		set{ if( RemainTimeText ) RemainTimeText.text = value; }
	}
	/// <summary>
	/// Zero means the row holds no world; OnClick ignores clicks until Show sets a positive id.
	/// </summary>
	public int worldID { get; private set; }

	private void Update()
	{
		if( CDaemon<CommonData>.isQuitting )
		{
			return;
		}
		// The largest unit wins: 90000 seconds is over one day, giving 1 day and (90000 % 86400) /
		// 3600 = 1 hour; 5000 seconds gives 1 hour; 90 gives 1 minute.
		if( countDown > 24 * 3600 )
		{
			this.remained = string.Format(CDaemon<CommonData>.Instance.UIContent(21001), (int)(countDown / (24 * 3600)), (int)(countDown % (24 * 3600) / 3600));
		}
		else if( countDown > 3600 )
		{
			this.remained = string.Format(CDaemon<CommonData>.Instance.UIContent(21002), (int)(countDown / 3600));
		}
		else if( countDown > 60 )
		{
			this.remained = string.Format(CDaemon<CommonData>.Instance.UIContent(21005), (int)(countDown / 60));
		}
		else if( countDown > 0 )
		{
			this.remained = string.Format(CDaemon<CommonData>.Instance.UIContent(21006), (int)(countDown));
		}
		else
		{
			this.remained = CDaemon<CommonData>.Instance.UIContent(21003);
		}
		countDown = Mathf.Max(countDown - Time.deltaTime, 0.0f);
	}
	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	public void Clear()
	{
		this.title			= string.Empty;
		this.bonus			= string.Empty;
		this.remained		= string.Empty;
		this.worldID		= 0;
	}
	public void Show(ActivityEntry entry)
	{
		this.worldID		= entry.worldID;
		this.title			= entry.worldName;
		// Every open, non-WorldOpen activity on the same world overwrites the bonus, so the last
		// match in the table's order is shown; with none, the bonus stays as Clear left it.
		foreach(ActivityEntry world_entry in CDaemon<CommonData>.Instance.Activity.Entries.Values)
		{
			if( world_entry.worldID == entry.worldID && world_entry.isOpen && world_entry.activityType != ActivityType.WorldOpen )
			{
				this.bonus = world_entry.bonusName;
			}
		}

		if( !entry.isOpen )
		{
			countDown = 0.0f;
		}
		else if( entry.isCycle )
		{
			System.DateTime utcNow = System.DateTime.Now;
			System.DateTime utcTodayHead = new System.DateTime(utcNow.Year, utcNow.Month, utcNow.Day, 0, 0, 0);
			System.DateTime utcEndTime = utcTodayHead.AddHours(entry.endHour);
			System.TimeSpan timeSpan = (utcEndTime - utcNow);
			countDown = (float)(timeSpan.TotalMilliseconds / 1000.0);
		}
		else
		{
			System.TimeSpan timeSpan = entry.endTime - System.DateTime.Now;
			countDown = (float)(timeSpan.TotalMilliseconds / 1000.0);
		}

		this.gameObject.SetActive(true);
	}

	private void OnClick()
	{
		// Hides the panel without reopening the world map, because the stage view replaces it.
		if( this.worldID > 0 && this.isChecked )
		{
			mActivityManager.Hide(false);
			if( StageManager )
			{
				StageManager.Show(this.worldID);
			}
		}
	}

	private void OnActivate()
	{
		// The sprite is made fully transparent first, so without an enabled TweenAlpha an
		// unchecked row shows no check mark.
		if( checkbox && checkbox.checkSprite )
		{
			checkbox.checkSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

			var tweenAlpha = checkbox.checkSprite.GetComponent<TweenAlpha>();
			if( tweenAlpha )
			{
				tweenAlpha.enabled = checkbox.isChecked;
			}
		}
	}
}
