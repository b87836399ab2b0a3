/*
 * Loads shop item rows into entries keyed by row key, with the first row kept when a key repeats.
 * Each entry reads 18 columns in a fixed order through the base class's ToInt32 and ToFloat
 * helpers.
 */
using System.Collections.Generic;

public class CShopEntry : GUtTableEntry
{
    public int m_iID;
    public int m_iItemType;
    public int m_iItemID;
    public int m_iAmount;

    public int m_iCategory;// 商品类别
    public int m_iHot;	// 是否热销
    public int m_iLV;	// 等级限制 ，大于0时需要玩家等级满足此限制才开放，否则不开放
    public int m_iOrder;	// 排列顺序
    public int m_iLimitedAmount;	// 售出商品的限量，0不限量
    public int m_iMoney;	// 价值软妹币 0 不可用软妹币购买或出售
    public float m_fPrice;	// 药丸	物品出售价格（原始）
    public float m_fSPPrice;	// 现价	对应物品的出售价格（打折之后）
    public int m_iSellingMoney;	// 可出售的软妹币价格 0为不可出售
    public int m_iSellingPrice;	// 可出售的物品 0不可出售
    public int m_iLimiteOnSale;	// 出售限制类型 0完全不限制、1限制最大出售个数、2限制最大出售金额
    public int m_iLimiteTimes;	// 玩家可重复购买/出售(药丸/软妹币)增加次数（0=不限制，1=可购买１次...）
    public int m_iSystem;	// 结构限制，0=商城，1=所有使用Token的入口，2=只在Token商店中可用
    public int m_iOpen;	// 是否开放，0不开放，1=开放，通过此字段可方便开关商品

    public CShopEntry()
        : base()
    {
    }

    /// <summary>
    /// Columns 0–15 fill the fields from m_iID through m_iLimiteTimes in declaration order; column
    /// 16 is m_iSystem and column 17 is m_iOpen.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int iUsed = 0;
        m_iID = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iItemType = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iItemID = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iAmount = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iCategory = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iHot = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iLV = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iOrder = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iLimitedAmount = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iMoney = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_fPrice = ToFloat(sRow, iUsed, 0);
        iUsed++;
        m_fSPPrice = ToFloat(sRow, iUsed, 0);
        iUsed++;
        m_iSellingMoney = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iSellingPrice = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iLimiteOnSale = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iLimiteTimes = ToInt32(sRow, iUsed, 0);
        iUsed++;
        // With iUsed at 16, m_iSystem is read only when the row has at least 18 cells. With a
        // 17-cell row it keeps its default 0. m_iOpen is still read from index 17 because iUsed
        // advances either way.
        if (iUsed + 1 < sRow.Length)
        {
            m_iSystem = ToInt32(sRow, iUsed, 0);
        }
        iUsed++;
        m_iOpen = ToInt32(sRow, iUsed, 0);
        iUsed++;
    }
}

public class CShopTable : GUtTableLoader
{
    public Dictionary<int, CShopEntry> m_mapEntry = new Dictionary<int, CShopEntry>();
    public CShopTable()
        : base()
    {
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // A repeated key returns null, so the first row wins.
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        CShopEntry kNewEntry = new CShopEntry();
        m_mapEntry.Add(iKey, kNewEntry);
        return kNewEntry;
    }
}
