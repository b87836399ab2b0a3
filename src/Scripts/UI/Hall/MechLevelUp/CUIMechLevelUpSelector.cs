/*
 * Wraps the selected-card slot of the level-up screen, a CUISelectorCardItem child, together with
 * a tip label, a level-up button and a caption. Start and Clear put the slot into its empty state.
 * SetCard fills the slot and picks the tip from the slot's max-level and material checks, and
 * clicks on the slot are forwarded to fpCardItemClickHandler. The read-only properties pass
 * through the values the slot stores.
 */
using UnityEngine;

public class CUIMechLevelUpSelector : MonoBehaviour
{
    public delegate void CardItemClickHandler(GameObject sender);
    /// <summary>
    /// Optional listener for slot clicks; while it is null, clicks are dropped.
    /// </summary>
    public CardItemClickHandler fpCardItemClickHandler = null;

    private CUISelectorCardItem m_selectCardItem;
    private UILabel m_lblTip;
    private UILabel m_lblLabel;
    private UIImageButton m_btnLevelUp;

    private void Awake()
    {
        m_selectCardItem = gameObject.transform.Find("2CardItem").GetComponent<CUISelectorCardItem>();
        m_selectCardItem.fpCardItemClickHandler = new CUISelectorCardItem.CardItemClickHandler(OnSelectCardItemClick);
        m_lblTip = gameObject.transform.Find("3TipText").GetComponent<UILabel>();
        m_btnLevelUp = gameObject.transform.Find("4LevelUp").GetComponent<UIImageButton>();
        m_lblLabel = gameObject.transform.Find("5Label").GetComponent<UILabel>();
    }

    /// <summary>
    /// Turns on the slot's click-to-flash hint, empties the slot with -1 values and disables the
    /// button until a card is chosen; unlike Clear, it also sets the caption to entry 5036.
    /// </summary>
    private void Start()
    {
        m_selectCardItem.EdgeFlash = true;
        m_selectCardItem.UUID = string.Empty;
        m_selectCardItem.CardID = -1;
        m_selectCardItem.LV = -1;
        m_selectCardItem.SkillLV = -1;
        m_selectCardItem.Exp = -1;
        m_lblTip.text = string.Empty;
        m_btnLevelUp.isEnabled = false;
        m_lblLabel.text = CDaemon<CommonData>.Instance.UIContent(5036);
    }

    public void Clear()
    {
        m_selectCardItem.UUID = string.Empty;
        m_selectCardItem.CardID = -1;
        m_selectCardItem.LV = -1;
        m_selectCardItem.SkillLV = -1;
        m_selectCardItem.Exp = -1;
        m_lblTip.text = string.Empty;
        m_btnLevelUp.isEnabled = false;    
    }

    /// <summary>
    /// UUID is set before CardID because the slot's material search skips the owned card with that
    /// UUID, so the chosen card cannot count as its own material. CardID is set before LV because
    /// the LV setter reads that card's entry and sets IsMaxLevel.
    /// </summary>
    public void SetCard(string uuid, int cardID, int lv, int skillLV, int exp)
    {
        m_selectCardItem.UUID = uuid;
        m_selectCardItem.CardID = cardID;
        m_selectCardItem.LV = lv;
        m_selectCardItem.SkillLV = skillLV;
        m_selectCardItem.Exp = exp;
        // The tip is entry 5004 below max level; at max level it is 5003 when materials are
        // missing and 5005 when all are present. The button is enabled in all three cases.
        if (!m_selectCardItem.IsMaxLevel)
        {
            m_lblTip.text = CDaemon<CommonData>.Instance.UIContent(5004);
        }
        else
        {
            if (!m_selectCardItem.hasMaterial)
            {
                m_lblTip.text = CDaemon<CommonData>.Instance.UIContent(5003);
            }
            else
            {
                m_lblTip.text = CDaemon<CommonData>.Instance.UIContent(5005);
            }
        }
        m_btnLevelUp.isEnabled = true;
    }

    public string UUID
    {
        get { return m_selectCardItem.UUID; }
    }

    public int CardID
    {
        get { return m_selectCardItem.CardID ; }
    }

    public int LV
    {
        get { return m_selectCardItem.LV; }
    }

    public int SkillLV
    {
        get { return m_selectCardItem.SkillLV; }
    }

    public int Exp
    {
        get { return m_selectCardItem.Exp ; }
    }

    private void OnSelectCardItemClick(GameObject sender)
    {
        if (fpCardItemClickHandler != null)
        {
            fpCardItemClickHandler(sender);
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
