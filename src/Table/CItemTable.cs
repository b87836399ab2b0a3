/*
 * Loads item definitions into Entries by key. ItemTableEntry reads ten fixed columns with
 * int.Parse and casts the category, quality and effect numbers to their enums. The table keeps
 * only the first entry for each key, returning null from _MakeEntry for repeats.
 */
using System;
using System.Collections.Generic;

/// <summary> 物品種類 (0 為一般材料) </summary>
public enum EItemCategory
{
    CONVERTIBLE = 1,                                          //可兌換
    USE = 2,                                                  //可使用
    GIFT = 3,                                                 //禮包 (present_table 全部給予)
    LUCKY_BAG = 4,                                            //福袋 (present_table 取其一)
}

/// <summary> 物品品質 (角色卡的品質為此值 + 1) </summary>
public enum EItemQuality
{
    WHITE = 0,
    GREEN = 1,
    BLUE = 2,
    PURPLE = 3,
    ORANGE = 4,
}

/// <summary> 物品使用效果 (None 為無效果) </summary>
public enum EItemEffect
{
    None = 0,
}

public class ItemTableEntry : GUtTableEntry
{
    public int ID;                                               //Item ID
    public string Icon;                                        //Icon檔名
    public int UseLevel;                                   
    public EItemCategory Category;               //Item type

    public int Type;                                          //android item ID
    public EItemQuality Quality;                       //Item quality
    public EItemEffect Effect;
    public int UseID;                                       
    public bool IsCanSale;                                 //物品銷售
    public int Price;                                    //物品售出價格

    /// <summary>
    /// Every numeric column uses int.Parse, so an empty cell anywhere in the ten columns throws
    /// FormatException rather than taking a default. Icon keeps the raw cell text.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int iIndex = 0;
        ID = int.Parse(sRow[iIndex]);
        ++iIndex;
        Icon = sRow[iIndex];
        ++iIndex;
        UseLevel = int.Parse(sRow[iIndex]);
        ++iIndex;
        // The enum casts do no range check. A category of 0 or 9 is stored even though
        // EItemCategory names neither, and the same holds for Quality and Effect.
        Category = (EItemCategory)(int.Parse(sRow[iIndex]));
        ++iIndex;
        Type = int.Parse(sRow[iIndex]);
        ++iIndex;
        Quality = (EItemQuality)(int.Parse(sRow[iIndex]));
        ++iIndex;
        Effect = (EItemEffect)(int.Parse(sRow[iIndex]));
        ++iIndex;             
        UseID = int.Parse(sRow[iIndex]);
        ++iIndex;

        // Any positive value makes the item sellable, while 0 and negative values both give false.
        // Price is read whether or not the item can be sold.
        if (int.Parse(sRow[iIndex]) <= 0)
            IsCanSale = false;
        else
            IsCanSale = true;
        ++iIndex;


        Price = int.Parse(sRow[iIndex]);
        ++iIndex;
    }
}

/// <summary> 表格的載入 </summary>
public class CItemTable : GUtTableLoader
{
    //-- Member ---
    public Dictionary<int, ItemTableEntry> Entries = new Dictionary<int, ItemTableEntry>();

    protected override GUtTableEntry _MakeEntry(int key)
    {
        if (Entries.ContainsKey(key))
            return null;

        ItemTableEntry Entry = new ItemTableEntry();
        Entries.Add(key, Entry);

        return Entry;
    }
}
