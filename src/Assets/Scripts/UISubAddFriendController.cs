/*
 * Runs a pop-up that asks whether to add a friend. It fills its labels with localized text and
 * scales in over 0.3 seconds. On confirm, cancel or close it scales out, and the tween's finish
 * callback raises onUIBeforeEnd, destroys the dialog and raises onUIEnd. Confirming also sends a
 * contact/invite web request for the main player's assistant and sets IsConfirm to true unless
 * m_IsFriendLimited is set. As a new-guide listener, ForceClick blocks the screen with a collider,
 * moves the named buttons in front of it, adds an arrow effect and attaches the guide's click
 * handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using WebService;

public class UISubAddFriendController : MonoBehaviour, INewGuideListener
{
    // Delegate & Event.
    public delegate void DelegateBeforeEndEvent(UISubAddFriendController sender);
    public delegate void DelegateEndEvent();
    public delegate void DelegateTileInfoEvent(CardInfoTileController sender);
    /// <summary>
    /// Callbacks raised by _EndUI. onUIBeforeEnd receives this dialog, so it can still read
    /// IsConfirm; onUIEnd follows the destroy call.
    /// </summary>
    public DelegateBeforeEndEvent onUIBeforeEnd = null;
    public DelegateEndEvent onUIEnd = null;
    /// <summary>
    /// Forwarded from the onTileClick hooks of the two card tiles, which Start sets. A null
    /// callback means the click is ignored.
    /// </summary>
    public DelegateTileInfoEvent onRobotInfoTileClick = null;
    public DelegateTileInfoEvent onHumanInfoTileClick = null;

	/// <summary>
	/// The depth of the guide's blocking collider. ForceClick moves highlighted buttons to one less
	/// than this, -11, so they sit in front of it.
	/// </summary>
	private const int ModalColliderZOrder = -10;

    // view fields.
    public UILabel m_FriendNameLabel = null;
    public UILabel m_FriendLevelLabel = null;
    public CardInfoTileController m_RobotInfo = null;
    public CardInfoTileController m_HumanInfo = null;
    public UILabel m_GotFriendValueTitle;
    public UILabel m_GotFriendValueLabel;
    public UILabel m_CurrentFriendValueTitle;
    public UILabel m_CurrentFriendValueLabel;
    public UILabel m_IsAddFriendLabel;
    public UILabel m_ConfirmButtonLabel;
    public UILabel m_CancelButtonLabel;

    public TweenScale m_UITweenScale = null;
    /// <summary>
    /// When true, confirming still sends the invite but leaves IsConfirm false.
    /// </summary>
    public bool m_IsFriendLimited = false;
    
    private bool m_IsConfirm = false;

    private BoxCollider m_modalCollider;

    /// <summary>
    /// The arrow effect created by ForceClick. It is destroyed and cleared when confirm or cancel
    /// runs while a guide exists.
    /// </summary>
    GameObject m_goArrowSFX = null;

    public bool IsConfirm { get { return m_IsConfirm; } }

    /// <summary>
    /// Five labels get localized strings looked up by INDEX_UITEXT id. The name, level and value
    /// labels are not set here.
    /// </summary>
    private void _AssignUIContent()
    {
        m_GotFriendValueTitle.text = CDaemon<CommonData>.Instance.UIContent((int)INDEX_UITEXT.UI_TILTE_TITLE_FRIEND_ID);
        m_CurrentFriendValueTitle.text = CDaemon<CommonData>.Instance.UIContent((int)INDEX_UITEXT.UI_TILTE_TITLE_FRIEND_MAX);
        m_IsAddFriendLabel.text = CDaemon<CommonData>.Instance.UIContent((int)INDEX_UITEXT.UI_TEXT_FRIEND_DIALOG_ADDFRIEND);
        m_ConfirmButtonLabel.text = CDaemon<CommonData>.Instance.UIContent((int)INDEX_UITEXT.UI_TEXT_FRIEND_DIALOG_CONFIRM);
        m_CancelButtonLabel.text = CDaemon<CommonData>.Instance.UIContent((int)INDEX_UITEXT.UI_TEXT_FRIEND_DIALOG_CANCEL);
    }

    // Tween
    // @Custome This callback is to make the UI tween from center to full size.
    private void _UIStartTweenScale()
    {
        // The opening tween leaves callWhenFinished empty, so finishing it does not start the
        // close path.
        if (null != m_UITweenScale)
        {
            m_UITweenScale.enabled = true;
            m_UITweenScale.Reset();
            m_UITweenScale.duration = 0.3f;
            m_UITweenScale.from = new Vector3(0.0f, 0.0f, 0.0f);
            m_UITweenScale.to = new Vector3(1.0f, 1.0f, 1.0f);
            m_UITweenScale.eventReceiver = gameObject;
            m_UITweenScale.callWhenFinished = string.Empty;
        }
    }

    //@Custome This callback is to make the UI tween to center scale become zero.
    private void _UIEndTweenScale()
    {
        if (null != m_UITweenScale)
        {
            m_UITweenScale.enabled = true;
            m_UITweenScale.Reset();
            m_UITweenScale.duration = 0.3f;
            m_UITweenScale.from = new Vector3(1.0f, 1.0f, 1.0f);
            m_UITweenScale.to = new Vector3(0.0f, 0.0f, 0.0f);
            m_UITweenScale.eventReceiver = gameObject;
            // Names the method NGUI calls on eventReceiver when the tween ends. This is the link
            // from any close button to _EndUI.
            m_UITweenScale.callWhenFinished = "OnUIEndTweenScale";
        }
    }

    // Self destory this gameobject.
    private void _SelfDestory()
    {
        Destroy(gameObject);
    }

    // Invoke the end even and destory this gameobject.
    private void _EndUI()
    {
        if (null != onUIBeforeEnd)
            onUIBeforeEnd(this);

        // Destroy only takes effect at the end of the frame, so onUIEnd still runs while this
        // object exists.
        _SelfDestory();

        if (null != onUIEnd)
            onUIEnd();
    }

    // Initialization.
    void Start()
    {
        // Register some event.
        m_RobotInfo.onTileClick = OnRobotInfoTileClick;
        m_HumanInfo.onTileClick = OnHumanInfoTileClick;

        // Assign some data to this UI.
        _AssignUIContent();

        // Add a tween message.
        _UIStartTweenScale();

        // The listener is registered only if a guide exists now; OnDestroy removes it again.
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
        }
    }


    /************** All UI message listener. *******************/
    protected void OnUIEndTweenScale()
    {
        _EndUI();
    }

    protected void OnCloseButtonClick()
    {
        // Closing always counts as a refusal.
        m_IsConfirm = false;
        _UIEndTweenScale();
    }

    protected void OnConfirmButtonClick()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            // Guide cleanup. Both button paths must exist, or .gameObject throws. Their z goes
            // back to 0, which undoes the -11 set by ForceClick, and then the arrow and the
            // collider are removed. This runs whenever a guide object exists, whether or not
            // ForceClick ran.
            GameObject goConfirmButton = gameObject.transform.Find("UIWindow/ContentWindow/FriendInformation/Panel/ContentWindow/ConfirmButton").gameObject;
            GameObject goCancelButton = gameObject.transform.Find("UIWindow/ContentWindow/FriendInformation/Panel/ContentWindow/CancelButton").gameObject;

            goConfirmButton.transform.localPosition = new Vector3(goConfirmButton.transform.localPosition.x, goConfirmButton.transform.localPosition.y, 0f);
            goCancelButton.transform.localPosition = new Vector3(goCancelButton.transform.localPosition.x, goCancelButton.transform.localPosition.y, 0f);

            Destroy(m_goArrowSFX);
            m_goArrowSFX = null;
            DestroyModalCollider();
        }

        if (!m_IsFriendLimited)
        {
            m_IsConfirm = true;
        }
        // The invite is sent even when m_IsFriendLimited kept IsConfirm false.
        InviteFriend();
        _UIEndTweenScale();
    }

    private void InviteFriend()
    {
        // Nothing is sent if the main player has no assistant. The invitee parameter is the
        // assistant's account ID as text, and the null arguments mean no response is handled here.
        CMainPlayer mp = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (mp.m_Assistant == null)
        {
            return;
        }
        string url = "contact/invite";
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("invitee", mp.m_Assistant.m_iAccountID.ToString());
        CWebService.Request(url, parameter, null, null);
    }

    protected void OnCancelButtonClick()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            GameObject goConfirmButton = gameObject.transform.Find("UIWindow/ContentWindow/FriendInformation/Panel/ContentWindow/ConfirmButton").gameObject;
            GameObject goCancelButton = gameObject.transform.Find("UIWindow/ContentWindow/FriendInformation/Panel/ContentWindow/CancelButton").gameObject;

            goConfirmButton.transform.localPosition = new Vector3(goConfirmButton.transform.localPosition.x, goConfirmButton.transform.localPosition.y, 0f);
            goCancelButton.transform.localPosition = new Vector3(goCancelButton.transform.localPosition.x, goCancelButton.transform.localPosition.y, 0f);

            Destroy(m_goArrowSFX);
            m_goArrowSFX = null;
            DestroyModalCollider();
        }

        m_IsConfirm = false;
        _UIEndTweenScale();
    }

    protected void OnRobotInfoTileClick(CardInfoTileController sender)
    {
        if (onRobotInfoTileClick != null)
            onRobotInfoTileClick(sender);
    }

    protected void OnHumanInfoTileClick(CardInfoTileController sender)
    {
        if (onHumanInfoTileClick != null)
            onHumanInfoTileClick(sender);
    }

    void OnDestroy()
    {
        // Any exception from the guide lookup during teardown is discarded, so
        // MRelease.ClearAllObjectPoint still runs.
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
            }
        }
        catch
        {

        }

        MRelease.ClearAllObjectPoint(this);
    }

    #region Interface implementation

    public string GetInterfaceName()
    {
        return "UISubAddFriendController";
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

    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        // An empty list returns before anything changes. Otherwise the collider is added first and
        // every name found is moved to z -11. If the first name is missing, the method stops
        // there: the collider stays in place, and no arrow or handlers are added.
        if (lstUIComponentName.Count == 0)
        {
            return;
        }

        GameObject goComponent = null;

        CreateModalCollider(gameObject);

        for (int i = 0; i < lstUIComponentName.Count; ++i)
        {
            Transform componentTransform = gameObject.transform.Find(lstUIComponentName[i]);
            if (componentTransform != null)
            {
                goComponent = componentTransform.gameObject;
                goComponent.transform.localPosition = new Vector3(goComponent.transform.localPosition.x, goComponent.transform.localPosition.y, ModalColliderZOrder - 1);
            }

        }

        Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
        if (firstTransform == null)
        {
            return;
        }
        goComponent = firstTransform.gameObject;

        if (goComponent == null)
        {
            return;
        }

        // Create the sfx
        GameObject goTemp = Assets.Load<GameObject>("SFX/arrow_UI");
        if (goTemp)
        {
            m_goArrowSFX = Instantiate(goTemp) as GameObject;
            if (m_goArrowSFX != null)
            {
                m_goArrowSFX.transform.parent = goComponent.transform.parent.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }

        // For each named component, only the first OnClick UIButtonMessage receives the handlers,
        // because of the break.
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


    /// <summary>
    /// Adds at most one collider, since later calls do nothing while m_modalCollider is set. It
    /// measures 1366 by 768 units, has no depth and is centered at z -10 on this GameObject.
    /// </summary>
    private void CreateModalCollider(GameObject parent)
    {
        if (m_modalCollider == null)
        {
            m_modalCollider = parent.AddComponent<BoxCollider>();
            m_modalCollider.size = new Vector3(1366f, 768f, 0.0f);
            m_modalCollider.center = new Vector3(0, 0, ModalColliderZOrder);
        }
    }

    private void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            // DestroyImmediate removes the collider at once rather than at the end of the frame.
            // Clearing the field lets a later ForceClick create a new one.
            DestroyImmediate(m_modalCollider);
            m_modalCollider = null;
        }
    }



    #endregion
}
