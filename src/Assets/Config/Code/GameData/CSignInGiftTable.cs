/*
 * Loads sign-in gift rows under a running counter, so every row is kept even when keys repeat.
 * After loading, Initial_SignInGiftInfo must be called to build the month → VIP level → index
 * grouping, because GetSignGiftInfo reads only that grouping. The grouping holds copies of the
 * loaded entries, made with Clone.
 */
using System.Collections.Generic;

public class CSignInGiftEntry : GUtTableEntry
{
    public int m_iMonth;
    public int m_iVipLv;
    public int m_iDay;
    public int m_iType;
    public int m_iID;
    public int m_iAmount;

    public CSignInGiftEntry()
        : base()
    { 
    }

    public override void _Update(string[] sRow)
    {
        int iUsed = 0;
        m_iMonth = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iVipLv = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iDay = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iType = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iID = ToInt32(sRow, iUsed, 0);
        iUsed++;
        m_iAmount = ToInt32(sRow, iUsed, 0);
        iUsed++;
    }

    /// <summary>
    /// Copies every field, so a grouped copy no longer shares state with the loaded entry.
    /// </summary>
    public void Clone(CSignInGiftEntry _Info)
    {
        m_iMonth = _Info.m_iMonth;
        m_iVipLv = _Info.m_iVipLv;
        m_iDay = _Info.m_iDay;
        m_iType = _Info.m_iType;
        m_iID = _Info.m_iID;
        m_iAmount = _Info.m_iAmount;
    }
}

public class CSignInGiftTable : GUtTableLoader
{
    public Dictionary<int, CSignInGiftEntry> m_mapEntry = new Dictionary<int, CSignInGiftEntry>(); //目前为无序，为了序列化到文件保持次序一致进行做了名称的处理

    //key iMonth -> key iVipLv
    public Dictionary<int, Dictionary<int, Dictionary<int, CSignInGiftEntry>>> m_mapEntryByMonth = new Dictionary<int, Dictionary<int, Dictionary<int, CSignInGiftEntry>>>();
    /// <summary>
    /// Next insertion key for m_mapEntry; it rises by one per row, starting at 0.
    /// </summary>
    private int iCount = 0;
    public CSignInGiftTable()
        : base()
    { 
    }

    /// <summary>
    /// iKey is ignored, so rows are keyed 0, 1, 2… in the order they are made.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        CSignInGiftEntry kNewEntry = new CSignInGiftEntry();
        m_mapEntry.Add(iCount, kNewEntry);
        iCount++;
        return kNewEntry;
    }

    /// <summary>
    /// Clears and rebuilds the grouping from m_mapEntry in the dictionary's enumeration order. The
    /// innermost key is a running index across all rows, not one per group. For example, rows 0
    /// (month 1, VIP 0), 1 (month 2, VIP 0) and 2 (month 1, VIP 0) put keys 0 and 2 under month 1 /
    /// VIP 0.
    /// </summary>
    public void Initial_SignInGiftInfo()
    {
        m_mapEntryByMonth.Clear();
        int iIndex = 0;
        foreach (KeyValuePair<int, CSignInGiftEntry> kPair in m_mapEntry)
        {
            int iKey = kPair.Value.m_iMonth;
            Dictionary<int, Dictionary<int, CSignInGiftEntry>> _Dic = null;
            if (!m_mapEntryByMonth.TryGetValue(iKey, out _Dic))
            {
                _Dic = new Dictionary<int, Dictionary<int, CSignInGiftEntry>>();

                if (!m_mapEntryByMonth.ContainsKey(iKey))
                {
                    m_mapEntryByMonth.Add(iKey, _Dic);
                }
            }

            int iVipKey = kPair.Value.m_iVipLv;
            Dictionary<int, CSignInGiftEntry> dic = null;
            if (!_Dic.TryGetValue(iVipKey, out dic))
            {
                dic = new Dictionary<int, CSignInGiftEntry>();
                if (!_Dic.ContainsKey(iVipKey))
                {
                    _Dic.Add(iVipKey, dic);
                }
            }

            CSignInGiftEntry _Clone = new CSignInGiftEntry();

            if (!dic.ContainsKey(iIndex))
            {
                dic.Add(iIndex, _Clone);
            }
            ++iIndex;
            // The copy is filled after it is inserted; this works because the dictionary holds a
            // reference to it.
            _Clone.Clone(kPair.Value);
        }
    }

    /// <summary>
    /// Returns the index → entry map for that month and VIP level, or null when either level is
    /// missing, since TryGetValue leaves _Result null on a miss.
    /// </summary>
    public Dictionary<int, CSignInGiftEntry> GetSignGiftInfo(int iMonth, int iVipLv)
    {
        Dictionary<int, Dictionary<int, CSignInGiftEntry>> _Dic = null;

        if (m_mapEntryByMonth.TryGetValue(iMonth, out _Dic))
        {
            Dictionary<int, CSignInGiftEntry> _Result = null;
            _Dic.TryGetValue(iVipLv, out _Result);

            return _Result;
        }
        return null;
    }
}
