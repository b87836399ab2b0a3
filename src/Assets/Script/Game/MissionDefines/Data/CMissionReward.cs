/*
 * Parses one reward row: ID, experience and coin, then up to four (type, ID) pairs counted into
 * Rewards.
 */
using System;
using System.Collections.Generic;

namespace Game.MissionDefines
{
    /// <summary>
    /// 任务奖励 (LevelReward 的一行, 栏位同 StageRewardEntry)
    /// </summary>
    public sealed class CMissionReward
    {
        public struct RewardPair
        {
            public int RewardType;  //  0: 物品, 1: 卡片 (ERewardType)
            public int RewardID;

            public RewardPair(int rewardType, int rewardID)
            {
                RewardType = rewardType;
                RewardID = rewardID;
            }
        }

        private const int RewardCount = 4;

        public int RewardID = 0;

        public int Exp = 0;

        public int Coin = 0;

        //  奖励 -> 数量 (同一奖励出现几次即给几个)
        public Dictionary<RewardPair, int> Rewards = new Dictionary<RewardPair, int>();

        //  RewardID, Exp, Coin, 之后每两栏为一项奖励 (种类, ID); ID 为 0 或空白表示没有
        public bool SerializeFrom(string[] rows)
        {
            if (rows == null || rows.Length < 3)
                return false;

            if (!Int32.TryParse(rows[0], out RewardID))
                return false;

            if (!Int32.TryParse(rows[1], out Exp))
                return false;

            if (!Int32.TryParse(rows[2], out Coin))
                return false;

            // Clearing first keeps a second parse from adding to old counts; an earlier bad column
            // returns before this runs.
            Rewards.Clear();
            for (int i = 0; i < RewardCount; ++i)
            {
                int column = 3 + i * 2;
                // Reading stops at the first pair without its ID column: 8 columns give pairs 3-4
                // and 5-6, and column 7 is dropped.
                if (column + 1 >= rows.Length)
                    break;

                int rewardType, rewardID;
                // A pair whose type or ID fails to parse, or whose ID is 0 or less, is skipped,
                // and later pairs are still read.
                if (!Int32.TryParse(rows[column], out rewardType) || !Int32.TryParse(rows[column + 1], out rewardID) || rewardID <= 0)
                    continue;

                RewardPair pair = new RewardPair(rewardType, rewardID);
                int count;
                // For a new pair TryGetValue leaves count at 0, so a pair listed twice ends at 2.
                Rewards.TryGetValue(pair, out count);
                Rewards[pair] = count + 1;
            }
            return true;
        }
    }
}
