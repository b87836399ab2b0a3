using UnityEngine;

public static class GameConsts
{
    // Held down to put the cursor in the chat input.
    public const KeyCode m_KeyCodeChatWindowShortcut = KeyCode.Tab;
}
