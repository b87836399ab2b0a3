using UnityEngine;

// The channel drop-down of the iOS chat window; the selected channel is the server's chat type.
public class ChannelButtonListIOS : MonoBehaviour
{
	public UILabel m_ButtonLabel;

	bool Show;

	int m_iSelectedChannel = (int)UIChatIOS.eChannelType.ChannelType_All;

	public void ShowChannelList()
	{
		if (Show)
		{
			TweenScale.Begin(gameObject, 0.1f, new Vector3(1, 0.0001f, 1));
			Show = false;
		}
		else
		{
			TweenScale.Begin(gameObject, 0.1f, new Vector3(1, 1, 1));
			Show = true;
		}
	}

	public void AllSelected()
	{
		_Select(UIChatIOS.eChannelType.ChannelType_All, 13001);
	}

	public void TeamSelected()
	{
		_Select(UIChatIOS.eChannelType.ChannelType_Team, 13002);
	}

	public void WhisperSelected()
	{
		_Select(UIChatIOS.eChannelType.ChannelType_Whisper, 13003);
	}

	void _Select(UIChatIOS.eChannelType channel, int iContentID)
	{
		TweenScale.Begin(gameObject, 0.1f, new Vector3(1, 0.0001f, 1));
		if (m_ButtonLabel != null)
		{
			m_ButtonLabel.text = CDaemon<CommonData>.Instance.UIContent(iContentID);
		}
		m_iSelectedChannel = (int)channel;
		Show = false;
	}

	public int GetSelectedChannel()
	{
		return m_iSelectedChannel;
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
