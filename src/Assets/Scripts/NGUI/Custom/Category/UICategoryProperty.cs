/*
 * Holds the inspector references for one category. Awake fills a missing control reference from
 * the same GameObject, and OnDestroy clears every reference.
 */
using UnityEngine;

public class UICategoryProperty : MonoBehaviour
{
    public UICategoryControl m_UIControl = null;

    public GameObject m_TitleButton = null;
    public UILabel m_TitleLabel = null;
    public GameObject m_ContentWindow = null;
    /// <summary>
    /// UICategoryControl needs this window for adding and clearing entries and for forwarding item
    /// events.
    /// </summary>
    public NGUIDynamicMenuWindowControl m_DynamicMenuWindow = null;

    public UICategoryControl UIControl
    {
        get { return m_UIControl; }
        set { m_UIControl = value; }
    }
    public GameObject TitleButton
    {
        get { return m_TitleButton; }
    }
    /// <summary>
    /// Write-only; the text is dropped when no label is assigned.
    /// </summary>
    public string Title
    {
        set
        {
            if (m_TitleLabel != null)
                m_TitleLabel.text = value;
        }
    }
    public GameObject ContentWindow
    {
        get { return m_ContentWindow; }
    }
    public NGUIDynamicMenuWindowControl DynamicMenuWindow
    {
        get { return m_DynamicMenuWindow; }
    }

    void Awake()
    {
        if (m_UIControl == null)
        {
            m_UIControl = gameObject.GetComponent<UICategoryControl>();
        }
    }
    void OnDestroy()
    {
        m_UIControl = null;
        m_TitleButton = null;
        m_TitleLabel = null;
        m_ContentWindow = null;
        m_DynamicMenuWindow = null;
    }
}
