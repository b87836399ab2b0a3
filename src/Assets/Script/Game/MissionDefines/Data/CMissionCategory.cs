/*
 * Holds one mission category row. SerializeFrom reads only the ID and name, while other code fills
 * and reads the mission list, the flag state and the dirty mark.
 */
using System;
using System.Collections.Generic;

namespace Game.MissionDefines
{
    /// <summary>
    /// 任务类别 (MissionCategoryTable 的一行) 与其中列出的任务
    /// </summary>
    public sealed class CMissionCategory
    {
        [Flags]
        public enum ECategoryState
        {
            Clean = 0,
            HasUpdate = 1,      //  有新增或变更的任务
            HasRemove = 2,      //  有移出清单的任务
        }

        public int CategoryID = 0;

        public string CategoryName = string.Empty;

        //  目前列在清单中的任务
        public List<int> MissionIDs = new List<int>();

        public ECategoryState CurrentState = ECategoryState.Clean;

        //  MissionIDs 有变动, UI 需要重新载入
        public bool IsDirty = true;

        public bool HasNew
        {
            // Only the HasUpdate bit is tested, so a state of HasUpdate | HasRemove (3) still
            // counts as new.
            get { return (CurrentState & ECategoryState.HasUpdate) == ECategoryState.HasUpdate; }
        }

        public bool SerializeFrom(string[] rows)
        {
            if (rows == null || rows.Length < 2)
                return false;

            // On a non-numeric ID, TryParse leaves CategoryID at 0 and the name keeps its old
            // value.
            if (!Int32.TryParse(rows[0], out CategoryID))
                return false;

            CategoryName = rows[1];
            return true;
        }
    }
}
