/*
 * Loads evolution recipes, where each row names a character, the character it becomes, a money
 * cost and a variable run of material pairs. CCompositeEntry parses those pairs into
 * CompositeMaterial values, each a MaterialType code plus a character or item ID. The table stores
 * one entry per key and returns null for repeats.
 */
using System.Collections.Generic;

// 合成材料種類
public enum MaterialType
{
    MT_CARD = 1,                // 角色卡
    MT_ITEM = 2,                // 物品
}

// 合成所需的一項材料
public struct CompositeMaterial
{
    public int m_iMaterialType;     // MaterialType
    public int m_iMaterialID;       // 角色ID或物品ID
}

/////////////////////////////////////////////////////////////////////
// Entry
/////////////////////////////////////////////////////////////////////
public class CCompositeEntry : GUtTableEntry
{
    public int m_iCharacterID;                      // 角色ID
    public int m_iCompositeCharacterID;    //進化後角色ID
    public int m_iCost;                               // 花費金錢
    public List<CompositeMaterial> m_materialList = new List<CompositeMaterial>();// 合成所需材料List

    public override void _Update(string[] sRow)
    {
        // The first three columns use int.Parse, so an empty or non-numeric cell there throws
        // FormatException.
        m_iCharacterID = int.Parse(sRow[0]);
        m_iCompositeCharacterID = int.Parse(sRow[1]);
        m_iCost = int.Parse(sRow[2]);

        CompositeMaterial struMaterial;

        // Both i and j grow on each pass, so j + i equals 3 + 2i and the pairs sit at columns 3-4,
        // 5-6, 7-8 and so on. A 9-column row gives (9 - 3) / 2 = 3 pairs, and an odd leftover
        // column is not read.
        for (int i = 0, j = 3; i < (sRow.Length - 3) / 2; ++i, ++j)
        {
            // A type cell of "0" or empty marks an unused slot, and the whole pair is skipped, ID
            // included.
            if (sRow[j + i] == "0" || sRow[j + i] == string.Empty)
                continue;

            struMaterial.m_iMaterialType = int.Parse(sRow[j + i]);
            struMaterial.m_iMaterialID = int.Parse(sRow[j + 1 + i]);
            m_materialList.Add(struMaterial);
        }
    }
}


/////////////////////////////////////////////////////////////////////
// CCompositeTable
/////////////////////////////////////////////////////////////////////
public class CCompositeTable : GUtTableLoader
{
    public Dictionary<int, CCompositeEntry> m_mapEntry = new Dictionary<int, CCompositeEntry>();

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey) == true)
            return null;

        CCompositeEntry Entry = new CCompositeEntry();
        m_mapEntry.Add(iKey, Entry);


        return Entry;
    }
}
