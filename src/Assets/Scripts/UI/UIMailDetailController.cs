/*
 * Runs a mail detail popup: Start writes the delete-button label and scales the window from 0 to 1
 * over 0.3 seconds. The close and delete buttons play the reverse tween, whose finish message
 * OnUIEndTweenScale leads to _EndUI, which raises onUIBeforeEnd, destroys the object and raises
 * onUIEnd. Each frame, Update turns a touch drag on the scrollbar into scroll movement and enables
 * the scrollbar colliders only for long text; the Set methods fill the sender, title, content and
 * icon.
 */
using UnityEngine;

public class UIMailDetailController : MonoBehaviour
{
    #region Delegation
    public delegate void DelegateBeforeEndEvent(UIMailDetailController sender); 
    public delegate void DelegateEndEvent(); 
    #endregion
    #region Event
    public DelegateBeforeEndEvent onUIBeforeEnd;
    public DelegateEndEvent       onUIEnd;
    #endregion

    #region UI Components    
    public UIGrid m_UIGrid;
    public UIDraggablePanel m_UIPanel;
    public UIScrollBar  m_UIScrollBar;
    public BoxCollider m_ScrollBarForegroundCollider;
    public BoxCollider m_ScrollBarBackgroundCollider;

    public TweenScale m_UITweenScale;
    public UILabel m_UIMailTitle;
    public UILabel m_UIMailContent;
    public UILabel m_UIDeleteMailButtonLabel;
    public GameObject   m_DownloadIcon;
    public UILabel      m_UISenderName;
    #endregion

    public int  m_iMailID;
    public int  m_iAttachmentType;
    public int  m_iAttachmentID;
    public int  m_iAttachmentAmount;
    public bool m_bIsAttachmentGot = false;
    /// <summary>
    /// Set only by the delete button and still false after a plain close, so handlers of
    /// onUIBeforeEnd can read which way the popup ended.
    /// </summary>
    public bool m_bIsUserDeleteMail = false;
    
    #region UI Method
    private void _AssignUIContent()
    {
        m_UIDeleteMailButtonLabel.text = CDaemon<CommonData>.Instance.UIContent((int)EUIContentID.MAIL_DELETE_BUTTON);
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
            // Kept empty so finishing the opening tween sends no message; only the closing tween
            // names OnUIEndTweenScale.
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
            // The tween sends this message to eventReceiver when it finishes; with no TweenScale
            // assigned nothing is sent and the popup stays open.
            m_UITweenScale.callWhenFinished     = "OnUIEndTweenScale";
        }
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
        
        // Unity's Destroy takes effect at the end of the frame, so onUIEnd below still runs on
        // this component.
        _SelfDestory();
        
        // raise event for host
        if (onUIEnd != null)
        {
            onUIEnd();
        }
    }
    #endregion


    #region implement MonoBehaviour
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    void Start()
    {
        _AssignUIContent();
        _UIStartTweenScale();
    }
    #endregion


    #region Event handler
    void OnUIEndTweenScale()
    {
        _EndUI();
    }
    private void OnCloseButtonClick()
    {
        _UIEndTweenScale();
    }
    void OnDeleteMailButtonClick()
    {
        m_bIsUserDeleteMail = true;
        _UIEndTweenScale();
    }
    void OnScrollUp()
    {
        UIPanel panel = m_UIPanel ? m_UIPanel.GetComponent<UIPanel>() : null;
        if(panel && m_UIScrollBar)
        {
            // Moves one grid row per press, measured against the panel's clip height; a 30-unit
            // cell in a 300-unit clip shifts the scroll value by 0.1.
            m_UIScrollBar.scrollValue -= (m_UIGrid.cellHeight) / panel.clipRange.w;
        }
    }
    
    void OnScrollDown()
    {
        UIPanel panel = m_UIPanel ? m_UIPanel.GetComponent<UIPanel>() : null;
        if(panel && m_UIScrollBar)
        {
            m_UIScrollBar.scrollValue += (m_UIGrid.cellHeight) / panel.clipRange.w;
        }
    }
    void Update()
    {
        // The UI camera is looked up on every frame, and its Camera is used to cast the first
        // touch into the scene.
        UICamera cam = FindObjectOfType(typeof(UICamera)) as UICamera;
        Camera cameraInstance = cam.GetComponent<Camera>();
        
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            float deltaY = touch.deltaPosition.y;
            
            Ray camray = cameraInstance.ScreenPointToRay(touch.position);                     
            // Drag scrolling applies only when the grid has more than five children.
            if (m_UIGrid.transform.childCount > 5)
            {
                RaycastHit finger;
                if (Physics.Raycast(camray, out finger) == true &&
                    finger.collider.gameObject == m_UIScrollBar.gameObject)
                {   
                    // Converts the finger's vertical movement into a scroll fraction over the
                    // hidden content height: 10 rows of 30 in a 200-unit clip leave 100 units, so
                    // a 10-unit drag adds 0.1.
                    float final0 = deltaY / (m_UIGrid.cellHeight * (float)(m_UIGrid.transform.childCount) - ((UIPanel)m_UIPanel.GetComponent<UIPanel>()).clipRange.w);
                    m_UIScrollBar.scrollValue += final0;
                }
            }
        }
        
        if(m_ScrollBarForegroundCollider != null && m_ScrollBarBackgroundCollider != null)
        {
            int printedSizeY = (int)m_UIMailContent.font.CalculatePrintedSize(m_UIMailContent.text, false, UIFont.SymbolStyle.None).y;
            // Text whose printed height is 11 or less disables both scrollbar colliders so the bar
            // cannot be dragged; taller text enables them again on each frame.
            if(printedSizeY <= 11)
            {
                m_ScrollBarForegroundCollider.enabled = false;
                m_ScrollBarBackgroundCollider.enabled = false;
            }
            else
            {
                m_ScrollBarForegroundCollider.enabled = true;
                m_ScrollBarBackgroundCollider.enabled = true;
            }
        }
    }
    #endregion
    
    public void SetDownloadIcon(string iconID)
    {
        if(m_DownloadIcon != null)
        {
            UIIconTextureLoader loader = m_DownloadIcon.AddComponent<UIIconTextureLoader>();
            loader.OnIconLoaded = (UIIconTextureLoader a) => {                     
                // Once the icon loads it is scaled to 60 by 60, with z set to 0 by the Vector2
                // conversion.
                loader.gameObject.transform.localScale = new Vector2((float)60.00, (float)60.00);
            };
            loader.UIIconID = iconID;
        }
    }
    
    public void SetSenderName(string name)
    {
        if(m_UISenderName != null)
        {
            m_UISenderName.text = name; 
        }
    }
    
    public void SetMailTitle(string title)
    {
        if(m_UIMailTitle != null)
        {
            m_UIMailTitle.text = title; 
        }
    }
    
    public void SetMailContent(string content)
    {
        if(m_UIMailContent != null)
        {
            m_UIMailContent.text = content; 
        }
    }
}
