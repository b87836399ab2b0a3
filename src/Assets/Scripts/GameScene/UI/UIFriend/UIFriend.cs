/*
 * Drives the friends panel: it asks a web service for friend, inviter, hire, helper or search
 * lists, turns each returned JSON player record into a Player, and fills a scrolling grid with one
 * slot per player. _FriendListResponse walks the response's "PackData" blocks, where the latest
 * "TypeID" decides which list a following "List" or "Count" belongs to, and _ParsePlayers stores
 * or displays the parsed map. The layout property switches the header sprite and which header
 * labels are visible. The friend and inviter maps are filled by list responses and later edited by
 * the delete and reply callbacks. Invite, delete and reply requests disable the header buttons
 * until their callback runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using WebService;


public class UIFriend : MonoBehaviour
{
    /// <summary>
    /// Title only selects the header sprite. Layout bundles a title with the visibility of the
    /// player id and friend count labels; Custom leaves whatever the editor set.
    /// </summary>
    public enum Title { FriendList, FindPlayer, HirePlayer,}
    public enum Layout { Custom, FriendList, HirePlayer, FindPlayer,}

    /// <summary>
    /// One contact record from the server. The setters are protected so that only PlayerParser
    /// fills them; isFriend stays public because ReplyRequest flips it after an accepted invite.
    /// </summary>
    public class Player
    {
        public string name { get; protected set; }
        public int    level { get; protected set; }
        public int      id { get; protected set; }

        public int reward { get; protected set; }
        public bool isFriend = false;

        /// <summary>
        /// Both times default to the Unix epoch, so a record without these keys is treated as never
        /// hired and qualifies for a reward in Parse.
        /// </summary>
        public DateTime aliveTime { get; protected set; }
        public DateTime lastHired { get; protected set; }

        /// <summary>
        /// Both cards are allocated up front so that _ParseCard can fill them in place, whichever
        /// of "CardInfo" or "PilotInfo" arrives.
        /// </summary>
        public CCard robot { get; private set; }
        public CCard pilot { get; private set; }

        public Player()
        {
            aliveTime = new DateTime(1970, 1, 1);
            lastHired = new DateTime(1970, 1, 1);
            robot = new CCard();
            pilot = new CCard();
        }

        /// <summary>
        /// Lets callers write if (player); it is true only for a non-null player with a positive
        /// id, the same rule the list parser uses to drop records.
        /// </summary>
        public static implicit operator bool(Player player)
        {
            return (player != null && player.id > 0);
        }
    }

    /// <summary>
    /// Derives from Player only so its static helpers can write the protected setters; the objects
    /// it returns are handed out typed as Player.
    /// </summary>
    public class PlayerParser : Player
    {
        /// <summary>
        /// Builds a map keyed by id. Records that fail to parse (null), have an id of zero or
        /// below, or repeat an earlier id are skipped, so the first occurrence wins: ids 7, 0, 7, 9
        /// give a map holding 7 and 9. Every element must be a Dictionary&lt;string, object&gt;,
        /// otherwise the foreach cast throws out of this method.
        /// </summary>
        public static Dictionary<int, Player> Parse(List<object> values, bool isFriend)
        {
            Dictionary<int, Player> map = new Dictionary<int, Player>();
            foreach (Dictionary<string, object> dictionary in values)
            {
                Player player = Parse(dictionary, isFriend);
                if (player != null && player.id > 0 && !map.ContainsKey(player.id))
                    map.Add(player.id, player);
            }
            return map;
        }

        /// <summary>
        /// Any exception while reading fields or the reward setting makes this return null, which
        /// the list overload then drops. The reward is set only when the player was not hired
        /// today, taken from the "friend" or "stranger" key of the AssistReward setting; otherwise
        /// it stays 0.
        /// </summary>
        public static Player Parse(Dictionary<string, object> values, bool isFriend)
        {
            try
            {
                PlayerParser player = new PlayerParser(); player._Parse(values);
                player.isFriend = isFriend;

                // Compares calendar dates only: a lastHired left at the epoch default is before
                // today and gets a reward, while a hire earlier today leaves reward at 0, which
                // AddSlots then shows no reward text for.
                if (player.lastHired.Date < DateTime.Now.Date)
                {
                    Dictionary<string, object> rewardDictionary = CDaemon<CommonData>.Instance.GetSettingAsJsonValue("AssistReward").GetMap();
                    if (player.isFriend && rewardDictionary.ContainsKey("friend"))
                        player.reward = Convert.ToInt32(rewardDictionary["friend"]);
                    else if (!player.isFriend && rewardDictionary.ContainsKey("stranger"))
                        player.reward = Convert.ToInt32(rewardDictionary["stranger"]);
                }
                return player;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the name as hex byte pairs and decodes the bytes as UTF-8; for example "414243"
        /// becomes bytes 0x41 0x42 0x43 and then "ABC". An odd trailing character is dropped by the
        /// halving, a pair that is not hex leaves its byte at 0 because TryParse writes 0 on
        /// failure, and a null string throws inside the try, so an empty name is returned with a
        /// warning.
        /// </summary>
        protected static string ParseName(string hexString)
        {
            string text = String.Empty;
            try
            {
                byte[] bytes = new byte[hexString.Length / 2];
                for (int i = 0; i < bytes.Length; i++)
                    Byte.TryParse(hexString.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out bytes[i]);
                text = System.Text.UTF8Encoding.UTF8.GetString(bytes);
            }
            catch (Exception e)
            {
                Debug.LogWarning("parse name failed\n" +
                                 "hex string: " + hexString + '\n' +
                                 e.Message);
            }
            return text;
        }

        /// <summary>
        /// Treats the value as seconds since 1970-01-01, so 86400 gives 1970-01-02. A null value
        /// converts to 0 and yields the epoch; a non-numeric value throws, is logged, and also
        /// yields the epoch.
        /// </summary>
        protected static DateTime ParseDateTime(object timeStamp)
        {
            DateTime result = new DateTime(1970, 1, 1);
            try { result = result.AddSeconds(Convert.ToDouble(timeStamp)); }
            catch (Exception e) { Debug.LogWarning("parse date time failed\n" +
                                                   "time stamp: " + timeStamp + '\n' +
                                                   e.Message); }
            return result;
        }

        /// <summary>
        /// Each known key sets one field, so key order does not matter; unknown keys are only
        /// logged. A missing key keeps the constructor default, and a missing "ContactID" leaves id
        /// at 0, which gets the record rejected by the list overload. Conversion errors propagate
        /// to Parse, which turns them into null.
        /// </summary>
        protected void _Parse(Dictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> pair in values)
                switch (pair.Key)
                {
                    case "ContactName":
                        name = ParseName(pair.Value as string);
                        break;
                    case "ContactLevel":
                        level = Convert.ToInt32(pair.Value);
                        break;
                    case "ContactID":
                        id = Convert.ToInt32(pair.Value);
                        break;
                    case "Alivetime":
                        aliveTime = ParseDateTime(pair.Value);
                        break;
                    case "LastHireTime":
                        lastHired = ParseDateTime(pair.Value);
                        break;
                    // If the value is not a dictionary, the as cast gives null, the foreach in
                    // _ParseCard throws, and the whole record is discarded by Parse.
                    case "CardInfo":
                        _ParseCard(robot, pair.Value as Dictionary<string, object>);
                        break;
                    case "PilotInfo":
                        _ParseCard(pilot, pair.Value as Dictionary<string, object>);
                        break;
                    default:
                        Debug.LogWarning("unknown label\n" +
                                         "key: " + pair.Key + '\n' +
                                         "value: " + pair.Value);
                        break;
                }
        }

        /// <summary>
        /// Mutates the given card in place; keys absent from the dictionary leave the card's
        /// existing values.
        /// </summary>
        protected void _ParseCard(CCard card, Dictionary<string, object> dictionary)
        {
            foreach (KeyValuePair<string, object> pair in dictionary)
                switch (pair.Key)
                {
                    case "CardID":
                        card.uuid = pair.Value as string;
                        break;
                    case "InfoID":
                        card.infoID = Convert.ToInt32(pair.Value);
                        break;
                    case "Level":
                        card.level = Convert.ToInt32(pair.Value);
                        break;
                    case "Exp":
                        card.experience = Convert.ToInt32(pair.Value);
                        break;
                    case "SkillLevel":
                        card.skillLevel = Convert.ToInt32(pair.Value);
                        break;
                    case "Valuable":
                        card.valuable = Convert.ToBoolean(pair.Value);
                        break;
                    default:
                        Debug.LogWarning("unknown label\n" +
                                         "key: " + pair.Key + '\n' +
                                         "value: " + pair.Value);
                        break;
                }
        }
    }

    /// <summary>
    /// Placeholder written into every text field of a character name entry when the table lookup
    /// fails.
    /// </summary>
    public const string missingText = "missing";

    /// <summary>
    /// Invoked once the closing scale tween finishes, right before the panel is destroyed;
    /// OnDestroy clears it.
    /// </summary>
    public Action onClose;

	/// <summary>
	/// Slots are appended one at a time by AddSlot and reset to empty by ClearSlots, so the index
	/// matches creation order. The layout setter expects the button array to have at least three
	/// entries when switching to FindPlayer.
	/// </summary>
	[SerializeField] private UIFriendSlot[] uiFriendSlots = new UIFriendSlot[] {};
	[SerializeField] private UIFriendButton[] uiFriendButtons = new UIFriendButton[] {};

    [SerializeField] private UISprite uiTitle;
    [SerializeField] private UILabel uiPlayerID;
    [SerializeField] private UILabel uiFriendCount;
    [SerializeField] private UILabel uiInviteCount;
    [SerializeField] private UILabel uiTip;

    [SerializeField] private UIGrid uiFriendGrid;
    [SerializeField] private UIDraggablePanel uiFriendPanel;
    [SerializeField] private UIScrollBar uiScrollBar;

    /// <summary>
    /// The value is stored before the switch, so the getter reports Custom too, but Custom applies
    /// no changes. FindPlayer additionally ticks the checkbox on the third header button, if it has
    /// one.
    /// </summary>
    [SerializeField] private Layout m_eLayout = Layout.Custom;
    public Layout layout
    {
        get { return m_eLayout; }
        set
        {
            m_eLayout = value;
            switch (m_eLayout)
            {
                case Layout.FriendList:
                    {
                        title = Title.FriendList;
                        showPlayerID = true;
                        showFriendCount = true;
                        break;
                    }
                case Layout.HirePlayer:
                    {
                        title = Title.HirePlayer;
                        showPlayerID = false;
                        showFriendCount = false;
                        break;
                    }
                case Layout.FindPlayer:
                    {
                        title = Title.FindPlayer;
                        showPlayerID = true;
                        showFriendCount = true;

                        UICheckbox checkbox = uiFriendButtons[2] ? uiFriendButtons[2].GetComponent<UICheckbox>() : null;
                        if (checkbox)
                            checkbox.isChecked = true;
                        break;
                    }
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The new value is stored only when the title sprite exists; without it the assignment is
    /// dropped and the getter keeps returning the old title. MakePixelPerfect resizes the sprite to
    /// match the newly chosen image.
    /// </summary>
    [SerializeField] private Title m_eTitle = Title.FriendList;
    public Title title
    {
        get { return m_eTitle; }
        set
        {
            if (uiTitle)
            {
                m_eTitle = value;
                switch (m_eTitle)
                {
                    case Title.FriendList:
                        uiTitle.spriteName = "M04_p30";
                        break;
                    case Title.FindPlayer:
                        uiTitle.spriteName = "M04_p14";
                        break;
                    case Title.HirePlayer:
                        uiTitle.spriteName = "M04_p29";
                        break;
                    default:
                        uiTitle.spriteName = String.Empty;
                        break;
                }
                uiTitle.MakePixelPerfect();
            }
        }
    }
    /// <summary>
    /// Reports false whenever the label is not assigned, and the setter does nothing in that case.
    /// </summary>
    public bool showPlayerID
    {
        get { return uiPlayerID && uiPlayerID.gameObject.activeSelf; }
        set { if (uiPlayerID) uiPlayerID.gameObject.SetActive(value); }
    }
    [SerializeField] private int m_iPlayerID = 0;
    /// <summary>
    /// Rewrites the label only when the value changes, using a template from the UI content table;
    /// since the field starts at 0, setting 0 never writes the label.
    /// </summary>
    public int playerID
    {
        get { return m_iPlayerID; }
        set
        {
            if (m_iPlayerID != value)
            {
                m_iPlayerID = value;
                if (uiPlayerID)
                    uiPlayerID.text = String.Format(CDaemon<CommonData>.Instance.UIContent(3018), m_iPlayerID);
            }
        }
    }
    public bool showFriendCount
    {
        get { return uiFriendCount && uiFriendCount.gameObject.activeSelf; }
        set { if (uiFriendCount) uiFriendCount.gameObject.SetActive(value); }
    }
    [SerializeField] private int m_iFriendCount = 0;
    /// <summary>
    /// friendCount and friendLimit share one label formatted with both values, so each setter
    /// rewrites it using the current value of the other.
    /// </summary>
    public int friendCount
    {
        get { return m_iFriendCount; }
        set
        {
            if (m_iFriendCount != value)
            {
                m_iFriendCount = value;
                if (uiFriendCount)
                    uiFriendCount.text = String.Format(CDaemon<CommonData>.Instance.UIContent(3019), m_iFriendCount, m_iFriendLimit);
            }
        }
    }
    [SerializeField] private int m_iFriendLimit = 0;
    public int friendLimit
    {
        get { return m_iFriendLimit; }
        set
        {
            if (m_iFriendLimit != value)
            {
                m_iFriendLimit = value;
                if (uiFriendCount)
                    uiFriendCount.text = String.Format(CDaemon<CommonData>.Instance.UIContent(3019), m_iFriendCount, m_iFriendLimit);
            }
        }
    }
    /// <summary>
    /// The count lives only in the label text, so the getter re-parses it and returns 0 when the
    /// label is missing or unparsable. The setter clamps the displayed value to 0..99 and hides the
    /// label's parent when the value is 0 or below: 120 shows "99", -1 shows "0" and hides it.
    /// Because decrements read back the clamped text, 120 followed by one decrement shows 98.
    /// </summary>
    public int inviteCount
    {
        get
        {
            int v;
            return (uiInviteCount && Int32.TryParse(uiInviteCount.text, out v)) ? v : 0;
        }
        set
        {
            if (uiInviteCount)
            {
                uiInviteCount.text = Mathf.Min(Mathf.Max(value, 0), 99).ToString();
                Transform parent = uiInviteCount.transform.parent;
                if (parent)
                    parent.gameObject.SetActive(value > 0);
            }
        }
    }
    public string tip
    {
        get { return uiTip ? uiTip.text : String.Empty; }
        set { if (uiTip) uiTip.text = value; }
    }

    /// <summary>
    /// Both maps are null until a response with TypeID 1 (friends) or 2 (inviters) arrives;
    /// ShowFriends, ShowInviters, DeleteRequest and ReplyRequest read them, so calling these
    /// earlier throws.
    /// </summary>
    private Dictionary<int, Player> m_mapFriends;
    private Dictionary<int, Player> m_mapInviters;

    private void Awake()
    {
    }

    /// <summary>
    /// Sets the friend limit, asks the server for this player's id, whose callback fills playerID
    /// later, then hides the panel. It stays hidden until _FriendListResponse reactivates it.
    /// </summary>
    private void Start()
    {
        CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (player != null)
            friendLimit = player.MaxFriend;
        CWebService.Request("contact/getmyid", "{}", (CWebServiceResult result) => { playerID = result.jsonValue.Get<int>("id"); });
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Lets a finger dragging on the scroll bar move it when the grid has more than five rows. The
    /// vertical touch delta is divided by the content height that overflows the clip window: with
    /// cellHeight 100, 8 rows and clip height 400, the overflow is 400, so a 40-pixel drag adds
    /// 0.1. Any exception, such as no UICamera in the scene, is swallowed.
    /// </summary>
    private void Update()
    {
        try
        {
            UICamera uiCamera = FindObjectOfType(typeof(UICamera)) as UICamera;
            Camera camera = uiCamera.GetComponent<Camera>();
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                float deltaY = touch.deltaPosition.y;
                Ray ray = camera.ScreenPointToRay(touch.position);
                if (uiFriendGrid.transform.childCount > 5)
                {
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit) && hit.collider.gameObject == uiScrollBar.gameObject)
                    {
                        float value = deltaY / (uiFriendGrid.cellHeight * uiFriendGrid.transform.childCount - uiFriendPanel.GetComponent<UIPanel>().clipRange.w);
                        uiScrollBar.scrollValue += value;
                    }
                }
            }
        }
        catch { }
    }

    private void OnDestroy()
    {
        onClose = null;
        uiTitle = null;
        uiPlayerID = null;
        uiFriendCount = null;
        uiInviteCount = null;
        uiTip = null;
        uiFriendGrid = null;
        uiFriendPanel = null;
        uiScrollBar = null;
        ClearSlots();
        if (uiFriendButtons != null)
        {
            for (int i = 0; i < uiFriendButtons.Length; i++)
                uiFriendButtons[i] = null;
            uiFriendButtons = null;
        }
    }

    /// <summary>
    /// Creates scroll text at a fixed local position on this panel; the last argument is 8000 for
    /// the hire layout and 2000 for every other layout.
    /// </summary>
    private void OnStartTweenEnd()
    {
        if (layout == Layout.HirePlayer)
            CDaemon<GameApp>.Instance.CreateScrollText(gameObject, new Vector3(127, 272), 8000);
        else
            CDaemon<GameApp>.Instance.CreateScrollText(gameObject, new Vector3(127, 272), 2000);
    }

    /// <summary>
    /// Moves the scroll bar by one row's share of the overflow: with cellHeight 100, 6 rows and
    /// clip height 400, each step is 100 / (600 - 400) = 0.5. It acts only from five rows up, and
    /// OnScrollDown mirrors it in the other direction.
    /// </summary>
    private void OnScrollUp()
    {
        int childCount = uiFriendGrid ? uiFriendGrid.transform.childCount : 0;
        UIPanel clipPanel = uiFriendPanel ? uiFriendPanel.GetComponent<UIPanel>() : null;
        if (clipPanel && uiScrollBar && childCount >= 5)
            uiScrollBar.scrollValue -= uiFriendGrid.cellHeight / (uiFriendGrid.cellHeight * childCount - clipPanel.clipRange.w);
    }

    private void OnScrollDown()
    {
        int childCount = uiFriendGrid ? uiFriendGrid.transform.childCount : 0;
        UIPanel clipPanel = uiFriendPanel ? uiFriendPanel.GetComponent<UIPanel>() : null;
        if (clipPanel && uiScrollBar && childCount >= 5)
            uiScrollBar.scrollValue += uiFriendGrid.cellHeight / (uiFriendGrid.cellHeight * childCount - clipPanel.clipRange.w);
    }

    /// <summary>
    /// Only the header buttons are toggled, not the buttons inside slots. Requests lock them before
    /// sending and unlock them in their callback, so if a callback never runs they stay disabled.
    /// </summary>
    public void LockButtons(bool locked)
    {
        foreach (UIFriendButton button in uiFriendButtons)
        {
            UIImageButton imageButton = button ? button.GetComponent<UIImageButton>() : null;
            if (imageButton)
                imageButton.isEnabled = !locked;
        }
    }

    /// <summary>
    /// Re-lays out the grid's children and then resets the drag panel's scroll position so the new
    /// content is placed correctly.
    /// </summary>
    public void Reposition()
    {
        if (uiFriendGrid)
            uiFriendGrid.Reposition();
        if (uiFriendPanel)
        {
            if (uiFriendPanel.transform.childCount >= 5)
                uiFriendPanel.ResetPosition();
            else
                uiFriendPanel.ResetPosition();
        }
    }

    /// <summary>
    /// Instantiates a slot prefab under the grid, names it by its index and appends it to
    /// uiFriendSlots. The grid is not re-laid out here; AddSlots does that once per batch. Any
    /// failure, such as a missing prefab or grid, is logged and returns null, which callers skip.
    /// </summary>
    public UIFriendSlot AddSlot()
    {
        try
        {
            GameObject prefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIFriend/Slots/UIFriendSlot");
            GameObject child  = NGUITools.AddChild(uiFriendGrid.gameObject, prefab);
            child.name = "Slot " + uiFriendSlots.Length;
            UIFriendSlot slot = child.GetComponent<UIFriendSlot>();

            if (uiFriendSlots != null)
            {
                int length = uiFriendSlots.Length;
                Array.Resize(ref uiFriendSlots, length + 1);
                uiFriendSlots[length] = slot;
            }
            else
                uiFriendSlots = new UIFriendSlot[] { slot };

            return slot;
        }
        catch (Exception e)
        {
            Debug.LogWarning("add slot failed\n\n" + e.ToString());
            return null;
        }
    }

    /// <summary>
    /// Adds one slot per player in the map's enumeration order, copying player and robot fields and
    /// looking up the robot's name and data tables by infoID, with placeholder entries when they
    /// are missing. A pilot slot is filled the same way. onAdded lets each list attach its own
    /// buttons, and Reposition runs once after the whole batch.
    /// </summary>
    internal void AddSlots(Dictionary<int, Player> players, bool showReward, Action<UIFriendSlot> onAdded)
    {
        foreach (Player player in players.Values)
        {
            UIFriendSlot slot = AddSlot();
            if (slot)
            {
                CCharacterDataNameEntry nameEntry = _GetCharacterNameEntry(player.robot.infoID);
                CCharacterDataEntry dataEntry = _GetCharacterDataEntry(player.robot.infoID);
                slot.playerName = player.name;
                slot.playerLevel = player.level;
                slot.playerID = player.id;
                slot.robotInfoID = player.robot.infoID;
                slot.robotLevel = player.robot.level;
                slot.robotName = nameEntry.m_sCharacterName;
                slot.robotIcon = dataEntry.HeadIcon;
                slot.robotType = dataEntry.m_iMainElement;
                slot.robotJob = dataEntry.m_sJobTypeString;
                slot.robotQuality = dataEntry.m_iQuality;
                slot.robotSkill = CDaemon<CommonData>.Instance.PassiveSkillName(dataEntry.m_iPassiveSkill);
                slot.skillLevel = player.robot.skillLevel;
                slot.isFriend = player.isFriend;
                // Reward text appears only when the caller asks for it and the player has a
                // reward: a helper with a stranger reward of 50 gets the stranger template
                // formatted with 50. The friend list passes false, so no text is shown even though
                // rewardValue is still copied below.
                if (showReward && player.reward > 0)
                {
                    if (player.isFriend)
                        slot.reward = String.Format(CDaemon<CommonData>.Instance.UIContent(3022), player.reward);
                    else
                        slot.reward = String.Format(CDaemon<CommonData>.Instance.UIContent(3024), player.reward);
                }
                slot.rewardValue = player.reward;

                if (player.pilot != null)
                {
                    UIPilotSlot pilotSlot = slot.AddPilot();
                    if (pilotSlot)
                    {
                        nameEntry = _GetCharacterNameEntry(player.pilot.infoID);
                        dataEntry = _GetCharacterDataEntry(player.pilot.infoID);
                        pilotSlot.pilotInfoID = player.pilot.infoID;
                        pilotSlot.pilotLevel = player.pilot.level;
                        pilotSlot.pilotName = nameEntry.m_sCharacterName;
                        pilotSlot.pilotIcon = dataEntry.HeadIcon;
                        pilotSlot.pilotQuality = dataEntry.m_iQuality;
                        pilotSlot.pilotJob = dataEntry.m_sJobTypeString;
                        pilotSlot.pilotSkill = CDaemon<CommonData>.Instance.PassiveSkillName(dataEntry.m_iPassiveSkill);
                    }
                }

                if (onAdded != null)
                    onAdded(slot);
            }
        }
        Reposition();
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the grid's child count can still
    /// include these slots until then. The array is replaced with an empty one so that AddSlot
    /// numbers the next slots from 0.
    /// </summary>
    public void ClearSlots()
    {
        for (int i = 0; i < uiFriendSlots.Length; i++)
            if (uiFriendSlots[i])
            {
                Destroy(uiFriendSlots[i].gameObject);
                uiFriendSlots[i] = null;
            }
        uiFriendSlots = new UIFriendSlot[] { };
    }

    /// <summary>
    /// Rebuilds the grid from the stored friend map, giving each slot a button that opens the
    /// delete dialog; no reward text is shown.
    /// </summary>
    public void ShowFriends()
    {
        layout = Layout.FriendList;
        tip = String.Empty;
        ClearSlots();
        AddSlots(m_mapFriends, false,
        (UIFriendSlot slot) =>
        {
            slot.AddButton(UIFriendButton.Behavior.OpenDeleteDialog);
        });
    }

    /// <summary>
    /// Rebuilds the grid from the stored inviter map with accept and reject buttons, using the same
    /// header layout as the friend list.
    /// </summary>
    public void ShowInviters()
    {
        layout = Layout.FriendList;
        tip = String.Empty;
        ClearSlots();
        AddSlots(m_mapInviters, false,
        (UIFriendSlot slot) =>
        {
            slot.AddButton(UIFriendButton.Behavior.Accept);
            slot.AddButton(UIFriendButton.Behavior.Reject);
        });
    }

    /// <summary>
    /// Each Open*Dialog helper loads a named dialog prefab through OpenDialog and sets its text
    /// from the UI content table; they return null when the dialog could not be created.
    /// </summary>
    public UIFriendDialog OpenDeleteDialog()
    {
        UIFriendDialog uiDialog = OpenDialog("UIDeleteDialog");
        if (uiDialog)
        {
            uiDialog.text = CDaemon<CommonData>.Instance.UIContent(3015);
        }
        return uiDialog;
    }

    public UIFriendDialog OpenInviteDialog()
    {
        UIFriendDialog uiDialog = OpenDialog("UIInviteDialog");
        if (uiDialog)
        {
            uiDialog.text = CDaemon<CommonData>.Instance.UIContent(3016);
        }
        return uiDialog;
    }

    public UIFriendDialog OpenWarningDialog()
    {
        UIFriendDialog uiDialog = OpenDialog("UIWarningDialog");
        if (uiDialog)
        {
            uiDialog.text = CDaemon<CommonData>.Instance.UIContent(3017);
        }
        return uiDialog;
    }

    /// <summary>
    /// The dialog becomes a child of this panel. If the prefab has no UIFriendDialog, the new
    /// object is destroyed at once so no unusable dialog is left behind; any exception is logged
    /// and returns null.
    /// </summary>
    public UIFriendDialog OpenDialog(string prefab)
    {
        try
        {
            GameObject dialogPrefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIFriend/Dialogs/" + prefab);
            GameObject dialogObject = NGUITools.AddChild(gameObject, dialogPrefab);
            dialogObject.name = prefab;

            // update dialog's position to match with prefab
            dialogObject.transform.localPosition = dialogPrefab.transform.position;

            UIFriendDialog uiDialog = dialogObject.GetComponent<UIFriendDialog>();
            if (uiDialog == null)
                DestroyImmediate(dialogObject);
            return uiDialog;
        }
        catch (Exception e)
        {
            Debug.LogWarning("open dialog failed\n" +
                             "prefab: " + prefab + '\n' +
                             e.ToString());
            return null;
        }
    }

    /// <summary>
    /// Acts only when the panel has a TweenScale: it restarts a tween to zero scale with the same
    /// duration, then calls onClose and destroys the panel. Without the component, Close does
    /// nothing.
    /// </summary>
    public void Close()
    {
        TweenScale ts = GetComponent<TweenScale>();
        if (ts)
        {
            ts = TweenScale.Begin(gameObject, ts.duration, Vector3.zero);
            ts.onFinished = (a) =>
            {
                if (onClose != null)
                    onClose();
                Destroy(gameObject);
            };
        }
    }

    /// <summary>
    /// The response goes to _FriendListResponse; the tip is cleared as soon as the request is sent,
    /// not when the reply arrives.
    /// </summary>
    public void FriendListRequest()
    {
        CWebService.RequestWithConnectUI("contact/contactlist", "{}", true, _FriendListResponse);
        tip = String.Empty;
    }

    /// <summary>
    /// The callback re-runs the slot's Start through SendMessage so the slot can rebuild its
    /// button; the server's result is only logged. The slot must still exist when the reply
    /// arrives.
    /// </summary>
    public void InviteRequest(int playerID, UIFriendSlot slot)
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("invitee", playerID);

        LockButtons(true);
        CWebService.RequestWithConnectUI("contact/invite", Json.Serialize(dictionary), false,
        (CWebServiceResult result) =>
        {
            slot.SendMessage("Start"); // update button

            Debug.Log("invite response\n" +
                      "success: " + result.jsonValue.Get<bool>("result"));

            LockButtons(false);
        });
    }

    /// <summary>
    /// When the reply arrives, the friend is removed from the local map and friendCount drops by
    /// one whatever the reply's "success" value is. Slots are not rebuilt here.
    /// </summary>
    public void DeleteRequest(int playerID)
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("contactid", playerID);

        LockButtons(true);
        CWebService.RequestWithConnectUI("contact/delete", Json.Serialize(dictionary), true,
        (CWebServiceResult result) =>
        {
            if (m_mapFriends.ContainsKey(playerID))
                m_mapFriends.Remove(playerID);

            Debug.Log("delete response\n" +
                      "success: " + result.jsonValue.Get<bool>("success") + '\n' +
                      "player id: " + result.jsonValue.Get<int>("contactid"));

            friendCount--;
            LockButtons(false);
        });
    }

    /// <summary>
    /// inviteCount drops for every reply. The accept flag is overwritten by the server's echo, so
    /// the server's value decides which branch runs. Result 1 with accept moves the inviter from
    /// the inviter map into the friend map and marks it as a friend; 2 opens the warning dialog; 0
    /// and 3 are only logged.
    /// </summary>
    public void ReplyRequest(int inviterID, bool accept)
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("inviter", inviterID);
        dictionary.Add("accept", accept);

        LockButtons(true);
        CWebService.RequestWithConnectUI("contact/replyinvite", Json.Serialize(dictionary), true,
        (CWebServiceResult result) =>
        {
            int resultCode = result.jsonValue.Get<int>("result");
            int inviter = result.jsonValue.Get<int>("inviter");
            accept = result.jsonValue.Get<bool>("accept");

            Debug.Log("reply response\n" +
                      "result: " + resultCode + '\n' +
                      "player id: " + inviter + '\n' +
                      "accept: " + accept);

            inviteCount--;
            switch (resultCode)
            {
                case 0:
                    Debug.Log((accept ? "add friend" : "reject invite") + " failed\n" +
                              "unknown error");
                    break;
                case 1:
                    if (m_mapInviters.ContainsKey(inviter))
                    {
                        if (accept)
                        {
                            Player player = m_mapInviters[inviter];
                            if (player != null)
                            {
                                m_mapFriends.Add(inviter, player);
                                player.isFriend = true;
                            }
                        }
                        else friendCount--;
                        m_mapInviters.Remove(inviter);
                    }
                    break;
                case 2:
                    OpenWarningDialog();
                    Debug.Log("add friend failed\n" +
                              "friend is full");
                    break;
                case 3:
                    Debug.Log("add friend failed\n" +
                              "inviter's friend is full");
                    break;
            }
            LockButtons(false);
        });
    }

    /// <summary>
    /// The response, which carries hire lists (TypeID 3 or 5), is handled by _FriendListResponse;
    /// existing slots are cleared immediately so the new ones are appended to an empty grid.
    /// </summary>
    public void HelperRequest()
    {
        CWebService.RequestWithConnectUI("contact/helperlist", "{}", true, _FriendListResponse);
        ClearSlots();
    }

    /// <summary>
    /// The name is sent as given. If the response holds no matches, _ParsePlayers sets the tip from
    /// the UI content table instead of adding slots.
    /// </summary>
    public void SearchRequest(string name)
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("name", name);

        CWebService.RequestWithConnectUI("contact/search", Json.Serialize(dictionary), true, _FriendListResponse);
        ClearSlots();
        tip = String.Empty;
    }

    /// <summary>
    /// PackData is a list of blocks. Keys are handled in each dictionary's enumeration order, and
    /// typeID carries over between blocks, so "TypeID" must come before the "List" or "Count" it
    /// governs. For example, {TypeID: 1, List: [...], Count: 12} stores and shows the friends and
    /// then sets friendCount to 12.
    /// </summary>
    private void _FriendListResponse(CWebServiceResult result)
    {
        try
        {
            List<object> objects = result.jsonValue.Get<object>("PackData") as List<object>;

            int typeID = 0;
            int playerCount = 0;
            bool useFriendInfo = false;
            foreach (Dictionary<string, object> dictionary in objects)
                foreach (KeyValuePair<string, object> pair in dictionary)
                    switch (pair.Key)
                    {
                        case "TypeID":
                            typeID = Convert.ToInt32(pair.Value);
                            break;
                        case "List":
                            List<object> players = pair.Value as List<object>;
                            // Only the hire lists (3 and 5) count toward playerCount, summed
                            // across every block, and they set the flag that triggers the
                            // empty-hire path below.
                            if (typeID == 3 || typeID == 5)
                            {
                                playerCount += players.Count;
                                useFriendInfo = true;
                            }
                            _ParsePlayers(players, typeID);
                            break;
                        case "Count":
                            switch (typeID)
                            {
                                case 1:
                                    friendCount = Convert.ToInt32(pair.Value);
                                    break;
                                case 2:
                                    inviteCount = Convert.ToInt32(pair.Value);
                                    break;
                            }
                            break;
                        default:
                            Debug.LogWarning("unknown label\n" +
                                             pair.Key + '\n' +
                                             pair.Value);
                            break;
                    }

            // A hire response with no candidates never shows the panel: the guide is told, the
            // server is asked to hire id "0", the main player's assistant is cleared and the
            // battle formation opens directly. The early return skips Reposition.
            if (useFriendInfo && playerCount == 0)
            {
                if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                    CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_BATTLE_NO_FRIEND, SendMessageOptions.DontRequireReceiver);
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("id", "0");
                CWebService.RequestWithConnectUI("contact/hireplayer", Json.Serialize(dictionary), false,
                                                  (CWebServiceResult r) =>
                                                  {
                                                      CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
                                                      player.m_Assistant = null;
                                                      OpenBattleFormation();
                                                  });
                return;
            }
            else
            {
                if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                    CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_BATTLE_SHOW_FRIEND, SendMessageOptions.DontRequireReceiver);
                // A hidden panel is reactivated at zero scale rather than at its normal size.
                if (!gameObject.activeSelf)
                {
                    transform.localScale = Vector3.zero;
                    gameObject.SetActive(true);
                }
            }
        }
        catch (Exception e) { Debug.LogWarning(result.jsonValue.ToString() + "\n\n" + e.ToString()); }
        Reposition();
    }

    /// <summary>
    /// Instantiates the battle formation under the first centre-anchored UIAnchor found, puts it in
    /// pre-fight mode, wires its start button and gives it a reference back to this panel. If there
    /// is no centre anchor, nothing is created.
    /// </summary>
    public void OpenBattleFormation()
    {
        GameObject uiBattleFormationPrefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIBattleFormation/UIBattleFormation");
        UIAnchor[] anchors = (FindObjectsOfType(typeof(UIAnchor)) as UIAnchor[]);
        foreach (UIAnchor anchor in anchors)
        {
            if (anchor.side != UIAnchor.Side.Center)
                continue;
            UIBattleFormationControl control = NGUITools.AddChild(anchor.gameObject, uiBattleFormationPrefab).GetComponent<UIBattleFormationControl>();
            if (control)
            {
                control.ControlMode = UIBattleFormationControl.ControlModeType.PreFight;
                control.OnStartClick = control.StartFight;
                control.uiFriend = this;
            }
            break;
        }
    }

    /// <summary>
    /// The friend list replaces the stored map and is shown immediately, while the inviter list is
    /// only stored until ShowInviters runs. Both hire lists append slots with reward text and a
    /// hire button, and the friend hire list also sets a one-second reward delay. A search replaces
    /// the layout and either sets the tip or appends slots. Any other typeID is ignored.
    /// </summary>
    private void _ParsePlayers(List<object> players, int typeID)
    {
        switch (typeID)
        {
            case 1: // friend list
                m_mapFriends = PlayerParser.Parse(players, true);
                ShowFriends();
                break;
            case 2: // inviter list
                m_mapInviters = PlayerParser.Parse(players, false);
                break;
            case 3: // friend hire list
                layout = Layout.HirePlayer;
                AddSlots(PlayerParser.Parse(players, true), true, (UIFriendSlot slot) => {
                         slot.rewardDelay = 1.0f;
                         slot.AddButton(UIFriendButton.Behavior.Hire);
                         });
                break;
            case 5: // helper list
                layout = Layout.HirePlayer;
                AddSlots(PlayerParser.Parse(players, false), true, (UIFriendSlot slot) => {
                         slot.AddButton(UIFriendButton.Behavior.Hire);
                         });
                break;
            case 4: // search list
                Dictionary<int, Player> map = PlayerParser.Parse(players, false);
                layout = Layout.FindPlayer;
                if (map.Count <= 0) tip = CDaemon<CommonData>.Instance.UIContent(3023);
                else AddSlots(map, false, null);
                break;
        }
    }

    /// <summary>
    /// A missing id makes the dictionary indexer throw KeyNotFoundException, which is caught; the
    /// returned placeholder has every text field set to missingText, so slots still get a name to
    /// display.
    /// </summary>
    private CCharacterDataNameEntry _GetCharacterNameEntry(int characterID)
    {
        CCharacterDataNameEntry nameEntry;
        try { nameEntry = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[characterID]; }
        catch (Exception e)
        {
            nameEntry = new CCharacterDataNameEntry();
            nameEntry.m_sCharacterName = missingText;
            nameEntry.m_sCharacterTip = missingText;
            nameEntry.m_sPassiveSkillName = missingText;
            nameEntry.m_sPassiveSkillTip = missingText;
            Debug.LogWarning("character name not found in table\n" +
                             "character id: " + characterID + '\n' +
                             e.ToString());
        }
        return nameEntry;
    }

    /// <summary>
    /// Same pattern for the data table, but the placeholder is a default-constructed entry whose
    /// fields keep their initial values.
    /// </summary>
    private CCharacterDataEntry _GetCharacterDataEntry(int characterID)
    {
        CCharacterDataEntry dataEntry;
        try { dataEntry = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[characterID]; }
        catch (Exception e)
        {
            dataEntry = new CCharacterDataEntry();
            Debug.LogWarning("character data not found in table\n" +
                             "character id: " + characterID + '\n' +
                             e.ToString());
        }
        return dataEntry;
    }

    /// <summary>
    /// Same lookup pattern for the skill table, returning a default-constructed entry when the id
    /// is missing.
    /// </summary>
    private CSkillEntry _GetSkillEntry(int skillID)
    {
        CSkillEntry skillEntry;
        try { skillEntry = CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry[skillID]; }
        catch (Exception e)
        {
            skillEntry = new CSkillEntry();
            Debug.LogWarning("skill not found in table\n" +
                             "skill id: " + skillID + '\n' +
                             e.ToString());
        }
        return skillEntry;
    }
}
