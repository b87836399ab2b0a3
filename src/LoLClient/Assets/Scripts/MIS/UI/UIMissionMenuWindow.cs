/*
 * Keeps a list of mission entry records (name, ID, state, selection flag) and copies the visible
 * page of them onto the menu's row GameObjects through their UIMissionCategoryEntryProperty
 * components. Add appends a record stamped with its list position. Show, Prev, Next and
 * _ScrollToIndex each let the base move or show the page first and then call _UpdateMenuUI so the
 * rows match the new position. A click turns its row slot into a list position, makes that the
 * only selected record, and raises the click event with the mission ID. Selection lives on the
 * records, so it survives paging and redraws.
 */
using UnityEngine;

[RequireComponent(typeof(NGUIDynamicMenuWindowProperty))]
public class UIMissionMenuWindow : NGUIDynamicMenuWindowControl
{
	public class MissionMenuEntryData
	{
		private bool m_bSelected = false;
		private int m_iEntryIndex = -1;
		private string m_sMissionName = string.Empty;
		private int m_iMissionID = -1;

		private int m_iMissionState = -1;		// Mission state: InProgress? OnCompletion? Reward? ...

		// Getter & Setter
		public int EntryIndex
		{
			get { return m_iEntryIndex; }
			set { m_iEntryIndex = value; }
		}

		public string MissionName
		{
			get { return m_sMissionName; }
			set { m_sMissionName = value; }
		}

		public int MissionID
		{
			get { return m_iMissionID; }
			set { m_iMissionID = value; }
		}

		public int MissionState
		{
			get { return m_iMissionState; }
			set { m_iMissionState = value; }
		}

		public bool IsSelected
		{
			get { return m_bSelected; }
			set { m_bSelected = value; }
		}
	}


	/// <summary>
	/// EntryIndex is set after the append, so it equals the record's list position: with three
	/// records already present the new one gets 3. The record itself is returned so the caller can
	/// fill in its fields.
	/// </summary>
	override public object Add()
	{
		MissionMenuEntryData eData = new MissionMenuEntryData();
		m_MenuList.Add(eData);
		eData.EntryIndex = m_MenuList.Count - 1;
		return m_MenuList[eData.EntryIndex];
	}

	override public void Clear()
	{
		// If _RegularCheck fails, the list is left as it was.
		if (!_RegularCheck)
			return;
		m_MenuList.Clear();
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
		// toIndex is the exclusive end of the visible page: ItemIndex 10, ItemPerPage 5 and
		// ItemCount 12 give 15, clamped to 12, so records 10 and 11 are drawn. ItemPerPage 0 draws
		// everything from ItemIndex to the end.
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

			// The row slot is i - ItemIndex, so the first visible record goes into slot 0. A row
			// without an object or entry component is skipped and keeps its old content.
			GameObject goEntry = m_UIProperty.DynamicMenu.UIProperty.MenuItems[i - ItemIndex];
			if (goEntry == null)
				continue;

			UIMissionCategoryEntryProperty entryProperty = goEntry.GetComponent<UIMissionCategoryEntryProperty>();
			if (entryProperty == null)
				continue;

			entryProperty.MissionName = eData.MissionName;
			entryProperty.MissionState = eData.MissionState;
			entryProperty.MissionSelected = eData.IsSelected;
		}

		// Set after every refresh, even when the page drew no rows.
		m_UIProperty.DynamicMenu.Realignment = true;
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

		// IsValid gives the slot within the page, and adding the page start turns it into a list
		// position: slot 2 on a page starting at 10 is record 12.
		int trueIndex = itemIndex + m_ItemIndex;
		SelectIndex(trueIndex);

		if (OnDynamicMenuWindowItemClick != null)
		{
			// This window passes the MissionID to listeners, not the list position.
			MissionMenuEntryData eData = m_MenuList[trueIndex] as MissionMenuEntryData;
			OnDynamicMenuWindowItemClick(this, eData.MissionID);
		}
	}



	/// <summary>
	/// Clears the flag on every record and then redraws; each list item is cast to
	/// MissionMenuEntryData.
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
		// An out-of-range index returns at once and leaves the current selection as it is.
		if (index < 0 || index > m_MenuList.Count -1)
			return;

		MissionMenuEntryData rEntry = null;
		// Every record is cleared first, so after this call only the record at index is selected.
		foreach (object entry in m_MenuList)
		{
			rEntry = entry as MissionMenuEntryData;
			rEntry.IsSelected = false;
		}

		rEntry = m_MenuList[index] as MissionMenuEntryData;
		rEntry.IsSelected = true;

		_UpdateMenuUI();
	}

	/// <summary>
	/// Each record whose ID matches is selected and all others are cleared. Duplicate IDs select
	/// several records, and an unknown ID leaves none selected.
	/// </summary>
	public virtual void SelectID(int missionID)
	{
		foreach (object entry in m_MenuList)
		{
			MissionMenuEntryData rEntry = entry as MissionMenuEntryData;
			if (rEntry.MissionID == missionID)
				rEntry.IsSelected = true;
			else
				rEntry.IsSelected = false;
		}
		_UpdateMenuUI();
	}
}
