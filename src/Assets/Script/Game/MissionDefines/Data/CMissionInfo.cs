/*
 * Parses one mission definition row of at least 14 integer columns into fields. SerializeFrom
 * either sets every field or, on a short row or a bad column, sets none.
 */
using System;

namespace Game.MissionDefines
{
    /// <summary>
    /// 任务定义 (QuestTable 的一行)
    /// </summary>
    public sealed class CMissionInfo
    {
        /// <summary>
        /// This sets both the minimum row length and how many columns are read, so adding a column
        /// means raising it and extending the assignments below.
        /// </summary>
        private const int ColumnCount = 14;

        public int MissionID = 0;

        public int MissionCategoryID = 0;

        //  等级限制, 0 表示不限
        public int MissionMinimumLevel = 0;
        public int MissionMaximumLevel = 0;

        //  前置任务, 0 表示没有
        public int MissionRequirementID = 0;

        //  0: 只能完成一次, 1: 可重复完成 MissionRepeatTime 次
        public int MissionRepeatable = 0;
        public int MissionRepeatTime = 0;

        public bool MissionIsAutoAccept = false;

        //  [0] 目标种类, [1] 目标数量 (MissionProgress 达到此值即完成)
        public int[] MissionGoalParameters = new int[2];

        public int MissionRewardID = 0;

        //  进行中时打开的 UI (CUIControlHandlerManager 的 HandlerID), 0 表示没有
        public int MissionTriggerUIID = 0;

        //  [0] 接受任务后播放的 AVG, [1] 完成任务后播放的 AVG; 0 表示没有
        public int[] MissionTriggerUIParameters = new int[2];

        public bool SerializeFrom(string[] rows)
        {
            if (rows == null || rows.Length < ColumnCount)
                return false;

            // Every column is parsed into a scratch array first, so a bad column returns false
            // with no field changed; columns past 13 are ignored.
            int[] values = new int[ColumnCount];
            for (int i = 0; i < ColumnCount; ++i)
            {
                if (!Int32.TryParse(rows[i], out values[i]))
                    return false;
            }

            MissionID = values[0];
            MissionCategoryID = values[1];
            MissionMinimumLevel = values[2];
            MissionMaximumLevel = values[3];
            MissionRequirementID = values[4];
            MissionRepeatable = values[5];
            MissionRepeatTime = values[6];
            // Any nonzero value turns auto-accept on, for example 1 or -1.
            MissionIsAutoAccept = values[7] != 0;
            MissionGoalParameters[0] = values[8];
            MissionGoalParameters[1] = values[9];
            MissionRewardID = values[10];
            MissionTriggerUIID = values[11];
            MissionTriggerUIParameters[0] = values[12];
            MissionTriggerUIParameters[1] = values[13];
            return true;
        }
    }
}
