/*
 * Shows a category's state icon. Each IconID assignment adds a new loader component to the icon
 * widget, sets a callback that resizes the loaded sprite to its pixel size, then passes the ID on.
 * With no widget assigned, the assignment does nothing.
 */
using UnityEngine;

public class UIMissionCategoryState : MonoBehaviour
{
	// using property
	[SerializeField]
    GameObject m_IconWidget;
    ////////////////////////////////////////////////////////////////

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

	
    public string IconID
    {
        set
        {
            // failure
            if (m_IconWidget == null)
                return;
            
            UIIconTextureLoader IconLoader = m_IconWidget.AddComponent<UIIconTextureLoader>();
            IconLoader.OnIconLoaded = (loader) =>
                {
                    if (IconLoader.UIIconSprite != null) { IconLoader.UIIconSprite.MakePixelPerfect(); }
                };
            
            IconLoader.UIIconID = value;
        }
    }
}
