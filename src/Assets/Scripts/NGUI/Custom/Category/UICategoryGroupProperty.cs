/*
 * Holds the inspector references for a category group; Awake fills a missing control reference
 * from the same GameObject, and OnDestroy drops both references.
 */
using UnityEngine;

public class UICategoryGroupProperty : MonoBehaviour
{
    public UICategoryGroupControl m_UIControl = null;
    /// <summary>
    /// Has only a getter in code, so it comes from the inspector.
    /// </summary>
    public NGUIDynamicMenuControlExBase m_DynamicMenu = null;

    public UICategoryGroupControl UIControl
    {
        get { return m_UIControl; }
        set { m_UIControl = value; }
    }
    public NGUIDynamicMenuControlExBase DynamicMenu
    {
        get { return m_DynamicMenu; }
    }

    void Awake()
    {
        if (m_UIControl == null)
        {
            m_UIControl = gameObject.GetComponent<UICategoryGroupControl>();
        }
    }
    void OnDestroy()
    {
        m_UIControl = null;
        m_DynamicMenu = null;
    }
}
