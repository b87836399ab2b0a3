/*
 * Drives the chat bar. ChannelButtonList opens and closes a channel drop-down by tweening its
 * vertical scale, and it stores the channel the player picked. ChatRoomController watches the
 * keyboard to focus the chat input and passes typed text to the host panel. The chat shortcut
 * focuses the input once and clears firstinput; Return then sends any non-empty text while in game
 * and sets firstinput back to true, so the two keys must come in that order. ChatRoomController
 * also acts as a new-guide listener, and its ForceClick attaches click handlers to named child
 * buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChannelButtonList : MonoBehaviour
{
    public UILabel m_ButtonLabel;

    /// <summary>
    /// True while the list is open. Every selection method sets it to false, so the next
    /// ShowChannelList call opens the list again.
    /// </summary>
    bool Show;

    /// <summary>
    /// The last chosen channel, stored as a CHAT_CHANNEL value cast to int. It stays on the world
    /// channel until the player picks another.
    /// </summary>
    int m_iSelectedChannel = (int)CHAT_CHANNEL.CH_WORLD;

    /// <summary>
    /// Toggles the list over 0.1 seconds. A y scale of 0.0001 flattens the list rather than zeroing
    /// it, and a scale of (1,1,1) restores it.
    /// </summary>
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

    /// <summary>
    /// Each of the three selection handlers closes the list, puts the channel's localized name on
    /// the button label and stores the channel for GetSelectedChannel.
    /// </summary>
    public void WorldSelected()
    {
        TweenScale.Begin(gameObject, 0.1f, new Vector3(1, 0.0001f, 1));
        m_ButtonLabel.text = CDaemon<CommonData>.Instance.UIContent((int)INDEX_UITEXT.UI_TEXT_CHAT_CHANNEL_WORLD);
        m_iSelectedChannel = (int)CHAT_CHANNEL.CH_WORLD;
        Show = false;
    }

    public void GuildSelected()
    {
        TweenScale.Begin(gameObject, 0.1f, new Vector3(1, 0.0001f, 1));
        m_ButtonLabel.text = CDaemon<CommonData>.Instance.UIContent((int)INDEX_UITEXT.UI_TEXT_CHAT_CHANNEL_GUILD);
        m_iSelectedChannel = (int)CHAT_CHANNEL.CH_GUILD;
        Show = false;
    }

    public void WhisperSelected()
    {
        TweenScale.Begin(gameObject, 0.1f, new Vector3(1, 0.0001f, 1));
        m_ButtonLabel.text = CDaemon<CommonData>.Instance.UIContent((int)INDEX_UITEXT.UI_TEXT_CHAT_CHANNEL_WHISPER);
        m_iSelectedChannel = (int)CHAT_CHANNEL.CH_WHISPER;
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

public class ChatRoomController : MonoBehaviour, INewGuideListener
{
    public UIPopupList m_AdvicePopupList;
    public ChannelButtonList m_ChannelButtonList;
    public UIInput m_ChatMsgInput;
    public ChatContentController HostPanel;

    /// <summary>
    /// The popup alignment saved in Start, so that isClickOnChatPanel can restore it after
    /// switching to left alignment.
    /// </summary>
    NGUIText.Alignment AdvicePopupListAlignment;

    /// <summary>
    /// Stays true until the shortcut has focused the input. It controls both the one-time focusing
    /// and whether Return is handled.
    /// </summary>
    bool firstinput = true;

    // Use this for initialization
    void Start()
    {
        AdvicePopupListAlignment = m_AdvicePopupList.alignment;

        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // GetKey is true on every frame the key is held, so isOverUI is set on each of those
        // frames. The firstinput check limits focusing to the first frame.
        if (Input.GetKey(GameConsts.m_KeyCodeChatWindowShortcut))
        {
            // When the player is chatting, some other clicking key event should be forbidden.
            UICamera.isOverUI = true;

            if (firstinput)
            {
                UICamera.selectedObject = m_ChatMsgInput.gameObject;
                m_ChatMsgInput.isSelected = true;
                firstinput=false;
            }

        }
        // Return only counts after the shortcut has focused the input. Otherwise it is ignored and
        // firstinput stays true.
        if (Input.GetKey(KeyCode.Return) && !firstinput)
        {
            string InputText = m_ChatMsgInput.text;

            // If the text is empty or the player is not in game, the send is skipped but
            // firstinput is still set back to true. The next send therefore needs the shortcut
            // first again.
            if (InputText != string.Empty && GameController.bInGame==true)
            {
                SendChatCommandByChannel(InputText);

                m_ChatMsgInput.text = string.Empty;
            }
            firstinput = true;
        }

    }

    /// <summary>
    /// Returns true only when the pointer is over this panel's own GameObject, and in that case it
    /// left-aligns the advice popup. Any other hovered object restores the saved alignment, closes
    /// an open popup and returns false.
    /// </summary>
    public bool isClickOnChatPanel()
    {
        if (UICamera.hoveredObject != gameObject)
        {
            m_AdvicePopupList.alignment = AdvicePopupListAlignment;

            if (m_AdvicePopupList.isOpen)
                m_AdvicePopupList.Close();
        }
        else
        {
            m_AdvicePopupList.alignment = NGUIText.Alignment.Left;
            return true;
        }

        return false;
    }

    /// <summary>
    /// SendMessage with DontRequireReceiver delivers the text to any OnChatSend method on the host
    /// panel's GameObject and raises no error if there is none.
    /// </summary>
    void SendChatCommandByChannel(string strMsg)
    {
        // Send chat message by NGUI message.
        HostPanel.gameObject.SendMessage("OnChatSend", strMsg, SendMessageOptions.DontRequireReceiver);
    }

    #region Interface implementation

    public string GetInterfaceName()
    {
        return "UIStateMainController";
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void BeforePlayAVG()
    {
    }

    public void AfterPlayAVG()
    {
    }

    public void EnableUI(int iUIID)
    {
    }

    /// <summary>
    /// For each named child found under this panel, only the first UIButtonMessage with an OnClick
    /// trigger gets the guide's handlers, because of the break. An empty list, or a first name that
    /// finds nothing, returns before any handler is set.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        if (lstUIComponentName.Count == 0)
        {
            return;
        }

        GameObject goComponent = null;

        for (int i = 0; i < lstUIComponentName.Count; ++i)
        {
            Transform componentTransform = gameObject.transform.Find(lstUIComponentName[i]);
            if (componentTransform != null)
            {
                goComponent = componentTransform.gameObject;
            }

        }

        Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
        goComponent = firstTransform != null ? firstTransform.gameObject : null;

        if (goComponent == null)
        {
            return;
        }

        for (int i = 0; i < lstUIComponentName.Count; ++i)
        {
            Transform componentTransform = gameObject.transform.Find(lstUIComponentName[i]);
            if (componentTransform != null)
            {
                goComponent = componentTransform.gameObject;
                UIButtonMessage[] uiButtonMsgs = goComponent.GetComponents<UIButtonMessage>();
                foreach (UIButtonMessage item in uiButtonMsgs)
                {
                    // Assign the listened event.
                    if (item.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        item.triggerClickHandler = triggerHandler;
                        item.hookClickHandler = hookHandler;
                        break;
                    }
                }
            }

        }
    }

    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {

    }

    #endregion
}
