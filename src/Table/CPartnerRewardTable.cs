/*
 * Stores partner-card drop rows, each giving a stage, a card ID and an amount. PartnerReward
 * collects every stored row for one stage by scanning them all.
 */
using System.Collections.Generic;

//--------------------------------------------------------
//　隱身牌表格
//--------------------------------------------------------
public class CPartnerRewardEntry : GUtTableEntry
{
  public int m_iStageID;                      // 關卡ID
  public int m_iCardID;                         // 夥伴ID
  public int m_iAmount;                         // 幾率

  /// <summary>
  /// Starts at 1, but _Update overwrites it with column 0.
  /// </summary>
  public int m_iID = 1;
  public override void _Update(string[] sRow)
  {
    int iIndex = 0;

    m_iID = int.Parse(sRow[iIndex]);
    ++iIndex;
    m_iStageID = int.Parse(sRow[iIndex]);
    ++iIndex;
    m_iCardID = int.Parse(sRow[iIndex]);
    ++iIndex;
    m_iAmount = int.Parse(sRow[iIndex]);
    ++iIndex;
  }
}

public class CPartnerRewardTable : GUtTableLoader
{
  // 保村用的Dictionary
  public Dictionary<int, CPartnerRewardEntry> m_mapEntry = new Dictionary<int, CPartnerRewardEntry>();

  // 產生
  protected override GUtTableEntry _MakeEntry(int iKey)
  {
    // A fresh entry is always returned so the row is still parsed, but it joins the map only when
    // the key is new. A later row with the same key fills an entry that PartnerReward never sees.
    CPartnerRewardEntry Entry = new CPartnerRewardEntry();
    if (!m_mapEntry.ContainsKey(iKey))
      m_mapEntry.Add(iKey, Entry);

    return Entry;
  }

  /// <summary>
  /// 搜尋該關卡的出場隱身牌
  /// </summary>
  /// <param name="iStageID"> 關卡ID </param>
  /// <returns> 隱身牌列表 </returns>
  public List<CPartnerRewardEntry> PartnerReward(int iStageID)
  {
    // Builds a new list on each call; a stage with no rows gives an empty list, not null.
    List<CPartnerRewardEntry> List = new List<CPartnerRewardEntry>();
    foreach (CPartnerRewardEntry Entry in m_mapEntry.Values)
    {
      if (Entry.m_iStageID == iStageID)
        List.Add(Entry);
    }

    return List;
  }
}
