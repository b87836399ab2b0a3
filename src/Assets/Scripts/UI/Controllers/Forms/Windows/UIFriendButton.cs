/*
 * A friend-window button that, once Start has run, sets its own caption and click action from its
 * `Behavior` value. It takes its `UIFriend`, `UIFriendSlot` and `UIFriendDialog` references from
 * the inspector, or else from itself or its nearest ancestors. Clicks forward to `UIFriend`
 * (invite, delete, reply, search, show lists), open or destroy dialogs, or remove slots. When a
 * dialog is opened, the current slot is handed to it, so buttons inside that dialog act on the
 * same player. `behavior` is read only in Start, so changing it later changes neither caption nor
 * action.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFriendButton : MonoBehaviour
{
	/// <summary>
	/// Recommends, Invited, Invalid and Friended get no click delegate. The last three also disable
	/// the collider, so they act as status labels rather than buttons.
	/// </summary>
	public enum Behavior
	{
		OpenInviteDialog,
		OpenDeleteDialog,
		ShowInvites,
		ShowFriends,
		FindFriends,
		Recommends,
		Invite,
		Delete,
		Accept,
		Reject,
		Hire,
		Return,
		Cancel,
		Invited,
		Invalid,
		Friended
	}

	/// <summary>
	/// With no label assigned, reads return an empty string and writes are dropped.
	/// </summary>
	public string text
	{
		get
		{
			return (uiText != null) ? uiText.text : string.Empty;
		}
		set
		{
			if(uiText != null)
			{
				uiText.text = value;
			}
		}
	}

	/// <summary>
	/// Used only by Hire, and only while a new guide exists. Returning true stops the click before
	/// the hire request is sent.
	/// </summary>
	public TriggerClickHandler triggerClickHandler;
	public HookClickHandler hookClickHandler;
	/// <summary>
	/// Called only by Hire, only while a new guide exists, and before `triggerClickHandler`.
	/// </summary>
	public System.Action<GameObject> releaseNewGuideHandler;

	[SerializeField]
	private UILabel uiText;

	[SerializeField]
	private UIFriend uiFriend;
	[SerializeField]
	private UIFriendSlot uiFriendSlot;
	[SerializeField]
	private UIFriendDialog uiFriendDialog;

	public Behavior behavior;

	/// <summary>
	/// Clears the references this button holds, then hands the component to `MRelease`.
	/// </summary>
	void OnDestroy()
	{
		this.hookClickHandler = null;
		this.releaseNewGuideHandler = null;
		this.uiText = null;

		this.uiFriend = null;
		this.uiFriendSlot = null;
		this.uiFriendDialog = null;

		MRelease.ClearAllObjectPoint(this);
	}

	void Start()
	{
		// find objects
		if(uiFriend == null)
		{
			// References set in the inspector take priority; FindUI fills only the missing ones.
			uiFriend = this.FindUI<UIFriend>();
		}
		if(uiFriendSlot == null)
		{
			uiFriendSlot = this.FindUI<UIFriendSlot>();
		}
		if(uiFriendDialog == null)
		{
			uiFriendDialog = this.FindUI<UIFriendDialog>();
		}

		// do behavior
		NGUIEventUnit eventUnit = NGUIEventUnit.AccquireComponent(this.gameObject);
		switch(this.behavior)
		{
		case Behavior.OpenInviteDialog:
			text = CDaemon<CommonData>.Instance.UIContent(3001);

			if(eventUnit)
			{
				// Destroys any dialog this button already tracks, then tracks the new one. Giving
				// it the slot lets the dialog's Start put the player name into its text.
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					this.CloseDialog();
					this.uiFriendDialog = this.uiFriend.OpenInviteDialog();
					this.uiFriendDialog.uiFriendSlot = this.uiFriendSlot;
				};
			}
			break;
			
		case Behavior.OpenDeleteDialog:
			text = CDaemon<CommonData>.Instance.UIContent(3002);

			if(eventUnit)
			{
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					this.CloseDialog();
					this.uiFriendDialog = this.uiFriend.OpenDeleteDialog();
					this.uiFriendDialog.uiFriendSlot = this.uiFriendSlot;
					// Only Delete buttons get the slot, so confirming in the dialog deletes this
					// slot's player.
					foreach(UIFriendButton uiFriendButton in this.uiFriendDialog.uiFriendButtons)
					{
						if(uiFriendButton.behavior == UIFriendButton.Behavior.Delete)
						{
							uiFriendButton.uiFriendSlot = this.uiFriendSlot;
						}
					}
				};
			}
			break;
			
		case Behavior.ShowFriends:
			text = CDaemon<CommonData>.Instance.UIContent(3003);

			if(eventUnit)
			{
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					this.uiFriend.ShowFriends();
				};
			}
			break;
			
		case Behavior.ShowInvites:
			text = CDaemon<CommonData>.Instance.UIContent(3004);

			if(eventUnit)
			{
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					this.uiFriend.ShowInviters();
				};
			}
			break;
			
		case Behavior.FindFriends:
			text = CDaemon<CommonData>.Instance.UIContent(3005);

			if(eventUnit)
			{
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					// The search text is read before CloseDialog destroys the dialog that holds
					// it.
					this.uiFriend.SearchRequest(this.uiFriendDialog.input);
					this.CloseDialog();
				};
			}
			break;
			
		case Behavior.Recommends:
			text = CDaemon<CommonData>.Instance.UIContent(3006);

			if(eventUnit)
			{
				eventUnit.onClick = null;
			}
			break;
			
		case Behavior.Invite:
			text = CDaemon<CommonData>.Instance.UIContent(3007);

			if(eventUnit)
			{
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					this.uiFriend.InviteRequest(this.uiFriendSlot.playerID, this.uiFriendSlot);
					// The slot is passed along with the ID, then its buttons are removed so the
					// invite cannot be sent twice from it.
					this.uiFriendSlot.RemoveButtons();
				};
			}
			break;

		case Behavior.Delete:
			text = CDaemon<CommonData>.Instance.UIContent(3011);

			if(eventUnit)
			{
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					this.uiFriend.DeleteRequest(this.uiFriendSlot.playerID);
					this.CloseDialog();
					// The slot here was set when OpenDeleteDialog opened this button's dialog. The
					// row is destroyed without waiting for the request's outcome.
					this.RemoveSlot();
				};
			}
			break;

		case Behavior.Accept:
			text = CDaemon<CommonData>.Instance.UIContent(3008);

			// Moves the Accept button 115 units left once, in local space, at Start.
			this.transform.localPosition -= new Vector3(115.0f, 0.0f, 0.0f);

			if(eventUnit)
			{
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					this.uiFriend.ReplyRequest(this.uiFriendSlot.playerID, true);
					// Accept and Reject both destroy the inviter's row right after sending the
					// reply.
					this.RemoveSlot();
				};
			}
			break;

		case Behavior.Reject:
			text = CDaemon<CommonData>.Instance.UIContent(3009);

			if(eventUnit)
			{
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					this.uiFriend.ReplyRequest(this.uiFriendSlot.playerID, false);
					this.RemoveSlot();
				};
			}
			break;

		case Behavior.Hire:
			text = CDaemon<CommonData>.Instance.UIContent(3010);

			if(eventUnit)
			{
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					// Guide order: release first, then trigger; a true trigger result ends the
					// click, otherwise the hook runs.
					if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
					{
						if(this.releaseNewGuideHandler != null)
						{
							this.releaseNewGuideHandler(this.gameObject);
						}

						bool trigger = false;

						if(this.triggerClickHandler != null)
						{
							trigger = this.triggerClickHandler(this.gameObject);
						}

						if(trigger)
						{
							return;
						}
						else if(this.hookClickHandler != null)
						{
							this.hookClickHandler();
						}
					}

					// The friend window is hidden before the request and shown again only through
					// OpenBattleFormation on success.
					this.uiFriend.gameObject.SetActive(false);

					Dictionary<string, object> parameters = new Dictionary<string, object>();
					parameters.Add("id", this.uiFriendSlot.playerID.ToString());
					
					// The reply must be a list of exactly 7 fields. Any other count does nothing,
					// leaving the friend window hidden. Positions 0–3 and 5 are read.
					WebService.CWebService.RequestWithConnectUI("contact/hireplayer", MiniJSON.Json.Serialize(parameters), false, delegate(WebService.CWebServiceResult result)
					{
						List<object> fields = result.jsonValue.GetList();
						if(fields.Count == 7)
						{
							int hp = System.Convert.ToInt32(fields[0]);
							int playerID = System.Convert.ToInt32(fields[1]);
							int cardInfoID = System.Convert.ToInt32(fields[2]);
							int cardLevel = System.Convert.ToInt32(fields[3]);
							int pairInfoID = System.Convert.ToInt32(fields[5]);

							CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
							// A new assistant replaces any earlier one. Its account ID comes from
							// the reply; name, level, friend flag and reward come from the slot.
							mainPlayer.m_Assistant = new AssistantInfo();
							mainPlayer.m_Assistant.m_iAccountID = playerID;
							mainPlayer.m_Assistant.m_sName = this.uiFriendSlot.playerName;
							mainPlayer.m_Assistant.m_iLevel = this.uiFriendSlot.playerLevel;
							mainPlayer.m_Assistant.m_bFriend = this.uiFriendSlot.isFriend;
							mainPlayer.m_Assistant.m_iFriendValue = this.uiFriendSlot.rewardValue;
							
							mainPlayer.m_Assistant.m_PairInfo = new CPairRobotInfo();
							// The robot card's uuid "0" matches `robotCard` in the pair info.
							// Below, the pilot card's uuid "1" likewise matches `pilotCard`.
							mainPlayer.m_Assistant.m_PairInfo.robotCard = "0";
							mainPlayer.m_Assistant.m_RobotCard = new CCard();
							mainPlayer.m_Assistant.m_RobotCard.uuid = "0";
							mainPlayer.m_Assistant.m_RobotCard.infoID = cardInfoID;
							mainPlayer.m_Assistant.m_RobotCard.level = cardLevel;
							mainPlayer.m_Assistant.m_RobotCard.valuable = false;
							
							// A pilot card is built only when the slot shows a robot pilot, using
							// `pairInfoID` from field 5.
							if(this.uiFriendSlot.uiRobotPilot != null)
							{
								mainPlayer.m_Assistant.m_PairInfo.pilotCard = "1";
								mainPlayer.m_Assistant.m_PilotCard = new CCard();
								mainPlayer.m_Assistant.m_PilotCard.uuid = "1";
								mainPlayer.m_Assistant.m_PilotCard.infoID = pairInfoID;
								mainPlayer.m_Assistant.m_PilotCard.valuable = false;
							}
							
							this.uiFriend.OpenBattleFormation();
						}
					});
				};
			}
			break;

		case Behavior.Return:
			text = CDaemon<CommonData>.Instance.UIContent(3011);

			if(eventUnit)
			{
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					this.CloseAll();
				};
			}
			break;

		case Behavior.Cancel:
			text = CDaemon<CommonData>.Instance.UIContent(3012);

			if(eventUnit)
			{
				eventUnit.onClick = delegate(NGUIEventUnit uiEvent, object obj)
				{
					this.CloseDialog();
				};
			}
			break;

		case Behavior.Invited:
			text = CDaemon<CommonData>.Instance.UIContent(3013);

			if(this.collider)
			{
				this.collider.enabled = false;
			}

			if(eventUnit)
			{
				eventUnit.onClick = null;
			}
			break;

		case Behavior.Invalid:
			text = CDaemon<CommonData>.Instance.UIContent(3014);

			if(this.collider)
			{
				this.collider.enabled = false;
			}

			if(eventUnit)
			{
				eventUnit.onClick = null;
			}
			break;

		case Behavior.Friended:
			text = CDaemon<CommonData>.Instance.UIContent(3025);

			if(this.collider)
			{
				this.collider.enabled = false;
			}
			
			if(eventUnit)
			{
				eventUnit.onClick = null;
			}
			break;
		}
	}

	void OnClick()
	{
		
	}

	/// <summary>
	/// Closing goes through `UIFriend`, so this does nothing when no `UIFriend` was found.
	/// </summary>
	public void CloseAll()
	{
		if(uiFriend)
		{
			uiFriend.Close();
		}
	}

	/// <summary>
	/// Destroys only the dialog this button currently tracks.
	/// </summary>
	public void CloseDialog()
	{
		if(uiFriendDialog)
		{
			GameObject.Destroy(uiFriendDialog.gameObject);
		}
	}

	/// <summary>
	/// Destroys the whole slot object this button belongs to or was given.
	/// </summary>
	public void RemoveSlot()
	{
		if(uiFriendSlot)
		{
			GameObject.Destroy(uiFriendSlot.gameObject);
		}
	}

	/// <summary>
	/// Walks from this transform up through its parents and returns the first `T` found. For
	/// example, a button under slot under window returns the slot for `UIFriendSlot`, or null when
	/// no ancestor has `T`.
	/// </summary>
	private T FindUI<T>() where T : Component
	{
		for(Transform t = this.transform; t != null; t = t.parent)
		{
			T uiClass = t.GetComponent<T>();
			if(uiClass)
			{
				return uiClass;
			}
		}
		
		return default(T);
	}
}
