/*
 * Fills the mission detail pane for the main control's selected mission: goal with progress,
 * description, a reward list, and an action button whose caption depends on the mission's state.
 * LoadMission reads the info, context and record from the mission data storage. A missing info
 * clears the pane, while a missing context or record returns and leaves the earlier content in
 * place. Button clicks arrive through an event unit attached in awake and are raised again as
 * OnActiveButtonClick.
 */
using UnityEngine;
using System.Collections.Generic;

using Game.MissionDefines;

public class UIMissionContextControl :
    NGUIVisibleControlExBase
{
    // event
    public delegate void DelegateEvent(UIMissionContextControl sender, object parameter);
    /// <summary>
    /// Raised with a null parameter each time the action button is clicked.
    /// </summary>
    public DelegateEvent OnActiveButtonClick;

    // using property
    public UIMissionContextProperty m_UIProperty;
    ////////////////////////////////////////////////////////////////

    protected override bool _OnControlAwake()
    {
        base._OnControlAwake();

        if (m_UIProperty == null)
            m_UIProperty = gameObject.GetComponent<UIMissionContextProperty>();

        if(m_UIProperty == null)
        {
            Debug.LogWarning("unassign UIProperty");
            return false;
        }

        if (m_UIProperty.ActionButton != null)
        {
            // The click handler is assigned rather than added, so it replaces any handler already
            // on that event unit.
            NGUIEventUnit UIEvent = NGUIEventUnit.AccquireComponent(m_UIProperty.ActionButton);
            if (UIEvent != null)
            {
                UIEvent.onClick = _OnActiveButtonClick;
            }
        }

        return true;
    }

    protected override bool _OnControlDespose()
    {
        base._OnControlDespose();

        ClearUP();

        OnActiveButtonClick = null;

        return true;
    }

    void OnScrollUp()
    {
        m_UIProperty.ScrollBar.scrollValue -= 0.1f;
    }
    void OnScrollDown()
    {
        m_UIProperty.ScrollBar.scrollValue += 0.1f;
    }
    ////////////////////////////////////////////

    public void ClearUP()
    {
        // Empties every text field, turns the backgrounds off, sets the state to -1, empties the
        // reward menu and hides the button.
        m_UIProperty.MissionName = string.Empty;
        m_UIProperty.MissionGoal = string.Empty;
        m_UIProperty.MissionGoalContext = string.Empty;
        m_UIProperty.MissionReward = string.Empty;
        m_UIProperty.MissionDescription = string.Empty;
        m_UIProperty.MissionDescriptionContext = string.Empty;

        m_UIProperty.MissionContextBackgroundsEnable = false;

        m_UIProperty.MissionState = -1;

        if(m_UIProperty.MissionRewardDMenu != null)
        {
            m_UIProperty.MissionRewardDMenu.Clear();
        }

        _HideActiveButton();
    }

    public void LoadMission()
    {
        // failture
        if(m_UIProperty == null)
        {
            Debug.LogWarning("unassign UIProperty");
            return;
        }

        // find mission info
        CMissionInfo MissionInfo;
        // Only an unknown selected mission clears the whole pane; the returns for a missing
        // context or record below do not.
        if(!CMissionDataStorage.Instance.MissionInfos.TryGetValue(UIMissionMainControl.Instance.SelectedMissionID, out MissionInfo))
        {
            ClearUP();
            return;
        }

        CMissionContext MissionContext;
        if(!CMissionDataStorage.Instance.MissionContexts.TryGetValue(MissionInfo.MissionID, out MissionContext))
            return;

        CMissionRecord MissionRecord;
        if(!CMissionDataStorage.Instance.MissionRecords.TryGetValue(MissionInfo.MissionID, out MissionRecord))
            return;

        // load goal
        m_UIProperty.MissionGoal = CDaemon<CommonData>.Instance.UIContent(17001);

        string MissionGoal = MissionContext.MissionGoal;
        // Progress is appended only for numeric states 1 and 2 and is capped at the goal's second
        // parameter: with a parameter of 5, progress 7 shows (5/5) and progress 3 shows (3/5).
        if ((int)MissionRecord.CurrentState > 0 && (int)MissionRecord.CurrentState < 3)
        {
            int UIProgressValue = MissionRecord.MissionProgress < MissionInfo.MissionGoalParameters[1] ? MissionRecord.MissionProgress : MissionInfo.MissionGoalParameters[1];
            MissionGoal = MissionGoal + "(" + UIProgressValue + "/" + MissionInfo.MissionGoalParameters[1] + ")";
        }
        
        m_UIProperty.MissionGoalContext = MissionGoal;
		m_UIProperty.MissionState = (int)MissionRecord.CurrentState;
        m_UIProperty.MissionDescription = CDaemon<CommonData>.Instance.UIContent(17002);
        m_UIProperty.MissionDescriptionContext = MissionContext.MissionDescription;
        m_UIProperty.MissionContextBackgroundsEnable = true;

        // load rewards
        m_UIProperty.MissionReward = CDaemon<CommonData>.Instance.UIContent(17003);
        _LoadReward(MissionInfo.MissionRewardID);
		
        // load states
        _LoadMissionState(MissionInfo.MissionID);
    }

    /// <summary>
    /// Sizes the reward menu to one row for experience if it is positive, one row for coins if
    /// positive, plus one row per reward pair, then fills the rows in that same order. An unknown
    /// reward ID just empties the menu.
    /// </summary>
    protected void _LoadReward(int rewardID)
    {
        CMissionReward missionReward;
        if(!CMissionDataStorage.Instance.MissionRewards.TryGetValue(rewardID, out missionReward))
        {
            m_UIProperty.MissionRewardDMenu.Clear();
            return;
        }

        // Example: Exp 50, Coin 0 and two reward pairs give 1 + 0 + 2 = 3 rows, with row 0 for
        // experience and rows 1 and 2 for the pairs.
        int menuCount = 0;

        // calculate
        if (missionReward.Exp > 0)
            menuCount++;
        if (missionReward.Coin > 0)
            menuCount++;
        menuCount += missionReward.Rewards.Count;

        // failed
        if (m_UIProperty.MissionRewardDMenu.ChangeMenuCountTo(menuCount) != menuCount)
        {
            Debug.LogError("UIMissionContextControl._LoadReward: dynamic menu error");
            m_UIProperty.MissionRewardDMenu.Clear();
            return;
        }

		m_UIProperty.MissionRewardDMenu.Realignment = true;
		m_UIProperty.MissionRewardPanel.Press(true);

        // fill reward
        GameObject menuEntry;
        UIMissionRewardEntryProperty rewardEntry;
        int menuIndex = 0;

        // add exp
        if(missionReward.Exp > 0)
        {
            // menuIndex advances in the same order the count was built, so each index stays inside
            // the resized menu.
            menuEntry = m_UIProperty.MissionRewardDMenu.UIProperty.MenuItems[menuIndex];
            rewardEntry = menuEntry.GetComponent<UIMissionRewardEntryProperty>();
            rewardEntry.IconID = "M05_p11";
            rewardEntry.RewardName = CDaemon<CommonData>.Instance.UIContent(17007)+" x"+missionReward.Exp;

            menuIndex++;
        }

        if (missionReward.Coin > 0)
        {
            menuEntry = m_UIProperty.MissionRewardDMenu.UIProperty.MenuItems[menuIndex];
            rewardEntry = menuEntry.GetComponent<UIMissionRewardEntryProperty>();
            rewardEntry.IconID = "k2_a0008";
            rewardEntry.RewardName = CDaemon<CommonData>.Instance.UIContent(17008)+" x"+missionReward.Coin;

            menuIndex++;
        }

        foreach (KeyValuePair<CMissionReward.RewardPair, int> reward in missionReward.Rewards)
        {
            // return item entry
            menuEntry = m_UIProperty.MissionRewardDMenu.UIProperty.MenuItems[menuIndex];
            rewardEntry = menuEntry.GetComponent<UIMissionRewardEntryProperty>();

            // item
            if(reward.Key.RewardType == 0)
            {
                rewardEntry.RewardName = CDaemon<CommonData>.Instance.ItemName(reward.Key.RewardID)+" x"+reward.Value;
                rewardEntry.IconID = CDaemon<CommonData>.Instance.ItemIconID(reward.Key.RewardID);
            }
            // card
            else if(reward.Key.RewardType == 1)
            {
                rewardEntry.RewardName = CDaemon<CommonData>.Instance.CardName(reward.Key.RewardID)+" x"+reward.Value;

                CCharacterDataEntry entry;
                if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.TryGetValue(reward.Key.RewardID, out entry))
                    rewardEntry.IconID = entry.HeadIcon;
                else
                    rewardEntry.IconID = null;
            }

            // next menu index
            menuIndex++;
        }

        // Realignment and the panel press are requested again after filling the rows, just as
        // before filling.
        m_UIProperty.MissionRewardDMenu.Realignment = true;
		m_UIProperty.MissionRewardPanel.Press(true);
    }

    /// <summary>
    /// load mission state for button action
    /// </summary>
    /// <param name='missionID'>missionID</param>
    protected void _LoadMissionState(int missionID)
    {
        // find state
        CMissionRecord missionRecord;
        // With no record the button is hidden. Otherwise UNKNOWN and IsFinish each show the button
        // with their own caption, while IsActive and IsOver hide it.
        if(!CMissionDataStorage.Instance.MissionRecords.TryGetValue(missionID, out missionRecord))
        {
            _HideActiveButton();
            return;
        }

        CMissionRecord.EMissionState missionState = missionRecord.CurrentState;
        if(missionState == CMissionRecord.EMissionState.UNKNOWN)
        {
            _ShowActiveButton(CDaemon<CommonData>.Instance.UIContent(17004));
        }
        else if(missionState == CMissionRecord.EMissionState.IsActive)
        {
            _HideActiveButton();
        }
        else if(missionState == CMissionRecord.EMissionState.IsFinish)
        {
            _ShowActiveButton(CDaemon<CommonData>.Instance.UIContent(17006));
        }
        else if(missionState == CMissionRecord.EMissionState.IsOver)
        {
            _HideActiveButton();
        }
    }

    /// <summary>
    /// Ignores calls without a sender; neither the sender nor the parameter is passed on to
    /// listeners.
    /// </summary>
    protected void _OnActiveButtonClick(NGUIEventUnit sender, object parameter)
    {
        if(sender == null)
            return;

        if (OnActiveButtonClick != null)
        {
            OnActiveButtonClick(this, null);
        }
    }

    /// <summary>
    /// Clears the sprite, caption and active state together; _ShowActiveButton sets the same three
    /// fields the other way.
    /// </summary>
    protected void _HideActiveButton()
    {
        if(m_UIProperty == null)
            return;

        m_UIProperty.ActiveButtonSpriteEnable = false;
        m_UIProperty.ActionButtonCaption = string.Empty;
        m_UIProperty.ActionButtonActive = false;
    }

    protected void _ShowActiveButton(string buttonCaption)
    {
        if(m_UIProperty == null)
            return;

        m_UIProperty.ActiveButtonSpriteEnable = true;
        m_UIProperty.ActionButtonCaption = buttonCaption;
        m_UIProperty.ActionButtonActive = true;
    }

    public UIMissionContextProperty UIProperty
    {
        get { return m_UIProperty; }
    }
}
