/*
 * Shows a large character card for a card id and level, filling its sprites and labels from the
 * shared character, name and attribute tables. A click is reported through clickEventHandler with
 * a new CCardData built from the stored values. Awake caches every child widget by path and adds
 * an icon loader to the model slot; SetCard fills those widgets, so it must run after Awake. Start
 * sets only the fixed land, sea and air captions.
 */
using System.Text;
using UnityEngine;

public class CUIMechLevelUpBigCard : MonoBehaviour
{
    /// <summary>
    /// The handler receives a new CCardData holding only the card id, level, skill level and
    /// experience from the last SetCard call.
    /// </summary>
    public delegate void ClickEventHandler(CCardData cardData);
    public ClickEventHandler clickEventHandler;

    UISprite m_sptQuality;
    UILabel m_lblName;
    UILabel m_lblLeadValue;
    UISprite m_sptJobType;
    /// <summary>
    /// Eight star sprites; SetCard shows the first Rank of them.
    /// </summary>
    UISprite[] m_sptRank;
    GameObject m_goLand;
    UILabel m_lblLand;
    GameObject m_goSea;
    UILabel m_lblSea;
    GameObject m_goAir;
    UILabel m_lblAir;
    UIIconTextureLoader m_itlModelLoader;
    UILabel m_lblATK;
    UILabel m_lblInitiative;
    UILabel m_lblHP;
    UISprite m_sptMainElement;

    /// <summary>
    /// These values are stored only so OnClick can rebuild the card data.
    /// </summary>
    int m_cardID;
    int m_cardLV;
    int m_cardSkillLV;
    int m_cardExp;

    #region Initialize
    void Awake()
    {
        m_sptQuality = gameObject.transform.Find("0Quality").GetComponent<UISprite>();
        m_lblName = gameObject.transform.Find("1Name").GetComponent<UILabel>();
        m_lblLeadValue = gameObject.transform.Find("2LeadValue").GetComponent<UILabel>();
        m_sptJobType = gameObject.transform.Find("3JobType").GetComponent<UISprite>();

        m_sptRank = new UISprite[8];
        m_sptRank[0] = gameObject.transform.Find("4Rank/Star1").GetComponent<UISprite>();
        m_sptRank[1] = gameObject.transform.Find("4Rank/Star2").GetComponent<UISprite>();
        m_sptRank[2] = gameObject.transform.Find("4Rank/Star3").GetComponent<UISprite>();
        m_sptRank[3] = gameObject.transform.Find("4Rank/Star4").GetComponent<UISprite>();
        m_sptRank[4] = gameObject.transform.Find("4Rank/Star5").GetComponent<UISprite>();
        m_sptRank[5] = gameObject.transform.Find("4Rank/Star6").GetComponent<UISprite>();
        m_sptRank[6] = gameObject.transform.Find("4Rank/Star7").GetComponent<UISprite>();
        m_sptRank[7] = gameObject.transform.Find("4Rank/Star8").GetComponent<UISprite>();

        m_goLand = gameObject.transform.Find("5LSA/0Land").gameObject;
        m_lblLand = gameObject.transform.Find("5LSA/0Land/Text").GetComponent<UILabel>();
        m_goSea = gameObject.transform.Find("5LSA/1Sea").gameObject;
        m_lblSea = gameObject.transform.Find("5LSA/1Sea/Text").GetComponent<UILabel>();
        m_goAir = gameObject.transform.Find("5LSA/2Air").gameObject;
        m_lblAir = gameObject.transform.Find("5LSA/2Air/Text").GetComponent<UILabel>();

        // The loader is added at runtime, and its callback rescales each loaded icon.
        m_itlModelLoader = gameObject.transform.Find("6Model").gameObject.AddComponent<UIIconTextureLoader>();
        m_itlModelLoader.OnIconLoaded = OnIconLoaded;

        m_lblATK = gameObject.transform.Find("7ATK").GetComponent<UILabel>();
        m_lblInitiative = gameObject.transform.Find("8InitiativeValue").GetComponent<UILabel>();
        m_lblHP = gameObject.transform.Find("9HP").GetComponent<UILabel>();
        m_sptMainElement = gameObject.transform.Find("10MainElement").GetComponent<UISprite>();
    }

    void Start()
    {
        // The caption texts come from the UI content table by id and do not depend on the card.
        m_lblLand.text = CDaemon<CommonData>.Instance.UIContent(5010);
        m_lblSea.text = CDaemon<CommonData>.Instance.UIContent(5011);
        m_lblAir.text = CDaemon<CommonData>.Instance.UIContent(5012);
    }
    #endregion

    /// <summary>
    /// 設定卡片資料
    /// </summary>
    /// <param name="cardID">卡片ID</param>
    /// <param name="lv">卡片等級</param>
    /// <param name="skillLV">技能等級</param>
    /// <param name="exp">卡片經驗值</param>
    public void SetCard(int cardID, int lv, int skillLV, int exp)
    {
        // Every table lookup below is keyed by cardID, so the id must exist in the character, name
        // and attribute tables. lv selects the attribute row through GetAttrID.
        m_cardID = cardID;
        m_cardLV = lv;
        m_cardSkillLV = skillLV;
        m_cardExp = exp;

        StringBuilder sb = null;

        // Quality 1 to 5 maps to card_01 to card_05; any other value leaves the previous frame
        // sprite in place.
        switch (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].m_iQuality)
        {
            case 1:
                m_sptQuality.spriteName = "card_01";
                break;
            case 2:
                m_sptQuality.spriteName = "card_02";
                break;
            case 3:
                m_sptQuality.spriteName = "card_03";
                break;
            case 4:
                m_sptQuality.spriteName = "card_04";
                break;
            case 5:
                m_sptQuality.spriteName = "card_05";
                break;
        }
        m_lblName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[cardID].m_sCharacterName;
        sb = new StringBuilder();
        // UIContent(5009) serves as a composite format string, with the lead value as its only
        // argument.
        sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5009), CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].m_iLeadValue);
        m_lblLeadValue.text = sb.ToString();
        sb = null;
        m_sptJobType.spriteName = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].m_sJobTypeString;

        // All stars are hidden first, so a card with a lower rank than the last one shown keeps no
        // extra stars. Rank must be 0 to 8; for example, Rank 3 lights Star1 to Star3.
        for (int i = 0; i < 8; i++)
        {
            m_sptRank[i].enabled = false;
        }
        int Rank = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].m_iRank;
        for (int i = 0; i < Rank; i++)
        {
            m_sptRank[i].enabled = true;
        }

        // Each terrain badge follows its table flag both ways, so a reused card updates all three
        // badges.
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].m_bLand == true)
        {
            m_goLand.SetActive(true);
        }
        else
        {
            m_goLand.SetActive(false);
        }
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].m_bSea == true)
        {
            m_goSea.SetActive(true);
        }
        else
        {
            m_goSea.SetActive(false);
        }
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].m_bAir == true)
        {
            m_goAir.SetActive(true);
        }
        else
        {
            m_goAir.SetActive(false);
        }

        m_itlModelLoader.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].CardPic;

        // Attack, initiative and HP come from the attribute row for this level, not from the
        // character row.
        int attrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].GetAttrID(lv);

        sb = new StringBuilder();
        sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5013), CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[attrID].m_iAttack);
        m_lblATK.text = sb.ToString();
        sb = null;
        sb = new StringBuilder();
        sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5014), CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[attrID].m_iInitiative);
        m_lblInitiative.text = sb.ToString();
        sb = null;
        sb = new StringBuilder();
        sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5015), CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[attrID].m_iHP);
        m_lblHP.text = sb.ToString();
        sb = null;

        // The element icon is enabled first, because the default branch below may have hidden it
        // on an earlier call.
        m_sptMainElement.enabled = true;
        switch (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].m_iMainElement)
        {
            case 1:
                m_sptMainElement.spriteName = "card_p2";
                break;
            case 2:
                m_sptMainElement.spriteName = "card_p3";
                break;
            case 3:
                m_sptMainElement.spriteName = "card_p1";
                break;
            // For any other element, character type 2 shows card_p7 and every other type hides the
            // icon.
            default:
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].m_iCharacterType == 2)
                {
                    m_sptMainElement.spriteName = "card_p7";
                }
                else
                {
                    m_sptMainElement.enabled = false;
                }
                break;
        }
    }

    /// <summary>
    /// With no handler attached, the click does nothing.
    /// </summary>
    void OnClick()
    {
        if (clickEventHandler != null)
        {
            CCardData cardData = new CCardData();
            cardData.m_iCardID = m_cardID;
            cardData.m_iLV = m_cardLV;
            cardData.m_iSkillLV = m_cardSkillLV;
            cardData.m_iExp = m_cardExp;
            clickEventHandler(cardData);
        }
    }

    #region Release
    /// <summary>
    /// Release resources.
    /// </summary>
    void OnDestroy()
    {
        m_sptQuality = null;
        m_lblName = null;
        m_lblLeadValue = null;
        m_sptJobType = null;
        m_sptRank = null;
        m_goLand = null;
        m_lblLand = null;
        m_goSea = null;
        m_lblSea = null;
        m_goAir = null;
        m_lblAir = null;
        m_itlModelLoader = null;
        m_lblATK = null;
        m_lblInitiative = null;
        m_lblHP = null;
        m_sptMainElement = null;

        MRelease.ClearAllObjectPoint(this);
    }
    #endregion

    #region Event Methods
    // 卡片圖示讀取完成後的呼叫方法
    void OnIconLoaded(UIIconTextureLoader sender)
    {
        // Each loaded icon is forced to 512 by 512, whatever the texture's own size.
        sender.transform.localScale = new Vector3(512.0f, 512.0f, 1.0f);
    }
    #endregion
}
