/*
 * Builds and drives the scrolling list of mission categories. Initialize rebuilds one category
 * control per stored category and opens the first one. Refresh reloads only dirty categories and
 * syncs each menu's selection with the main control's selected mission. ShowCategory keeps at most
 * one category expanded and records it in the selected-category field, where -1 means none. Click,
 * press and drag events from each category control come back through handlers wired in
 * _LoadMissionCategory, and several steps start coroutines that set the realignment flag or
 * release the panel press over the next frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Game.MissionDefines;

public class UIMissionCategoryControl :
    NGUIVisibleControlExBase
{
    // event 
    public delegate void DelegateEvent(UIMissionCategoryControl sender, object parameter);
    /// <summary>
    /// Raised from _OnCategoryItemClick after the other categories' selections are cleared; the
    /// item click's parameter is passed through unchanged.
    /// </summary>
    public DelegateEvent OnMissionSelect;

    // using property
    public UIMissionCategoryProperty m_UIProperty;

    // menus
    protected Dictionary<int, UICategoryControl> m_UICategoryFAs =
        new Dictionary<int, UICategoryControl>();

    // data
    protected int m_iSelectedCategoryID = -1;
    ////////////////////////////////////////////////////////////////

    string[] categoryStateNames =
    {
        "M06_p07",
        "M06_p08",
        "M06_p10",
        "M06_p09",
    };

    /// <summary>
    /// Falls back to a property component on the same object; awake fails when none is found, and
    /// the draggable panel, if there is one, is set to stop dragging when its content fits.
    /// </summary>
    protected override bool _OnControlAwake()
    {
        base._OnControlAwake();

        if (m_UIProperty == null)
            m_UIProperty = gameObject.GetComponent<UIMissionCategoryProperty>();

        // just for debug
        if (m_UIProperty != null && m_UIProperty.DraggablePanel != null)
            m_UIProperty.DraggablePanel.disableDragIfFits = true;

        return m_UIProperty != null;
    }

    protected override bool _OnControlDespose()
    {
        base._OnControlDespose();

        m_UICategoryFAs.Clear();

        OnMissionSelect = null;

        return true;
    }

    /// <summary>
    /// Rebuilds from scratch: if any category fails to add, all controls are cleared and false is
    /// returned, and an empty category set also returns false.
    /// </summary>
    public bool Initialize()
    {
        _ClearMissionCategory();

        Dictionary<int, CMissionCategory> UICategory = CMissionDataStorage.Instance.MissionCategories;

        foreach (KeyValuePair<int, CMissionCategory> UI in UICategory)
        {
            if (!_AddMissionCategory(UI.Value))
            {
                _ClearMissionCategory();
                return false;
            }
        }

        if (m_UICategoryFAs.Count == 0)
            return false;

        // just return 1st ID
        List<int> ids = new List<int>();
        // Opens the first key in the map's enumeration order, which is not necessarily the lowest
        // ID.
        ids.AddRange(m_UICategoryFAs.Keys);

        ShowCategory(ids[0]);
        return true;
    }

    public void Refresh()
    {
        // load category
        Dictionary<int, CMissionCategory> ct = CMissionDataStorage.Instance.MissionCategories;
        UICategoryControl ctrl;

        CMissionInfo info;
        // info stays null when the selected mission ID is unknown; the menus are then shown
        // without their selection being touched, and the previously selected category is reopened.
        CMissionDataStorage.Instance.MissionInfos.TryGetValue(UIMissionMainControl.Instance.SelectedMissionID,out info);

        foreach (KeyValuePair<int, CMissionCategory> c in ct)
        {
            // Stored categories that have no built control are skipped, because Refresh only
            // updates existing controls and adds none.
            if (!m_UICategoryFAs.TryGetValue(c.Key, out ctrl))
                continue;

            // Only dirty categories are rebuilt; _LoadMissionCategory clears the flag.
            if (c.Value.IsDirty)
                _LoadMissionCategory(c.Value, ref ctrl);

            UIMissionMenuWindow menu = ctrl.UIProperty.DynamicMenuWindow as UIMissionMenuWindow;
            if (menu == null)
                continue;

            menu.Show();

            if (info != null)
            {
                // Example: if the selected mission belongs to category 3, it is selected in
                // category 3's menu and the selection is cleared in every other menu.
                if (info.MissionCategoryID == ctrl.CategoryID)
                    menu.SelectID(info.MissionID);
                else
                    menu.SelectNone();
            }
        }

        if (info != null)
            m_iSelectedCategoryID = info.MissionCategoryID;

        // Runs even when nothing changed, so that visibility and realignment follow the current
        // selection.
        ShowCategory(m_iSelectedCategoryID);
    }
    void OnScrollUp()
    {
        // Moves the scroll bar by 0.1 per call, in the opposite direction to OnScrollDown.
        m_UIProperty.m_UIScrollBar.scrollValue -= 0.1f;
    }
    void OnScrollDown()
    {
        m_UIProperty.m_UIScrollBar.scrollValue += 0.1f;
    }
    ////////////////////////////////////////////

    ////////////////////////////////////////////
    // nave control
    protected virtual bool _AddMissionCategory(CMissionCategory entry)
    {
        // Returns early when editor references are missing, so a misconfigured prefab adds nothing
        // instead of throwing.
        if (!_RegularCheck)
            return false;

        // check
        if (entry == null)
            return false;

        // add
        int CategoryID = -1;
        // The group returns the new control and an ID that is used only to name its GameObject;
        // the map key comes later from the control's CategoryID, which _LoadMissionCategory sets
        // from the entry.
        UICategoryControl UICategoryControl = m_UIProperty.CategoryGroupControl.AddCategory(out CategoryID);
        if (UICategoryControl == null)
            return false;

        // rename
        UICategoryControl.gameObject.name = CategoryID.ToString();
  
        // initialize
        _LoadMissionCategory(entry, ref UICategoryControl);
        // Starts the menu at its first item and shows it before the category itself is shown.
        UICategoryControl.UIProperty.DynamicMenuWindow.ItemIndex = 0;
        UICategoryControl.UIProperty.DynamicMenuWindow.Show();

        UICategoryControl.Show();

        // Lays the group out again after every add, so the positions account for the new category.
        m_UIProperty.CategoryGroupControl.Relignment();

        // add category map
        m_UICategoryFAs.Add(UICategoryControl.CategoryID, UICategoryControl);
        // Dictionary.Add throws when two entries share a CategoryID, so stored category IDs must
        // be unique.
        return true;
    }

    protected void _ClearMissionCategory()
    {
        if (!_RegularCheck)
            return;

        m_UIProperty.CategoryGroupControl.Clear();
        m_UICategoryFAs.Clear();
    }

    /// <summary>
    /// Copies the title and ID, rewires all four event handlers by assignment, so reloading
    /// replaces them instead of stacking them, then rebuilds the menu entries in ascending mission
    /// ID order. A null mission list leaves the old entries in place and the dirty flag still set.
    /// </summary>
    protected virtual void _LoadMissionCategory(CMissionCategory categoryEntry, ref UICategoryControl categoryControl)
    {
        // test UI entry exist
        if (categoryEntry == null || categoryControl == null)
            return;

        // Control metheds
        categoryControl.CategoryID = categoryEntry.CategoryID;
        categoryControl.UIProperty.Title = categoryEntry.CategoryName;

        categoryControl.OnCategoryItemClick = new UICategoryControl.DelegateEvent(_OnCategoryItemClick);
        categoryControl.OnCategoryTitleClick = new UICategoryControl.DelegateEvent(_OnCategoryTitleClick);

        categoryControl.OnCategoryContentPress = new UICategoryControl.DelegateEvent(_OnCategoryContentPress);
        categoryControl.OnCategoryContentDrag = new UICategoryControl.DelegateEvent(_OnCategoryContentDrag);

        List<int> missionIDs = categoryEntry.MissionIDs;
        if (missionIDs == null)
            return;
        // Sorts the storage's own list in place, so the stored order changes as well.
        missionIDs.Sort();

        categoryControl.ClearUP();

        // listed mission entry
        int MissionCount = missionIDs.Count;

        Dictionary<int, CMissionContext> missionContexts =
            CMissionDataStorage.Instance.MissionContexts;

        int maxState = -1;
        for (int i = 0; i < MissionCount; ++i)
        {
            int missionID = missionIDs[i];

            CMissionContext missionContext;
            // Missions without a context get no entry; missions that have a context but no record
            // get an entry with state -1.
            if (!missionContexts.TryGetValue(missionID, out missionContext))
                continue;

            UIMissionMenuWindow.MissionMenuEntryData UIEntry =
                categoryControl.AddNewEntry() as UIMissionMenuWindow.MissionMenuEntryData;

            if (UIEntry == null)
                continue;

            UIEntry.MissionID = missionContext.MissionID;
            UIEntry.MissionName = missionContext.MissionName;

            CMissionRecord missionRecord;
            if (!CMissionDataStorage.Instance.MissionRecords.TryGetValue(missionID, out missionRecord))
            {
                UIEntry.MissionState = -1;
                continue;
            }
            UIEntry.MissionState = (int)missionRecord.CurrentState;
            if (UIEntry.MissionState > maxState)
                maxState = UIEntry.MissionState;
        }

        // set state
        UIMissionCategoryState categoryState = categoryControl.gameObject.GetComponent<UIMissionCategoryState>();
        if (categoryState != null)
        {
            // The state icon is set only when the category has new content and at least one
            // mission ID; otherwise the icon ID is set to null.
            if(categoryEntry.HasNew && missionIDs.Count > 0)
                categoryState.IconID = this.categoryStateNames[0];
            else
                categoryState.IconID = null;
        }
        // set to clean state
        categoryEntry.IsDirty = false;
    }
    /// <summary>
    /// Highlights the main control's selected mission inside its category menu without changing
    /// which category is open, then queues realignment; an unknown mission, or a category without a
    /// control, does nothing.
    /// </summary>
    public void LoadMission()
    {
        // find mission info
        int missionID = UIMissionMainControl.Instance.SelectedMissionID;
        CMissionInfo missionInfo = null;
        CMissionDataStorage.Instance.MissionInfos.TryGetValue(missionID, out missionInfo);
        if (missionInfo == null)
            return;

        // test category has menu
        UICategoryControl categoryControl;
        if (!m_UICategoryFAs.TryGetValue(missionInfo.MissionCategoryID, out categoryControl))
            return;

        // get menu control
        UIMissionMenuWindow menuControl = categoryControl.UIProperty.DynamicMenuWindow as UIMissionMenuWindow;
        if (menuControl != null)
            menuControl.SelectID(missionID);

        // realignment window
        StartCoroutine(_RealignmentDuration());
    }

    public void ShowCategory(int categoryID)
    {
        // Reset first, so the field ends at -1 unless the requested category exists and has at
        // least one menu item.
        m_iSelectedCategoryID = -1;

        foreach (KeyValuePair<int, UICategoryControl> pair in m_UICategoryFAs)
        {
            UICategoryControl ctrl = pair.Value;
            if (ctrl == null) continue;

            if (ctrl.CategoryID != categoryID)
            {
                ctrl.Hide();
                ctrl.UIProperty.ContentWindow.SetActive(false);
            }
            else
            {
                // An empty category stays collapsed even when it is requested: for example,
                // ShowCategory(4) on a category with zero items leaves every category hidden.
                if (ctrl.UIProperty.DynamicMenuWindow.ItemCount > 0)
                {
                    ctrl.UIProperty.ContentWindow.SetActive(true);
                    ctrl.Show();
                    m_iSelectedCategoryID = categoryID;
                }
                else
                {
                    ctrl.UIProperty.ContentWindow.SetActive(false);
                    ctrl.Hide();
                }
            }
        }

        // realignment window
        StartCoroutine(_RealignmentDuration());
    }

    /// <summary>
    /// Sets the realignment flag on three consecutive frames (iCount 2, 1, 0): the first time
    /// inside StartCoroutine itself, then on each of the next two frames.
    /// </summary>
    IEnumerator _RealignmentDuration()
    {
        int iCount = 2;
        while (iCount >= 0)
        {
            m_UIProperty.CategoryGroupControl.UIProperty.DynamicMenu.Realignment = true;
            yield return null;
            iCount--;
        }
    }

    /// <summary>
    /// Toggles the clicked category. A hidden category is opened through ShowCategory, which
    /// collapses the rest. A visible category is collapsed, its stored category is marked Clean and
    /// its state icon is set to an empty ID.
    /// </summary>
    protected void _OnCategoryTitleClick(UICategoryControl sender, object parameter)
    {
        if (sender == null)
            return;

        // select category
        int categoryID = sender.CategoryID;
        if (!sender.IsVisible)
        {
            ShowCategory(categoryID);
        }
        else
        {
            sender.Hide();
            sender.UIProperty.ContentWindow.SetActive(false);
            m_iSelectedCategoryID = -1;

            CMissionCategory missionCategory = null;
            if (CMissionDataStorage.Instance.MissionCategories.TryGetValue(categoryID, out missionCategory))
                missionCategory.CurrentState = CMissionCategory.ECategoryState.Clean;

            // remove icon
            UIMissionCategoryState categoryState = sender.gameObject.GetComponent<UIMissionCategoryState>();
            if (categoryState != null)
            {
                categoryState.IconID = string.Empty;
            }
        }

        // press scroll window
        StartCoroutine(_DelayedPanelSpring());
    }

    /// <summary>
    /// Waits two frames after the title click before releasing the draggable panel's press.
    /// </summary>
    IEnumerator _DelayedPanelSpring()
    {
        yield return null;
        yield return null;
        if (m_UIProperty.DraggablePanel != null)
            m_UIProperty.DraggablePanel.Press(false);
    }

    /// <summary>
    /// Clears the selection in every other category's menu, so only the clicked category can hold a
    /// selected mission, then forwards the click.
    /// </summary>
    protected void _OnCategoryItemClick(UICategoryControl sender, object parameter)
    {
        if (sender == null)
            return;

        // select category
        int categoryID = sender.CategoryID;

        // clean other select
        UICategoryControl[] Categories = m_UIProperty.CategoryGroupControl.UICategories;
        if (Categories == null)
            return;

        int CategoryCount = Categories.Length;
        for (int i = 0; i < CategoryCount; ++i)
        {
            UICategoryControl UICategory = Categories[i];
            if (UICategory == null)
                continue;

            if (UICategory.CategoryID == categoryID)
                continue;

            UIMissionMenuWindow UIDMenu = UICategory.UIProperty.DynamicMenuWindow as UIMissionMenuWindow;
            if (UIDMenu == null)
                continue;

            UIDMenu.SelectNone();
        }

        if (OnMissionSelect != null)
        {
            OnMissionSelect(this, parameter);
        }

    }
    protected void _OnCategoryContentPress(UICategoryControl sender, object parameter)
    {
        if (sender == null)
            return;

        if (m_UIProperty.DraggablePanel == null)
            return;

        // The parameter is unboxed to bool; a null or non-bool parameter throws, the exception is
        // swallowed and the panel is left untouched.
        try
        {
            bool press = (bool)parameter;
            m_UIProperty.DraggablePanel.Press(press);
        }
        catch (System.Exception)
        {
            return;
        }
    }
    protected void _OnCategoryContentDrag(UICategoryControl sender, object parameter)
    {
        if (sender == null)
            return;

        if (m_UIProperty.DraggablePanel == null)
            return;

        // Drag is called only when the parameter unboxes as a Vector2; otherwise the exception is
        // swallowed.
        try
        {
            Vector2 delta = (Vector2)parameter;
            m_UIProperty.DraggablePanel.Drag();
        }
        catch (System.Exception)
        {
            return;
        }
    }

    // runtime test
    bool _RegularCheck
    {
        // Checks the two editor references that adding and clearing rely on, and logs a warning
        // for the first one that is missing.
        get
        {
            if (m_UIProperty == null)
            {
                Debug.LogWarning("fail to get MissionCategoryProperty, make sure you fit them in editor");
                return false;
            }
            if (m_UIProperty.CategoryGroupControl == null)
            {
                Debug.LogWarning("fail to get CategoryGroupControl, make sure you fit them in editor");
                return false;
            }
            return true;
        }
    }
}
