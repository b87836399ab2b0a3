/*
 * Drives the selected-card slot. Setting CardID draws the character's icon, quality, job and
 * element sprites, then checks the main player's card album, pair groups and item bag to see
 * whether every evolution material in the composite table is available. Setting LV shows the level
 * and decides IsMaxLevel. UUID must be set before CardID, and CardID before LV, because the
 * material search excludes the card with the stored UUID and LV reads the entry for the stored
 * card ID. With EdgeFlash on, a click on an empty slot starts a tip label that toggles every half
 * second until the next click; clicks also run the guide hooks and fpCardItemClickHandler.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUISelectorCardItem : MonoBehaviour
{
    public delegate void CardItemClickHandler(GameObject sender);
    /// <summary>
    /// Runs first in OnClick while GetNewGuide returns non-null; returning true swallows the click.
    /// </summary>
    public TriggerClickHandler triggerClickHandler = null;
    /// <summary>
    /// Runs after the click listener, only while GetNewGuide returns non-null.
    /// </summary>
    public HookClickHandler hookClickHandler = null;
    public CardItemClickHandler fpCardItemClickHandler = null;

    private Transform m_tfLV;
    private UISprite m_sptBackground;
    private GameObject m_goCardSprite;
    private UISprite m_sptOutEdge;
    private UILabel m_lblLV;
    private UISprite m_sptQuality;
    private UISprite m_sptType;
    private UILabel m_lblTipText;
    private UISprite m_sptJob;

    private CCardData m_cardData;
    /// <summary>
    /// Set by LV: true when a type-1 character is at or above its max level, or when the card is
    /// not type 1.
    /// </summary>
    private bool m_bMaxLevel;
    /// <summary>
    /// Set by CardID: true only when each composite material found a distinct owned card or item.
    /// </summary>
    private bool m_bHasMaterial;

    /// <summary>
    /// Enables the click-to-flash tip behaviour in OnClick.
    /// </summary>
    private bool m_bEdgeFlash;
    /// <summary>
    /// True while Update is toggling the tip label; it is cleared by any CardID assignment or by a
    /// second click.
    /// </summary>
    private bool m_bUpdateEdgeFlash;
    /// <summary>
    /// Seconds until the next toggle; it is reset to 0.5 after each toggle and when flashing
    /// starts.
    /// </summary>
    private float m_fFlashTimer;

    private void Awake()
    {
        m_sptBackground = gameObject.transform.Find("0Background").GetComponent<UISprite>();
        m_goCardSprite = gameObject.transform.Find("1CardSprite").gameObject;
        m_sptOutEdge = gameObject.transform.Find("2OutEdge").GetComponent<UISprite>();
        m_sptQuality = gameObject.transform.Find("3Quality").GetComponent<UISprite>();
        m_tfLV = gameObject.transform.Find("4LV");
        m_lblLV = gameObject.transform.Find("4LV/Text").GetComponent<UILabel>();
        m_sptType = gameObject.transform.Find("5Type").GetComponent<UISprite>();
        m_lblTipText = gameObject.transform.Find("6TipText").GetComponent<UILabel>();
        m_sptJob = gameObject.transform.Find("7Job").GetComponent<UISprite>();

        m_cardData = new CCardData();
        m_bMaxLevel = false;
        m_bHasMaterial = false;

        m_bEdgeFlash = false;
        m_bUpdateEdgeFlash = false;
        m_fFlashTimer = 0.5f;
    }

    public string UUID
    {
        get { return m_cardData.m_sUUID; }
        set { m_cardData.m_sUUID = value; }
    }

    public int CardID
    {
        get { return m_cardData.m_iCardID; }
        set
        {
            m_cardData.m_iCardID = value;
            // Any card ID assignment stops the blinking and makes the tip visible: empty text for
            // a real card, entry 5037 for an empty slot.
            m_bUpdateEdgeFlash = false;

            if (m_cardData.m_iCardID > 0)
            {
                m_lblTipText.text = string.Empty;
            }
            else
            {
                m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent(5037);
            }
            m_lblTipText.enabled = true;

            if (m_cardData.m_iCardID > 0)
            {
                m_goCardSprite.SetActive(true);
                // Each assignment of a positive ID adds another loader component to the image
                // object.
                UIIconTextureLoader uiIcon = m_goCardSprite.AddComponent<UIIconTextureLoader>();
                uiIcon.OnIconLoaded = OnIconLoaded;
                {
                    System.Text.StringBuilder sbUIIconID = new System.Text.StringBuilder();
                    sbUIIconID.AppendFormat("{0}_H", CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_sIcon);
                    uiIcon.UIIconID = sbUIIconID.ToString();
                    sbUIIconID = null;
                }

                // 有品階.
                m_sptQuality.enabled = true;
                // Quality 1 to 5 selects the frame sprite; any other value skips the switch and
                // leaves spriteName as it was.
                int iQuality = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iQuality;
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
                }

                // 有兵種.
                m_sptJob.enabled = true;
                string sJob = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_sJobTypeString;
                m_sptJob.spriteName = sJob + "_s";

                // 有屬性.
                m_sptType.enabled = true;
                // Type-1 characters get an element sprite for main element 1 to 3, and type-2
                // characters get one fixed sprite; the type sprite is enabled in both cases.
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType == 1)
                {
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
                else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType == 2)
                {
                    m_sptType.spriteName = "m14_p26";
                }

                // The check reads the player's state at this moment; later album or bag changes
                // are not reflected until CardID is assigned again.
                CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
                try
                {
                    // 取得進化素材.
                    List<CompositeMaterial> matlist = CDaemon<CommonData>.Instance.m_pCompositeTable.m_mapEntry[m_cardData.m_iCardID].m_materialList;
                    // Holds one entry per required material, in recipe order; earlier entries
                    // reserve the UUID or serial they found, so later requirements cannot reuse
                    // it.
                    List<CMaterialData> dataList = new List<CMaterialData>();
                    for (int i = 0; i < matlist.Count; i++)
                    {
                        CMaterialData newData = new CMaterialData();
                        newData.m_bHasMaterial = false;
                        // Type 1 needs an owned card with the material's info ID, and type 2 needs
                        // an item with that item ID; any other type leaves the entry unfound,
                        // which fails the whole check.
                        if (matlist[i].m_iMaterialType == 1)
                        {
                            foreach (var pair in pMainPlayer.m_CardAlbum)
                            {
                                if (pair.Value.infoID == matlist[i].m_iMaterialID)
                                {
                                    // The card being levelled up is never counted as its own
                                    // material.
                                    if (pair.Value.uuid == m_cardData.m_sUUID)
                                    {
                                        continue;
                                    }

                                    bool bSkip = false;
                                    // Skips a card assigned in any pair group: type-1 characters
                                    // are matched against robotCard and type-2 characters against
                                    // pilotCard.
                                    foreach (var pairItem in pMainPlayer.m_CardPairGroup)
                                    {
                                        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[pair.Value.infoID].m_iCharacterType == 1)
                                        {
                                            if (pairItem.Value.robotCard == pair.Value.uuid)
                                            {
                                                bSkip = true;
                                                break;
                                            }
                                        }
                                        else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[pair.Value.infoID].m_iCharacterType == 2)
                                        {
                                            if (pairItem.Value.pilotCard == pair.Value.uuid)
                                            {
                                                bSkip = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (bSkip)
                                    {
                                        continue;
                                    }

                                    // Checks the reservations. For example, a recipe needs card
                                    // 101 twice and the album holds two free copies, A and B. The
                                    // first requirement takes A; the second finds A already in
                                    // dataList and takes B. With only A owned, the second
                                    // requirement stays unfound and the check fails.
                                    bool bContains = false;
                                    for (int j = 0; j < dataList.Count; j++)
                                    {
                                        if (pair.Value.uuid == dataList[j].m_cardData.m_sUUID)
                                        {
                                            bContains = true;
                                            break;
                                        }
                                    }

                                    if (!bContains)
                                    {
                                        newData.m_bHasMaterial = true;
                                        newData.m_cardData.m_sUUID = pair.Value.uuid;
                                        newData.m_cardData.m_iCardID = pair.Value.infoID;
                                        newData.m_cardData.m_iLV = pair.Value.level;
                                        newData.m_cardData.m_iExp = pair.Value.experience;
                                        newData.m_cardData.m_iSkillLV = pair.Value.skillLevel;
                                        // Stops at the first free match, so each requirement
                                        // reserves exactly one card.
                                        break;
                                    }
                                }
                            }
                        }
                        else if (matlist[i].m_iMaterialType == 2)
                        {
                            // Items are matched by serial, not by amount: two requirements for the
                            // same item ID need two bag entries with different serial IDs.
                            foreach (var pair in pMainPlayer.m_ItemBag)
                            {
                                if (pair.Value.itemID == matlist[i].m_iMaterialID)
                                {
                                    bool bContains = false;
                                    for (int j = 0; j < dataList.Count; j++)
                                    {
                                        if (pair.Value.serialID == dataList[j].m_itemData.m_ulSerialID)
                                        {
                                            bContains = true;
                                            break;
                                        }
                                    }

                                    if (!bContains)
                                    {
                                        newData.m_bHasMaterial = true;
                                        newData.m_itemData.m_ulSerialID = pair.Value.serialID;
                                        newData.m_itemData.m_iItemID = pair.Value.itemID;
                                        newData.m_itemData.m_iAmount = pair.Value.amount;
                                        newData.m_itemData.m_iNowType = pair.Value.nowType;
                                        break;
                                    }
                                }
                            }
                        }

                        dataList.Add(newData);
                    }
                    // Every requirement must be found; an empty material list leaves this true.
                    m_bHasMaterial = true;
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        if (!dataList[i].m_bHasMaterial)
                        {
                            m_bHasMaterial = false;
                            break;
                        }
                    }
                    // The list only serves as scratch space, so its data objects are dropped once
                    // the result is known.
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        dataList[i].m_cardData = null;
                        dataList[i].m_itemData = null;
                    }
                    dataList.Clear();
                    dataList = null;
                }
                catch (KeyNotFoundException)
                {
                    // Reached on a missing composite entry or on a character-table miss during the
                    // scan; the card then counts as lacking materials.
                    m_bHasMaterial = false;
                }
            }
            else
            {
                // For an empty slot, hides the image and all three sprites; m_bHasMaterial keeps
                // its previous value.
                m_goCardSprite.SetActive(false);
                m_sptQuality.enabled = false;
                m_sptType.enabled = false;
                m_sptJob.enabled = false;
            }
        }
    }

    /// <summary>
    /// Example with max level 50: LV 20 shows entry 5007 formatted with 20 and sets IsMaxLevel
    /// false, while LV 50 shows entry 5021 and sets it true. Cards that are not type 1 hide the
    /// level and count as max level. A level of zero or less hides it and leaves IsMaxLevel
    /// unchanged.
    /// </summary>
    public int LV
    {
        get { return m_cardData.m_iLV; }
        set
        {
            m_cardData.m_iLV = value;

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
                    if (m_cardData.m_iLV < CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iMaxLevel)
                    {
                        m_bMaxLevel = false;
                    }
                    else
                    {
                        m_bMaxLevel = true;
                    }
                }
                else
                {
                    m_tfLV.gameObject.SetActive(false);
                    m_bMaxLevel = true;
                }
            }
            else
            {
                m_tfLV.gameObject.SetActive(false);
            }
        }
    }

    public int SkillLV
    {
        get { return m_cardData.m_iSkillLV; }
        set
        {
            m_cardData.m_iSkillLV = value;
        }
    }

    public int Exp
    {
        get { return m_cardData.m_iExp; }
        set
        {
            m_cardData.m_iExp = value;
        }
    }

    /// <summary>
    /// Returns the stored instance itself, so changes made through it alter this item's values
    /// without redrawing anything.
    /// </summary>
    public CCardData CardData
    {
        get { return m_cardData; }
    }

    public bool EdgeFlash
    {
        get { return m_bEdgeFlash; }
        set { m_bEdgeFlash = value; }
    }

    /// <summary>
    /// Starts with the empty-slot tip, entry 5037.
    /// </summary>
    private void Start()
    {
        m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent(5037);
    }

    private void Update()
    {
        if (m_bUpdateEdgeFlash)
        {
            // While blinking, counts the timer down; each time it reaches zero, the tip label's
            // visibility flips and the timer restarts at 0.5 s, so the label blinks on a
            // one-second cycle.
            if (m_fFlashTimer > 0)
            {
                m_fFlashTimer -= Time.deltaTime;
                if (m_fFlashTimer <= 0)
                {
                    m_lblTipText.enabled = !m_lblTipText.enabled;
                    m_fFlashTimer = 0.5f;
                }
            }
        }
    }

    /// <summary>
    /// While GetNewGuide returns non-null, a true result from triggerClickHandler ends the click
    /// before any other handling.
    /// </summary>
    private void OnClick()
    {
        // 教學戰一.
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            bool bHook = false;
            if (triggerClickHandler != null)
            {
                bHook = triggerClickHandler(gameObject);
            }

            if (bHook) return;
        }

        // With EdgeFlash on, the first click on an empty slot (ID below 1) shows entry 5027 and
        // starts blinking, and the next click stops it and restores the normal tip. A click on a
        // filled slot that is not blinking changes nothing here.
        if (m_bEdgeFlash)
        {
            if (!m_bUpdateEdgeFlash)
            {
                if (CardID < 1)
                {
                    m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent(5027);
                    m_fFlashTimer = 0.5f;
                    m_bUpdateEdgeFlash = true;
                }
            }
            else
            {
                if (CardID < 1)
                {
                    m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent(5037);
                }
                else
                {
                    m_lblTipText.text = string.Empty;
                }
                m_bUpdateEdgeFlash = false;
                m_lblTipText.enabled = true;
            }
        }

        // The listener runs on every click that the guide hook did not swallow, whether or not the
        // blinking changed.
        if (fpCardItemClickHandler != null)
        {
            fpCardItemClickHandler(gameObject);
        }

        // 教學戰一.
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            // 進化介面.
            if (hookClickHandler != null)
            {
                // Follow-up hook, called with no arguments after the listener.
                hookClickHandler();
            }
        }
    }

    void OnDestroy()
    {
        m_cardData = null;
        MRelease.ClearAllObjectPoint(this);
    }

    public bool IsMaxLevel
    {
        get { return m_bMaxLevel; }
    }

    public bool hasMaterial
    {
        get { return m_bHasMaterial; }
    }

    /// <summary>
    /// Icon-loader callback that sizes the loaded texture to 163 by 163.
    /// </summary>
    public void OnIconLoaded(UIIconTextureLoader sender)
    {
        sender.transform.localScale = new Vector3(163, 163, 1);
    }
}
