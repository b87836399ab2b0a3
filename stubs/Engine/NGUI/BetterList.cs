// Stand-in for NGUI's BetterList (the members the game calls).
using System.Collections.Generic;

public class BetterList<T>
{
    readonly List<T> mItems = new List<T>();

    public int size { get { return mItems.Count; } }
    public T[] ToArray() { return mItems.ToArray(); }

    internal void Add(T item) { mItems.Add(item); }
}
