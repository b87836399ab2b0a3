/*
 * Answers stage questions from the CommonData Stage, StageMapName and StageReward tables. When the
 * stage is missing or CommonData is quitting, it logs a warning and returns the caller's fallback.
 * Per-stage getters read the table directly. GetStageIDs and GetNextStageID first call Initialize,
 * which builds two static caches once: stage ids grouped by world and type, and a reverse map from
 * a required stage to the stage that requires it. IsEnterable checks the main player's level and
 * entry count, and GetStageIDs uses it to filter its result.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stage处理的数据类
/// </summary>
public static class StageData
{
	/// <summary>
	/// 分世界章节。key为world id。
	/// </summary>
	internal static readonly Dictionary<int, Dictionary<EStageType, List<int>>> m_mapStages = new Dictionary<int, Dictionary<EStageType, List<int>>>();

	/// <summary>
	/// key:需求章节，value下一章节
	/// </summary>
	internal static readonly Dictionary<int, int> m_mapNextStages = new Dictionary<int, int>();

	/// <summary>
	/// 章节是否存在。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <returns>章节是否存在。</returns>
	public static bool IsStageExist(int stageID)
	{
		// The isQuitting check short-circuits, so Instance is not read during shutdown; in that
		// case the result is false and nothing is logged.
		return !CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID);
	}

	/// <summary>
	/// 获取对应世界的关卡id。
	/// </summary>
	/// <param name="worldID">世界ID</param>
	/// <param name="type">关卡类型</param>
	/// <returns> 对应世界的关卡id。</returns>
	public static List<int> GetStageIDs(int worldID, EStageType type)
	{
		// Builds the caches on first use; later calls return at once because m_mapStages is
		// already non-empty.
		Initialize();

		if (m_mapStages.ContainsKey(worldID))
		{
			var dict = m_mapStages[worldID];
			if (dict.ContainsKey(type))
			{
				var list = dict[type];
				// A new list is made on each call, so callers can change it without touching the
				// cache. It can be empty when the world and type exist but no stage passes
				// IsEnterable.
				var ret = new List<int>();
				foreach (var stage in list)
				{
					// Filtering uses the player's current level and entry counts, so the same
					// world and type can give different lists over time.
					if (IsEnterable(stage))
						ret.Add(stage);
				}
				return ret;
			}
		}

		Debug.LogWarning("stage ids not found\nworld id: " + worldID + "\ntype: " + type);

		// The result is null, not an empty list, when the world or the type has no stages in the
		// cache.
		return null;
	}

	/// <summary>
	/// 获取指定章节的前一章节。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <param name="notFound">没有找到时的默认值。</param>
	/// <returns>指定章节的位置。没找到返回0。</returns>
	public static int GetPreviousStageID(int stageID, int notFound)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			// Read straight from the table without calling Initialize; this is the reverse of the
			// link that GetNextStageID reads from its cache.
			return CDaemon<CommonData>.Instance.Stage.Entries[stageID].RequestStageID;
		}

		Debug.LogWarning("previous stage id not found\nstage id: " + stageID);

		return notFound;
	}

	public static int GetNextStageID(int stageID, int notFound)
	{
		Initialize();

		// Uses the cache built in Initialize, so a stage that no other stage requires, such as the
		// last one in a chain, falls through to notFound.
		if (m_mapNextStages.ContainsKey(stageID))
			return m_mapNextStages[stageID];

		Debug.LogWarning("next stage id not found\nstage id: " + stageID);

		return notFound;
	}

	/// <summary>
	/// 获取指定章节的中心点位置。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <returns>指定章节的中心点位置。没找到时返回零向量。</returns>
	public static Vector3 GetPosition(int stageID)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			return CDaemon<CommonData>.Instance.Stage.Entries[stageID].Position;
		}

		Debug.LogWarning("stage position not found\nstage id: " + stageID);

		return Vector3.zero;
	}

	/// <summary>
	/// 获取指定章节的名称。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <param name="notFound">没有找到时的默认值。</param>
	/// <returns>指定章节的名称。没找到返回空。</returns>
	public static string GetName(int stageID, string notFound)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.StageMapName.Entries.ContainsKey(stageID))
		{
			return CDaemon<CommonData>.Instance.StageMapName.Entries[stageID].StageName;
		}

		Debug.LogWarning("stage name not found\nstage id: " + stageID);

		return notFound;
	}

	/// <summary>
	/// 获取指定章节的地形。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <param name="notFound">没有找到时的默认值。</param>
	/// <returns>指定章节的地形。没找到返回默认值。</returns>
	public static ELandform GetLandform(int stageID, ELandform notFound)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			return CDaemon<CommonData>.Instance.Stage.Entries[stageID].Landform;
		}

		Debug.LogWarning("stage landform not found\nstage id: " + stageID);

		return notFound;
	}

	public static string GetLandformName(int stageID, string notFound)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			// Each of the six landforms maps to a fixed UIContent text id. Any other value leaves
			// the switch and falls through to the warning and notFound.
			switch (CDaemon<CommonData>.Instance.Stage.Entries[stageID].Landform)
			{
				case ELandform.LAND:
					return CDaemon<CommonData>.Instance.UIContent(2003);
				case ELandform.LAND_SEA:
					return CDaemon<CommonData>.Instance.UIContent(2006);
				case ELandform.LAND_SKY:
					return CDaemon<CommonData>.Instance.UIContent(2008);
				case ELandform.SEA:
					return CDaemon<CommonData>.Instance.UIContent(2004);
				case ELandform.SEA_SKY:
					return CDaemon<CommonData>.Instance.UIContent(2007);
				case ELandform.SKY:
					return CDaemon<CommonData>.Instance.UIContent(2005);
			}
		}

		Debug.LogWarning("stage landform name not found\nstage id: " + stageID);

		return notFound;
	}

	/// <summary>
	/// 获取指定章节的AP消耗量。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <param name="notFound">没有找到时的默认值。</param>
	/// <returns>指定章节的AP消耗量。没找到返回0。</returns>
	public static int GetApCost(int stageID, int notFound)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			return CDaemon<CommonData>.Instance.Stage.Entries[stageID].ApCost;
		}

		Debug.LogWarning("stage ap cost not found\nstage id: " + stageID);

		return notFound;
	}

	/// <summary>
	/// 获取指定章节的初次奖励。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <returns>指定章节的初次奖励。没找到返回null。</returns>
	public static StageRewardEntry GetFirstReward(int stageID)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			// Two lookups: stage to reward id, then reward id into StageReward. A missing entry at
			// either step ends in the warning and null.
			int rewardID = CDaemon<CommonData>.Instance.Stage.Entries[stageID].FirstRewardID;
			if (CDaemon<CommonData>.Instance.StageReward.Entries.ContainsKey(rewardID))
			{
				return CDaemon<CommonData>.Instance.StageReward.Entries[rewardID];
			}
		}

		Debug.LogWarning("stage first reward not found\nstage id: " + stageID);

		return null;
	}

	/// <summary>
	/// 获取指定章节的普通奖励。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <returns>指定章节的普通奖励。没找到返回null。</returns>
	public static StageRewardEntry GetNormalReward(int stageID)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			int rewardID = CDaemon<CommonData>.Instance.Stage.Entries[stageID].NormalRewardID;
			if (CDaemon<CommonData>.Instance.StageReward.Entries.ContainsKey(rewardID))
			{
				return CDaemon<CommonData>.Instance.StageReward.Entries[rewardID];
			}
		}

		Debug.LogWarning("stage normal reward not found\nstage id: " + stageID);

		return null;
	}

	/// <summary>
	/// 获取指定章节的等级限制。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <param name="notFound">没有找到时的默认值。</param>
	/// <returns>指定章节的等级限制。没找到返回0。</returns>
	public static int GetLevelLimit(int stageID, int notFound)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			return CDaemon<CommonData>.Instance.Stage.Entries[stageID].LevelLimit;
		}

		Debug.LogWarning("stage level limit not found\nstage id: " + stageID);

		return notFound;
	}

	/// <summary>
	/// 获取指定章节的次数限制。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <param name="notFound">没有找到时的默认值。</param>
	/// <returns>指定章节的次数限制。没找到返回0。</returns>
	public static int GetEnterLimit(int stageID, int notFound)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			return CDaemon<CommonData>.Instance.Stage.Entries[stageID].EnterLimit;
		}

		Debug.LogWarning("stage enter limit not found\nstage id: " + stageID);

		return notFound;
	}

	/// <summary>
	/// 获取指定章节的开始事件。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <param name="notFound">没有找到时的默认值。</param>
	/// <returns>指定章节的开始事件。没找到返回0。</returns>
	public static int GetStartEvent(int stageID, int notFound)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			return CDaemon<CommonData>.Instance.Stage.Entries[stageID].StartEvent;
		}

		Debug.LogWarning("stage start event not found\nstage id: " + stageID);

		return notFound;
	}

	/// <summary>
	/// 获取指定章节的结束事件。
	/// </summary>
	/// <param name="stageID">章节编号。</param>
	/// <param name="notFound">没有找到时的默认值。</param>
	/// <returns>指定章节的结束事件。没找到返回0。</returns>
	public static int GetEndEvent(int stageID, int notFound = 0)
	{
		if (!CDaemon<CommonData>.isQuitting && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			return CDaemon<CommonData>.Instance.Stage.Entries[stageID].EndEvent;
		}

		Debug.LogWarning("stage end event not found\nstage id: " + stageID);

		return notFound;
	}

	public static bool IsEnterable(int stageID)
	{
		// Both CommonData and GameApp must be live, since this reads the main player as well as
		// the table.
		if (!CDaemon<CommonData>.isQuitting && !CDaemon<GameApp>.isQuitting
			&& CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(stageID))
		{
			var player = CDaemon<GameApp>.Instance.GetMainPlayer();
			var stage = CDaemon<CommonData>.Instance.Stage.Entries[stageID];
			// An EnterLimit of zero or less means entries are not capped. Example: with LevelLimit
			// 10 and EnterLimit 3, a player at LV 12 who has entered 3 times gets false; with
			// EnterLimit 0 the same player gets true.
			var enterable = player.LV >= stage.LevelLimit
				&& (player.GetEnterCount(stageID) < stage.EnterLimit || stage.EnterLimit <= 0);

			return enterable;
		}

		Debug.LogWarning("stage cannot enter\nstage id: " + stageID);

		// A missing stage and a quitting daemon are both treated as not enterable.
		return false;
	}

	internal static void Initialize()
	{
		// An empty m_mapStages means the caches are not yet built. If the Stage table is empty,
		// nothing is added, so the scan runs again on every call.
		if (m_mapStages.Count > 0 || CDaemon<CommonData>.isQuitting)
			return;

		foreach (var stage in CDaemon<CommonData>.Instance.Stage.Entries.Values)
		{
			var stageID = stage.StageID;
			var worldID = stage.WorldID;
			var type = stage.Type;

			if (!m_mapStages.ContainsKey(worldID))
				m_mapStages.Add(worldID, new Dictionary<EStageType, List<int>>());
			var dict = m_mapStages[worldID];
			if (!dict.ContainsKey(type))
				dict.Add(type, new List<int>());

			dict[type].Add(stageID);
		}

		// Reached only in the call that has just filled m_mapStages, so both caches are built
		// together.
		if (m_mapNextStages.Count > 0 || CDaemon<CommonData>.isQuitting)
			return;
		foreach (var stage in CDaemon<CommonData>.Instance.Stage.Entries)
		{
			// A null entry or a RequestStageID of zero or less means the stage has no
			// prerequisite, so it adds no link.
			int request = stage.Value == null ? 0 : stage.Value.RequestStageID;
			if (request <= 0)
				continue;

			// For a shared prerequisite the first enumerated stage wins; later ones are skipped
			// rather than throwing on a duplicate key.
			if (!m_mapNextStages.ContainsKey(request))
				m_mapNextStages.Add(request, stage.Key);
		}
	}
}
