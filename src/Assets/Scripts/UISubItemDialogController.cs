/*
 * Hosts an item-detail pop-up. It builds or reuses a CUIBackpackDetailItem under
 * m_goDetailItemParent, hides that item's button and scales in over 0.3 seconds. When closed, it
 * scales out, and the finish callback raises onUIBeforeEnd, destroys the dialog and raises
 * onUIEnd.
 */
using UnityEngine;

public class UISubItemDialogController : MonoBehaviour
{
    // Delegate & Event.
    public delegate void DelegateBeforeEndEvent(UISubItemDialogController sender);
    public delegate void DelegateEndEvent();

    public DelegateBeforeEndEvent onUIBeforeEnd = null;
    public DelegateEndEvent onUIEnd = null;

    // view fields.
    public GameObject m_goDetailItemParent = null;
    /// <summary>
    /// Can be filled by calling Init before Start; Start only builds the item while this is still
    /// null.
    /// </summary>
    public CUIBackpackDetailItem m_uiDetailItem = null;

    public TweenScale m_UITweenScale = null;

    // Tween
    // @Custome This callback is to make the UI tween from center to full size.
    private void _UIStartTweenScale()
    {
        if (null != m_UITweenScale)
        {
            m_UITweenScale.enabled = true;
            m_UITweenScale.duration = 0.3f;
            m_UITweenScale.from = new Vector3(0.0f, 0.0f, 0.0f);
            m_UITweenScale.to = new Vector3(1.0f, 1.0f, 1.0f);
            m_UITweenScale.Reset();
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
            m_UITweenScale.duration = 0.3f;
            m_UITweenScale.from = new Vector3(1.0f, 1.0f, 1.0f);
            m_UITweenScale.to = new Vector3(0.0f, 0.0f, 0.0f);
            m_UITweenScale.Reset();
            m_UITweenScale.eventReceiver = gameObject;
            // Naming OnUIEndTweenScale here links the end of the shrink to _EndUI.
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

        _SelfDestory();

        if (null != onUIEnd)
            onUIEnd();
    }

    /// <summary>
    /// If the prefab cannot be loaded, this returns without a detail item. The new child sits 40
    /// units up and 0.01 back in its parent. m_uiDetailItem stays null if the child has no
    /// CUIBackpackDetailItem.
    /// </summary>
    public void Init()
    {
        GameObject goDetailItemPrefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIItem/UIDetailItem");
        if (goDetailItemPrefab == null)
            return;

        GameObject item = NGUITools.AddChild(m_goDetailItemParent, goDetailItemPrefab);
        if (item)
        {
            item.transform.localPosition = new Vector3(0, 40, 0.01f);
            m_uiDetailItem = item.GetComponent<CUIBackpackDetailItem>();
        }
    }

    // Initialization.
    void Start()
    {
        if (m_uiDetailItem == null)
        {
            Init();
        }
        // If the item is still null after Init, no button is hidden, but the dialog still opens.
        if (m_uiDetailItem != null)
        {
            m_uiDetailItem.HideButton();
        }

        // Add a tween message.
        _UIStartTweenScale();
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

    void Update()
    {
    }
}
