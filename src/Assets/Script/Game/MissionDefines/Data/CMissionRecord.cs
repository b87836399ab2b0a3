/*
 * Keeps a player's progress on one mission, read from a tab row or a JSON object. Its state is
 * worked out lazily: both SerializeFrom methods set IsDirty, and CurrentState then asks the
 * OnGetMissionState callback for a fresh value. With no callback the cached state is returned,
 * which is UnAvailable until a callback has run. IsTrackable builds on CurrentState, and CompareTo
 * orders records by ID, then finish count, then progress.
 */
using System;
using GLib;

namespace Game.MissionDefines
{
    /// <summary>
    /// 玩家的任务记录 (伺服器 missionrecord/*)
    /// </summary>
    public sealed class CMissionRecord
    {
        public enum EMissionState
        {
            UnAvailable = -1,   //  等级或前置任务不符
            IsAvailable = 0,    //  可接受
            IsActive = 1,       //  进行中
            IsFinish = 2,       //  已达成, 可领奖
            IsOver = 3,         //  已领奖 (或次数用完)

            /// <summary>
            /// UNKNOWN has the same value as IsAvailable (0), so a switch cannot list both.
            /// </summary>
            UNKNOWN = IsAvailable,
        }

        public delegate EMissionState GetMissionStateHandler(CMissionRecord sender);

        public int MissionID = 0;

        //  已完成 (领奖) 的次数
        public int MissionFinishTime = 0;

        //  目前进度, -1 表示尚未接受
        public int MissionProgress = -1;

        //  为 true 时, 下次读取 CurrentState 会以 OnGetMissionState 重新计算
        public bool IsDirty = true;

        public GetMissionStateHandler OnGetMissionState = null;

        private EMissionState m_eCurrentState = EMissionState.UnAvailable;

        public EMissionState CurrentState
        {
            get
            {
                // IsDirty is not cleared here, so while it stays true each read calls the handler
                // again.
                if (IsDirty && OnGetMissionState != null)
                    m_eCurrentState = OnGetMissionState(this);
                return m_eCurrentState;
            }
        }

        //  列在任务清单中 (可接受, 进行中, 可领奖)
        public bool IsTrackable
        {
            get
            {
                EMissionState state = CurrentState;
                return state != EMissionState.UnAvailable && state != EMissionState.IsOver;
            }
        }

        public int CompareTo(CMissionRecord other)
        {
            // A null other sorts before this record.
            if (other == null)
                return 1;

            int result = MissionID.CompareTo(other.MissionID);
            if (result == 0)
                result = MissionFinishTime.CompareTo(other.MissionFinishTime);
            if (result == 0)
                result = MissionProgress.CompareTo(other.MissionProgress);
            return result;
        }

        public bool SerializeFrom(string[] rows)
        {
            if (rows == null || rows.Length < 3)
                return false;

            if (!Int32.TryParse(rows[0], out MissionID))
                return false;

            if (!Int32.TryParse(rows[1], out MissionFinishTime))
                return false;

            // All three columns must parse; a failure partway leaves earlier fields overwritten
            // and IsDirty unchanged.
            if (!Int32.TryParse(rows[2], out MissionProgress))
                return false;

            IsDirty = true;
            return true;
        }

        public bool SerializeFrom(JSONObject json)
        {
            if (json == null || json.type != JSONObject.Type.OBJECT)
                return false;

            GUtJsSerializeRead reader = new GUtJsSerializeRead(json);
            // Only a failed MissionID read returns false; the results of the other two reads are
            // not checked.
            if (!reader.Serialize("MissionID", ref MissionID))
                return false;

            reader.Serialize("MissionFinishTime", ref MissionFinishTime);
            reader.Serialize("MissionProgress", ref MissionProgress);

            IsDirty = true;
            return true;
        }
    }
}
