/*
 * Loads monster groups per stage wave, keyed by row key, with the first row kept on duplicates;
 * each entry has exactly six monster ID slots.
 */
using System.Collections.Generic;

public class StageContentEntry : GUtTableEntry
{
    public int MonsterGroupID;
    public int Wave;
    public string SceneName;
    public int[] MonsterIDs;

    public StageContentEntry()
        : base()
    {
        MonsterGroupID = 0;
        Wave = 0;
        SceneName = null;
        // Six slots, filled from fixed columns 3–8 when a row is parsed.
        MonsterIDs = new int[6];
    }

    public override void _Update(string[] data)
    {
        MonsterGroupID = ToInt32(data, 0, 0);
        Wave = ToInt32(data, 1, 0);
        // Kept as read, so a row needs at least three cells.
        SceneName = data[2];
        for (int i = 0; i < MonsterIDs.Length; i++)
        {
            // Slot i comes from column i + 3; for example, slot 5 reads column 8.
            MonsterIDs[i] = ToInt32(data, (i + 3), 0);
        }
    }
}
public class StageContentTable : GUtTableLoader
{
    public Dictionary<int, StageContentEntry> Entries;

    public StageContentTable()
        : base()
    {
        Entries = new Dictionary<int, StageContentEntry>();
    }

    protected override GUtTableEntry _MakeEntry(int key)
    {
        // A repeated key returns null, so the first row wins.
        if (Entries.ContainsKey(key))
	    {
            return null;
	    }

        StageContentEntry entry = new StageContentEntry();
        Entries.Add(key, entry);

        return entry;
    }
} //class StageContentTable : GUtTableLoader
