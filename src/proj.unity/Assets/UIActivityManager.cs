/*
 * Shows the activity panel: it opens the panel window, hides the world map, fills the fixed pool
 * of UIActivityEntry rows with open WorldOpen activities sorted by world id, and scales the panel
 * in. Hide scales it out and, once the tween ends, deactivates the panel and may bring the world
 * map back. Rows call Hide(false) when they jump to a stage; the close button calls Hide(true).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIActivityManager : MonoBehaviour
{
	/************************************************************************/
	/* Widget, Other component handle                                       */
	/************************************************************************/
	[SerializeField]
	private UIActivityEntry[]	ActivityEntries			= null;
	[SerializeField]
	private GameObject			ShowHide				= null;
	[SerializeField]
	private UIWorldMapManager	WorldMapManager			= null;

	private void OnDestroy()
	{
		CDaemon<CUITool>.Instance.OnRelease("Anchor/UIActivityPanel");
		MRelease.ClearAllObjectPoint(this);
	}

	public void Show()
	{
		bool UIIns = CDaemon<CUITool>.Instance.OpenWindow("Anchor/UIActivityPanel");
		// A false result from OpenWindow leaves the panel untouched.
		if( !UIIns )
			return;

		// 打开这个UI。
		ShowHide.SetActive(true);
		if( WorldMapManager )
		{
			WorldMapManager.Hide();
		}

		// Every row is hidden and cleared first, so rows beyond the collected count stay hidden.
		foreach( UIActivityEntry entry in ActivityEntries )
		{
			entry.gameObject.SetActive(false);
			entry.Clear();
		}

		ActivityEntry[] entries = _CollectActivity();
		// Extra activities are dropped: with 7 activities and 5 rows only the 5 lowest world ids
		// are shown.
		System.Array.Resize(ref entries, Mathf.Min(ActivityEntries.Length, entries.Length));

		for( int i = 0; i < entries.Length; ++i )
		{
			ActivityEntries[i].Show(entries[i]);
		}

		if( ActivityEntries.Length > 0 )
		{
			// The first row is checked whether or not any activity filled it.
			ActivityEntries[0].isChecked = true;
		}

		TweenScale tween = this.GetComponent<TweenScale>();
		if( tween )
		{
			tween = TweenScale.Begin(this.gameObject, tween.duration, Vector3.one);
			// Starts from zero scale so the panel grows to full size.
			tween.from = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}

	public void Hide(bool showManager)
	{
		CDaemon<CUITool>.Instance.OnRelease("Anchor/UIActivityPanel");
		TweenScale tween = this.GetComponent<TweenScale>();
		if( tween )
		{
			tween = TweenScale.Begin(this.gameObject, tween.duration, new Vector3(0.0f, 0.0f, 0.0f));
			// The panel is deactivated only after the shrink finishes; showManager decides whether
			// the world map returns.
			tween.onFinished = delegate(UITweener tw)
			{
				ShowHide.SetActive(false);
				if( WorldMapManager && showManager )
				{
					WorldMapManager.Show();
				}
			};
		}

	}

	private void OnCloseButtonClick()
	{
		Hide(true);
	}

	private static ActivityEntry[] _CollectActivity()
	{
		List<ActivityEntry> activities = new List<ActivityEntry>();
		foreach( ActivityEntry entry in CDaemon<CommonData>.Instance.Activity.Entries.Values )
		{
			// Entries without a valid, existing world are logged and skipped.
			if( entry.worldID <= 0 || !WorldMapData.IsWorldExist(entry.worldID) )
			{
				Debug.LogWarning(string.Format("world not found\nworld id: {0}\nactivity id: {1}", entry.worldID, entry.activityID));
				continue;
			}

			if( !WorldMapData.IsActivity(entry.worldID) )
				continue;

			if( !entry.isOpen )
				continue;

			if( entry.activityType != ActivityType.WorldOpen )
				continue;

			activities.Add(entry);
		}

		// Ascending by world id, so ids 3, 1, 2 come out as 1, 2, 3.
		activities.Sort
		(
			delegate(ActivityEntry x, ActivityEntry y)
			{
				return Comparer<int>.Default.Compare(x.worldID, y.worldID);
			}
		);
		return activities.ToArray();
	}
}
