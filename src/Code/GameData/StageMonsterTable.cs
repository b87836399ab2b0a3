/*
 * Builds the stage monster table. The loader asks _MakeEntry for an entry per key and stores it in
 * Entries, and _Update reads MonsterID from the row's first column, with 0 passed as the default.
 */
using System.Collections.Generic;

public class StageMonsterEntry : GUtTableEntry
{
    public int MonsterID;

    public StageMonsterEntry()
        : base()
    {
    }

    public override void _Update(string[] data)
    {
        MonsterID = ToInt32(data, 0, 0);
    }
}
public class StageMonsterTable : GUtTableLoader
{
    public Dictionary<int, StageMonsterEntry> Entries;

    public StageMonsterTable()
        : base()
    {
        Entries = new Dictionary<int, StageMonsterEntry>();
    }

    protected override GUtTableEntry _MakeEntry(int key)
    {
        // A repeated key yields null, and the first entry for that key stays in Entries.
        if (Entries.ContainsKey(key))
        {
            return null;
        }

        StageMonsterEntry entry = new StageMonsterEntry();
        Entries.Add(key, entry);

        return entry;
    }
} //class StageMonsterTable : GUtTableLoader
