/*
 * Keeps world map names by key. _MakeEntry creates one WorldMapNameEntry per new key and returns
 * null for a repeat. Each row holds the world ID, a name and an optional description.
 */
using System.Collections.Generic;

public class WorldMapNameEntry : GUtTableEntry
{
    public int WorldID;
    public string Name;
    public string Description;

    public WorldMapNameEntry()
        : base()
    {
    }

    public override void _Update(string[] data)
    {
        WorldID = ToInt32(data, 0, 0);
        // Name needs column 1 to exist. Description falls back to empty when the row has only two
        // columns.
        Name = data[1];
        Description = data.Length > 2 ? data[2] : string.Empty;
    }
}
public class WorldMapNameTable : GUtTableLoader
{
    public Dictionary<int, WorldMapNameEntry> Entries;

    public WorldMapNameTable()
        : base()
    {
        Entries = new Dictionary<int, WorldMapNameEntry>();
    }

    protected override GUtTableEntry _MakeEntry(int key)
    {
        if (Entries.ContainsKey(key))
        {
            return null;
        }

        WorldMapNameEntry entry = new WorldMapNameEntry();
        Entries.Add(key, entry);

        return entry;
    }
} //class WorldMapNameTable : GUtTableLoader
