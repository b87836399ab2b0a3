/*
 * Loads camera cut-in settings: each row has an ID followed by two sets of seven floats, a
 * position, a rotation and a time in seconds. Entries are stored in m_mapEntry by key, and a
 * repeated key returns null from _MakeEntry so the first entry stays.
 */
using System.Collections.Generic;

public class CCutInDataEntry : GUtTableEntry
{
  public int m_iCutInDataID; ///>資料ID
  public float m_fPX; ///>Shake位置X
  public float m_fPY; ///>Shake位置Y
  public float m_fPZ; ///>攝影機Shake位置Z
  public float m_fRX; ///>攝影機Shake角度X
  public float m_fRY; ///>攝影機Shake角度Y
  public float m_fRZ; ///>攝影機Shake角度Z
  public float m_fTime; //>秒數
  public float m_fPX_2; ///>Shake位置X
  public float m_fPY_2; ///>Shake位置Y
  public float m_fPZ_2; ///>攝影機Shake位置Z
  public float m_fRX_2; ///>攝影機Shake角度X
  public float m_fRY_2; ///>攝影機Shake角度Y
  public float m_fRZ_2; ///>攝影機Shake角度Z
  public float m_fTime_2; //>秒數

  /// <summary>
  /// Columns are read strictly in order: the ID at 0, the first set at 1-7 and the second set at
  /// 8-14. Each set runs X, Y, Z position, then X, Y, Z rotation, then time.
  /// </summary>
  public override void _Update(string[] sRow)
  {
    int iIndex = 0;
    m_iCutInDataID = ToInt32(sRow, iIndex, 0); ++iIndex;

    m_fPX = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fPY = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fPZ = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fRX = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fRY = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fRZ = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fTime = ToFloat(sRow, iIndex, 0.0f); ++iIndex;

    // Because indices come from the running counter, a column added to the first set moves every
    // field of the second set by one.
    m_fPX_2 = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fPY_2 = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fPZ_2 = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fRX_2 = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fRY_2 = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fRZ_2 = ToFloat(sRow, iIndex, 0.0f); ++iIndex;
    m_fTime_2 = ToFloat(sRow, iIndex, 0.0f); ++iIndex;

  }
}


//----------------------------------------------------------
public class CCutInDataTable : GUtTableLoader
{
  //以字典的型態進行每一個資訊的顯示
  public Dictionary<int, CCutInDataEntry> m_mapEntry = new Dictionary<int, CCutInDataEntry>();

  protected override GUtTableEntry _MakeEntry(int iKey)
  {
    if (m_mapEntry.ContainsKey(iKey))
      return null;

    CCutInDataEntry Entry = new CCutInDataEntry();
    m_mapEntry.Add(iKey, Entry);

    return Entry;
  }
}
