/*
 * Loads the mission definition tables (mission info, tips, categories, level rewards)
 * asynchronously into dictionaries keyed by ID, then keeps the player's mission records in step
 * with a web service and works out each record's state from those definitions. Initialize starts
 * the table loads and hooks scene loading, and entering the main menu or world map starts a sync
 * whose callback merges server records through _UpdateMissionState. It then gathers auto-accept
 * missions, sends them as one accept-list request and re-syncs with forced flags until none are
 * left. Records get _GetMissionState as their state callback, which recomputes only while a record
 * is dirty. Category mission lists, the finishable-count cache and the syncing flags are shared by
 * every callback, and the mission UI is disabled while accept or finish requests run and
 * re-enabled when the chain ends.
 */
using System.Collections;
using System.Collections.Generic;
using GLib;
using UnityEngine;
using WebService;
using Game.UtilityExtension;

namespace Game.MissionDefines
{
    /// <summary>
    /// 任务数据存储中心
    /// </summary>
    public sealed class CMissionDataStorage
    {
        //  Variables.
        private bool            m_bInitialize       = false;
        /// <summary>
        /// Set while an accept request or its follow-up sync is running. It is sent as "AcceptSync"
        /// in the sync request, and while it is set, newly tracked missions overwrite their
        /// category's flags with HasUpdate.
        /// </summary>
        private bool            m_bAcceptSync       = false;
        /// <summary>
        /// Starts true, so the first sync after launch sends "ForceSync". It is cleared once a sync
        /// response has been parsed and set again after a successful accept-list request.
        /// </summary>
        private bool            m_bForceSync        = true;
        /// <summary>
        /// Covers both the record sync/finish chain and the item bag reload started after a mission
        /// is finished. SyncMissionRecord will not start while either flag is set.
        /// </summary>
        public  bool            IsSyncing           {   get { return m_bIsSyncing || m_bIsSyncingPlayer; } }
        private bool            m_bIsSyncing        = false;
        private bool            m_bIsSyncingPlayer  = false;
        /// <summary>
        /// _UpdateAllMissionRecord reads this once, marks every record dirty so its state is
        /// recomputed, then clears it. It is set whenever a server record is merged.
        /// </summary>
        private bool            m_bForceUpdateState = false;    // force update state for every task(eg. at player level up)

        /// <summary>
        /// Keyed by MissionID. Every path here that stores a record first requires its ID to be
        /// present in this dictionary.
        /// </summary>
        private Dictionary<int, CMissionInfo> m_MissionInfos    = new Dictionary<int, CMissionInfo>();
        /// <summary>
        /// Keyed by MissionID. When the server sends changes to an existing entry, the values are
        /// copied into it in place rather than replacing the instance, so references held elsewhere
        /// stay current.
        /// </summary>
        private Dictionary<int, CMissionRecord> m_MissionRecords= new Dictionary<int, CMissionRecord>();
        private Dictionary<int, CMissionContext> m_MissionContexts = new Dictionary<int, CMissionContext>();
        private Dictionary<int, CMissionCategory> m_MissionCategories = new Dictionary<int, CMissionCategory>();
        private Dictionary<int, CMissionReward> m_MissionRewards = new Dictionary<int, CMissionReward>();
        /// <summary>
        /// IsInitialized stays false until the parse callback removes each task from this list.
        /// </summary>
        private List<CWWWAssist> m_Tasks            = new List<CWWWAssist>(); // working WWW task list

        /// <summary>
        /// Holds "Table/&lt;name&gt;" paths. Each is added before its async load starts and removed
        /// in the load callback.
        /// </summary>
        private List<string> m_AssetAsyncTasks      = new List<string>();

        /// <summary>
        /// Rebuilt by _CheckAutoAcceptMission. It holds only auto-accept missions whose state came
        /// out IsAvailable, and all of them are sent together in one accept-list request.
        /// </summary>
        private Dictionary<int, CMissionInfo> m_AutoAcceptMissions = new Dictionary<int, CMissionInfo>();
        /// <summary>
        /// Cache for ExistFinishableMissions. The dirty flag is raised whenever _UpdateMissionState
        /// changes a category list, and the count is rebuilt on the next read.
        /// </summary>
        private bool m_bFinishableMissionDirty  = false;
        private int  m_iFinishableMissionCount  = 0;

        /// <summary>
        /// Prefix added in front of every web service action name.
        /// </summary>
        private string  m_sRequestRoot          = "missionrecord/";

        #region Singletone
        /// <summary>
        /// Created once, when the type is initialized. The private constructor stops any other
        /// instance from being made.
        /// </summary>
        static private readonly CMissionDataStorage instance = new CMissionDataStorage();
        static public CMissionDataStorage Instance
        {
            get { return instance; }
        }

        private CMissionDataStorage()
        {

        }

        /// <summary>
        /// Drops the collections and detaches _OnSceneLoaded from the scene-load event, but only if
        /// the CommonData daemon still exists.
        /// </summary>
        ~CMissionDataStorage()
        {
            m_MissionInfos      = null;
            m_MissionRecords    = null;
            m_MissionContexts   = null;
            m_MissionCategories = null;
            m_MissionRewards    = null;
            m_AutoAcceptMissions= null;
            m_Tasks             = null;
            m_AssetAsyncTasks   = null;

            if ( CDaemon<CommonData>.Instance != null )
                CDaemon<CommonData>.Instance.OnSceneLoadCallback -= _OnSceneLoaded;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The first call queues four async table loads and hooks scene loading. It returns true at
        /// once while the tables are still loading, so callers must poll IsInitialized to know when
        /// the data is ready. Later calls do nothing.
        /// </summary>
        public bool Initialize()
        {
            if (!m_bInitialize)
            {
                //  load tables.
                _LoadTable("QuestTable", _ParseMissionInfo);
                _LoadTable("QuestTip", _ParseMissionContext);
                _LoadTable("MissionCategoryTable", _ParseMissionCategory);
                _LoadTable("LevelReward", _ParseMissionReward);

                //  add level load callback.
                CDaemon<CommonData>.Instance.OnSceneLoadCallback += _OnSceneLoaded;
                m_bInitialize = true;
            }

            return m_bInitialize;
        }

        /// <summary>
        /// True only once Initialize has run and every queued table load and WWW task has finished.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                bool bInitialized = m_bInitialize;
                bInitialized = bInitialized && (m_AssetAsyncTasks.Count == 0);
                bInitialized = bInitialized && (m_Tasks.Count == 0);
                return bInitialized;
            }
        }

        /// <summary>
        /// 查询所有任务信息
        /// </summary>
        public Dictionary<int, CMissionInfo> MissionInfos
        {
            get { return m_MissionInfos; }
        }
        /// <summary>
        /// 查询玩家的任务记录.(key = missionID)
        /// </summary>
        public Dictionary<int, CMissionRecord> MissionRecords
        {
            get { return m_MissionRecords; }
        }
        /// <summary>
        /// 任务上下文信息
        /// </summary>
        public Dictionary<int, CMissionContext> MissionContexts
        {
            get { return m_MissionContexts; }
        }
        /// <summary>
        /// 任务类别定义
        /// </summary>
        public Dictionary<int, CMissionCategory> MissionCategories
        {
            get { return m_MissionCategories; }
        }
        /// <summary>
        /// 等级奖励
        /// </summary>
        public Dictionary<int, CMissionReward> MissionRewards
        {
            get { return m_MissionRewards; }
        }

        /// <summary>
        /// Recounts the records in IsFinish only when the dirty flag is set; otherwise it returns
        /// the cached answer. For example, if a merge makes two records finishable, the next read
        /// counts 2 and the property keeps returning true until a category changes again.
        /// </summary>
        public bool ExistFinishableMissions
        {
            get
            {
                if (m_bFinishableMissionDirty)
                {
                    m_iFinishableMissionCount = 0;
                    foreach (KeyValuePair<int, CMissionRecord> pair in MissionRecords)
                    {
                        if (pair.Value.CurrentState == CMissionRecord.EMissionState.IsFinish)
                            m_iFinishableMissionCount++;
                    }

                    m_bFinishableMissionDirty = false;
                }

                return m_iFinishableMissionCount > 0;
            }
        }

        /// <summary>
        /// Unknown IDs are ignored. Otherwise the record's current state decides whether the
        /// mission is accepted, tracked or finished.
        /// </summary>
        public void ActivateMission(int missionID)
        {
            CMissionInfo missionInfo;
            if (!m_MissionInfos.TryGetValue(missionID, out missionInfo))
                return;

            _ActivateMission(missionInfo);
        }

        public void UpdateAllMissionRecord()
        {
            _UpdateAllMissionRecord();
        }

        /// <summary>
        /// Silently skipped until the tables have loaded and while any sync is running, so
        /// overlapping calls are dropped rather than queued.
        /// </summary>
        public void SyncMissionRecord(bool reconnect)
        {
            if (!IsInitialized)
                return;

            if (IsSyncing)
                return;

            _SyncMissionRecord(reconnect);
        }

        public int GetFirstLoadMissionID()
        {
            // -1 normally matches no mission, so no category gets priority.
            return this.GetFirstLoadMissionID(-1);
        }
        /// <summary>
        /// Picks the trackable mission to show first, or returns -1 when no record is trackable.
        /// The first trackable record seeds the choice, and each later one is compared with the
        /// current best using the rules below. A mission in the same category as OriginalMissionID
        /// is preferred over any mission outside that category.
        /// </summary>
        public int GetFirstLoadMissionID(int OriginalMissionID)
        {
            CMissionInfo bestMissionInfo = null;
            CMissionRecord bestMissionRecord = null;
            CMissionInfo visitMissionInfo = null;

            this.m_MissionInfos.TryGetValue(OriginalMissionID, out visitMissionInfo);
            int originalCategoryID = (visitMissionInfo == null ? -1 : visitMissionInfo.MissionCategoryID);
            foreach (KeyValuePair<int, CMissionRecord> pair in MissionRecords)
            {
                if (!pair.Value.IsTrackable)
                    continue;

                // The indexer finds an entry because every path in this class that adds a record
                // checks its MissionID against m_MissionInfos first.
                CMissionInfo newMissionInfo = MissionInfos[pair.Key];

                // 取第一个記錄
                if (bestMissionInfo == null)
                {
                    bestMissionInfo = newMissionInfo;
                    bestMissionRecord = pair.Value;
                    continue;
                }

                bool isNotSysMission = false;
                // 任務狀態比較容易取得，先比較
                if (bestMissionRecord.CurrentState == CMissionRecord.EMissionState.UnAvailable &&
                        pair.Value.CurrentState != CMissionRecord.EMissionState.UnAvailable)
                {
                    bestMissionInfo = newMissionInfo;
                    bestMissionRecord = pair.Value;
                }
                else // 基於任務狀態比較其餘項目
                {
                    // 狀態優於舊任務或是其他項目與舊任務相同
                    int MissionStateResult = ((int)pair.Value.CurrentState).CompareTo((int)bestMissionRecord.CurrentState);
                    int MissionIDResult = newMissionInfo.MissionID.CompareTo(bestMissionInfo.MissionID);
                    int CategoryIDResult = newMissionInfo.MissionCategoryID.CompareTo(bestMissionInfo.MissionCategoryID);
                    int OriginalResult = newMissionInfo.MissionCategoryID.CompareTo(originalCategoryID);
                    int BestOriginalResult = bestMissionInfo.MissionCategoryID.CompareTo(originalCategoryID);

                    // Any one of these is enough for the candidate to win: a higher state enum
                    // value, a lower mission ID, or a lower category ID.
                    isNotSysMission = MissionStateResult > 0 || MissionIDResult < 0 || CategoryIDResult < 0;
                    // The original category overrides the checks above. For example, with the
                    // original mission in category 3 and the best being mission 10 in category 3,
                    // candidate mission 5 in category 2 wins on ID, but this rule keeps mission 10
                    // because only the best is in category 3.
                    if (OriginalResult == 0 && BestOriginalResult != 0)
                        isNotSysMission = true;
                    else if (OriginalResult != 0 && BestOriginalResult == 0)
                        isNotSysMission = false;
                    if (isNotSysMission)// 所有狀態大於舊任務
                    {
                        bestMissionInfo = newMissionInfo;
                        bestMissionRecord = pair.Value;
                    }
                }
            }

            if (bestMissionInfo == null)
                return -1;

            return bestMissionInfo.MissionID;
        }
        #endregion

        #region Private Methods
        private void _EnableMissionUI(bool enable)
        {
            // Unity's object truth test skips the call when the mission UI does not exist.
            if (UIMissionMainControl.Instance)
                UIMissionMainControl.Instance.EnableUI(enable);
        }

        private void _UpdateMissionUI()
        {
            if (UIMissionMainControl.Instance)
                UIMissionMainControl.Instance.Refresh();
        }

        private void _ShowUI(int UIHandlerID, string command)
        {
            Debug.LogWarning("to implement: CMissionDataStorage._ShowUI:" + UIHandlerID + " \"" + command + "\"");
            // Forwards the command line to the UI handler registered under UIHandlerID.
            CUIControlHandlerManager.Instance.ProcessCommandLineToHandler(UIHandlerID, command);
        }

        /// <summary>
        /// Only these two scene names start a sync, without reconnect. Any other scene just logs
        /// its name.
        /// </summary>
        private void _OnSceneLoaded(string levelName)
        {
            if (levelName == "MainMenu" || levelName == "WorldMap")
                SyncMissionRecord(false);
            else
                Debug.Log(levelName);
        }
        #endregion

        #region Parse Functions
        /// <summary>
        /// The path is registered before LoadAsync starts, so IsInitialized stays false until the
        /// callback runs. The loader captured in the closure calls the given parse function for
        /// each row. The method always returns true, and load or parse failures are only logged.
        /// </summary>
        private bool _LoadTable(string sFileName, CExtendTableEntry.ParseFunction function)
        {
            CMissionTableLoader TableLoader = new CMissionTableLoader();
            TableLoader.EntryParseFunction = function;

            m_AssetAsyncTasks.Add("Table/" + sFileName);
            Assets.LoadAsync<TextAsset>("Table/" + sFileName, (asset) =>
            {
                if (asset != null)
                {
                    if (!TableLoader.LoadFromAsset(asset))
                        Debug.LogError("CMissionDataStorage: Fail parse table \"Table/" + sFileName + "\"");
                }
                else
                    Debug.LogError("CMissionDataStorage: Fail load table \"Table/" + sFileName + "\"");
                    // This removal runs after success and after failure alike, so a missing or
                    // unparsable table still lets IsInitialized become true.
                    m_AssetAsyncTasks.Remove("Table/" + sFileName);
            });

            return true;
        }

        private bool _LoadTableFromWWW(string url, CWWWAssist.DelegateEvent function)
        {
            // The task stays in m_Tasks, holding IsInitialized at false, until its parse callback
            // removes it.
            CWWWAssist task = CWWWAssist.CreateWWWAssist(url, function);
            m_Tasks.Add(task);

            return true;
        }

        private bool _LoadDataFromWebService(string sAction, string postJson, bool reconnect, System.Action<WebService.CWebServiceResult> fnCallback)
        {
            // Every mission request goes through this call, with the action name prefixed by
            // m_sRequestRoot. The method always returns true.
            CWebService.RequestWithConnectUI(m_sRequestRoot + sAction, postJson, false, reconnect, fnCallback);
            return true;
        }

        /// <summary>
        /// Rows that SerializeFrom rejects are skipped. If a MissionID repeats, the first entry is
        /// kept and the repeat is logged.
        /// </summary>
        private void _ParseMissionInfo(string[] rows)
        {
            CMissionInfo missionInfo = new CMissionInfo();
            if (missionInfo.SerializeFrom(rows))
            {
                if (!m_MissionInfos.ContainsKey(missionInfo.MissionID))
                    m_MissionInfos.Add(missionInfo.MissionID, missionInfo);
                else
                    Debug.LogError("CMissionDataStorage._ParseMissionInfo: Duplicate MissionID: " + missionInfo.MissionID);
            }
        }

        /// <summary>
        /// Follows the same rules as _ParseMissionInfo: rejected rows are skipped, and for a
        /// repeated MissionID the first entry is kept.
        /// </summary>
        private void _ParseMissionContext(string[] rows)
        {
            CMissionContext missionContext = new CMissionContext();
            if (missionContext.SerializeFrom(rows))
            {
                if (!m_MissionContexts.ContainsKey(missionContext.MissionID))
                    m_MissionContexts.Add(missionContext.MissionID, missionContext);
                else
                    Debug.LogError("CMissionDataStorage._ParseMissionContext: Duplicate MissionID: " + missionContext.MissionID);
            }
        }

        private void _ParseMissionCategory(string[] rows)
        {
            CMissionCategory missionCategory = new CMissionCategory();
            if (missionCategory.SerializeFrom(rows))
            {
                if (!m_MissionCategories.ContainsKey(missionCategory.CategoryID))
                    m_MissionCategories.Add(missionCategory.CategoryID, missionCategory);
                else
                    Debug.LogError("CMissionDataStorage._ParseMissionCategory: Duplicate CategoryID: " + missionCategory.CategoryID);
            }
        }

        private void _ParseMissionReward(string[] rows)
        {
            CMissionReward missionReward = new CMissionReward();
            if(missionReward.SerializeFrom(rows))
            {
                if (!m_MissionRewards.ContainsKey(missionReward.RewardID))
                    m_MissionRewards.Add(missionReward.RewardID, missionReward);
                else
                    Debug.LogError("CMissionDataStorage._ParseMissionReward: Duplicate rewardID: " + missionReward.RewardID);
            }
        }

        /// <summary>
        /// Rows for missions not in m_MissionInfos are dropped. Dictionary.Add throws if a record
        /// for that MissionID is already stored.
        /// </summary>
        private void _ParseMissionRecord(string[] rows)
        {
            CMissionRecord record = new CMissionRecord();

            if (record.SerializeFrom(rows))
            {
                if (m_MissionInfos.ContainsKey(record.MissionID))
                {
                    record.IsDirty = true;
                    record.OnGetMissionState = _GetMissionState;
                    m_MissionRecords.Add(record.MissionID, record);
                }
            }
        }

        /// <summary>
        /// Expects the response text to be a JSON array of records. Each record that parses is
        /// merged and forces a full state recompute on the update that follows.
        /// </summary>
        private void _ParseMissionRecordWWW(CWWWAssist sender)
        {
            if (sender == null)
                return;

            JSONObject json = new JSONObject(sender.WWWData.text);
            if (json.type != JSONObject.Type.ARRAY)
                return;

            ArrayList jsonList = json.list;
            foreach (JSONObject recordJSON in jsonList)
            {
                if (recordJSON == null)
                    continue;

                CMissionRecord record = new CMissionRecord();
                if (record.SerializeFrom(recordJSON))
                {
                    _UpdateMissionState(record);
                    m_bForceUpdateState = true;
                }
            }

            //  update
            UpdateAllMissionRecord();

            //  remove task from task list.
            m_Tasks.Remove(sender);
        }

        /// <summary>
        /// A non-zero status ends the sync at once. A resultID of 1 skips merging but still clears
        /// the force flag and runs the update and the auto-accept check. The auto-accept chain then
        /// clears m_bIsSyncing when it finishes.
        /// </summary>
        private void _ParseMissionRecordWebService(WebService.CWebServiceResult result)
        {
            JSONObject json = null;
            int resultStatus = _ParseWebServiceResultJSON(result, out json);
            if (resultStatus != 0)
            {
                m_bIsSyncing = false;
                return;
            }

            if (!json.HasField("resultID") || json.GetField("resultID").n != 1)
            {
                GUtJsSerializeRead jsonSerialize = new GUtJsSerializeRead(json);
                JSONObject jsonSubList = null;
                bool bGetList = jsonSerialize.Serialize("missionList", ref jsonSubList);
                // A missing or empty "missionList" takes the else branch below, which clears every
                // local record. It does not touch the category lists.
                ArrayList jsonList = bGetList ? jsonSubList.list : null;
                if (jsonList != null && jsonList.Count != 0)
                {
                    foreach (JSONObject recordJSON in jsonList)
                    {
                        if (recordJSON == null)
                            continue;

                        CMissionRecord record = new CMissionRecord();
                        if (record.SerializeFrom(recordJSON))
                        {
                            record.IsDirty = true;
                            record.OnGetMissionState = _GetMissionState;
                            _UpdateMissionState(record);
                            m_bForceUpdateState = true;
                        }
                    }
                }
                else
                {
                    // 資料庫沒有記錄，直接砍掉
                    MissionRecords.Clear();
                }
            }

            m_bForceSync = false;
            //  update
            UpdateAllMissionRecord();

            _CheckAutoAcceptMission();
        }

        /// <summary>
        /// For each auto-accept mission, uses the stored record, or a new one with progress -1 and
        /// finish time 0, which _GetMissionState reads as IsAvailable when level and prerequisite
        /// allow. Passing a new record through _UpdateMissionState also stores it in
        /// m_MissionRecords. Only missions whose state comes out IsAvailable are queued, and the
        /// list request is sent afterwards.
        /// </summary>
        private void _CheckAutoAcceptMission()
        {
            m_AutoAcceptMissions.Clear();
            foreach (KeyValuePair<int, CMissionInfo> pair in m_MissionInfos)
            {
                if (pair.Value.MissionIsAutoAccept)
                {
                    CMissionRecord record;
                    m_MissionRecords.TryGetValue(pair.Value.MissionID, out record);
                    if (record == null)
                    {
                        record = new CMissionRecord();
                        record.MissionID = pair.Value.MissionID;
                        record.MissionFinishTime = 0;
                        record.MissionProgress = -1;
                        record.OnGetMissionState = this._GetMissionState;
                    }

                    record.IsDirty = true;
                    _UpdateMissionState(record);
                    if (record.CurrentState == CMissionRecord.EMissionState.IsAvailable)
                        m_AutoAcceptMissions.Add(pair.Value.MissionID, pair.Value);

                }
            }

            _UpdateAutoAcceptMissionRecordList();
        }

        /// <summary>
        /// With an empty queue, it refreshes records and UI, re-enables the UI, ends the sync and
        /// returns false. Otherwise it takes the first queued mission, builds a request body for it
        /// and returns true.
        /// </summary>
        private bool _UpdateAutoAcceptMissionRecord()
        {
            if (m_AutoAcceptMissions.Count == 0)
            {
                UpdateAllMissionRecord();
                _UpdateMissionUI();
                _EnableMissionUI(true);
                m_bIsSyncing = false;
                return false;
            }


            List<CMissionInfo> missionInfos = new List<CMissionInfo>();
            missionInfos.AddRange(m_AutoAcceptMissions.Values);

            CMissionInfo acceptMissionID = missionInfos[0];
            JSONObject raw = new JSONObject();
            raw.AddField("game_account", 1);
            raw.AddField("missionID", acceptMissionID.MissionID);

            return true;
        }

        /// <summary>
        /// On resultID 0, merges the returned record. It then removes from the queue the mission
        /// named in the response and moves on to the next. A failed request status returns early
        /// and leaves the queue unchanged.
        /// </summary>
        private void _UpdateAutoAcceptMissionRecordCallback(WebService.CWebServiceResult result)
        {
            JSONObject json = null;
            int resultStatus = _ParseWebServiceResultJSON(result, out json);
            if (resultStatus != 0)
                return;

            GUtJsSerializeRead jsonSerialize = new GUtJsSerializeRead(json);
            int int_resultID = -1;
            JSONObject json_misionRecord = null;
            jsonSerialize.Serialize("resultID", ref int_resultID);
            jsonSerialize.Serialize("missionRecord", ref json_misionRecord);
            if (int_resultID == 0)
            {
                CMissionRecord missionRecord = new CMissionRecord();
                missionRecord.OnGetMissionState = this._GetMissionState;
                if (missionRecord.SerializeFrom(json_misionRecord))
                {
                    CMissionInfo missionInfo = null;
                    m_MissionInfos.TryGetValue(missionRecord.MissionID, out missionInfo);
                    missionRecord.IsDirty = true;
                    missionRecord.OnGetMissionState = _GetMissionState;
                    this._UpdateMissionState(missionInfo, missionRecord);
                }
            }
            // Reads the ID from the response record, so the queue entry removed is the one the
            // server names.
            int acceptMissionID = (int)json_misionRecord.GetField("MissionID").n;
            m_AutoAcceptMissions.Remove(acceptMissionID);
            _UpdateAutoAcceptMissionRecord();
        }

        /// <summary>
        /// Sets the syncing flag before the request is sent and shows the syncing-all state in the
        /// mission UI. The two optional fields are included only while their flags are set, so the
        /// body can be an empty object.
        /// </summary>
        private void _SyncMissionRecord(bool reconnect)
        {
            m_bIsSyncing = true;

            if (UIMissionMainControl.Instance != null)
                UIMissionMainControl.Instance.TriggerSyncing(UIMissionMainControl.eSyncingMode.SYNCING_ALL, -1);

            JSONObject raw = new JSONObject();
            if (m_bForceSync)
                raw.AddField("ForceSync", 1);
            if (m_bAcceptSync)
                raw.AddField("AcceptSync", 1);
            _LoadDataFromWebService("JSON_syncRecords", raw.ToString(), reconnect, _ParseMissionRecordWebService);
        }

        /// <summary>
        /// needRefresh records whether any record changed a category's mission list or flags. Only
        /// then are the UI refreshed and auto-accept missions checked again, which keeps the check
        /// from running on every update.
        /// </summary>
        private void _UpdateAllMissionRecord()
        {
            bool needRefresh = false;
            bool thisNeedRefresh = false;
            foreach (KeyValuePair<int, CMissionRecord> pair in m_MissionRecords)
            {
                if (m_bForceUpdateState)
                    pair.Value.IsDirty = true;

                thisNeedRefresh = _UpdateMissionState(pair.Value);
                needRefresh = needRefresh || thisNeedRefresh;
            }

            m_bForceUpdateState = false;

            if (needRefresh)
            {
                _UpdateMissionUI();
                _CheckAutoAcceptMission();
            }
        }
        /// <summary>
        /// An empty queue ends the sync chain: records and UI are refreshed, the UI is re-enabled,
        /// and both the accept and syncing flags are cleared. Otherwise all queued IDs are sent in
        /// one request with reconnect. For example, queued IDs 101 and 205 become
        /// {"missionIDList":[101,205]}.
        /// </summary>
        private bool _UpdateAutoAcceptMissionRecordList()
        {
            if (m_AutoAcceptMissions.Count == 0)
            {
                UpdateAllMissionRecord();
                _UpdateMissionUI();
                _EnableMissionUI(true);
                m_bAcceptSync = false;
                m_bIsSyncing = false;
                return false;
            }

            List<CMissionInfo> missionInfos = new List<CMissionInfo>();
            missionInfos.AddRange(m_AutoAcceptMissions.Values);

            List<JSONObject> jList = new List<JSONObject>();
            foreach (CMissionInfo mission in missionInfos)
            {
                // IDs are sent as float JSON numbers, which hold integers exactly up to
                // 16,777,216.
                jList.Add(new JSONObject((float)mission.MissionID));
            }

            JSONObject jSubList = new JSONObject(JSONObject.Type.ARRAY);
            jSubList.list.AddRange(jList.ToArray());

            JSONObject jTemp = new JSONObject();
            jTemp.AddField("missionIDList", jSubList);
            m_bAcceptSync = true;
            _LoadDataFromWebService("JSON_acceptListMission", jTemp.ToString(), true, _UpdateAutoAcceptMissionRecordListCallback);
            return true;
        }

        /// <summary>
        /// resultID 0 clears the queue and starts a forced full sync with the accept flag on. That
        /// sync re-enters _ParseMissionRecordWebService and checks auto-accept again, and the chain
        /// stops once no mission comes out IsAvailable. Any other resultID clears the queue and
        /// ends the chain through the empty-queue branch. A failed request ends the sync and
        /// re-enables the UI without refreshing.
        /// </summary>
        private void _UpdateAutoAcceptMissionRecordListCallback(WebService.CWebServiceResult result)
        {
            JSONObject json = null;
            int resultStatus = _ParseWebServiceResultJSON(result, out json);
            if (resultStatus == 0)
            {
                GUtJsSerializeRead jsonSerialize = new GUtJsSerializeRead(json);
                int resultID = 0;
                string resultMsg = null;

                jsonSerialize.Serialize("resultID", ref resultID);
                jsonSerialize.Serialize("msg", ref resultMsg);
                if (resultID == 0)
                {
                    m_AutoAcceptMissions.Clear();
                    m_bForceSync = true;
                    m_bAcceptSync = true;
                    _SyncMissionRecord(true);
                }
                else
                {
                    m_AutoAcceptMissions.Clear();
                    m_bAcceptSync = false;
                    _UpdateAutoAcceptMissionRecordList();
                }
            }
            else
            {
                m_AutoAcceptMissions.Clear();
                m_bAcceptSync = false;
                m_bIsSyncing = false;
                _EnableMissionUI(true);
            }
        }

        /// <summary>
        /// A null record, or one whose ID has no definition, is UnAvailable. A record that is not
        /// dirty returns its CurrentState unchanged. Otherwise the dirty flag is cleared before the
        /// state is recomputed, except when there is no main player: then the record stays dirty so
        /// a later read retries.
        /// </summary>
        private CMissionRecord.EMissionState _GetMissionState(CMissionRecord sender)
        {
            if (sender == null)
                return CMissionRecord.EMissionState.UnAvailable;

            CMissionInfo info;
            if (!m_MissionInfos.TryGetValue(sender.MissionID, out info))
                return CMissionRecord.EMissionState.UnAvailable;

            if (!sender.IsDirty)
                return sender.CurrentState;
            else
                sender.IsDirty = false;

            CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
            if (player == null)
            {
                sender.IsDirty = true;
                return CMissionRecord.EMissionState.UnAvailable;
            }

            //  level restrict.
            if (info.MissionMinimumLevel > 0 && player.LV < info.MissionMinimumLevel)
                return CMissionRecord.EMissionState.UnAvailable;
            if (info.MissionMaximumLevel > 0 && player.LV > info.MissionMaximumLevel)
                return CMissionRecord.EMissionState.UnAvailable;

            //  has pre-mission.
            if (info.MissionRequirementID != 0)
            {
                CMissionRecord record = null;
                m_MissionRecords.TryGetValue(info.MissionRequirementID, out record);
                if (record == null || record.MissionFinishTime == 0)
                    return CMissionRecord.EMissionState.UnAvailable;
            }

            // Checks run in this order: finished, then goal reached, then not yet accepted, then
            // in progress. A finished mission stays IsOver even if its progress has reached the
            // goal.
            if (info.MissionRepeatable == 0)
            {
                if (sender.MissionFinishTime >= 1)
                    return CMissionRecord.EMissionState.IsOver;
                else if (sender.MissionProgress >= info.MissionGoalParameters[1])
                    return CMissionRecord.EMissionState.IsFinish;
                else if (sender.MissionProgress < 0)
                    return CMissionRecord.EMissionState.IsAvailable;
                else
                    return CMissionRecord.EMissionState.IsActive;
            }
            else if (info.MissionRepeatable == 1)
            {
                // Repeatable missions become IsOver only once the finish value reaches
                // MissionRepeatTime. For example, with repeat time 3, finish value 2, progress 5
                // and goal parameter 5, the result is IsFinish.
                if (sender.MissionFinishTime >= info.MissionRepeatTime)
                    return CMissionRecord.EMissionState.IsOver;
                else if (sender.MissionProgress >= info.MissionGoalParameters[1])
                    return CMissionRecord.EMissionState.IsFinish;
                else if (sender.MissionProgress < 0)
                    return CMissionRecord.EMissionState.IsAvailable;
                else
                    return CMissionRecord.EMissionState.IsActive;
            }

            // Any MissionRepeatable value other than 0 or 1 gives UnAvailable.
            return CMissionRecord.EMissionState.UnAvailable;
        }

        /// <summary>
        /// Looks up the definition by the record's ID. Records with unknown IDs return false and
        /// are not stored.
        /// </summary>
        private bool _UpdateMissionState(CMissionRecord missionRecord)
        {
            if (missionRecord == null)
                return false;

            CMissionInfo missionInfo;
            if (!m_MissionInfos.TryGetValue(missionRecord.MissionID, out missionInfo))
                return false;

            return _UpdateMissionState(missionInfo, missionRecord);
        }

        /// <summary>
        /// Merges a record into m_MissionRecords and updates its category's mission list. It
        /// returns true only when the category list or its flags changed, which is what the callers
        /// use to decide on a refresh. If the category is missing, it returns false but the record
        /// stays stored.
        /// </summary>
        private bool _UpdateMissionState(CMissionInfo missionInfo, CMissionRecord missionRecord)
        {
            if (missionInfo == null || missionRecord == null)
                return false;

            CMissionRecord record = null;
            bool needRefresh = false;

            if (m_MissionRecords.TryGetValue(missionRecord.MissionID, out record))
            {
                // Values are copied into the stored instance only when they differ. Only then is
                // the change counted.
                if (record.CompareTo(missionRecord) != 0)
                {
                    needRefresh = true;
                    record.IsDirty = true;
                    record.MissionFinishTime = missionRecord.MissionFinishTime;
                    record.MissionProgress = missionRecord.MissionProgress;
                }

                // From here on the stored instance is used, so category handling and tracking
                // checks see the merged values.
                missionRecord = null;
                missionRecord = record;
            }
            else
            {
                needRefresh = true;
                m_MissionRecords.Add(missionInfo.MissionID, missionRecord);
                missionRecord.IsDirty = true;
            }

            CMissionCategory category;
            if (!m_MissionCategories.TryGetValue(missionInfo.MissionCategoryID, out category))
                return false;

            int pos = category.MissionIDs.IndexOf(missionInfo.MissionID);
            // For a mission already listed, nothing happens unless the record changed. A change
            // that makes it untrackable removes it and flags HasRemove; otherwise the category is
            // flagged HasUpdate.
            if (pos != -1)
            {
                if (!needRefresh)
                    return false;

                if (!missionRecord.IsTrackable)
                {
                    category.MissionIDs.RemoveAt(pos);
                    category.CurrentState |= CMissionCategory.ECategoryState.HasRemove;
                }
                else
                {
                    category.CurrentState |= CMissionCategory.ECategoryState.HasUpdate;
                }

                category.IsDirty = true;
                m_bFinishableMissionDirty = true;
                return true;
            }
            else
            {
                if (!missionRecord.IsTrackable)
                    return false;

                // This assignment replaces the category's flags rather than OR-ing HasUpdate into
                // them.
                if (m_bAcceptSync) 
                    category.CurrentState = CMissionCategory.ECategoryState.HasUpdate;

                category.MissionIDs.Add(missionInfo.MissionID);
                category.IsDirty = true;
                m_bFinishableMissionDirty = true;

                return true;
            }
        }

        /// <summary>
        /// Creates and stores a not-yet-accepted record when none exists. It then acts on the
        /// state: IsAvailable sends an accept request, IsActive tracks, IsFinish sends a finish
        /// request, and UnAvailable or IsOver do nothing.
        /// </summary>
        private void _ActivateMission(CMissionInfo missionInfo)
        {
            CMissionRecord missionRecord;
            if (!m_MissionRecords.TryGetValue(missionInfo.MissionID, out missionRecord))
            {
                missionRecord = new CMissionRecord();
                missionRecord.IsDirty = true;
                missionRecord.MissionID = missionInfo.MissionID;
                missionRecord.MissionFinishTime = 0;
                missionRecord.MissionProgress = -1;
                missionRecord.OnGetMissionState = this._GetMissionState;
                m_MissionRecords.Add(missionRecord.MissionID, missionRecord);
            }
            if (missionRecord.CurrentState == CMissionRecord.EMissionState.UnAvailable
                || missionRecord.CurrentState == CMissionRecord.EMissionState.IsOver)
                return;
            if (missionRecord.CurrentState == CMissionRecord.EMissionState.IsAvailable)
                this._AcceptMission(missionInfo, missionRecord);
            else if (missionRecord.CurrentState == CMissionRecord.EMissionState.IsActive)
                this._TrackMission(missionInfo, missionRecord);
            else if (missionRecord.CurrentState == CMissionRecord.EMissionState.IsFinish)
                this._FinishMission(missionInfo, missionRecord);
        }

        /// <summary>
        /// The UI stays disabled until _AcceptMissionCallback re-enables it.
        /// </summary>
        private void _AcceptMission(CMissionInfo missionInfo, CMissionRecord missionRecord)
        {
            this._EnableMissionUI(false);
            JSONObject raw = new JSONObject();
            raw.AddField("missionID", missionInfo.MissionID);
            m_bAcceptSync = true;
            _LoadDataFromWebService("JSON_acceptMission", raw.ToString(), true, _AcceptMissionCallback);
        }

        /// <summary>
        /// On success, merges the returned record, refreshes the UI, and shows the AVG given by
        /// trigger parameter 0 when that is positive. The accept flag is cleared and the UI
        /// re-enabled on every outcome.
        /// </summary>
        private void _AcceptMissionCallback(WebService.CWebServiceResult result)
        {
            JSONObject json = null;
            int resultStatus = _ParseWebServiceResultJSON(result, out json);
            if (resultStatus == 0)
            {
                GUtJsSerializeRead jsonSerialize = new GUtJsSerializeRead(json);
                int int_resultID = 0;
                JSONObject json_misionRecord = null;
                jsonSerialize.Serialize("resultID", ref int_resultID);
                jsonSerialize.Serialize("missionRecord", ref json_misionRecord);
                if (int_resultID == 0)
                {
                    CMissionRecord missionRecord = new CMissionRecord();
                    missionRecord.OnGetMissionState = this._GetMissionState;
                    if (missionRecord.SerializeFrom(json_misionRecord))
                    {
                        CMissionInfo missionInfo = null;
                        m_MissionInfos.TryGetValue(missionRecord.MissionID, out missionInfo);
                        missionRecord.IsDirty = true;
                        missionRecord.OnGetMissionState = this._GetMissionState;
                        this._UpdateMissionState(missionInfo, missionRecord);

                        _UpdateMissionUI();

                        if (missionInfo.MissionTriggerUIParameters[0] > 0
                            && UIMissionMainControl.Instance != null)
                        {
                            UIMissionMainControl.Instance.ShowAVG(missionInfo.MissionTriggerUIParameters[0], null);
                        }
                    }
                }
            }
            m_bAcceptSync = false;
            this._EnableMissionUI(true);
        }

        private void _TrackMission(CMissionInfo missionInfo, CMissionRecord missionRecord)
        {
            Debug.LogWarning("to implement: CMissionDataStorage._TrackMission");

            // Only a positive trigger UI ID opens a UI; otherwise nothing happens.
            if (missionInfo.MissionTriggerUIID > 0)
                _ShowUI(missionInfo.MissionTriggerUIID, string.Empty);
        }

        /// <summary>
        /// Nothing is sent when the mission UI exists and its CheckPlayerState returns true.
        /// Otherwise it sets the syncing flag, shows reward syncing for this mission, disables the
        /// UI and sends the finish request. The sync flag is cleared later by the callback or by
        /// the auto-accept chain.
        /// </summary>
        private void _FinishMission(CMissionInfo missionInfo, CMissionRecord missionRecord)
        {
            if (UIMissionMainControl.Instance != null)
            {
                if (UIMissionMainControl.Instance.CheckPlayerState() == true)
                {
                    return;
                }
            }

            m_bIsSyncing = true;
            if (UIMissionMainControl.Instance != null)
                UIMissionMainControl.Instance.TriggerSyncing(UIMissionMainControl.eSyncingMode.SYNCING_REWARD, missionInfo.MissionID);

            this._EnableMissionUI(false);
            Debug.LogWarning("to implement: CMissionDataStorage._FinishMission");
            JSONObject raw = new JSONObject();
            raw.AddField("game_account", 1);
            raw.AddField("missionID", missionInfo.MissionID);
            _LoadDataFromWebService("JSON_finishMission", raw.ToString(), true, _FinishMissionCallback);
        }


        /// <summary>
        /// On success, reloads the item bag, notifies the new-player guide, merges the finished
        /// record, then creates or carries over records for missions whose prerequisite is the
        /// finished one. It then runs the after-finish AVG and the auto-accept check. Every failure
        /// path clears the syncing flag, but a failed request status leaves the UI disabled.
        /// </summary>
        private void _FinishMissionCallback(WebService.CWebServiceResult result)
        {
            JSONObject json = null;
            int resultStatus = _ParseWebServiceResultJSON(result, out json);
            if (resultStatus == 0)
            {
                GUtJsSerializeRead jsonSerialize = new GUtJsSerializeRead(json);
                int int_resultID = 0;
                JSONObject json_misionRecord = null;
                jsonSerialize.Serialize("resultID", ref int_resultID);
                jsonSerialize.Serialize("missionRecord", ref json_misionRecord);
                if (int_resultID == 0)
                {
                    try
                    {
                        // Holds IsSyncing true until the item bag load calls back. An exception
                        // here, such as from a missing main player, is swallowed so the mission
                        // merge still runs.
                        m_bIsSyncingPlayer = true;

                        CDaemon<GameApp>.Instance.GetMainPlayer().LoadItemBag(
                            (CPlayer player) => {
                                m_bIsSyncingPlayer = false;
                            });
                    }
                    catch (System.Exception)
                    {

                    }
                    // 因為OpenAPI並未解析完成就回送結果，所以於等到結果後，再回報新任務已開啟。
                    if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                        CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_ACTIVE_MISSION, SendMessageOptions.DontRequireReceiver);

                    CMissionRecord missionRecord = new CMissionRecord();
                    if (missionRecord.SerializeFrom(json_misionRecord))
                    {
                        CMissionInfo missionInfo = null;
                        m_MissionInfos.TryGetValue(missionRecord.MissionID, out missionInfo);
                        missionRecord.IsDirty = true;
                        missionRecord.OnGetMissionState = this._GetMissionState;
                        _UpdateMissionState(missionInfo, missionRecord);// 資料接續模式

                        // 循序表格找下一級任務
                        // 如果不存在下一級那就停止了
                        // 如果下一級找到是，就自動創建記錄
                        foreach (KeyValuePair<int, CMissionInfo> mission in m_MissionInfos)
                        {
                            // A new record with progress -1 reads as not yet accepted. If a record
                            // already exists, its values are copied over so the merge does not
                            // reset its progress.
                            if (mission.Value.MissionRequirementID == missionInfo.MissionID)
                            {
                                CMissionRecord oldNextMissionRecord = null, newNextMissionRecord = new CMissionRecord();
                                newNextMissionRecord.MissionID = mission.Value.MissionID;
                                newNextMissionRecord.MissionFinishTime = 0;
                                newNextMissionRecord.MissionProgress = -1;
                                newNextMissionRecord.IsDirty = true;
                                newNextMissionRecord.OnGetMissionState = this._GetMissionState;
                                if (m_MissionRecords.TryGetValue(mission.Value.MissionID, out oldNextMissionRecord))
                                {
                                    // 加入舊記錄
                                    newNextMissionRecord.MissionID = oldNextMissionRecord.MissionID;
                                    newNextMissionRecord.MissionFinishTime = oldNextMissionRecord.MissionFinishTime;
                                    newNextMissionRecord.MissionProgress = oldNextMissionRecord.MissionProgress;
                                }
                                _UpdateMissionState(newNextMissionRecord);// 資料接續模式
                            }
                        }
                        // Starting this also continues the auto-accept chain, which later clears
                        // m_bIsSyncing and re-enables the UI.
                        _AVGAfterFinishMission(missionInfo);

                    }
                    else
                    {
                        m_bIsSyncing = false;
                        this._EnableMissionUI(true);
                    }
                }
                else
                {
                    m_bIsSyncing = false;
                    this._EnableMissionUI(true);
                }
            }
            else
            {
                m_bIsSyncing = false;
            }
        }

        /// <summary>
        /// When trigger parameter 1 is positive and the mission UI exists, the auto-accept check
        /// waits until the AVG callback. Otherwise it runs at once, so the chain always continues.
        /// </summary>
        private void _AVGAfterFinishMission(CMissionInfo missionInfo)
        {
            if (missionInfo.MissionTriggerUIParameters[1] > 0)
            {
                if (UIMissionMainControl.Instance != null)
                {
                    UIMissionMainControl.Instance.ShowAVG(missionInfo.MissionTriggerUIParameters[1],
                        (ctrl, data) =>
                        {
                            _CheckAutoAcceptMission();
                        }
                    );
                }
                else
                {
                    _CheckAutoAcceptMission();
                }
            }
            else
            {
                _CheckAutoAcceptMission();
            }
            
        }

        private void _WebServiceErrorHandler(int errorID)
        {

        }

        /// <summary>
        /// Callers treat any non-zero status as failure. The codes are -1 for no result or null
        /// JSON, 1 for AuthFail true, 2 for timeout or no connection, 3 for errorcode 4, and 0
        /// otherwise. Checks run in that order, so a timed-out request whose JSON is null reports
        /// -1, not 2.
        /// </summary>
        private int _ParseWebServiceResultJSON(WebService.CWebServiceResult result, out JSONObject json)
        {
            if (result == null)
            {
                json = null;
                return -1;
            }

            json = result.jsonObject;

            if (json == null || json.type == JSONObject.Type.NULL)
                return -1;

            // An exception while reading AuthFail is ignored, and the remaining checks still run.
            try
            {
                if (json.HasField("AuthFail") && json.GetField("AuthFail").b)
                    return 1;
            }
            catch(System.Exception)
            {

            }

            if (result.IsTimeoutOrNoConnection())
                return 2;

            if (json.HasField("errorcode") && json.GetField("errorcode").n == 4)
                return 3;

            return 0;
        }
        #endregion
    }
}
