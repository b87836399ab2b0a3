/*
 * Shows one required material for a mech level-up as a card, either a character or an item,
 * filling the inherited card widgets from the character table or the item table. Callers set Type
 * first, because CardID and LV branch on it. CardID must come before LV, which looks up the
 * character entry by the stored card ID; ItemID does both in that order by copying the item ID
 * into CardID and then setting LV to 1. HasMaterial should be set before the icon finishes
 * loading, since OnIconLoaded reads it to decide whether to gray the image.
 */
using UnityEngine;

public class CUIMechLevelUpMaterialCard : CUICardItem
{
    public enum MaterialType
    {
        Character = 0,
        Item
    }
    /// <summary>
    /// Label for the required count, written only through RequestNum.
    /// </summary>
    private UILabel m_lblRequestNum;
    /// <summary>
    /// Selects which table CardID, LV and ItemID read; it is Character (0) until Type is assigned.
    /// </summary>
    private MaterialType m_materialType;
    /// <summary>
    /// Whether the player owns this material; it is read when an icon finishes loading to decide
    /// whether to gray it.
    /// </summary>
    private bool m_bHasMaterial;
    /// <summary>
    /// Item-side values filled through SerialID, ItemID, Amount and NowType; a Character material
    /// leaves them at their initial values.
    /// </summary>
    private CItemData m_itemData;

    /// <summary>
    /// Resolves child widgets by fixed child names, filling the base class's fields plus the
    /// request-count label; a missing child makes Find return null, so the chained GetComponent
    /// call throws.
    /// </summary>
    private void Awake()
    {
        m_goCardSprite = gameObject.transform.Find("1CardSprite").gameObject;
        m_txeCardSprite = gameObject.transform.Find("1CardSprite").GetComponent<UITexture>();
        m_sptQuality = gameObject.transform.Find("3Quality").GetComponent<UISprite>();
        m_tfLV = gameObject.transform.Find("4LV");
        m_lblLV = gameObject.transform.Find("4LV/Text").GetComponent<UILabel>();
        m_sptType = gameObject.transform.Find("5Type").GetComponent<UISprite>();
        m_lblRequestNum = gameObject.transform.Find("7RequestNum").GetComponent<UILabel>();
        m_sptJob = gameObject.transform.Find("8Job").GetComponent<UISprite>();

        // Fresh data holders let the setters write before any card is assigned; HasMaterial starts
        // false, so icons load gray until it is set.
        m_cardData = new CCardData();
        m_itemData = new CItemData();
        m_bHasMaterial = false;
    }

    public MaterialType Type
    {
        get { return m_materialType; }
        set
        {   
            m_materialType = value;
        }
    }

    public bool HasMaterial
    {
        get { return m_bHasMaterial; }
        set { m_bHasMaterial = value; }
    }

    /// <summary>
    /// A positive ID redraws the icon, quality, element and job sprites from the table chosen by
    /// Type; zero or a negative ID hides the image and the quality and type sprites.
    /// </summary>
    public override int CardID
    {
        get { return m_cardData.m_iCardID; }
        set
        {
            m_cardData.m_iCardID = value;
            if (m_cardData.m_iCardID > 0)
            {
                m_goCardSprite.SetActive(true);
                // Each assignment of a positive ID adds another loader component to the image
                // object; its callback then sizes and possibly grays the texture.
                UIIconTextureLoader uiIcon = m_goCardSprite.AddComponent<UIIconTextureLoader>();
                uiIcon.OnIconLoaded = OnIconLoaded;
                {
                    if (m_materialType == MaterialType.Character)
                    {
                        System.Text.StringBuilder sbUIIconID = new System.Text.StringBuilder();
                        // Character icons use the table's icon name plus an _H suffix; an ID
                        // missing from the character dictionary makes the indexer throw
                        // KeyNotFoundException.
                        sbUIIconID.AppendFormat("{0}_H", CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_sIcon);
                        uiIcon.UIIconID = sbUIIconID.ToString();
                        sbUIIconID = null;
                    }
                    else if (m_materialType == MaterialType.Item)
                    {
                        // The item icon is assigned only when the item table has the ID; otherwise
                        // UIIconID is left unassigned.
                        if (CDaemon<CommonData>.Instance.ItemTable.Entries.ContainsKey(m_cardData.m_iCardID))
                        {
                            uiIcon.UIIconID = CDaemon<CommonData>.Instance.ItemTable.Entries[m_cardData.m_iCardID].Icon;
                        }
                    }
                }

                // 有品階.
                m_sptQuality.enabled = true;
                // Starts at -1 so that an unmapped item grade, or a character quality outside 1 to
                // 5, reaches the default case and hides the quality sprite.
                int iQuality = -1;
                if (m_materialType == MaterialType.Character)
                {
                    iQuality = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iQuality;
                }
                else if (m_materialType == MaterialType.Item)
                {
                    // Item grades are mapped onto the character quality scale, WHITE as 1 up to
                    // ORANGE as 5, so both material kinds share the sprite switch below; for
                    // example a BLUE item becomes 3 and gets the same frame as a quality-3
                    // character.
                    switch (CDaemon<CommonData>.Instance.ItemTable.Entries[m_cardData.m_iCardID].Quality)
                    {
                        case EItemQuality.WHITE:
                            iQuality = 1;
                            break;
                        case EItemQuality.GREEN:
                            iQuality = 2;
                            break;
                        case EItemQuality.BLUE:
                            iQuality = 3;
                            break;
                        case EItemQuality.PURPLE:
                            iQuality = 4;
                            break;
                        case EItemQuality.ORANGE:
                            iQuality = 5;
                            break;
                    }
                }
                switch (iQuality)
                {
                    case 1:
                        {
                            m_sptQuality.spriteName = "M07_p3";
                            break;
                        }
                    case 2:
                        {
                            m_sptQuality.spriteName = "M07_p4";
                            break;
                        }
                    case 3:
                        {
                            m_sptQuality.spriteName = "M07_p5";
                            break;
                        }
                    case 4:
                        {
                            m_sptQuality.spriteName = "M07_p6";
                            break;
                        }
                    case 5:
                        {
                            m_sptQuality.spriteName = "M07_p7";
                            break;
                        }
                    default:
                        {
                            m_sptQuality.enabled = false;
                            break;
                        }
                }

                // 有屬性.
                if (m_materialType == MaterialType.Character)
                {
                    // Only characters of type 1 show an element sprite, chosen by main element 1
                    // to 3; other character types and all items hide it.
                    if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType == 1)
                    {
                        m_sptType.enabled = true;
                        int iMainElement = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iMainElement;
                        switch (iMainElement)
                        {
                            case 1:
                                {
                                    m_sptType.spriteName = "M04_p22";
                                    break;
                                }
                            case 2:
                                {
                                    m_sptType.spriteName = "M04_p21";
                                    break;
                                }
                            case 3:
                                {
                                    m_sptType.spriteName = "M04_p20";
                                    break;
                                }
                        }
                    }
                    else
                    {
                        m_sptType.enabled = false;
                    }
                }
                else if (m_materialType == MaterialType.Item)
                {
                    m_sptType.enabled = false;
                }

                // 有兵種.
                if (m_materialType == MaterialType.Character)
                {
                    m_sptJob.enabled = true;
                    // The job sprite name is the character's job string plus _s; items hide the
                    // job sprite.
                    string sJob = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_sJobTypeString;
                    m_sptJob.spriteName = sJob + "_s";
                }
                else if (m_materialType == MaterialType.Item)
                {
                    m_sptJob.enabled = false;
                }
            }
            else
            {
                m_goCardSprite.SetActive(false);
                m_sptQuality.enabled = false;
                m_sptType.enabled = false;
            }
        }
    }

    /// <summary>
    /// For a type-1 character with a positive level, shows the level node with text entry 5007
    /// formatted with the level, or entry 5021 once the level reaches the table's max level. For
    /// example, with max level 30, LV 12 formats 12 and LV 30 shows entry 5021. Every other case
    /// hides the level node.
    /// </summary>
    public override int LV
    {
        get { return m_cardData.m_iLV; }
        set
        {
            m_cardData.m_iLV = value;

            if (m_materialType == MaterialType.Character)
            {
                if (m_cardData.m_iLV > 0)
                {
                    if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType == 1)
                    {
                        m_tfLV.gameObject.SetActive(true);
                        if (m_cardData.m_iLV < CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iMaxLevel)
                        {
                            System.Text.StringBuilder sbNumer = new System.Text.StringBuilder();
                            sbNumer.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5007), m_cardData.m_iLV);
                            m_lblLV.text = sbNumer.ToString();
                        }
                        else
                        {
                            m_lblLV.text = CDaemon<CommonData>.Instance.UIContent(5021);
                        }
                    }
                    else
                    {
                        m_tfLV.gameObject.SetActive(false);
                    }
                }
                else
                {
                    m_tfLV.gameObject.SetActive(false);
                }
            }
            else if (m_materialType == MaterialType.Item)
            {
                m_tfLV.gameObject.SetActive(false);
            }

        }
    }

    /// <summary>
    /// SerialID, Amount and NowType only store values in the item data for callers to read back;
    /// they change no widget.
    /// </summary>
    public ulong SerialID
    {
        get
        {
            return m_itemData.m_ulSerialID;
        }
        set
        {
            m_itemData.m_ulSerialID = value;
        }
    }

    public int ItemID
    {
        get
        {
            return m_itemData.m_iItemID;
        }
        // Copies the item ID into CardID, which draws through the Item branch only if Type is
        // already Item. It then sets LV to 1, which hides the level node for items.
        set
        {
            m_itemData.m_iItemID = value;
            CardID = m_itemData.m_iItemID;
            LV = 1;
        }
    }

    public int Amount
    {
        get
        {
            return m_itemData.m_iAmount;
        }
        set
        {
            m_itemData.m_iAmount = value;
        }
    }

    public int NowType
    {
        get
        {
            return m_itemData.m_iNowType;
        }
        set
        {
            m_itemData.m_iNowType = value;
        }
    }

    /// <summary>
    /// Write-only; it sets the required-count label to the given text exactly, with no formatting.
    /// </summary>
    public string RequestNum
    {
        set { m_lblRequestNum.text = value; }
    }

    /// <summary>
    /// Icon-loader callback that sizes the texture to 95 by 95 and grays it when HasMaterial was
    /// false at load time; setting HasMaterial later does not recolor an icon that has already
    /// loaded.
    /// </summary>
    public void OnIconLoaded(UIIconTextureLoader sender)
    {
        sender.transform.localScale = new Vector3(95, 95, 1);
        if (!m_bHasMaterial)
        {
            m_txeCardSprite.color = Color.gray;
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
