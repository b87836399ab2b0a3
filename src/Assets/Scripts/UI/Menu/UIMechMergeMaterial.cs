/*
 * Manages four material card slots. AddMaterial fills the first empty slot, and RemoveMaterial
 * empties the slot whose UUID and card ID match. A slot counts as occupied only when its CardID is
 * above zero, and IsFull, HasCard and GetMaterialList all rely on that test. Clicking an empty
 * slot raises fpAddMaterialHandler. Clicking a filled slot raises fpRemoveMaterialHandler with a
 * copy of the slot's data and then clears the slot. Awake collects the slots and Start clears
 * them, so the slot list exists before any other member uses it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUIMechMergeMaterial : MonoBehaviour
{
    public AddMaterialHandler fpAddMaterialHandler;
    public RemoveMaterialHandler fpRemoveMaterialHandler;

    public CUIMechMergeSelector Selector;

    /// <summary>
    /// Slots in child order 0 to 3, filled once in Awake and never resized afterwards.
    /// </summary>
    private List<CUICardItem> m_materialMech;

    private void Awake()
    {
        m_materialMech = new List<CUICardItem>();

        // Children must be named 0UICardItem to 3UICardItem under 2CardList, or Find returns null
        // and GetComponent throws.
        for (int i = 0; i < 4; ++i)
        {
            CUICardItem refCardItem = gameObject.transform.Find("2CardList/" + i + "UICardItem").GetComponent<CUICardItem>();
            refCardItem.fpCardItemClickHandler = OnCardItemClick;

            m_materialMech.Add(refCardItem);
        }
    }

    private void Start()
    {
        for (int i = 0; i < m_materialMech.Count; ++i)
            m_materialMech[i].Clear();
    }

    public void AddMaterial(CCardData cardData)
    {
        // When every slot is occupied the card is dropped without any callback, so callers should
        // check IsFull first if they need to know.
        if (IsFull() != false)
            return;

        for (int i = 0; i < m_materialMech.Count; ++i)
        {
            // Skips occupied slots, so the card goes into the lowest-indexed empty one; a slot
            // emptied earlier gets reused before later ones.
            if (m_materialMech[i].CardID > 0)
                continue;

            m_materialMech[i].UUID = cardData.m_sUUID;
            m_materialMech[i].CardID = cardData.m_iCardID;
            m_materialMech[i].LV = cardData.m_iLV;
            m_materialMech[i].SkillLV = cardData.m_iSkillLV;
            m_materialMech[i].Exp = cardData.m_iExp;

            break;
        }
    }

    public void RemoveMaterial(CCardData cardData)
    {
        for (int i = 0; i < m_materialMech.Count; ++i)
        {
            // Both UUID and card ID must match. Only the first matching slot is cleared.
            if (m_materialMech[i].UUID != cardData.m_sUUID ||
                m_materialMech[i].CardID != cardData.m_iCardID)
                continue;

            m_materialMech[i].Clear();
            // DontRequireReceiver keeps SendMessage from logging an error when no component on the
            // slot handles OnEdgeFlash.
            m_materialMech[i].gameObject.SendMessage("OnEdgeFlash", SendMessageOptions.DontRequireReceiver);
         
            break;
        }
    }

    public bool IsFull()
    {
        // Starts as true, so an empty slot list counts as full. The first slot with CardID of zero
        // or less flips it to false.
        bool bFull = true;

        for (int i = 0; i < m_materialMech.Count; ++i)
        {
            if (m_materialMech[i].CardID > 0)
                continue;

            bFull = false;
            break;
        }

        return bFull;
    }

    public bool HasCard()
    {
        // Starts as false and turns true at the first slot with a positive CardID.
        bool bResult = false;

        for (int i = 0; i < m_materialMech.Count; ++i)
        {
            if (m_materialMech[i].CardID <= 0)
                continue;

            bResult = true;
            break;
        }

        return bResult;
    }

    public List<CCardData> GetMaterialList()
    {
        List<CCardData> listData = new List<CCardData>();

        for (int i = 0; i < m_materialMech.Count; ++i)
        {
            if (m_materialMech[i].CardID <= 0)
                continue;

            // Returns each occupied slot's CardData in slot order; empty slots are left out, so
            // the list holds 0 to 4 entries.
            listData.Add(m_materialMech[i].CardData);
        }

        return listData;
    }

    public void Clear()
    {
        for (int i = 0; i < m_materialMech.Count; ++i)
        {
			// Every slot is reported to the handler before clearing, empty ones included, so the
			// handler can receive data with a CardID of zero or less.
			if (fpRemoveMaterialHandler != null)
			{
				CCardData cardData = new CCardData();
				cardData.m_sUUID = m_materialMech[i].UUID;
				cardData.m_iCardID = m_materialMech[i].CardID;
				cardData.m_iLV = m_materialMech[i].LV;
				cardData.m_iExp = m_materialMech[i].Exp;
				cardData.m_iSkillLV = m_materialMech[i].SkillLV;

				fpRemoveMaterialHandler(cardData);
			}
			
            m_materialMech[i].Clear();
        }
    }

    private void OnCardItemClick(GameObject sender)
    {
        CUICardItem refCardItem = sender.GetComponent<CUICardItem>();

        // An empty slot was clicked. A card ID of zero or below means the slot holds nothing.
        if (refCardItem.CardID <= 0)
        {
            //Selector가 있으면 MainMech는 항상 체크한다.
            if (Selector != null && Selector.MainMech.CardID > 0)
            {
                // Sends OnEdgeFlash to all four slots, but only when a Selector is attached and
                // its main slot holds a card.
                for (int i = 0; i < m_materialMech.Count; ++i)
                    m_materialMech[i].gameObject.SendMessage("OnEdgeFlash", SendMessageOptions.DontRequireReceiver);
            }

			if (fpAddMaterialHandler != null)
				fpAddMaterialHandler();
        }
        else
        {
            for (int i = 0; i < m_materialMech.Count; ++i)
            {
                // A filled slot was clicked, so only the slots whose EdgeFlashState is on receive
                // OnEdgeFlash.
                if (m_materialMech[i].EdgeFlashState == false)
                    continue;
                
                m_materialMech[i].gameObject.SendMessage("OnEdgeFlash", SendMessageOptions.DontRequireReceiver);
            }

			if (fpRemoveMaterialHandler != null)
			{
				// Copies the slot's values before Clear runs, so the handler sees the removed card
				// rather than an empty slot.
				CCardData cardData = new CCardData();
				cardData.m_sUUID = refCardItem.UUID;
				cardData.m_iCardID = refCardItem.CardID;
				cardData.m_iLV = refCardItem.LV;
				cardData.m_iExp = refCardItem.Exp;
				cardData.m_iSkillLV = refCardItem.SkillLV;

				fpRemoveMaterialHandler(cardData);
			}

            refCardItem.Clear();
        }
    }

    private void OnDestroy()
    {
        // Awake may not have run, so the list can still be null here.
        if (m_materialMech != null)
        {
            for (int i = 0; i < m_materialMech.Count; ++i)
                m_materialMech[i] = null;

            m_materialMech.Clear();
            m_materialMech = null;
        }

        MRelease.ClearAllObjectPoint(this);
    }

    public delegate void AddMaterialHandler();
    public delegate void RemoveMaterialHandler(CCardData cardData);
}
