/*
 * Shows one card as a tile. Each setter writes its value straight into the matching sprite or
 * label, and it skips that work when the view field is unassigned, so the tile can be filled in
 * any order. The head icon goes to a UISprite on m_IconItem when it has one; otherwise it goes to
 * a UIIconTextureLoader, which is found or added there. JobType and IsShowJob both lead into
 * _UpdateJob, so the job sprite always reflects the latest pair of values. A click raises
 * onTileClick with the tile itself, and OnDestroy drops that handler.
 */
using UnityEngine;

// A card tile of the battle result and friend windows: head icon, quality, element, job and level.
// Clicking the tile raises onTileClick (the callers open the card's details).
public class CardInfoTileController : MonoBehaviour
{
    public delegate void DelegateTileClickEvent(CardInfoTileController sender);
    public DelegateTileClickEvent onTileClick = null;

    public int m_iInfoID = 0;
    public int m_iActiveSkillLevel = 0;

    // view fields.
    public GameObject m_IconItem = null;
    public UISprite m_QualitySprite = null;
    public UISprite m_ElementSprite = null;
    public UILabel m_LevelLabel = null;
    public UISprite m_JobSprite = null;

    private string m_sIconID = null;
    private string m_sJobType = null;
    private int m_iLevel = 0;
    private bool m_bShowJob = true;

    public string IconID
    {
        get { return m_sIconID; }
        set
        {
            // An unchanged ID returns early. Since the field starts null, assigning null first
            // changes nothing on screen.
            if (m_sIconID == value)
                return;
            m_sIconID = value;
            if (m_IconItem == null)
                return;

            UISprite iconSprite = m_IconItem.GetComponent<UISprite>();
            if (iconSprite != null)
            {
                iconSprite.spriteName = m_sIconID;
                // A null or empty ID hides the sprite rather than showing an unnamed one.
                iconSprite.enabled = !string.IsNullOrEmpty(m_sIconID);
                return;
            }

            UIIconTextureLoader iconLoader = m_IconItem.GetComponent<UIIconTextureLoader>();
            if (iconLoader == null)
                iconLoader = m_IconItem.AddComponent<UIIconTextureLoader>();
            iconLoader.UIIconID = m_sIconID;
        }
    }

    public int Quality
    {
        set
        {
            if (m_QualitySprite == null)
                return;
            string[] qualityNames = UICardIconNameStatics.TeamArrangeQualityIDs;
            // The mapping is 1-based: value 1 picks qualityNames[0]. A value of 0, a negative
            // value or one past the array length gives null, which hides the sprite; with five
            // names, 6 hides it. MainElements uses the same mapping for the element sprite.
            string spriteName = (value >= 1 && value <= qualityNames.Length) ? qualityNames[value - 1] : null;
            m_QualitySprite.spriteName = spriteName;
            m_QualitySprite.enabled = !string.IsNullOrEmpty(spriteName);
        }
    }

    public int MainElements
    {
        set
        {
            if (m_ElementSprite == null)
                return;
            string[] elementNames = UICardIconNameStatics.TeamArrangeElementIDs;
            string spriteName = (value >= 1 && value <= elementNames.Length) ? elementNames[value - 1] : null;
            m_ElementSprite.spriteName = spriteName;
            m_ElementSprite.enabled = !string.IsNullOrEmpty(spriteName);
        }
    }

    public string JobType
    {
        set
        {
            m_sJobType = value;
            _UpdateJob();
        }
    }

    public bool IsShowJob
    {
        set
        {
            m_bShowJob = value;
            _UpdateJob();
        }
    }

    public int Level
    {
        get { return m_iLevel; }
        set
        {
            m_iLevel = value;
            if (m_LevelLabel != null)
                m_LevelLabel.text = value > 0 ? "LV" + value.ToString("00") : string.Empty;
        }
    }

    // Element and level are shown only for cards that have them (robot cards).
    public bool ShowExtendInfo
    {
        set
        {
            // This toggles the objects' active state, which is separate from the sprite's enabled
            // flag set by MainElements. Both must allow it before the element shows.
            if (m_ElementSprite != null)
                m_ElementSprite.gameObject.SetActive(value);
            if (m_LevelLabel != null)
                m_LevelLabel.gameObject.SetActive(value);
        }
    }

    private void _UpdateJob()
    {
        if (m_JobSprite == null)
            return;
        // The sprite is hidden when either IsShowJob is false or no job type is set. Otherwise its
        // name is the job type with "_s" appended.
        if (!m_bShowJob || string.IsNullOrEmpty(m_sJobType))
        {
            m_JobSprite.enabled = false;
            return;
        }
        m_JobSprite.spriteName = m_sJobType + "_s";
        m_JobSprite.enabled = true;
    }

    void OnClick()
    {
        if (onTileClick != null)
            onTileClick(this);
    }

    void OnDestroy()
    {
        onTileClick = null;
        MRelease.ClearAllObjectPoint(this);
    }
}
