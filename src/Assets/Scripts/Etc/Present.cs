/*
 * Two enums classify presents, one with implicit values from zero and one with explicit values
 * from one, and Present pairs an ID, display type and amount.
 */
using UnityEngine;

// 禮物的顯示種類 (UIPresent)
public enum EPresentType
{
    eCard,
    eFriendPoint,
    eSilver,
    eGold,
    eActivityPoint,
    eItem,
    eEXP,
}

// 伺服器與 present_table 的禮物種類 (0 為空)
public enum PresentType
{
    CARD = 1,
    ITEM = 2,
    GACHA_CARD = 3,
    OLD_ITEM = 4,
    EXP = 5,
    SILVER = 6,
    FRIEND_POINT = 7,
    GOLD = 8,
}

public class Present
{
    public int m_iID;
    public EPresentType m_eType;
    public int m_iAmount;
}
