/*
 * A friend dialog whose label text is a format string. In Start, it is filled with the slot's
 * player name when `UIFriendButton` has set `uiFriendSlot` beforehand. Start also caps the input
 * at the name-length setting plus three and clears it. `UIFriendButton` reads `input` for searches
 * and passes the slot to the dialog's Delete buttons.
 */
using UnityEngine;

public class UIFriendDialog : MonoBehaviour
{
	public string text
	{
		get
		{
			return (uiLabel != null) ? uiLabel.text : string.Empty;
		}
		set
		{
			if(uiLabel != null)
			{
				uiLabel.text = value;
			}
		}
	}

	public string input
	{
		get
		{
			// Empty when either the input or its label is missing.
			return (uiInput != null && uiInput.label != null) ? uiInput.label.text : string.Empty;
		}
		set
		{
			if(uiInput != null)
			{
				uiInput.label.text = value;
			}
		}
	}

	public UIFriendSlot uiFriendSlot;
	public UIFriendButton[] uiFriendButtons = new UIFriendButton[]{};

	[SerializeField]
	private UILabel uiLabel;

	[SerializeField]
	private UIInput uiInput;

	private Vector3 m_v3Position = Vector3.zero;
	private bool m_bChangePos = false;

	// Use this for initialization
	void Start()
	{
		if(uiFriendSlot)
		{
			text = string.Format(text, uiFriendSlot.playerName);	
		}

		if(uiInput)
		{
			// The setting must parse as an integer. A value of "12" gives a limit of 15.
			uiInput.maxChars = int.Parse(CDaemon<CommonData>.Instance.GetSetting("PlayerNameLength")) + 3;
		}

		input = string.Empty;
		m_v3Position = this.gameObject.transform.localPosition;
	}

	void Update()
	{
		if(uiInput != null)
		{
		}
	}

	void OnDestroy()
	{	
		this.uiLabel = null;
		this.uiInput = null;
		
		this.uiFriendSlot = null;
		
		// Clears each array slot and then the array, so the buttons are no longer referenced from
		// here.
		if(this.uiFriendButtons != null)
		{
			for(int i = 0; i < this.uiFriendButtons.Length; i++)
			{
				this.uiFriendButtons[i] = null;
			}
			
			this.uiFriendButtons = null;
		}
		
		MRelease.ClearAllObjectPoint(this);
	}
}
