/*
 * Holds one menu window's references to its window control, dynamic menu and vertical scroll bar,
 * exposing them as properties. The control falls back to a component on the same object when
 * unassigned, and all three references are cleared on destroy.
 */
using UnityEngine;

public class NGUIDynamicMenuWindowProperty : MonoBehaviour
{
    public NGUIDynamicMenuWindowControl m_UIControl = null;
    public NGUIDynamicMenuControlExBase m_DynamicMenu = null;

    public UIScrollBar m_VerticalScrollBar = null;

    public NGUIDynamicMenuWindowControl UIControl
    {
        get { return m_UIControl; }
        set { m_UIControl = value; }
    }
    public NGUIDynamicMenuControlExBase DynamicMenu
    {
        get { return m_DynamicMenu; }
    }
    public UIScrollBar VerticalScrollBar
    {
        get { return m_VerticalScrollBar; }
    }

    void Awake()
    {
        // Looks up the component only when none was assigned, so an assigned control is kept; the
        // field stays null if the object has no such component.
        if (m_UIControl == null)
        {
            m_UIControl = gameObject.GetComponent<NGUIDynamicMenuWindowControl>();
        }
    }
    void OnDestroy()
    {
        m_UIControl = null;
        m_DynamicMenu = null;
        m_VerticalScrollBar = null;
    }
}
