// Chat channels; the numbers are the chat type the server keeps ("ctype").
public enum CHAT_CHANNEL
{
    /// <summary>
    /// Values start at 1. ChannelButtonList stores them as int.
    /// </summary>
    CH_WORLD = 1,
    CH_GUILD = 2,
    CH_WHISPER = 3,
}
