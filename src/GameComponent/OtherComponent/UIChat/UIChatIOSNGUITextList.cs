/*
 * Formats chat lines as NGUI color-tagged text and appends them to a text list. Each Add method
 * builds a prefix of [RRGGBB] color tags around localized labels, strips NGUI markup from the
 * player-supplied name and message, and passes the result to AddText, which calls the base
 * two-argument Add. The one-argument Add is overridden to do nothing.
 */
using UnityEngine;

public class WebUIChatBox : NGUITextList
{
	public Color SystemMessageColor = Color.white;
	public Color ChatMessageColor = Color.white;
	public Color TeamMessageColor = Color.white;
	public Color WhisperMessageColor = Color.white;
	public Color NameColor = Color.white;
	public Color MessageColor = Color.white;
	
	protected override void OnControlStart ()
	{
		Init();
	}

	/// <summary>
	/// This is left empty, so text passed to the single-argument Add is dropped; all output goes
	/// through AddText.
	/// </summary>
	public override void Add(string text)
	{
	}
	
	private void AddText(string text, bool updateVisible)
	{		
		// The label's panel, when there is one, is switched off and on before each line is
		// appended.
		if(textLabel.panel)
		{
			textLabel.panel.enabled = false;
			textLabel.panel.enabled = true;
		}
		
		Add(text, updateVisible);
	}
	
	public void AddSyscall(string Message)
	{
		string text = "[" + GetHexColor(SystemMessageColor) + "][" +CDaemon<CommonData>.Instance.UIContent(13004) + "][" + GetHexColor(MessageColor) + "]" + CDaemon<CommonData>.Instance.UIContent(13011);		
		text += Message;
		AddText(text, true);
	}
	
	public void AddChat(string Message, string Name)
	{		
		// The result reads: channel label in ChatMessageColor, name in NameColor, then separator
		// 13011 and the message in MessageColor.
		string text = "[" + GetHexColor(ChatMessageColor) + "][" +CDaemon<CommonData>.Instance.UIContent(13001) + "][" + GetHexColor(NameColor) + "]" + NGUITools.StripSymbols(Name) + "[" + GetHexColor(MessageColor) + "]" + CDaemon<CommonData>.Instance.UIContent(13011);		
		text += NGUITools.StripSymbols(Message);
		AddText(text, true);
	}

	public void AddTeam(string Message, string Name)
	{		
		string text = "[" + GetHexColor (TeamMessageColor) + "][" + CDaemon<CommonData>.Instance.UIContent(13002) + "][" + GetHexColor(NameColor) + "]"  + NGUITools.StripSymbols(Name) + "[" + GetHexColor(MessageColor) + "]" + CDaemon<CommonData>.Instance.UIContent(13011);
		text += NGUITools.StripSymbols(Message);
		AddText (text, true);
	}
	
	public void AddWhisperTo(string Message, string Name)
	{		
		// This differs from AddWhisperFrom by putting label 13010 before the recipient's name and
		// ending with separator 13011 instead of 13012.
		string text = "[" + GetHexColor(WhisperMessageColor) +"][" +CDaemon<CommonData>.Instance.UIContent(13003) + "]" + "[" + GetHexColor(MessageColor) + "]" + CDaemon<CommonData>.Instance.UIContent(13010) + "[" + GetHexColor(NameColor) + "]" + NGUITools.StripSymbols(Name) +"[" + GetHexColor(MessageColor) + "]" + CDaemon<CommonData>.Instance.UIContent(13011);		
		text += NGUITools.StripSymbols(Message);
		AddText(text, true);
	}

	public void AddWhisperFrom(string Message, string Name)
	{		
		string text = "[" + GetHexColor(WhisperMessageColor) +"][" +CDaemon<CommonData>.Instance.UIContent(13003) + "][" + GetHexColor(NameColor) + "]" + NGUITools.StripSymbols(Name) + "[" + GetHexColor(MessageColor) + "]" + CDaemon<CommonData>.Instance.UIContent(13012);		
		text += NGUITools.StripSymbols(Message);
		AddText(text, true);
	}	

	public void AddWhisperedExist(string Message)
	{		
		// The message is appended without StripSymbols, so any color tags in it take effect.
		string text = "[" + GetHexColor(WhisperMessageColor) + "]";		
		text += Message;
		AddText(text, true);
	}
	
	public void AddWhisperedUnexist(string Message)
	{		
		string text = "[" + GetHexColor(WhisperMessageColor) + "]";		
		text += Message;
		AddText(text, true);
	}
	
	string GetHexColor(Color _color)
	{
		// Alpha is dropped: Color.cyan becomes 0,255,255 and then "00FFFF".
		Color32 color32 = (Color32)_color;
		string msg = 	color32.r.ToString("X2") +
						color32.g.ToString("X2") +
						color32.b.ToString("X2");
		return msg;		
	}
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
