/*
 * Shows a confirmation dialog for turning a selected card into the card its composite table entry
 * names. The dialog sets the current card's stats beside the result's level-1 stats, and lists the
 * required materials and the silver cost. Awake caches widgets under fixed child paths, Init hands
 * in the parent, the object to destroy and the card, and Start fills everything once from the main
 * player's album and item bag, reserving at most one unused card or item per material slot in
 * m_materialList. OK, cancel and the close tween each record a DialogProcess and destroy the
 * instance, and OnDestroy turns that value into a message to the parent. As a new-guide listener
 * the dialog can block the screen with a modal collider and point an arrow at components the guide
 * makes the player click.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Lives on the dialog root. Its fields hold the cached widgets plus the state shared by the fill
/// step, the button handlers, the guide hooks and OnDestroy.
/// </summary>
public class CUIMechLevelUpConfirm : MonoBehaviour, INewGuideListener
{
    /// <summary>
    /// Depth given to the guide's full-screen blocking collider. ForceClick moves the colliders of
    /// the forced components to one less than this, so they end up at -11.
    /// </summary>
    private const int ModalColliderZOrder = -10;

    /// <summary>
    /// Raised by each successful close path (OK, cancel, end of the close tween) just before the
    /// instance is destroyed, whatever the outcome. A null handler is skipped.
    /// </summary>
    public delegate void CloseEventHandler();
    public CUIMechLevelUpConfirm.CloseEventHandler closeEventHandler;

    /// <summary>
    /// Receives the SendMessage that OnDestroy picks from m_dialogProcess, so it must be set
    /// through Init before any close path runs.
    /// </summary>
    private GameObject m_parent = null;
    /// <summary>
    /// Object destroyed on close. The close paths set it to null afterwards, which makes every
    /// later close request a no-op.
    /// </summary>
    private GameObject m_instance = null;
    /// <summary>
    /// Scale tween on this object, kept disabled until OnCloseAnimation starts it.
    /// </summary>
    private TweenScale m_tweenScale = null;

    private Transform m_tfOldCard = null;
    private Transform m_tfOldCardLV = null;
    private GameObject m_goOldActiveSkill = null;
    private UILabel m_lblOldCardLVLabel = null;
    private UILabel m_lblOldCardInitiativeLabel = null;
    private UILabel m_lblOldCardATKLabel = null;
    private UILabel m_lblOldCardHPLabel = null;
    private UILabel m_lblOldActiveSkillLabel = null;
    private UILabel m_lblOldPassiveSkillLabel = null;
    private UILabel m_lblOldCardLVValue = null;
    private UILabel m_lblOldCardInitiativeValue = null;
    private UILabel m_lblOldCardATKValue = null;
    private UILabel m_lblOldCardHPValue = null;
    private UILabel m_lblOldActiveSkillValue = null;
    private UILabel m_lblOldPassiveSkillValue = null;

    private Transform m_tfNewCard = null;
    private Transform m_tfNewCardLV = null;
    private GameObject m_goNewActiveSkill = null;
    private UILabel m_lblNewCardLVLabel = null;
    private UILabel m_lblNewCardInitiativeLabel = null;
    private UILabel m_lblNewCardATKLabel = null;
    private UILabel m_lblNewCardHPLabel = null;
    private UILabel m_lblNewActiveSkillLabel = null;
    private UILabel m_lblNewPassiveSkillLabel = null;
    private UILabel m_lblNewCardLVValue = null;
    private UILabel m_lblNewCardInitiativeValue = null;
    private UILabel m_lblNewCardATKValue = null;
    private UILabel m_lblNewCardHPValue = null;
    private UILabel m_lblNewActiveSkillValue = null;
    private UILabel m_lblNewPassiveSkillValue = null;

    private UILabel m_lblMoneyLabel = null;
    private UILabel m_lblMoneyValue = null;

    private Transform m_tfMaterial = null;
    private UIGrid m_gdGrid = null;

    private UILabel m_lblCost = null;
    private UILabel m_lblCancel = null;
    private UILabel m_lblOK = null;

    private CCardData m_selectCard = null;
    /// <summary>
    /// One entry per material slot, in the composite table's order. Each holds the card or item
    /// reserved for that slot, or m_bHasMaterial false. The duplicate checks read it while slots
    /// are being filled, and OnOK reads it again.
    /// </summary>
    private List<CMaterialData> m_materialList = null;

    /// <summary>
    /// Silver price taken from the composite entry during the fill, and compared with the player's
    /// silver in OnOK.
    /// </summary>
    private int m_iCost = 0;

    /// <summary>
    /// Records how the dialog closed. None means no close path ran, and in that case OnDestroy
    /// sends nothing to the parent.
    /// </summary>
    enum DialogProcess
    {
        None = 0,
        Close,
        Cancel,
        OK
    }

    private DialogProcess m_dialogProcess = DialogProcess.None;

    private void Awake()
    {
        // Disabled here so the scale tween does not play when the dialog opens; only
        // OnCloseAnimation turns it on.
        m_tweenScale = base.gameObject.GetComponent<TweenScale>();
        m_tweenScale.enabled = false;

        // Every widget lookup uses a fixed child path under this object. Renaming or moving one of
        // those children in the prefab leaves the matching field unset or makes the GetComponent
        // call fail.
        m_tfOldCard = base.gameObject.transform.Find("3OldCardInfo/1Card");
        m_tfOldCardLV = base.gameObject.transform.Find("3OldCardInfo/2LV");
        m_goOldActiveSkill = base.gameObject.transform.Find("3OldCardInfo/6ActiveSkill").gameObject;
        m_lblOldCardLVLabel = base.gameObject.transform.Find("3OldCardInfo/2LV/Label").GetComponent<UILabel>();
        m_lblOldCardInitiativeLabel = base.gameObject.transform.Find("3OldCardInfo/3InitiativeValue/Label").GetComponent<UILabel>();
        m_lblOldCardATKLabel = base.gameObject.transform.Find("3OldCardInfo/4ATK/Label").GetComponent<UILabel>();
        m_lblOldCardHPLabel = base.gameObject.transform.Find("3OldCardInfo/5HP/Label").GetComponent<UILabel>();
        m_lblOldActiveSkillLabel = base.gameObject.transform.Find("3OldCardInfo/6ActiveSkill/Label").GetComponent<UILabel>();
        m_lblOldPassiveSkillLabel = base.gameObject.transform.Find("3OldCardInfo/7PassiveSkill/Label").GetComponent<UILabel>();
        m_lblOldCardLVValue = base.gameObject.transform.Find("3OldCardInfo/2LV/Value").GetComponent<UILabel>();
        m_lblOldCardInitiativeValue = base.gameObject.transform.Find("3OldCardInfo/3InitiativeValue/Value").GetComponent<UILabel>();
        m_lblOldCardATKValue = base.gameObject.transform.Find("3OldCardInfo/4ATK/Value").GetComponent<UILabel>();
        m_lblOldCardHPValue = base.gameObject.transform.Find("3OldCardInfo/5HP/Value").GetComponent<UILabel>();
        m_lblOldActiveSkillValue = base.gameObject.transform.Find("3OldCardInfo/6ActiveSkill/Value").GetComponent<UILabel>();
        m_lblOldPassiveSkillValue = base.gameObject.transform.Find("3OldCardInfo/7PassiveSkill/Value").GetComponent<UILabel>();

        m_tfNewCard = base.gameObject.transform.Find("4NewCardInfo/1Card");
        m_tfNewCardLV = base.gameObject.transform.Find("4NewCardInfo/2LV");
        m_goNewActiveSkill = base.gameObject.transform.Find("4NewCardInfo/6ActiveSkill").gameObject;
        m_lblNewCardLVLabel = base.gameObject.transform.Find("4NewCardInfo/2LV/Label").GetComponent<UILabel>();
        m_lblNewCardInitiativeLabel = base.gameObject.transform.Find("4NewCardInfo/3InitiativeValue/Label").GetComponent<UILabel>();
        m_lblNewCardATKLabel = base.gameObject.transform.Find("4NewCardInfo/4ATK/Label").GetComponent<UILabel>();
        m_lblNewCardHPLabel = base.gameObject.transform.Find("4NewCardInfo/5HP/Label").GetComponent<UILabel>();
        m_lblNewActiveSkillLabel = base.gameObject.transform.Find("4NewCardInfo/6ActiveSkill/Label").GetComponent<UILabel>();
        m_lblNewPassiveSkillLabel = base.gameObject.transform.Find("4NewCardInfo/7PassiveSkill/Label").GetComponent<UILabel>();
        m_lblNewCardLVValue = base.gameObject.transform.Find("4NewCardInfo/2LV/Value").GetComponent<UILabel>();
        m_lblNewCardInitiativeValue = base.gameObject.transform.Find("4NewCardInfo/3InitiativeValue/Value").GetComponent<UILabel>();
        m_lblNewCardATKValue = base.gameObject.transform.Find("4NewCardInfo/4ATK/Value").GetComponent<UILabel>();
        m_lblNewCardHPValue = base.gameObject.transform.Find("4NewCardInfo/5HP/Value").GetComponent<UILabel>();
        m_lblNewActiveSkillValue = base.gameObject.transform.Find("4NewCardInfo/6ActiveSkill/Value").GetComponent<UILabel>();
        m_lblNewPassiveSkillValue = base.gameObject.transform.Find("4NewCardInfo/7PassiveSkill/Value").GetComponent<UILabel>();

        m_lblCost = base.gameObject.transform.Find("7Cost").GetComponent<UILabel>();
        m_lblCancel = base.gameObject.transform.Find("8Cancel/Text").GetComponent<UILabel>();
        m_lblOK = base.gameObject.transform.Find("9OK/Text").GetComponent<UILabel>();

        m_lblMoneyLabel = base.gameObject.transform.Find("10Money/Label").GetComponent<UILabel>();
        m_lblMoneyValue = base.gameObject.transform.Find("10Money/Value").GetComponent<UILabel>();

        // The material container is also the UIGrid that lays out the material cards spawned under
        // it.
        m_tfMaterial = base.gameObject.transform.Find("6Material");
        m_gdGrid = m_tfMaterial.GetComponent<UIGrid>();

        m_selectCard = null;
        m_materialList = new List<CMaterialData>();

        m_dialogProcess = DialogProcess.None;
    }

    /// <summary>
    /// Must be called after instantiating and before Start runs, because Start reads m_selectCard.
    /// With no card set, Start fills nothing and no guide listener is added.
    /// </summary>
    public void Init(GameObject parent, GameObject instance, CCardData cardData)
    {
        m_parent = parent;
        m_instance = instance;

        m_selectCard = cardData;
    }

    private void Start()
    {
        // Runs the whole fill once with the current main player. Nothing in this class repeats it
        // while the dialog is open.
        this.OnPlayerUpdate(CDaemon<GameApp>.Instance.GetMainPlayer());
    }

    /// <summary>
    /// Fills the dialog in one pass, in this order: current card, result card, material slots,
    /// money and buttons, then guide registration. The cast assumes the player is a CMainPlayer.
    /// Every table lookup indexes m_mapEntry directly, so the card and its composite, attribute and
    /// skill tip entries must exist.
    /// </summary>
    private void OnPlayerUpdate(CPlayer player)
    {
        CMainPlayer mainPlayer = (CMainPlayer)player;

        if (m_selectCard != null)
        {
            // Old Card Info

            StringBuilder sb = null;

            // Each card preview is a fresh instance of the big-card prefab, parented under its
            // slot at half scale. Clicking it opens the attribute window through OnShowCharAttr.
            GameObject go = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMechLevelUp/UIMechLevelUpBigCard");
            GameObject widget = UnityEngine.Object.Instantiate(go) as GameObject;
            Transform trans = widget.transform;
            trans.parent = m_tfOldCard;
            trans.localPosition = Vector3.zero;
            trans.localScale = new Vector3(0.5f, 0.5f, 1.0f);

            CUIMechLevelUpBigCard card = trans.GetComponent<CUIMechLevelUpBigCard>();
            if (card != null)
            {
                // The current card is shown as owned, with its own level, skill level and
                // experience.
                card.SetCard(m_selectCard.m_iCardID, m_selectCard.m_iLV, m_selectCard.m_iSkillLV, m_selectCard.m_iExp);
                card.clickEventHandler = new CUIMechLevelUpBigCard.ClickEventHandler(this.OnShowCharAttr);
            }

            // The level row appears only for robot cards; other character types hide it.
            if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_selectCard.m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT)
            {
                m_tfOldCardLV.gameObject.SetActive(true);
                m_lblOldCardLVLabel.text = CDaemon<CommonData>.Instance.UIContent(5016);
                m_lblOldCardLVValue.text = System.Convert.ToString(m_selectCard.m_iLV);
            }
            else
            {
                m_tfOldCardLV.gameObject.SetActive(false);
            }

            // Stats come from the attribute entry for the card's current level, located through
            // GetAttrID.
            int iOldCardAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_selectCard.m_iCardID].GetAttrID(m_selectCard.m_iLV);
            m_lblOldCardInitiativeLabel.text = CDaemon<CommonData>.Instance.UIContent(5017);
            m_lblOldCardInitiativeValue.text = System.Convert.ToString(CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iOldCardAttrID].m_iInitiative);
            m_lblOldCardATKLabel.text = CDaemon<CommonData>.Instance.UIContent(5018);
            m_lblOldCardATKValue.text = System.Convert.ToString(CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iOldCardAttrID].m_iAttack);
            m_lblOldCardHPLabel.text = CDaemon<CommonData>.Instance.UIContent(5019);
            m_lblOldCardHPValue.text = System.Convert.ToString(CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iOldCardAttrID].m_iHP);

            // A skill id of zero or less hides the whole active skill row instead of filling it.
            int iOldCardActiveSkillID = CDaemon<CommonData>.Instance.GetActiveSkillID(m_selectCard.m_iCardID, m_selectCard.m_iSkillLV);
            if (iOldCardActiveSkillID > 0)
            {
                m_lblOldActiveSkillLabel.text = CDaemon<CommonData>.Instance.UIContent(5028);
                sb = new StringBuilder();
                // The format text gets the skill name and the card's skill level.
                sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5033), CDaemon<CommonData>.Instance.SkillName(iOldCardActiveSkillID), m_selectCard.m_iSkillLV);
                m_lblOldActiveSkillValue.text = sb.ToString();
                sb = null;
            }
            else
            {
                m_goOldActiveSkill.SetActive(false);
            }

            // The passive skill shown is the name stored in the skill tip entry for the card's
            // passive skill id.
            int iOldCardPassiveSkillID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_selectCard.m_iCardID].m_iPassiveSkill;
            string strOldCardPassiveSkill = CDaemon<CommonData>.Instance.m_pSkillTipTable.m_mapEntry[iOldCardPassiveSkillID].m_sName;
            m_lblOldPassiveSkillLabel.text = CDaemon<CommonData>.Instance.UIContent(5030);
            m_lblOldPassiveSkillValue.text = strOldCardPassiveSkill;

            // New Card Info

            int iNewCardID = CDaemon<CommonData>.Instance.m_pCompositeTable.m_mapEntry[m_selectCard.m_iCardID].m_iCompositeCharacterID;
            // The result id comes from the composite entry keyed by the selected card. The result
            // is previewed at level 1 with experience 0, keeping the selected card's skill level.
            go = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMechLevelUp/UIMechLevelUpBigCard");
            widget = UnityEngine.Object.Instantiate(go) as GameObject;
            trans = widget.transform;
            trans.parent = m_tfNewCard;
            trans.localPosition = Vector3.zero;
            trans.localScale = new Vector3(0.5f, 0.5f, 1.0f);
            
            card = trans.GetComponent<CUIMechLevelUpBigCard>();
            if (card != null)
            {
                card.SetCard(iNewCardID, 1, m_selectCard.m_iSkillLV, 0);
                card.clickEventHandler = new CUIMechLevelUpBigCard.ClickEventHandler(this.OnShowCharAttr);
            }

            // As for the current card, only a robot result shows a level row, and its value is the
            // literal 1 passed through a format text.
            if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iNewCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT)
            {
                m_tfNewCardLV.gameObject.SetActive(true);
                m_lblNewCardLVLabel.text = CDaemon<CommonData>.Instance.UIContent(5016);
                sb = new StringBuilder();
                sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5020), 1);
                m_lblNewCardLVValue.text = sb.ToString();
                sb = null;
            }
            else
            {
                m_tfNewCardLV.gameObject.SetActive(false);
            }

            // New stats use the attribute entry for level 1. Each value goes through the same
            // format text used for the level.
            int iNewCardAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iNewCardID].GetAttrID(1);
            m_lblNewCardInitiativeLabel.text = CDaemon<CommonData>.Instance.UIContent(5017);
            sb = new StringBuilder();
            sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5020), CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iNewCardAttrID].m_iInitiative);
            m_lblNewCardInitiativeValue.text = sb.ToString();
            sb = null;
            m_lblNewCardATKLabel.text = CDaemon<CommonData>.Instance.UIContent(5018);
            sb = new StringBuilder();
            sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5020), CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iNewCardAttrID].m_iAttack);
            m_lblNewCardATKValue.text = sb.ToString();
            sb = null;
            m_lblNewCardHPLabel.text = CDaemon<CommonData>.Instance.UIContent(5019);
            sb = new StringBuilder();
            sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5020), CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iNewCardAttrID].m_iHP);
            m_lblNewCardHPValue.text = sb.ToString();
            sb = null;

            // The active skill is looked up for the new card id using the old skill level, so the
            // level carries over to the result.
            int iNewCardActiveSkillID = CDaemon<CommonData>.Instance.GetActiveSkillID(iNewCardID, m_selectCard.m_iSkillLV);
            if (iNewCardActiveSkillID > 0)
            {
                int iNewCardActiveSkillLevel = m_selectCard.m_iSkillLV;

                m_lblNewActiveSkillLabel.text = CDaemon<CommonData>.Instance.UIContent(5028);
                sb = new StringBuilder();
                sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5029), CDaemon<CommonData>.Instance.SkillName(iNewCardActiveSkillID), iNewCardActiveSkillLevel);
                m_lblNewActiveSkillValue.text = sb.ToString();
                sb = null;
            }
            else
            {
                m_goNewActiveSkill.SetActive(false);
            }

            // The passive name is passed through the same format text as the new stats, unlike the
            // current card's passive, which is shown as-is.
            int iNewCardPassiveSkillID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iNewCardID].m_iPassiveSkill;
            string strNewCardPassiveSkill = CDaemon<CommonData>.Instance.m_pSkillTipTable.m_mapEntry[iNewCardPassiveSkillID].m_sName;
            m_lblNewPassiveSkillLabel.text = CDaemon<CommonData>.Instance.UIContent(5030);
            sb = new StringBuilder();
            sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5020), strNewCardPassiveSkill);
            m_lblNewPassiveSkillValue.text = sb.ToString();
            sb = null;

            // Material Info

            List<CompositeMaterial> materialList = CDaemon<CommonData>.Instance.m_pCompositeTable.m_mapEntry[m_selectCard.m_iCardID].m_materialList;

            // Moves the material row 65 units left for each material beyond the first. For
            // example, 3 materials give x -130. Counts outside 1 to 5 keep the current position.
            switch (materialList.Count)
            {
                case 1:
                    m_tfMaterial.localPosition = new Vector3(0.0f, -135.0f, 0.0f);
                    break;
                case 2:
                    m_tfMaterial.localPosition = new Vector3(-65.0f, -135.0f, 0.0f);
                    break;
                case 3:
                    m_tfMaterial.localPosition = new Vector3(-130.0f, -135.0f, 0.0f);
                    break;
                case 4:
                    m_tfMaterial.localPosition = new Vector3(-195.0f, -135.0f, 0.0f);
                    break;
                case 5:
                    m_tfMaterial.localPosition = new Vector3(-260.0f, -135.0f, 0.0f);
                    break;
            }

            // Each slot spawns a card-item prefab at 0.8 scale. A slot is recorded in
            // m_materialList only when the prefab carries a CUIMechLevelUpCardItem.
            for (int i = 0; i < materialList.Count; i++)
            {
                go = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMechLevelUp/UIMechLevelUpCardItem");
                widget = UnityEngine.Object.Instantiate(go) as GameObject;
                trans = widget.transform;
                trans.parent = m_tfMaterial;
                trans.localPosition = Vector3.zero;
                trans.localScale = new Vector3(0.8f, 0.8f, 0.8f);

                CUIMechLevelUpCardItem cardItem = trans.GetComponent<CUIMechLevelUpCardItem>();
                if (cardItem != null)
                {
                    // The prefab's own item script is replaced by a material card whose clicks go
                    // to OnMaterialCardClick. Object.Destroy takes effect at the end of the frame,
                    // so both components exist briefly on the object.
                    UnityEngine.Object.Destroy(cardItem);
                    cardItem = null;

                    CUIMechLevelUpMaterialCard materiaiCard = trans.gameObject.AddComponent<CUIMechLevelUpMaterialCard>();
                    materiaiCard.fpCardItemClickHandler = new CUICardItem.CardItemClickHandler(this.OnMaterialCardClick);

                    CMaterialData materialData = new CMaterialData();
                    // Starts as missing. It stays missing for material types other than card or
                    // item, which OnOK then treats as not ready.
                    materialData.m_bHasMaterial = false;

                    if (materialList[i].m_iMaterialType == (int)MaterialType.MT_CARD)
                    {
                        // The owned count includes every album card with the material's id except
                        // the card being upgraded. That includes cards in fight groups and cards
                        // already reserved by earlier slots.
                        int iAllMaterialNum = 0;
                        foreach (var iterCard in mainPlayer.m_CardAlbum)
                        {
                            if (iterCard.Value.uuid != m_selectCard.m_sUUID)
                            {
                                if (iterCard.Value.infoID == materialList[i].m_iMaterialID)
                                {
                                    iAllMaterialNum++;
                                }
                            }
                        }

                        // Picks the first album card with the material's id that is not the
                        // upgraded card, not in any fight group and not reserved by an earlier
                        // slot. The reservation check stops two slots that need the same id from
                        // taking one card twice.
                        foreach (var iterCard in mainPlayer.m_CardAlbum)
                        {
                            if (iterCard.Value.uuid != m_selectCard.m_sUUID)
                            {
                                if (iterCard.Value.infoID == materialList[i].m_iMaterialID)
                                {
                                    // Check the card if is in Fight Group.

                                    bool bInFightGroup = false;
                                    // Whether a pair's robot field or pilot field is compared
                                    // depends on the candidate's character type. Candidates of any
                                    // other type never count as grouped.
                                    foreach (var iterPairRobot in mainPlayer.m_CardPairGroup)
                                    {
                                        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iterCard.Value.infoID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT)
                                        {
                                            if (iterPairRobot.Value.robotCard == iterCard.Value.uuid)
                                            {
                                                bInFightGroup = true;
                                                break;
                                            }
                                        }
                                        else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iterCard.Value.infoID].m_iCharacterType == (int)CHARACTERTYPE.CT_HUMAN)
                                        {
                                            if (iterPairRobot.Value.pilotCard == iterCard.Value.uuid)
                                            {
                                                bInFightGroup = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (bInFightGroup)
                                    {
                                        // A grouped card is skipped and the search moves on to the
                                        // next album card.
                                        continue;
                                    }

                                    // Check the card if is selected.

                                    bool bSelected = false;
                                    // Compares against the card data of every earlier entry,
                                    // including entries filled for item slots.
                                    for (int j = 0; j < m_materialList.Count; j++)
                                    {
                                        if (iterCard.Value.uuid == m_materialList[j].m_cardData.m_sUUID)
                                        {
                                            bSelected = true;
                                            break;
                                        }
                                    }

                                    if (!bSelected)
                                    {
                                        materialData.m_bHasMaterial = true;
                                        materialData.m_cardData.m_sUUID = iterCard.Value.uuid;
                                        materialData.m_cardData.m_iCardID = iterCard.Value.infoID;
                                        materialData.m_cardData.m_iLV = iterCard.Value.level;
                                        materialData.m_cardData.m_iExp = iterCard.Value.experience;
                                        materialData.m_cardData.m_iSkillLV = iterCard.Value.skillLevel;
                                        break;
                                    }
                                }
                            }
                        }

                        sb = new StringBuilder();

                        // When a card is reserved, the slot shows it with its own stats. The
                        // format gets a color tag, a literal 1 and the owned count; the missing
                        // case passes a different tag.
                        if (materialData.m_bHasMaterial)
                        {
                            materiaiCard.Type = CUIMechLevelUpMaterialCard.MaterialType.Character;
                            materiaiCard.HasMaterial = materialData.m_bHasMaterial;
                            materiaiCard.UUID = materialData.m_cardData.m_sUUID;
                            materiaiCard.CardID = materialData.m_cardData.m_iCardID;
                            materiaiCard.LV = materialData.m_cardData.m_iLV;
                            materiaiCard.Exp = materialData.m_cardData.m_iExp;
                            materiaiCard.SkillLV = materialData.m_cardData.m_iSkillLV;
                            sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5032), "[00ff18]", 1, iAllMaterialNum);
                            materiaiCard.RequestNum = sb.ToString();
                        }
                        else
                        {
                            // With nothing to reserve, the slot still shows the material id, at
                            // the table's max level, skill level 1 and no experience.
                            materiaiCard.Type = CUIMechLevelUpMaterialCard.MaterialType.Character;
                            materiaiCard.HasMaterial = false;
                            materiaiCard.CardID = materialList[i].m_iMaterialID;
                            materiaiCard.LV = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[materialList[i].m_iMaterialID].m_iMaxLevel;
                            materiaiCard.Exp = 0;
                            materiaiCard.SkillLV = 1;
                            sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5032), "[ff0000]", 1, iAllMaterialNum);
                            materiaiCard.RequestNum = sb.ToString();
                        }

                        sb = null;
                    }
                    else if (materialList[i].m_iMaterialType == (int)MaterialType.MT_ITEM)
                    {
                        // Items are counted per bag entry with the matching id, not by amount. For
                        // example, one stack of 10 counts as 1.
                        int iAllMaterialNum = 0;
                        foreach (var iterItem in mainPlayer.m_ItemBag)
                        {
                            if (iterItem.Value.itemID == materialList[i].m_iMaterialID)
                            {
                                iAllMaterialNum++;
                            }
                        }

                        // Picks the first bag entry with the matching id whose serial id is not
                        // already reserved by an earlier slot. Its amount and type are copied for
                        // display.
                        foreach (var iterItem in mainPlayer.m_ItemBag)
                        {
                            if (iterItem.Value.itemID == materialList[i].m_iMaterialID)
                            {
                                // Check the item if is selected.

                                bool bSelected = false;
                                for (int j = 0; j < m_materialList.Count; j++)
                                {
                                    if (iterItem.Value.serialID == m_materialList[j].m_itemData.m_ulSerialID)
                                    {
                                        bSelected = true;
                                        break;
                                    }
                                }

                                if (!bSelected)
                                {
                                    materialData.m_bHasMaterial = true;
                                    materialData.m_itemData.m_ulSerialID = iterItem.Value.serialID;
                                    materialData.m_itemData.m_iItemID = iterItem.Value.itemID;
                                    materialData.m_itemData.m_iAmount = iterItem.Value.amount;
                                    materialData.m_itemData.m_iNowType = iterItem.Value.nowType;
                                    break;
                                }
                            }
                        }

                        sb = new StringBuilder();

                        if (materialData.m_bHasMaterial)
                        {
                            materiaiCard.Type = CUIMechLevelUpMaterialCard.MaterialType.Item;
                            materiaiCard.HasMaterial = materialData.m_bHasMaterial;
                            materiaiCard.SerialID = materialData.m_itemData.m_ulSerialID;
                            materiaiCard.ItemID = materialData.m_itemData.m_iItemID;
                            materiaiCard.Amount = materialData.m_itemData.m_iAmount;
                            materiaiCard.NowType = materialData.m_itemData.m_iNowType;
                            sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5032), "[00ff18]", 1, iAllMaterialNum);
                            materiaiCard.RequestNum = sb.ToString();
                        }
                        else
                        {
                            // With no free entry, the slot shows the material id with amount and
                            // type 0.
                            materiaiCard.Type = CUIMechLevelUpMaterialCard.MaterialType.Item;
                            materiaiCard.HasMaterial = false;
                            materiaiCard.ItemID = materialList[i].m_iMaterialID;
                            materiaiCard.Amount = 0;
                            materiaiCard.NowType = 0;
                            sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5032), "[ff0000]", 1, iAllMaterialNum);
                            materiaiCard.RequestNum = sb.ToString();
                        }

                        sb = null;
                    }

                    // Appended in slot order even when nothing was found, so OnOK's readiness
                    // check covers that slot.
                    m_materialList.Add(materialData);
                }
            }
            // Asks the grid to lay out the new children on its next update.
            m_gdGrid.repositionNow = true;

            // 금액

            m_lblMoneyLabel.text = CDaemon<CommonData>.Instance.UIContent(7019);
            // Shows the silver held when the dialog filled. This label is not refreshed while the
            // dialog stays open.
            m_lblMoneyValue.text = System.Convert.ToString(mainPlayer.Silver);
            sb = new StringBuilder();
            // The cost comes from the same composite entry as the result id and materials.
            m_iCost = CDaemon<CommonData>.Instance.m_pCompositeTable.m_mapEntry[m_selectCard.m_iCardID].m_iCost;
            sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(5026), m_iCost);
            m_lblCost.text = sb.ToString();
            sb = null;

            m_lblCancel.text = CDaemon<CommonData>.Instance.UIContent(5024);
            m_lblOK.text = CDaemon<CommonData>.Instance.UIContent(5025);
            
            // Registers for guide callbacks only after the widgets are filled. OnDestroy removes
            // the registration.
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
            }
        }
    }

    /// <summary>
    /// Opens a one-button message box over this dialog, which stays open. If the window cannot be
    /// opened, nothing is shown.
    /// </summary>
    private void ShowMessageBox(string message)
    {
        GameObject go = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICommon/UIMessageBox", base.gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
        if (go == null)
        {
            return;
        }

        CUIMessageBox msgBox = go.GetComponent<CUIMessageBox>();
        if (msgBox != null)
        {
            msgBox.Init(base.gameObject, go, (int)CUIMessageBox.MessageBoxStyle.MBS_OK);
            msgBox.Message = message;
        }
    }

    /// <summary>
    /// The OK path hands this component to the parent's OnAnimation, which can read the card and
    /// materials through these properties.
    /// </summary>
    public CCardData SelectCard
    {
        get
        {
            return m_selectCard;
        }
    }

    /// <summary>
    /// Returns the live list rather than a copy. OnDestroy nulls and clears it after its message
    /// has been sent.
    /// </summary>
    public List<CMaterialData> SelectMaterial
    {
        get
        {
            return m_materialList;
        }
    }

    /// <summary>
    /// Opened by clicking either big card. Robots get level, skill level and experience; humans get
    /// only their id. Other types leave the window open but unfilled.
    /// </summary>
    private void OnShowCharAttr(CCardData cardData)
    {
        GameObject go = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICharacterAttr/UICharacterAttr", base.gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
        if (go == null)
        {
            return;
        }

        UICharacterAttr charAttr = go.GetComponent<UICharacterAttr>();
        if (charAttr != null)
        {
            if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardData.m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT)
            {
                charAttr.ShowRobot(cardData.m_iCardID, cardData.m_iLV, cardData.m_iSkillLV, cardData.m_iExp);
            }
            else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardData.m_iCardID].m_iCharacterType == (int)CHARACTERTYPE.CT_HUMAN)
            {
                charAttr.ShowHuman(cardData.m_iCardID);
            }
        }
    }

    /// <summary>
    /// Character slots open the attribute window with the values stored on the slot. For a missing
    /// card these are the table's max level, skill level 1 and zero experience. Item slots open the
    /// item dialog instead.
    /// </summary>
    public void OnMaterialCardClick(GameObject sender)
    {
        CUIMechLevelUpMaterialCard materialCard = sender.GetComponent<CUIMechLevelUpMaterialCard>();

        if (materialCard != null)
        {
            if (materialCard.Type == CUIMechLevelUpMaterialCard.MaterialType.Character)
            {
                GameObject go = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICharacterAttr/UICharacterAttr", base.gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
                if (go == null)
                {
                    return;
                }

                UICharacterAttr charAttr = go.GetComponent<UICharacterAttr>();
                if (charAttr != null)
                {
                    if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[materialCard.CardID].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT)
                    {
                        charAttr.ShowRobot(materialCard.CardID, materialCard.LV, materialCard.SkillLV, materialCard.Exp);
                    }
                    else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[materialCard.CardID].m_iCharacterType == (int)CHARACTERTYPE.CT_HUMAN)
                    {
                        charAttr.ShowHuman(materialCard.CardID);
                    }
                }
            }
            else if (materialCard.Type == CUIMechLevelUpMaterialCard.MaterialType.Item)
            {
                GameObject go = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIItem/UISubItemDialog", base.gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
                if (go == null)
                {
                    return;
                }

                UISubItemDialogController itemDialogCtrl = go.GetComponent<UISubItemDialogController>();
                if (itemDialogCtrl != null)
                {
                    // Init runs before the detail view is read, so the slot's serial id, id,
                    // amount and type are copied onto an initialised view.
                    itemDialogCtrl.Init();

                    CUIBackpackDetailItem detailItem = itemDialogCtrl.m_uiDetailItem;
                    if (detailItem != null)
                    {
                        detailItem.SerialID = materialCard.SerialID;
                        detailItem.ItemID = materialCard.ItemID;
                        detailItem.Amount = materialCard.Amount;
                        detailItem.NowType = materialCard.NowType;
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Ignored once m_instance is null, so only the first close path takes effect. Destroy is
	/// deferred to the end of the frame, so the value set after it is already in place when
	/// OnDestroy reads it.
	/// </summary>
	private void OnCancel()
	{
		if (m_instance != null)
		{
            if(closeEventHandler != null)
            {
                closeEventHandler();
            }

            UnityEngine.Object.Destroy(m_instance);
            m_instance = null;

            m_dialogProcess = DialogProcess.Cancel;
        }
	}
	
	/// <summary>
	/// Guide cleanup runs before the checks, so even a failed check removes the arrow and the
	/// blocker. The checks then run in order (max level, every slot filled, enough silver), and the
	/// first failure shows its message and keeps the dialog open.
	/// </summary>
	private void OnOK()
	{
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            if (m_goArrowSFX != null)
            {
                // The arrow's parent is the first forced component. Its collider is moved from the
                // -11 depth ForceClick gave it to -0.75.
                BoxCollider bc = m_goArrowSFX.transform.parent.GetComponent<BoxCollider>();

                bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);
                UnityEngine.Object.DestroyImmediate(m_goArrowSFX);
                m_goArrowSFX = null;
            }

            DestroyForceClickModalCollider();
        }

        // Only a card exactly at its table max level can proceed. For example, level 29 against a
        // max of 30 stops here.
        if (m_selectCard.m_iLV != CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_selectCard.m_iCardID].m_iMaxLevel)
        {
            ShowMessageBox(CDaemon<CommonData>.Instance.UIContent(5035));
            return;
        }

        bool bIsMaterialReady = true;
        // Any slot without a reserved card or item blocks OK. An empty m_materialList counts as
        // ready.
        for (int i = 0; i < m_materialList.Count; i++)
        {
            if (!m_materialList[i].m_bHasMaterial)
            {
                bIsMaterialReady = false;
                break;
            }
        }

        if (!bIsMaterialReady)
        {
            ShowMessageBox(CDaemon<CommonData>.Instance.UIContent(5034));
            return;
        }

        CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();

        // Equal silver and cost pass; for example, 500 silver against a cost of 500 goes on.
        if (mainPlayer.Silver < m_iCost)
        {
            ShowMessageBox(CDaemon<CommonData>.Instance.UIContent(7011));
            return;
        }

		// The cost is not deducted here; the dialog only closes, and OnDestroy forwards this
		// component to the parent through OnAnimation.
		if (m_instance != null)
		{
            if(closeEventHandler != null)
            {
                closeEventHandler();
            }

            UnityEngine.Object.Destroy(m_instance);
            m_instance = null;

            m_dialogProcess = DialogProcess.OK;
        }
	}
	
	/// <summary>
	/// Restarts the scale tween from its start and plays it forward.
	/// </summary>
	private void OnCloseAnimation()
	{
		m_tweenScale.enabled = true;
		m_tweenScale.Reset();
		m_tweenScale.Play(true);
	}
	
	/// <summary>
	/// Same close sequence as cancel and OK, but it records Close, so the parent receives OnClose.
	/// </summary>
	private void OnCloseTweeningEnd()
	{
        if (m_instance != null)
        {
            if (closeEventHandler != null)
            {
                closeEventHandler();
            }

            UnityEngine.Object.Destroy(m_instance);
            m_instance = null;

            m_dialogProcess = DialogProcess.Close;
        }
	}
	
	/// <summary>
	/// Sends at most one message, chosen by m_dialogProcess. SendMessage is synchronous, so the
	/// parent reads SelectCard and SelectMaterial in OnAnimation before the fields below are
	/// cleared. No receiver is required.
	/// </summary>
	private void OnDestroy()
	{
        switch (m_dialogProcess)
        {
            case DialogProcess.Close:
                m_parent.SendMessage("OnClose", SendMessageOptions.DontRequireReceiver);
                break;
            case DialogProcess.Cancel:
                m_parent.SendMessage("OnBackToMain", SendMessageOptions.DontRequireReceiver);
                break;
            case DialogProcess.OK:
                // The only message that carries a payload: this component.
                m_parent.SendMessage("OnAnimation", this, SendMessageOptions.DontRequireReceiver);
                break;
        }

        m_parent = null;
        m_instance = null;
        m_tweenScale = null;

        m_tfOldCard = null;
        m_tfOldCardLV = null;
        m_goOldActiveSkill = null;
        m_lblOldCardLVLabel = null;
        m_lblOldCardInitiativeLabel = null;
        m_lblOldCardATKLabel = null;
        m_lblOldCardHPLabel = null;
        m_lblOldActiveSkillLabel = null;
        m_lblOldPassiveSkillLabel = null;
        m_lblOldCardLVValue = null;
        m_lblOldCardInitiativeValue = null;
        m_lblOldCardATKValue = null;
        m_lblOldCardHPValue = null;
        m_lblOldActiveSkillValue = null;
        m_lblOldPassiveSkillValue = null;

        m_tfNewCard = null;
        m_tfNewCardLV = null;
        m_goNewActiveSkill = null;
        m_lblNewCardLVLabel = null;
        m_lblNewCardInitiativeLabel = null;
        m_lblNewCardATKLabel = null;
        m_lblNewCardHPLabel = null;
        m_lblNewActiveSkillLabel = null;
        m_lblNewPassiveSkillLabel = null;
        m_lblNewCardLVValue = null;
        m_lblNewCardInitiativeValue = null;
        m_lblNewCardATKValue = null;
        m_lblNewCardHPValue = null;
        m_lblNewActiveSkillValue = null;
        m_lblNewPassiveSkillValue = null;

        m_lblMoneyLabel = null;
        m_lblMoneyValue = null;

        m_tfMaterial = null;
        m_gdGrid = null;

        m_lblCost = null;
        m_lblCancel = null;
        m_lblOK = null;

        m_selectCard = null;

        // Entries are nulled before the list is cleared, so any holder of the list from
        // SelectMaterial sees it empty afterwards.
        if (m_materialList != null)
        {
            for (int i = 0; i < m_materialList.Count; i++)
            {
                m_materialList[i] = null;
            }
            m_materialList.Clear();
            m_materialList = null;
        }

        // Any exception raised while reaching the guide during teardown is swallowed, so the final
        // release call still runs.
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
            }
        }
        catch
        {
        }

        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Identifies this listener to the guide by the class name.
    /// </summary>
    public string GetInterfaceName()
    {
        return "CUIMechLevelUpConfirm";
    }

    /// <summary>
    /// Gives the guide the dialog root, under which ForceClick resolves component paths.
    /// </summary>
    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    /// <summary>
    /// Left empty: this guide callback changes nothing in the dialog.
    /// </summary>
    public void BeforePlayAVG()
	{
	}
	
	/// <summary>
	/// Left empty: this guide callback changes nothing in the dialog.
	/// </summary>
	public void AfterPlayAVG()
	{
	}

	/// <summary>
	/// Left empty: the UI id is not used here.
	/// </summary>
	public void EnableUI(int iUIID)
	{
	}

    /// <summary>
    /// Does nothing for an empty list. Otherwise it adds the blocker to 0Background, moves each
    /// found component's collider to depth -11, puts the arrow under the first name, and hooks the
    /// guide's handlers into each found component. If the first name is not found, it returns after
    /// the depth change, with no arrow and no handlers.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        if (lstUIComponentName.Count == 0)
        {
            return;
        }

        GameObject obj = null;

        obj = this.gameObject.transform.Find("0Background").gameObject;
        this.CreateForceClickModalCollider(obj);

        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            Transform transform = this.gameObject.transform.Find(lstUIComponentName[i]);
            if (transform != null)
            {
                obj = transform.gameObject;
                BoxCollider boxColider = obj.GetComponent<BoxCollider>();
                // One step past the blocker's -10, so the forced components sit at a different
                // depth from the full-screen collider.
                boxColider.center = new Vector3(boxColider.center.x, boxColider.center.y, CUIMechLevelUpConfirm.ModalColliderZOrder - 1);
            }
        }

        Transform firstTransform = this.gameObject.transform.Find(lstUIComponentName[0]);
        obj = firstTransform != null ? firstTransform.gameObject : null;
        if (obj == null)
        {
            return;
        }

        // If the arrow prefab fails to load, the arrow is skipped but the click handlers are still
        // hooked below.
        GameObject prefab = Assets.Load<GameObject>("SFX/arrow_UI");
        if (prefab)
        {
            m_goArrowSFX = UnityEngine.Object.Instantiate(prefab) as GameObject;
            if (m_goArrowSFX != null)
            {
                m_goArrowSFX.transform.parent = obj.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }

        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            Transform transform = this.gameObject.transform.Find(lstUIComponentName[i]);
            if (transform != null)
            {
                obj = transform.gameObject;

                UIButtonMessage[] screenUIButtonMessages = obj.GetComponents<UIButtonMessage>();
                foreach (UIButtonMessage screenUIButtonMessage in screenUIButtonMessages)
                {
                    // Only the first OnClick UIButtonMessage on each component receives the
                    // trigger and hook handlers.
                    if (screenUIButtonMessage.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        screenUIButtonMessage.triggerClickHandler = triggerHandler;
                        screenUIButtonMessage.hookClickHandler = hookHandler;
                        break;
                    }
                }
            }
        }
    }

	/// <summary>
	/// Left empty: this guide request adds nothing to the dialog.
	/// </summary>
	public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
	{
	}

    /// <summary>
    /// Adds at most one blocker at a time. A second call while one exists leaves it where it is and
    /// does not move it to the new object. The blocker is 1366 by 768 with zero depth, centred at z
    /// -10.
    /// </summary>
    void CreateForceClickModalCollider(GameObject obj)
    {
        if (m_modalForceClickCollider == null)
        {
            m_modalForceClickCollider = obj.AddComponent<BoxCollider>();
            m_modalForceClickCollider.size = new Vector3(1366.0f, 768.0f, 0.0f);
            m_modalForceClickCollider.center = new Vector3(0.0f, 0.0f, CUIMechLevelUpConfirm.ModalColliderZOrder);
        }
    }

    /// <summary>
    /// DestroyImmediate removes the blocker at once, so a later CreateForceClickModalCollider in
    /// the same frame can add a fresh one. Called from OnOK during guide cleanup.
    /// </summary>
    public void DestroyForceClickModalCollider()
    {
        if (m_modalForceClickCollider != null)
        {
            UnityEngine.Object.DestroyImmediate(m_modalForceClickCollider);
            m_modalForceClickCollider = null;
        }
    }
    
    /// <summary>
    /// Blocker added by ForceClick; null whenever none exists.
    /// </summary>
    private BoxCollider m_modalForceClickCollider = null;
    /// <summary>
    /// Arrow effect under the first forced component; OnOK destroys it and resets that component's
    /// collider depth.
    /// </summary>
    private GameObject m_goArrowSFX = null;
}
