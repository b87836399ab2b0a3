/*
 * Keeps world map rows by key. _MakeEntry creates one WorldMapEntry per new key and returns null
 * for a repeat, and _Update reads the ID, type, required world and stage background from columns 0
 * to 3.
 */
using System.Collections.Generic;

/// <summary>
/// 世界种类
/// </summary>
public enum EWorldMapType
{
    NORMAL = 0,
    ACTIVITY = 1,
}

public class WorldMapEntry : GUtTableEntry
{
    public int WorldID;
    public EWorldMapType Type;
    public int RequestWorldID;
    public string StageBG;

    public WorldMapEntry()
        : base()
    {
        StageBG = string.Empty;
    }

    public override void _Update(string[] data)
    {
        WorldID = ToInt32(data, 0, 0);
        // Column 1 defaults to 0, which is NORMAL. Other values are cast to the enum without a
        // range check.
        Type = (EWorldMapType)ToInt32(data, 1, 0);
        RequestWorldID = ToInt32(data, 2, 0);
        // StageBG is indexed directly, so a row shorter than four columns throws here.
        StageBG = data[3];
    }
}
public class WorldMapTable : GUtTableLoader
{
    public Dictionary<int, WorldMapEntry> Entries;

    public WorldMapTable()
        : base()
    {
        Entries = new Dictionary<int, WorldMapEntry>();
    }

    protected override GUtTableEntry _MakeEntry(int key)
    {
        if (Entries.ContainsKey(key))
        {
            return null;
        }

        WorldMapEntry entry = new WorldMapEntry();
        Entries.Add(key, entry);

        return entry;
    }
} //class WorldMapTable : GUtTableLoader
