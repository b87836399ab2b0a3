/*
 * Builds a mission tracker out of categories in a UICategoryGroupControl, each holding a
 * UIMissionTrackWindow. Awake takes the property component from the same GameObject if none is
 * assigned and hooks the group's item-click callback. AddMissionCategory creates a category, fills
 * it through the overridable _LoadMissionTrack, then shows its first page and realigns the group.
 * A click clears selection in every other category and then forwards the click parameter to
 * OnMissionTrackSelect.
 */
using UnityEngine;

public class UIMissionTrackerControl : NGUIVisibleControlExBase
{
	public		DelegateEvent						OnMissionTrackSelect;
	public		UIMissionTrackerProperty			m_UIProperty;

	protected override bool _OnControlAwake ()
	{
		base._OnControlAwake();

		if (m_UIProperty == null)
			m_UIProperty = gameObject.GetComponent<UIMissionTrackerProperty>();

		// The callback is hooked only when both the property and its group exist; otherwise clicks
		// never reach _OnCategoryItemClick.
		if (m_UIProperty != null && m_UIProperty.CategoryGroupControl != null)
			m_UIProperty.CategoryGroupControl.OnCategoryItemClick = _OnCategoryItemClick;

		// Awake reports success only when a property component was found.
		return (m_UIProperty != null);
	}

	protected override bool _OnControlDespose()
	{
		base._OnControlDespose();
		// Drops subscribers so no callback outlives the control.
		OnMissionTrackSelect = null;
		return true;
	}

	public void AddMissionCategory()
	{
		if (!_RegularCheck)
			return;

		int categoryIndex = -1;
		UICategoryControl categoryControl = m_UIProperty.CategoryGroupControl.AddCategory(out categoryIndex);
		if (categoryControl == null)
			return;

		// Entries must exist before Show, because Show draws the rows from the entry list;
		// ItemIndex 0 starts on the first page.
		_LoadMissionTrack(categoryIndex, ref categoryControl);
		categoryControl.UIProperty.DynamicMenuWindow.ItemIndex = 0;
		categoryControl.UIProperty.DynamicMenuWindow.Show();
		m_UIProperty.CategoryGroupControl.Relignment();
	}

	public void ClearMissionCategory()
	{
		if (!_RegularCheck)
			return;
		
		m_UIProperty.CategoryGroupControl.Clear();
	}

	protected virtual void _LoadMissionTrack(int categoryIndex, ref UICategoryControl categoryControl)
	{
		if (categoryIndex < 0 || categoryControl == null)
			return;	

		// Please inherit this function, and fill up you own customized code here
		Debug.LogWarning("Please implement UIMissionTrackerControl._LoadMissionCategory");
		// The default body titles the category by index, for example "Cate.2", and adds 3 to 6
		// entries, since the integer Random.Range excludes its upper bound.
		categoryControl.UIProperty.Title = "Cate."+categoryIndex;
		int eLoopCount = Random.Range(3, 7);
		for (int i=0; i<eLoopCount; i++)
		{
			UIMissionTrackWindow.MissionMenuEntryData eData = categoryControl.AddNewEntry() as UIMissionTrackWindow.MissionMenuEntryData;
			if (eData == null)
				continue;
			// Each entry is named from the MissionIndex it holds after being added.
			eData.MissionName = "Mission. "+eData.MissionIndex;
		}
	}

	protected void _OnCategoryItemClick (UICategoryGroupControl sender, object parameter)
	{
		if (sender == null || parameter == null)
			return;
		// The parameter must be a boxed Vector2, and its x is read as the clicked category's
		// position in UICategories.
		Vector2 eClickCategory = (Vector2)parameter;

		// You can add or remove code here,
		// to make sure you're invoking exactly what you want,
		// usually you should make sure that other category is not been selected
		UICategoryControl[] eCategories = sender.UICategories;
		if (eCategories == null)
			return;
		for (int i=0, eLoopCount=eCategories.Length; i<eLoopCount; i++)
		{
			// The clicked category is skipped so the selection it just made is kept.
			if (i == (int)eClickCategory.x)
				continue;

			UICategoryControl eTargetCategory = eCategories[i];
			if (eTargetCategory == null)
				continue;

			// Categories whose window is not a UIMissionTrackWindow are left alone.
			UIMissionTrackWindow eTargetWindow = eTargetCategory.UIProperty.DynamicMenuWindow as UIMissionTrackWindow;
			if (eTargetWindow == null)
				continue;

			eTargetWindow.SelectNone();
		}

		if (OnMissionTrackSelect != null)
			OnMissionTrackSelect(this, parameter);
	}

	private bool _RegularCheck
	{
		get
		{
			// Logs a warning and fails if either reference is unassigned; public entry points
			// return early in that case.
			if (m_UIProperty == null)
			{
				Debug.LogWarning("fail to get UIProperty, make sure you fit them in editor");
				return false;
			}
			if (m_UIProperty.CategoryGroupControl == null)
			{
				Debug.LogWarning("fail to get UIProperty.CategoryGroupControl, make sure you fit them in editor");
				return false;
			}
			return true;
		}
	}

	public UIMissionTrackerProperty UIProperty
	{
		get { return m_UIProperty;	 }
		set { m_UIProperty = value;	 }
	}

	public delegate void DelegateEvent(UIMissionTrackerControl sender, object parameter);
}
