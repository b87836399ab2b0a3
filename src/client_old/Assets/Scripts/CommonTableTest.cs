/*
 * Shows one character card for a card ID by filling linked sprites, labels and icon loaders from
 * the loaded character tables. Start brings up the game app and then the asset system, and table
 * loading begins only once both asset callbacks have finished. SetCard does all the lookups and
 * widget writes. OnSubmit and OnResetCard turn text into an ID and hand it to SetCard.
 */
using UnityEngine;

public class UICard : MonoBehaviour
{
    public UISprite m_CardBackground;

    public GameObject m_JobIcon;

    public UILabel m_CharacterName;

    public UISprite m_Rank;

    public UILabel m_LeadValue;

    public GameObject m_Model;

    public GameObject m_Land;

    public GameObject m_Sea;

    public GameObject m_Air;

    public UILabel m_InitiativeValue;

    public UILabel m_ATK;

    public UILabel m_HP;

    public GameObject m_MainElement;


    public UILabel m_LandWord;

    public UILabel m_SeaWord;

    public UILabel m_AirWord;

    public UILabel m_CardIDInput;

    public int CardID = 10011;

    private int RankSize = 28;

	// Use this for initialization
	void Start () {

        CDaemon<GameApp>.Instance.Initialize(null);

        Assets.Initialize(new Assets.Listener
        {
            onFinish = () =>
            {
                // The calls are nested so that Update runs only after Initialize finishes, and
                // tables load only after Update finishes.
                Assets.Update(new Assets.Listener
                {
                    onFinish = () =>
                    {
                        CommonData.Instance.LoadTableAsync();
                        CommonData.Instance.LoadBsc();
                    }
                });
            }
        });
	}

    void SetCard(int CardID)
    {
        // Only the character table is checked here; an ID missing from it just logs a message and
        // leaves every widget unchanged.
        if (CommonData.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(CardID))
        {
            // The background sprite name is built from quality, so quality 3 gives "card_03".
            m_CardBackground.spriteName = "card_0"
                + CommonData.Instance.m_pCharacterDataTable.m_mapEntry[CardID].m_iQuality.ToString();

            // Each SetCard call adds a further loader component to the icon object.
            UIIconTextureLoader jobIcon = m_JobIcon.AddComponent<UIIconTextureLoader>();
            jobIcon.UIIconID = CommonData.Instance.m_pCharacterDataTable.m_mapEntry[CardID].m_sJobTypeString;

            m_CharacterName.text = CommonData.Instance.m_pCharacterDataNameTable.m_mapEntry[CardID].m_sCharacterName;

            int rank = CommonData.Instance.m_pCharacterDataTable.m_mapEntry[CardID].m_iRank;

            // The rank bar width scales with rank, so rank 3 gives 28 * 3 - 1 = 83, while y and z
            // are kept.
            m_Rank.transform.localScale = new Vector3(RankSize * rank - 1, m_Rank.transform.localScale.y, m_Rank.transform.localScale.z);

            m_LeadValue.text = CommonData.Instance.m_pCharacterDataTable.m_mapEntry[CardID].m_iLeadValue.ToString();
            
            UIIconTextureLoader model = m_Model.AddComponent<UIIconTextureLoader>();
            model.UIIconID = CommonData.Instance.m_pCharacterDataTable.m_mapEntry[CardID].CardPic;

            m_Land.SetActive(CommonData.Instance.m_pCharacterDataTable.m_mapEntry[CardID].m_bLand ? true : false);
            m_Sea.SetActive(CommonData.Instance.m_pCharacterDataTable.m_mapEntry[CardID].m_bSea ? true : false);
            m_Air.SetActive(CommonData.Instance.m_pCharacterDataTable.m_mapEntry[CardID].m_bAir ? true : false);

            int AttrID = CommonData.Instance.m_pCharacterDataTable.m_mapEntry[CardID].GetAttrID(1);
            // If no attribute row exists, the initiative, attack and HP labels keep their earlier
            // text.
            if (CommonData.Instance.m_pCharacterAttributeTable.m_mapEntry.ContainsKey(AttrID))
            {
                string iniValue = CommonData.Instance.m_pCharacterAttributeTable.m_mapEntry[AttrID].m_iInitiative.ToString();

                // UI text 6112 serves as a template in which "%Value" is replaced by the
                // initiative number.
                m_InitiativeValue.text = CommonData.Instance.UIContent(6112).Replace("%Value", iniValue);

                m_ATK.text = CommonData.Instance
                .m_pCharacterAttributeTable.m_mapEntry[AttrID].m_iAttack.ToString();

                m_HP.text = CommonData.Instance
                .m_pCharacterAttributeTable.m_mapEntry[AttrID].m_iHP.ToString();
            }

            UIIconTextureLoader mainElement = m_MainElement.AddComponent<UIIconTextureLoader>();
            // The element icon ID is "card_p" plus the element number, so element 2 gives
            // "card_p2".
            mainElement.UIIconID = "card_p" +
                CommonData.Instance.m_pCharacterDataTable.m_mapEntry[CardID].m_iMainElement.ToString();
        }
        else
        {
            Debug.Log("ID not found");
        }
    }

    void OnSubmit(string inputString)
    {
        // Convert.ToInt32 throws on text that is not a whole number.
        SetCard(System.Convert.ToInt32(inputString));
    }

    void OnResetCard()
    {
        SetCard(System.Convert.ToInt32(m_CardIDInput.text));
    }
}
