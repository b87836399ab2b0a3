/*
 * Reads one mission text row: columns 0 to 3 hold the ID, name, goal and description, and
 * SerializeFrom returns false on fewer than four columns or a non-numeric ID.
 */
using System;

namespace Game.MissionDefines
{
    /// <summary>
    /// 任务的文字 (QuestTip 的一行)
    /// </summary>
    public sealed class CMissionContext
    {
        public int MissionID = 0;

        public string MissionName = string.Empty;

        public string MissionGoal = string.Empty;

        public string MissionDescription = string.Empty;

        public bool SerializeFrom(string[] rows)
        {
            if (rows == null || rows.Length < 4)
                return false;

            if (!Int32.TryParse(rows[0], out MissionID))
                return false;

            MissionName = rows[1];
            MissionGoal = rows[2];
            MissionDescription = rows[3];
            return true;
        }
    }
}
