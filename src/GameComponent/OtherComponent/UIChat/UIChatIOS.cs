/*
 * Drives a chat window that polls a web service for new messages and posts the player's own. Start
 * reads the length limit and send cooldown from settings, asks the server for a sequence id and
 * then runs the first fetch; after that Update fetches again about every ten seconds. GetChat
 * sends SID, parses each returned entry and routes it by channel type into the WebUIChatBox
 * instances, while SendChat posts a message and fetches again on success. The channel methods swap
 * which box is visible and reset the scroll bar. The flags SendingChat, GettingChat and WattingGap
 * keep at most one send, one fetch and one cooldown active.
 */
using System.Collections.Generic;
using UnityEngine;
using WebService;

public class UIChatIOS : MonoBehaviour
{	
	/// <summary>
	/// Values match the ctype sent to and read back from the chat service; GetChat displays All,
	/// Team and Whisper entries and skips the rest.
	/// </summary>
	public enum eChannelType
	{
		ChannelType_none = 0,
		ChannelType_All = 1,
		ChannelType_Team = 2,
		ChannelType_Whisper = 3,
		ChannelType_System = 4,
	}

	public UIInput InputLabel;
	
	public WebUIChatBox SmallChatBox;
	public WebUIChatBox ChatBox;
	public WebUIChatBox WorldChatBox;
	public WebUIChatBox TeamChatBox;	
	public WebUIChatBox WhisperChatBox;
	public WebUIChatBox SystemChatBox;	
	
	public GameObject SmallChatBoxObj;
	public GameObject ChatBoxObj;
	public GameObject WorldChatBoxObj;
	public GameObject TeamChatBoxObj;
	public GameObject WhisperChatBoxObj;
	public GameObject SystemChatBoxObj;
	
	public UIScrollBar ChatBoxScrollBar;
	public ChannelButtonList ChannelList;
	public UILabel NameInput;
	
	private CMainPlayer m_PC;
	private int SID;
	/// <summary>
	/// Index of the visible box, from 0 for all to 4 for system, set by the channel methods;
	/// SendChat reads the channel from ChannelList instead.
	/// </summary>
	private int SelectedChannel;
	private bool bShow = false;
	private float TimePass = 0f;
	private float WaittingGapTimePass = 0f;
	private bool SendingChat = false;
	private bool GettingChat = false;
	private bool WattingGap = false;
	
	/// <summary>
	/// Filled from the MaxCharsAndGap setting: index 0 is the input length limit and index 1 the
	/// cooldown in seconds between sends, so the setting needs at least two entries.
	/// </summary>
	private List<int> ChatMaxCharsAndGap = new List<int>();
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Use this for initialization
	void Start ()
	{
		CJsonValue jsonValue = CDaemon<CommonData>.Instance.GetSettingAsJsonValue("MaxCharsAndGap");
		foreach(var key in jsonValue.GetList())
		{
			ChatMaxCharsAndGap.Add(System.Convert.ToInt32(key));
		}
		
		InputLabel.maxChars = ChatMaxCharsAndGap[0];
		
		ChatBoxObj.SetActive(true);
		WorldChatBoxObj.SetActive(false);
		TeamChatBoxObj.SetActive(false);
		WhisperChatBoxObj.SetActive(false);
		SystemChatBoxObj.SetActive(false);
		
 		m_PC = CDaemon<GameApp>.Instance.GetMainPlayer();
		// The server returns its current sequence id. If none is stored, it is adopted. If it is
		// more than 50 ahead of the stored one, reading starts 50 back: server 200 and stored 120
		// give SID 150. Otherwise the stored id is reused, so stored 180 stays 180.
		CWebService.Request("chat/getsid", new Dictionary<string, object>(), result =>
		{
			if(result != null)
			{
				SID = (int)(result.jsonObject.n);
				
				if(m_PC.ChatSID == 0)
				{
					m_PC.ChatSID = SID;
				}
				else if(SID - m_PC.ChatSID > 50)
				{
					SID -= 50;
					m_PC.ChatSID = SID;
				}
				else
				{
					SID = m_PC.ChatSID;
				}
				
				// The first fetch waits for SID, so messages are read only once the id is known.
				GetChat();
			}
		});
	}
	
	// Update is called once per frame
	void Update()
	{
		TimePass += Time.deltaTime;
		// While a fetch is in flight, GetChat returns without resetting TimePass, so this call
		// repeats each frame until the response clears GettingChat.
		if(TimePass > 10f)
		{
			GetChat();
		}
		if(WattingGap)
		{
			WaittingGapTimePass += Time.deltaTime;
			// Once the cooldown has passed, sending is allowed again; the cooldown is counted in
			// seconds from ChatMaxCharsAndGap[1].
			if(WaittingGapTimePass > ChatMaxCharsAndGap[1])
			{
				WaittingGapTimePass = 0f;
				WattingGap = false;
			}
		}
	}
	
	public void Show()
	{
		if(!bShow)
		{
			// The window opens and the small box hides only if OpenWindow reports success;
			// repeated calls while shown do nothing.
			if (CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIChat/UIChatIOS"))
			{
				TweenScale ins_TweenScale = TweenScale.Begin(this.gameObject, 0.3f, new Vector3(1f, 1f, 1f));
				SmallChatBoxObj.SetActive(false);
				bShow = true;
			}
		}
	}
	
	public void OnClose()
	{
		if(bShow)
		{
			TweenScale ins_TweenScale = TweenScale.Begin(this.gameObject, 0.3f, new Vector3(0.001f, 0.001f, 0.001f));
			// The small box comes back only after the shrink tween ends, but bShow and the window
			// release change at once.
			ins_TweenScale.onFinished = delegate(UITweener tween)
			{
				SmallChatBoxObj.SetActive(true);
			};	
			bShow = false;
			CDaemon<CUITool>.Instance.OnRelease("ScenePageData/UIChat/UIChatIOS");
		}
	}
	
	public void OnSubmit(string inputString)
	{		
		SendChat(inputString);
	}
	
	public void ChatEnter()
	{
		SendChat(InputLabel.text);
	}	
	
	public void AllChannel()
	{
		// SelectedChannel starts at 0, which matches the box Start shows, so the first AllChannel
		// call returns early.
		if(SelectedChannel == 0)
			return;
		SelectedChannel = 0;
		
		ChatBoxObj.SetActive(true);
		WorldChatBoxObj.SetActive(false);
		TeamChatBoxObj.SetActive(false);
		WhisperChatBoxObj.SetActive(false);
		SystemChatBoxObj.SetActive(false);
		
		ChatBoxScrollBar.scrollValue = 1f; 
	}
	
	public void WorldChannel()
	{
		if(SelectedChannel == 1)
			return;
		SelectedChannel = 1;
		
		ChatBoxObj.SetActive(false);
		WorldChatBoxObj.SetActive(true);
		TeamChatBoxObj.SetActive(false);
		WhisperChatBoxObj.SetActive(false);
		SystemChatBoxObj.SetActive(false);
		
		ChatBoxScrollBar.scrollValue = 1f; 
	}
	
	public void TeamChannel()
	{
		if(SelectedChannel == 2)
			return;
		SelectedChannel = 2;
		
		ChatBoxObj.SetActive(false);
		WorldChatBoxObj.SetActive(false);
		TeamChatBoxObj.SetActive(true);
		WhisperChatBoxObj.SetActive(false);
		SystemChatBoxObj.SetActive(false);		
		
		ChatBoxScrollBar.scrollValue = 1f; 
	}
	
	public void WhisperChannel()
	{
		if(SelectedChannel == 3)
			return;
		SelectedChannel = 3;
		
		ChatBoxObj.SetActive(false);
		WorldChatBoxObj.SetActive(false);
		TeamChatBoxObj.SetActive(false);
		WhisperChatBoxObj.SetActive(true);
		SystemChatBoxObj.SetActive(false);
		
		ChatBoxScrollBar.scrollValue = 1f; 
	}	
	
	public void SystemChannel()
	{
		if(SelectedChannel == 4)
			return;
		SelectedChannel = 4;
		
		ChatBoxObj.SetActive(false);
		WorldChatBoxObj.SetActive(false);
		TeamChatBoxObj.SetActive(false);
		WhisperChatBoxObj.SetActive(false);
		SystemChatBoxObj.SetActive(true);
		
		ChatBoxScrollBar.scrollValue = 1f; 
	}	
	
	public void SendChat(string inputString)
	{
		if(SendingChat)
			return;
		// Only the exact empty string is rejected; whitespace-only text is sent.
		if(inputString == string.Empty)
			return;
		if(WattingGap)
			return;
		SendingChat = true;
		// The cooldown starts when the send is attempted, before the server replies.
		WattingGap = true;
		
		string toName = "";
		if(ChannelList.GetSelectedChannel() == (int)eChannelType.ChannelType_Whisper)
		{
			// A whisper is cancelled when the name field still holds the UI text with id 13007.
			if(NameInput.text == CDaemon<CommonData>.Instance.UIContent(13007))
			{
				SendingChat = false;
				return;
			}
			toName = NameInput.text;
		}
		string server_name = "chat/adddailog";
		Dictionary<string, object> server_param = new Dictionary<string, object>();
		server_param.Add("ctype", ChannelList.GetSelectedChannel());
		server_param.Add("cid", 0);
		server_param.Add("from", m_PC.Name);
		server_param.Add("to", toName);
		server_param.Add("word", inputString);
		CWebService.Request(server_name, server_param, AddResult =>
		{
			// The input is cleared only on success, so text from a failed send stays for another
			// try.
			if(AddResult.jsonObject.b)
			{
				GetChat();
				InputLabel.text = string.Empty;
			}
			SendingChat = false;
		});
	}
	
	public void GetChat()
	{
		if(GettingChat)
			return;
		GettingChat = true;
		// Resetting here restarts the ten-second poll interval from each fetch.
		TimePass = 0f;
		
		string server_name = "chat/getdailogbysid";
		Dictionary<string, object> server_param = new Dictionary<string, object>();
		server_param.Add("name", m_PC.Name);
		server_param.Add("teamid", 0);
		server_param.Add("sid", SID);
		CWebService.Request(server_name, server_param, GetResult =>
		{
			List<object> dailogList = GetResult.jsonValue.Get<object>("dailoglist") as List<object>;
			// These are declared outside the entry loop, so a key missing from one entry keeps the
			// value from the entry before it.
			int ctype = 0;
			int cid = 0;
			string from = string.Empty;
			string to = string.Empty;
			string word = string.Empty;			
			if(dailogList != null)
			{
				foreach(Dictionary<string, object> dict in dailogList)
				{
					foreach(KeyValuePair<string, object> pair in dict)
					{
						string key = pair.Key;
						if(key != null)
						{
							switch(key)
							{
							case "sid":
								// SID follows the last id in the list, so the next request
								// continues after the newest entry.
								SID = System.Convert.ToInt32(pair.Value);
								break;
							case "ctype":
								ctype = System.Convert.ToInt32(pair.Value);
								break;
							case "cid":
								cid = System.Convert.ToInt32(pair.Value);
								break;
							case "from":
								from = pair.Value as string;
								break;
							case "to":
								to = pair.Value as string;
								break;
							case "word":
								word = pair.Value as string;
								break;
							}
						}
					}
					// Entries with no text are not shown.
					if(word != string.Empty)
					{
						switch(ctype)
						{
						case (int)eChannelType.ChannelType_All:
							SmallChatBox.AddChat(word, from);
							ChatBox.AddChat(word, from);
							WorldChatBox.AddChat(word, from);
							break;
						case (int)eChannelType.ChannelType_Team:
							SmallChatBox.AddTeam(word, from);
							ChatBox.AddTeam(word, from);
							TeamChatBox.AddTeam(word, from);
							break;
						case (int)eChannelType.ChannelType_Whisper:
							// A whisper is shown as sent when the player is the sender, as
							// received when the player is the recipient, and not at all otherwise.
							if(from == m_PC.Name)
							{
								SmallChatBox.AddWhisperTo(word, to);
								ChatBox.AddWhisperTo(word, to);
								WhisperChatBox.AddWhisperTo(word, to);
							}
							else if(to == m_PC.Name)
							{
								SmallChatBox.AddWhisperFrom(word, from);
								ChatBox.AddWhisperFrom(word, from);
								WhisperChatBox.AddWhisperFrom(word, from);
							}
							break;
						default:
							break;
						}
					}
				}
			}
			
			GettingChat = false;
		});
	}
}
