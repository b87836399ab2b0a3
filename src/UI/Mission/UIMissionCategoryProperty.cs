/*
 * Holds the editor-assigned references for the category list. The draggable panel is looked up on
 * the category group's object when first needed and cached once found; a null result is looked up
 * again on the next access.
 */
using UnityEngine;

public class UIMissionCategoryProperty :
    MonoBehaviour
{
    public UIMissionCategoryControl m_UIControl;

    // using property
    public UICategoryGroupControl m_CategoryGroupControl;
    public UIScrollBar m_UIScrollBar;
    UIDraggablePanel m_DraggablePanel;
    ////////////////////////////////////////////////////////////////

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public UICategoryGroupControl CategoryGroupControl
    {
        get { return m_CategoryGroupControl; }
    }

    public UIDraggablePanel DraggablePanel
    {
        get
        {
            if (m_DraggablePanel == null && (m_CategoryGroupControl != null))
                m_DraggablePanel = m_CategoryGroupControl.gameObject.GetComponent<UIDraggablePanel>();
            return m_DraggablePanel;
        }
    }
}
