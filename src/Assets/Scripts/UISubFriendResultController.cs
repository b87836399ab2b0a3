/*
 * Shows a result pop-up for a friend action. It fills three labels with localized text and scales
 * in over 0.3 seconds. When close or confirm is pressed it scales out, and the tween's finish
 * callback raises onUIBeforeEnd, destroys the dialog and raises onUIEnd. Clicks on the two card
 * tiles are passed on to the matching public callbacks. As a new-guide listener, ForceClick adds a
 * full-screen blocking collider, moves the named buttons in front of it, adds an arrow effect and
 * attaches the guide's click handlers.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISubFriendResultController : MonoBehaviour, INewGuideListener 
{
    // Delegate & Event.
    public delegate void DelegateBeforeEndEvent(UISubFriendResultController sender);
    public delegate void DelegateEndEvent();
    public delegate void DelegateTileInfoEvent(CardInfoTileController sender);
    public DelegateBeforeEndEvent onUIBeforeEnd = null;
    public DelegateEndEvent onUIEnd = null;
    public DelegateTileInfoEvent onRobotInfoTileClick = null;
    public DelegateTileInfoEvent onHumanInfoTileClick = null;

	/// <summary>
	/// The depth of the blocking collider. ForceClick puts highlighted buttons at -15, one unit in
	/// front of it.
	/// </summary>
	private const int ModalColliderZOrder = -14;

    // view fields.
    public UILabel m_FriendNameLabel = null;
    public UILabel m_FriendLevelLabel = null;
    public CardInfoTileController m_RobotInfo = null;
    public CardInfoTileController m_HumanInfo = null;
    public UILabel m_GotFriendValueTitle;
    public UILabel m_GotFriendValueLabel;
    public UILabel m_CurrentFriendValueTitle;
    public UILabel m_CurrentFriendValueLabel;
    public UILabel m_ConfirmButtonLabel;

    public TweenScale m_UITweenScale = null;

    private BoxCollider m_modalCollider;

    /// <summary>
    /// The arrow effect created by ForceClick.
    /// </summary>
    GameObject m_goArrowSFX = null;

    /// <summary>
    /// Only the two titles and the confirm label are set here. The name, level and value labels are
    /// not changed by this class.
    /// </summary>
    private void _AssignUIContent()
    {
        m_GotFriendValueTitle.text = CDaemon<CommonData>.Instance.UIContent((int)INDEX_UITEXT.UI_TILTE_TITLE_FRIEND_ID);
        m_CurrentFriendValueTitle.text = CDaemon<CommonData>.Instance.UIContent((int)INDEX_UITEXT.UI_TILTE_TITLE_FRIEND_MAX);
        m_ConfirmButtonLabel.text = CDaemon<CommonData>.Instance.UIContent((int)INDEX_UITEXT.UI_TEXT_FRIEND_DIALOG_CONFIRM);
    }

    // Tween
    // @Custome This callback is to make the UI tween from center to full size.
    private void _UIStartTweenScale()
    {
        if (null != m_UITweenScale)
        {
            m_UITweenScale.enabled = true;
            m_UITweenScale.Reset();
            m_UITweenScale.duration = 0.3f;
            m_UITweenScale.from = new Vector3(0.0f, 0.0f, 0.0f);
            m_UITweenScale.to = new Vector3(1.0f, 1.0f, 1.0f);
            m_UITweenScale.eventReceiver = gameObject;
            // Left empty, so the end of the opening tween does not start the close path.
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
            // OnUIEndTweenScale is the hook that runs _EndUI once the shrink finishes.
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

        // Destroy waits until the end of the frame, so onUIEnd still runs while the object exists.
        _SelfDestory();

        if (null != onUIEnd)
            onUIEnd();
    }
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
        // This runs after ClearAllObjectPoint. Any exception from the guide lookup is discarded.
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

        // Registered only when a guide exists at start; OnDestroy removes it again.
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
        _UIEndTweenScale();
    }

    /// <summary>
    /// Confirm closes the dialog the same way as close, and no choice is recorded.
    /// </summary>
    protected void OnConformButtonClick()
    {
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

    #region Interface implementation

    public string GetInterfaceName()
    {
        return "UISubFriendResultController";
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
        // An empty list returns at once. Otherwise the collider is added and each name found is
        // moved to z -15. If the first name is missing, the call then ends with no arrow and no
        // handlers, and the collider stays.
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
                // The arrow shares the first component's parent, so arrowPosition, the Euler
                // arrowRotation and arrowSize all apply in that parent's local space.
                m_goArrowSFX.transform.parent = goComponent.transform.parent.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }

        // Only the first OnClick UIButtonMessage on each found component gets the handlers,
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


    private void CreateModalCollider(GameObject parent)
    {
        // Creates a single 1366 by 768 collider centered at z -14 on this GameObject. Calls made
        // while it exists do nothing.
        if (m_modalCollider == null)
        {
            m_modalCollider = parent.AddComponent<BoxCollider>();
            m_modalCollider.size = new Vector3(1366f, 768f, 0.0f);
            m_modalCollider.center = new Vector3(0, 0, ModalColliderZOrder);
        }
    }

    private void DestroyModalCollider()
    {
        // Removes the collider at once and clears the field, so CreateModalCollider can add
        // another.
        if (m_modalCollider != null)
        {
            DestroyImmediate(m_modalCollider);
            m_modalCollider = null;
        }
    }

    #endregion
}
