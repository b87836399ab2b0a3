// The chat room's content panel: ChatRoomController sends it each line the player enters ("OnChatSend").
public class ChatContentController : NGUITextList
{
    void OnChatSend(string strMsg)
    {
        // Null or empty lines are dropped without adding anything.
        if (string.IsNullOrEmpty(strMsg))
            return;

        // NGUI symbols are stripped from both the player name and the message before the line is
        // added.
        string name = NGUITools.StripSymbols(CDaemon<GameApp>.Instance.GetMainPlayer().Name);
        Add(name + ": " + NGUITools.StripSymbols(strMsg), true);
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
