/*
 * Reads world announcement rows into entries that keep a type, a message and the times it may
 * show. CAnnouncementTable stores every row in load order. Each entry's _Update uses the weekday
 * column to decide whether the next two columns are daily hours or exact start and end times, and
 * IsCycleTime then reports which.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 世界公告類別
public class CAnnouncementEntry : GUtTableEntry
{    
    //////////////////////////////////////////////////////////////////////////
    public int m_iType;
    //訊息
    public string m_sAnnouncement;
    //開放的星期
    public Dictionary<DayOfWeek, bool> m_OpeningDays = new Dictionary<DayOfWeek, bool> {
                                                                                            {DayOfWeek.Sunday, false},
                                                                                            {DayOfWeek.Monday, false},
                                                                                            {DayOfWeek.Tuesday, false},
                                                                                            {DayOfWeek.Wednesday, false},
                                                                                            {DayOfWeek.Thursday, false},
                                                                                            {DayOfWeek.Friday, false},
                                                                                            {DayOfWeek.Saturday, false}
                                                                                       };

    public int m_StartHour;
    public int m_EndHour;

    public DateTime m_StartTime;
    public DateTime m_EndTime;
    //////////////////////////////////////////////////////////////////////////

    private bool hasCycleTime = false;

    public override void _Update(string[] sRow)
    {
        int iInd = 0; 
        m_iType = ToInt32(sRow, iInd, 0);
        iInd++;
        //公告訊息
        m_sAnnouncement = sRow[iInd];
        iInd++;
        //開放時間是每周的哪幾天 0一直開放
        string[] Times = sRow[iInd].Split(':');
        iInd++;
        // A first piece of "0" skips the weekday list, so the entry reads dates instead. "1:7"
        // sets Monday and Sunday. int.Parse throws on a non-number, while 0 or 8 later in the list
        // only logs a warning.
        if (Times[0] != "0")
        {
            foreach (string _Day in Times)
            {
                int Day = int.Parse(_Day);
                if (Day >= 1 && Day < 7)
                {
                    m_OpeningDays[(DayOfWeek)Day] = true;
                    hasCycleTime = true;
                }
                else if (Day == 7)
                {
                    m_OpeningDays[DayOfWeek.Sunday] = true;
                    hasCycleTime = true;
                }
                else
                {
                    Debug.LogWarning(string.Format("Illegal Cycle Times: {0}", _Day));
                }
            }
        }

        // If every listed day was rejected, hasCycleTime stays false and the row is read as dates.
        if (hasCycleTime)
        {
            // 開放開始時間
            m_StartHour = ToInt32(sRow, iInd, 0);
            iInd++;
            // 開放結束時間
            m_EndHour = ToInt32(sRow, iInd, 0);
            iInd++;
        }
        else
        {
            // 開放開始時間
            m_StartTime = DateTime.ParseExact(sRow[iInd], "yyyy-MM-dd HH", null);
            iInd++;
            // 開放結束時間
            m_EndTime = DateTime.ParseExact(sRow[iInd], "yyyy-MM-dd HH", null);
            iInd++;
        }
    }

    public bool IsCycleTime()
    {
        return hasCycleTime;
    }
}

public class CAnnouncementTable : GUtTableLoader 
{
    private int iCount = 0;
    public Dictionary<int, CAnnouncementEntry> m_mapEntry = new Dictionary<int, CAnnouncementEntry>();

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        CAnnouncementEntry pEntry = new CAnnouncementEntry();
        // The row key is ignored. Entries are numbered 0, 1, 2 in load order, so rows that share a
        // key are all kept.
        m_mapEntry.Add(iCount, pEntry);
        iCount++;
        return pEntry;
    }
}
