/*
 * Sets the look of one mission row: the name label, a state sprite chosen by mission state, and
 * the button's background sprites, which switch between a normal set and a fixed selected look.
 * Each setter skips its work when its reference is missing.
 */
using UnityEngine;

public class UIMissionCategoryEntryProperty :
    MonoBehaviour
{
    // mission details
    [SerializeField]
    UILabel m_MissionName = null;

    [SerializeField]
    UISprite m_MissionState = null;

    [SerializeField]
    UIImageButton m_ImageButton = null;

    string[] m_MissionStateSpriteNames =
        new string[]
        {
		    "M06_p08", // UNKNOW
		    "M06_p10", // IsActive
		    "M06_p09", // IsFinish
		    "M06_p09", // IsOver
        };

    string[] m_BackgroundSpriteNames =
        new string[]
        {
            "M06_p05_Normal",
            "M06_p05_hover",
            "M06_p05_Press",
            "M06_p06_Fixed",
        };
    ////////////////////////////////////////////////////////////////

    void Awake()
    {
        // If any reference is missing or a sprite array is too short, only this component is
        // destroyed; the button is still enabled below when it exists.
        if (m_MissionName == null ||
            m_MissionState == null ||
            m_MissionStateSpriteNames == null ||
            m_MissionStateSpriteNames.Length < 3 ||
            m_BackgroundSpriteNames == null ||
            m_BackgroundSpriteNames.Length < 4 ||
            m_ImageButton == null)
            Destroy(this);

        if (m_ImageButton != null)
            m_ImageButton.enabled = true;
    }

    ////////////////////////////////////////////
    public string MissionName
    {
        set
        {
            if (m_MissionName != null)
                m_MissionName.text = value;
        }
    }
	
    public int MissionState
    {
        set
        {
            if(m_MissionState != null)
            {
                // -1 hides the sprite; any other value indexes the state sprite names, so for
                // example 1 picks the second name and shows it, while an empty name hides it.
                if(value == -1)
                {
                    // make invisible
                    m_MissionState.spriteName = string.Empty;
                    m_MissionState.enabled = false;
                }
                else
                {
                    // make visible
                    string spriteName = m_MissionStateSpriteNames[value];
                    m_MissionState.spriteName = m_MissionStateSpriteNames[value];
                    if(string.IsNullOrEmpty(spriteName))
                        m_MissionState.enabled = false;
                    else
                        m_MissionState.enabled = true;
                }
            }
        }
    }
	
    public bool MissionSelected
    {
        set
        {
            if (m_ImageButton != null)
            {
                // Selected rows use the fourth background for normal, hover and pressed, so they
                // look the same under hover and press; unselected rows get the first three names
                // in that order.
                if(value)
                {
                    m_ImageButton.normalSprite = m_BackgroundSpriteNames[3];
                    m_ImageButton.hoverSprite =  m_BackgroundSpriteNames[3];
                    m_ImageButton.pressedSprite =  m_BackgroundSpriteNames[3];
                }
                else
                {
                    m_ImageButton.normalSprite = m_BackgroundSpriteNames[0];
                    m_ImageButton.hoverSprite =  m_BackgroundSpriteNames[1];
                    m_ImageButton.pressedSprite =  m_BackgroundSpriteNames[2];
                }

                // Applies the new normal sprite to the target at once and resizes it to the
                // sprite's pixel size.
                m_ImageButton.target.spriteName = m_ImageButton.normalSprite;
                m_ImageButton.target.MakePixelPerfect();
            }
        }
    }
}
