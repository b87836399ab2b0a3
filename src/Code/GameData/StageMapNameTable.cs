/*
 * Loads stage ID and name pairs keyed by row key, keeping the first row for each key.
 */
using System.Collections.Generic;

public class StageMapNameEntry : GUtTableEntry
{
    public int StageID;
    public string StageName;

    public StageMapNameEntry()
        : base()
    {
    }

    public override void _Update(string[] data)
    {
        StageID = ToInt32(data, 0, 0);
        // The name is kept as read, quotes included, so a row needs two cells.
        StageName = data[1];
    }
}
public class StageMapNameTable : GUtTableLoader
{
    public Dictionary<int, StageMapNameEntry> Entries;

    public StageMapNameTable()
        : base()
    {
        Entries = new Dictionary<int, StageMapNameEntry>();
    }

    protected override GUtTableEntry _MakeEntry(int key)
    {
        // A repeated key returns null, so the first row wins.
        if (Entries.ContainsKey(key))
	    {
            return null;
	    }

        StageMapNameEntry entry = new StageMapNameEntry();
        Entries.Add(key, entry);

        return entry;
    }

} //class StageMapNameTable : GUtTableLoader
