/*
 * Defines stage difficulty and terrain enums and the stage table. _MakeEntry creates and registers
 * one StageEntry per new key, returning null for a repeat, and _Update fills it from columns 0 to
 * 18 in fixed order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡难度
/// </summary>
public enum EStageType
{
    Normal = 0,     // UIStageManager.mStageType starts at 0: the normal stages
    Hard = 1,

    /// <summary>
    /// NORMAL is an alias of Normal with the same value, 0, so a switch cannot list both as
    /// separate cases.
    /// </summary>
    NORMAL = Normal,
}

/// <summary>
/// 关卡地形 (数值与 UIContent 2002 + n 的地形名称对应)
/// </summary>
public enum ELandform
{
    LAND = 1,
    SEA = 2,
    SKY = 3,
    LAND_SEA = 4,
    SEA_SKY = 5,
    LAND_SKY = 6,

    /// <summary>
    /// GROUND is an alias of LAND (1).
    /// </summary>
    GROUND = LAND,
}

public class StageEntry : GUtTableEntry
{
    public int StageID;
    public int WorldID;
    public EStageType Type;
    public string IconName;
    public Vector3 Position;
    public ELandform Landform;
    public int ApCost;
    public int RequestStageID;
    public int LevelLimit;
    public int EnterLimit;
    public int FirstRewardID;
    public int NormalRewardID;
    public int MonsterGroupID;
    public int StartEvent;
    public int BattleEvent;
    public int WinEvent;
    public int EndEvent;
    public bool IsEnd;

    public StageEntry()
        : base()
    {
        // These are the values an entry holds before its _Update runs.
        IconName = string.Empty;
        Position = Vector3.zero;
    }

    public override void _Update(string[] data)
    {
        StageID = ToInt32(data, 0, 0);
        WorldID = ToInt32(data, 1, 0);
        // Type defaults to Normal and Landform to LAND. Other integers are cast to the enums
        // without a check.
        Type = (EStageType)ToInt32(data, 2, (int)EStageType.Normal);
        // IconName is indexed directly with no default, so a row with fewer than four columns
        // throws here.
        IconName = data[3];
        // Only x and y come from the table, from columns 4 and 5; z is always 0.
        Position = new Vector3(ToFloat(data, 4, 0f), ToFloat(data, 5, 0f), 0f);
        Landform = (ELandform)ToInt32(data, 6, (int)ELandform.LAND);
        ApCost = ToInt32(data, 7, 0);
        RequestStageID = ToInt32(data, 8, 0);
        LevelLimit = ToInt32(data, 9, 0);
        EnterLimit = ToInt32(data, 10, 0);
        FirstRewardID = ToInt32(data, 11, 0);
        NormalRewardID = ToInt32(data, 12, 0);
        MonsterGroupID = ToInt32(data, 13, 0);
        StartEvent = ToInt32(data, 14, 0);
        BattleEvent = ToInt32(data, 15, 0);
        WinEvent = ToInt32(data, 16, 0);
        EndEvent = ToInt32(data, 17, 0);
        // Any non-zero value in column 18 sets IsEnd: 2 gives true, and 0 gives false.
        IsEnd = ToInt32(data, 18, 0) != 0;
    }
}
public class StageTable : GUtTableLoader
{
    public Dictionary<int, StageEntry> Entries;

    public StageTable()
        : base()
    {
        Entries = new Dictionary<int, StageEntry>();
    }

    protected override GUtTableEntry _MakeEntry(int key)
    {
        if (Entries.ContainsKey(key))
        {
            return null;
        }

        StageEntry entry = new StageEntry();
        Entries.Add(key, entry);

        return entry;
    }
} //class StageTable : GUtTableLoader
