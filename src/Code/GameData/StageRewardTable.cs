/*
 * Holds stage rewards by key. _MakeEntry creates and registers one StageRewardEntry per new key,
 * returning null for a repeat, and _Update fills it from a row: three fixed columns, then four
 * type/ID pairs.
 */
using System.Collections.Generic;

/// <summary>
/// 奖励种类 (与任务奖励 CMissionReward.RewardPair.RewardType 相同)
/// </summary>
public enum ERewardType
{
    ITEM = 0,
    CARD = 1,
}

public class StageRewardEntry : GUtTableEntry
{
    private const int RewardCount = 4;

    public int RewardID;
    public int EXP;
    public int Coin;
    public ERewardType[] RewardTypes;
    public int[] ItemOrCardIDs;

    public StageRewardEntry()
        : base()
    {
        // The arrays are sized once here, so each _Update overwrites the same four slots.
        RewardTypes = new ERewardType[RewardCount];
        ItemOrCardIDs = new int[RewardCount];
    }

    // RewardID, EXP, Coin, 之后每两栏为一项奖励 (种类, 物品或卡片ID); ID 为 0 表示没有
    public override void _Update(string[] data)
    {
        RewardID = ToInt32(data, 0, 0);
        EXP = ToInt32(data, 1, 0);
        Coin = ToInt32(data, 2, 0);
        for (int i = 0; i < RewardCount; i++)
        {
            // Pair i reads its type from column 3 + 2i and its ID from 4 + 2i. The last pair (i =
            // 3) uses columns 9 and 10. Any integer is cast to ERewardType without a range check.
            RewardTypes[i] = (ERewardType)ToInt32(data, 3 + i * 2, 0);
            ItemOrCardIDs[i] = ToInt32(data, 4 + i * 2, 0);
        }
    }
}
public class StageRewardTable : GUtTableLoader
{
    public Dictionary<int, StageRewardEntry> Entries;

    public StageRewardTable()
        : base()
    {
        Entries = new Dictionary<int, StageRewardEntry>();
    }

    protected override GUtTableEntry _MakeEntry(int key)
    {
        if (Entries.ContainsKey(key))
        {
            return null;
        }

        StageRewardEntry entry = new StageRewardEntry();
        Entries.Add(key, entry);

        return entry;
    }
} //class StageRewardTable : GUtTableLoader
