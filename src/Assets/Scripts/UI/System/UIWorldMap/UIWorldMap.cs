/*
 * Drives one selectable world entry on the world map. When the entry's image button is enabled,
 * Start fills in the name, the cleared-state tip and any open activity bonus; otherwise it shows a
 * single locked text. A click goes first to triggerClickHandler, which can swallow it by returning
 * true; otherwise the manager gets the world ID and hookClickHandler runs afterwards. The checked
 * state follows the manager's selectedWorldID on enable, is cleared on disable, and each change
 * restyles the check sprite. The accessors catch exceptions, so a missing label or component reads
 * as empty or false and writes are ignored.
 */
using UnityEngine;

public class UIWorldMap : MonoBehaviour
{
	[SerializeField] UILabel Text = null;
    [SerializeField] UILabel uiStateTip = null;
    [SerializeField] UILabel uiActivityTip = null;
	[SerializeField] UIWorldMapManager Manager = null;
    [SerializeField] UICheckbox checkbox = null;

	public TriggerClickHandler triggerClickHandler = null;
	public HookClickHandler hookClickHandler = null;

	/// <summary>
	/// Identifies this entry to WorldMapData, the player's clear check, the activity entries and
	/// the manager; Start reads it, so it must be set before Start runs.
	/// </summary>
	public int WorldID;

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	void Awake()
	{
        // Setting the flag through the property also resets the check sprite via OnActivate, not
        // just the checkbox flag.
        isChecked = false;
	}

    public string text
    {
        get
        {
            try
            {
                return Text.text;
            }
            catch
            {
                return string.Empty;
            }
        }
        set
        {
            try
            {
                Text.text = value;
            }
            catch
            {
            }
        }
    }

    public string stateTip
    {
        get
        {
            try
            {
                return uiStateTip.text;
            }
            catch
            {
                return string.Empty;
            }
        }
        set
        {
            try
            {
                uiStateTip.text = value;
            }
            catch
            {
            }
        }
    }


    public string activityTip
    {
        get
        {
            try
            {
                return uiActivityTip.text;
            }
            catch
            {
                return string.Empty;
            }
        }
        set
        {
            try
            {
                uiActivityTip.text = value;
            }
            catch
            {
            }
        }
    }

    void Start()
    {
        if (isEnabled)
        {
            this.text = WorldMapData.GetName(WorldID, "No Data");
            if (CDaemon<GameApp>.Instance.GetMainPlayer().IsWorldOrStageClear(WorldID))
                this.stateTip = CDaemon<CommonData>.Instance.UIContent(2023);
            else
                this.stateTip = CDaemon<CommonData>.Instance.UIContent(2022);
            this.activityTip = string.Empty;
            // Each open entry for this world overwrites the tip, so with several matches the last
            // one in the dictionary's enumeration order is shown, and with none the tip stays
            // empty.
            foreach (ActivityEntry entry in CDaemon<CommonData>.Instance.Activity.Entries.Values)
            {
                if (entry.worldID == WorldID && entry.isOpen == true)
                {
                    this.activityTip = entry.bonusName;
                }
            }
        }
        else
        {
            this.text = CDaemon<CommonData>.Instance.UIContent(2020);
            this.stateTip = string.Empty;
            this.activityTip = string.Empty;
        }
    }

    void OnClick()
    {
        // If the handler returns true, it consumes the click: the manager is not notified and
        // hookClickHandler does not run.
        bool ret = false;
		if (triggerClickHandler != null)
		{
			ret = triggerClickHandler(gameObject);
		}

		if (ret == true)
			return;

        Manager.OnWorldMapClicked(WorldID);

		if (hookClickHandler != null)
		{
			hookClickHandler();
		}
    }

	public bool isChecked
	{
		set
		{
			try
			{
                // When no checkbox was assigned in the inspector, it is looked up on this
                // GameObject the first time it is needed. If it is still missing, the exception is
                // swallowed and OnActivate is skipped.
                if (checkbox == null)
                {
				    checkbox = GetComponent<UICheckbox>();
                }
				checkbox.isChecked = value;
				OnActivate();
			}
			catch
			{
			}
		}

		get
		{
			try
			{
                if (checkbox == null)
				{
				    checkbox = GetComponent<UICheckbox>();
				}
				return checkbox.isChecked;
			}
			catch
			{
				return false;
			}
		}
	}

    public bool isEnabled
    {
        get
        {
            try
            {
                // If the object has no UIImageButton, this returns false, which Start treats as
                // the locked case.
                return GetComponent<UIImageButton>().isEnabled;
            }
            catch
            {
                return false;
            }
        }
        set
        {
            try
            {
                GetComponent<UIImageButton>().isEnabled = value;
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// On every change the check sprite's colour is reset to fully transparent white, so an
    /// unchecked entry shows nothing. Its TweenAlpha is enabled only while the entry is checked,
    /// which leaves the visible alpha to the tween.
    /// </summary>
    private void OnActivate()
    {
        if (checkbox != null && checkbox.checkSprite != null)
        {
            UISprite sprite = checkbox.checkSprite.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.color = new Color(1.0f, 1.0f, 1.0f, 0f);
            }
            TweenAlpha alpha = checkbox.checkSprite.GetComponent<TweenAlpha>();
            if (alpha != null)
            {
                alpha.enabled = checkbox.isChecked;
            }
        }
    }

    void OnEnable()
    {
        // Re-syncs with the manager each time the object is enabled, so this entry comes back
        // checked only when its WorldID matches selectedWorldID.
        isChecked = (Manager.selectedWorldID == WorldID);
    }

    void OnDisable()
    {
        isChecked = false;
    }
}
