/*
 * Shows a paged list of tracked missions. Each record holds only a name, its list position and a
 * selection flag. Paging follows the same pattern as the mission menu: the base moves the page,
 * then _UpdateMenuUI writes names into the visible rows and colours the selected row yellow and
 * the others white. Clicks select a single record and report its list position to listeners.
 */
using UnityEngine;

[RequireComponent(typeof(NGUIDynamicMenuWindowProperty))]
public class UIMissionTrackWindow : NGUIDynamicMenuWindowControl
{
	public class MissionMenuEntryData
	{
		private bool m_bSelected		= false;
		private string m_sMissionName	= string.Empty;
		private int m_iMissionIndex		= -1;

		public string MissionName
		{
			get { return m_sMissionName; }
			set { m_sMissionName = value; }
		}

		public int MissionIndex
		{
			get { return m_iMissionIndex;}
			set { m_iMissionIndex = value;}
		}

		public bool IsSelected
		{
			get { return m_bSelected; }
			set { m_bSelected = value; }
		}
	}

	/// <summary>
	/// MissionIndex is the record's list position, and the tracker's default loader builds entry
	/// names from it.
	/// </summary>
	override public object Add()
	{
		MissionMenuEntryData eData = new MissionMenuEntryData();
		m_MenuList.Add(eData);
		eData.MissionIndex = m_MenuList.Count - 1;
		return m_MenuList[eData.MissionIndex];
	}

	override public void Clear()
	{
		base.Clear();
	}

	override public void Show()
	{
		base.Show();
		_UpdateMenuUI();
	}

	override public void Hide()
	{
		base.Hide();
	}

	protected void _UpdateMenuUI()
	{
		// The same page window as the mission menu: end is ItemIndex + ItemPerPage clamped to
		// ItemCount, or every remaining record when ItemPerPage is 0.
		int toIndex = ItemIndex + ItemPerPage;
		if (toIndex > ItemCount)
			toIndex = ItemCount;
		if (ItemPerPage == 0)
			toIndex = ItemCount;

		for (int i=ItemIndex; i<toIndex; ++i)
		{
			MissionMenuEntryData eData = m_MenuList[i] as MissionMenuEntryData;
			if (eData == null)
				continue;

			GameObject goEntry = m_UIProperty.DynamicMenu.UIProperty.MenuItems[i - ItemIndex];
			if (goEntry == null)
				continue;

			// The name goes to the first UILabel found under the row; a row without a label is
			// skipped.
			UILabel labelEntry = goEntry.GetComponentInChildren<UILabel>();
			if (labelEntry == null)
				continue;

			labelEntry.text = eData.MissionName;

			// The colour is set on every refresh, so a row whose selection was cleared turns white
			// again.
			if (!eData.IsSelected)
				NGUIControlUitilityEx.ChangeUILabelColor(labelEntry, Color.white);
			else
				NGUIControlUitilityEx.ChangeUILabelColor(labelEntry, Color.yellow);
		}
	}

	override public void Prev()
	{
		base.Prev();
		_UpdateMenuUI();
	}

	override public void Next()
	{
		base.Next();
		_UpdateMenuUI();
	}

	protected override void _ScrollToIndex(int toIndex)
	{
		base._ScrollToIndex(toIndex);
		_UpdateMenuUI();
	}

	protected override void OnItemClick(NGUIEventUnit sender, object parameter)
	{
		if (!_RegularCheck)
			return;
		if (sender == null)
			return;
		
		// Check if the button is in the menu
		int itemIndex = -1;
		if (!m_UIProperty.DynamicMenu.IsValid(sender.gameObject, out itemIndex))
			return;
		
		// The slot plus the page start gives the list position, and listeners receive that
		// position rather than any mission ID.
		int trueIndex = itemIndex + m_ItemIndex;
		SelectIndex(trueIndex);
		
		if (OnDynamicMenuWindowItemClick != null)
			OnDynamicMenuWindowItemClick(this, trueIndex);
	}


	/// <summary>
	/// The tracker calls this on every category other than the clicked one.
	/// </summary>
	public virtual void SelectNone()
	{
		foreach (object entry in m_MenuList)
		{
			MissionMenuEntryData rEntry = entry as MissionMenuEntryData;
			rEntry.IsSelected = false;
		}
		_UpdateMenuUI();
	}

	public virtual void SelectIndex(int index)
	{
		// An out-of-range index leaves the existing selection unchanged; otherwise all records are
		// cleared before one is set.
		if (index < 0 || index > m_MenuList.Count -1)
			return;

		MissionMenuEntryData rEntry = null;
		foreach (object entry in m_MenuList)
		{
			rEntry = entry as MissionMenuEntryData;
			rEntry.IsSelected = false;
		}

		rEntry = m_MenuList[index] as MissionMenuEntryData;
		rEntry.IsSelected = true;

		_UpdateMenuUI();
	}
}
