/*
 * Runs a two-button confirmation popup: Start writes the OK and Cancel labels and scales the
 * window in over 0.3 seconds. OK, Cancel and close all play the reverse tween, whose finish
 * message OnUIEndTweenScale calls _EndUI to raise onUIBeforeEnd, destroy the object and raise
 * onUIEnd. IsOK is true only when OK started the closing, so a host can read it in onUIBeforeEnd.
 */
using UnityEngine;

public class UIPurchaseMessageDialogControl : MonoBehaviour
{
    #region Delegation
    public delegate void DelegateBeforeEndEvent(UIPurchaseMessageDialogControl sender); 
    public delegate void DelegateEndEvent(); 
    #endregion
    #region Event
    public DelegateBeforeEndEvent onUIBeforeEnd;
    public DelegateEndEvent       onUIEnd;
    #endregion

    #region UI Components 
    public TweenScale m_UITweenScale;
    public UILabel m_UIMainMessage;
    public UILabel m_UISecondMessage;
    public UILabel m_UIOKButtonLabel;
    public UILabel m_UICancelButtonLabel;
    #endregion
    #region UI Property
    /// <summary>
    /// Never reset once true; Cancel and close leave it false.
    /// </summary>
    private bool m_IsOK = false;
    public bool IsOK { get { return m_IsOK; } }
    #endregion
    
    #region UI Method
    private void _AssignUIContent()
    {
        m_UIOKButtonLabel.text      = CDaemon<CommonData>.Instance.UIContent((int)EUIContentID.IAP_MB_BTN_OK);
        m_UICancelButtonLabel.text  = CDaemon<CommonData>.Instance.UIContent((int)EUIContentID.IAP_MB_BTN_CANCEL);
    }

    private void Start()
    {
        _AssignUIContent();
        _UIStartTweenScale();
    }
    
    void Update()
    {
    }

    // TweenScale
    void _UIStartTweenScale()
    {
        if(m_UITweenScale != null)
        {
            m_UITweenScale.enabled              = true;
            m_UITweenScale.Reset();
            m_UITweenScale.duration             = 0.3f;
            m_UITweenScale.from                 = new Vector3(0f, 0f, 0f);
            m_UITweenScale.to                   = new Vector3(1f, 1f, 1f);
            m_UITweenScale.eventReceiver        = this.gameObject;
            // Empty so the opening tween sends no finish message and only the closing tween ends
            // the popup.
            m_UITweenScale.callWhenFinished     = System.String.Empty;
        }
    }
    void _UIEndTweenScale()
    {
        if(m_UITweenScale != null)
        {
            m_UITweenScale.enabled              = true;
            m_UITweenScale.Reset();
            m_UITweenScale.duration             = 0.3f;
            m_UITweenScale.from                 = new Vector3(1f, 1f, 1f);
            m_UITweenScale.to                   = new Vector3(0f, 0f, 0f);
            m_UITweenScale.eventReceiver        = this.gameObject;
            // Sent to this object when the tween ends; without an assigned TweenScale the buttons
            // do nothing visible and _EndUI never runs.
            m_UITweenScale.callWhenFinished     = "OnUIEndTweenScale";
        }
    }
    void OnUIEndTweenScale()
    {
        _EndUI();
    }

    void _SelfDestory()
    {
        Destroy(this.gameObject);
    }

    void _EndUI()
    {
        // raise event for host
        if (onUIBeforeEnd != null)
        {
            onUIBeforeEnd(this);
        }
        
        // Destroy is deferred to the end of the frame, so onUIEnd is still raised afterwards.
        _SelfDestory();
        
        // raise event for host
        if (onUIEnd != null)
        {
            onUIEnd();
        }
    }
    #endregion


    #region Event handler 
    private void OnCloseButtonClick()
    {
        _UIEndTweenScale();
    }
    
    void OnOKButtonClick()
    {
        // Set before the tween starts, so the value is already true when onUIBeforeEnd fires.
        m_IsOK = true;
        _UIEndTweenScale();
    }
    
    void OnCancelButtonClick()
    {
        _UIEndTweenScale();
    }
    #endregion

    #region implement MonoBehaviour
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion
}
