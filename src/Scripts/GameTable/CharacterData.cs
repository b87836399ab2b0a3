/*
 * Holds one character's fixed data read from a table row, with columns 0 to 26 in the order of the
 * fields. Besides storing the row, it derives a repair cost and an attribute ID from a level and
 * builds picture names from the m_sIcon base.
 */
using UnityEngine;

public class CCharacterDataEntry : GUtTableEntry
{
    public enum ElementType
    {
        Element_Darkness = 4,
    }

    //////////////////////////////////////////////////////////////////////////
    public int m_iID;
    public int m_iMainElement;
    public int m_iRank;
    public int m_iQuality;
    public int m_iCharacterType;
    public int m_iJobType;
    public string m_sJobTypeString;
    public int m_iMaxLevel;
    public int m_iLeadValue;
    public string m_sIcon;
    public string m_sModel;
    public int m_iPoseID;
    public string m_sWeaponModel;
    public int m_iPassiveSkill;
    public int m_iActiveSkill;
    public int m_iMaxSkillLevel;
    public int m_iAlbumNumber;
    public string m_sEffect;
    public bool m_bLand;
    public bool m_bSea;
    public bool m_bAir;
    public int m_iSourceID;
    public bool m_bEvolution;
    public int m_iNormalAttack;
    public int m_iStartRound;

    /// <summary>
    /// This field is private and is read only through GetAttrID.
    /// </summary>
    int m_iAttributeID;
    public int m_iBox;
    //////////////////////////////////////////////////////////////////////////

    public override void _Update(string[] sRow)
    {
        int iInd = 0;
        m_iID = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iMainElement = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iRank = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iQuality = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iCharacterType = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iJobType = ToInt32(sRow, iInd, 0);
        iInd++;

        m_sJobTypeString = sRow[iInd];
        iInd++;

        m_iMaxLevel = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iLeadValue = ToInt32(sRow, iInd, 0);
        iInd++;

        m_sIcon = sRow[iInd];
        iInd++;

        m_sModel = sRow[iInd];
        iInd++;

        m_iPoseID = ToInt32(sRow, iInd, 0);
        iInd++;

        m_sWeaponModel = sRow[iInd];
        iInd++;

        m_iPassiveSkill = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iActiveSkill = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iMaxSkillLevel = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iAlbumNumber = ToInt32(sRow, iInd, 0);
        iInd++;
        
        m_sEffect = sRow[iInd];
        iInd++;

        // Only a cell of exactly 1 makes the flag true. Any other number gives false.
        m_bLand = ToInt32(sRow, iInd, 0) == 1;
        iInd++;

        m_bSea = ToInt32(sRow, iInd, 0) == 1;
        iInd++;

        m_bAir = ToInt32(sRow, iInd, 0) == 1;
        iInd++;

        m_iSourceID = ToInt32(sRow, iInd, 0);
        iInd++;

        m_bEvolution = ToInt32(sRow, iInd, 0) == 1;
        iInd++;

        m_iNormalAttack = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iStartRound = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iAttributeID = ToInt32(sRow, iInd, 0);
        iInd++;

        m_iBox = ToInt32(sRow, iInd, 0);
        iInd++;
    }

    public int GetRepairCost(int iLv)
    {
        // The / 50.0 * 50 cancels out, leaving a base of 200. Quality 3, rank 2 and level 10 give
        // 1.42 * 1.1 * 200 = 312.4, truncated to 312. Quality 1 and rank 1 give 200 at any level.
        return (int)((1.0f + (m_iQuality - 1) * 0.021f * iLv) * (1.0 + (m_iRank - 1) * 0.01 * iLv) * 200.0 / 50.0 * 50);
    }

    public int GetAttrID(int iLv)
    {
        // Packs the attribute ID and the level into one number: ID 12 at level 5 gives 12005.
        // Levels must stay below 1000 to keep IDs apart.
        return m_iAttributeID * 1000 + iLv;
    }

    public string HeadIcon
    {
        get
        {
            // The head and card picture names share the icon base and differ only by the _H or _B
            // suffix.
            return m_sIcon + "_H";
        }
    }

    public string CardPic
    {
        get
        {
            return m_sIcon + "_B";
        }
    }
}
