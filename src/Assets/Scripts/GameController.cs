// The game's state as the chat room sees it.
public static class GameController
{
    // In the game once the main player's data has all been loaded.
    public static bool bInGame
    {
        get
        {
            // Returns false while GameApp is quitting, so its instance is not touched during
            // shutdown.
            if (CDaemon<GameApp>.isQuitting)
                return false;
            return CDaemon<GameApp>.Instance.IsLoadFinished();
        }
    }
}
