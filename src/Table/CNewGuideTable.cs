/*
 * Loads the tutorial script: each guide key owns an ordered list of steps, one row per step. In
 * each row the type column picks the single action that step performs. Rows with the same key
 * accumulate in one CNewGuideEntry because _MakeEntry returns the stored entry. A row is appended
 * only when its sequence number is the current list length plus one. Each step is a Func whose
 * unused fields stay at -1, null, NGM_NULL, false or an empty list, and its jump targets are
 * stored zero-based.
 */
using System;
using System.Text;
using System.Collections.Generic;

/////////////////////////////////////////////////////////////////////
// Entry
/////////////////////////////////////////////////////////////////////

public class CDelay
{
  public float m_fDelaySec;         //延遲時間
}


public class CSetupLevel
{
  public int m_iWorldID;        
  public int m_iStageID;
}


public class CGoto
{
  public int m_iGuideID;   //Key
  /// <summary>
  /// This index is zero-based: 1 is subtracted from the table's 1-based value when it is parsed.
  /// </summary>
  public int m_iIndex;
}


//步驟種類 (第 2 欄)
public enum NewGuideFunction
{
  NGF_PLAYAVG = 1,          //對話 (第 3 欄)
  NGF_ENABLE = 2,           //部份開放UI (第 4 欄)
  NGF_FORCECLICK = 3,       //強迫UI必須點擊 (第 5 欄)
  NGF_DELAY = 4,            //延遲 (第 6 欄)
  NGF_SETUPLEVEL = 5,       //帶到關卡 (第 7 欄)
  NGF_WAITMSG = 6,          //等待訊息傳遞 (第 8 欄)
  NGF_GOTO = 7,             //指定新手導引上的Index (第 9 欄)
  NGF_ENDNEWGUIDE = 8,      //結束新手導引
  NGF_WRITEGUIDEID = 9,     //寫入新手導引的ID
  NGF_UNLIMITGOTO = 10,     //指定新手導引上的Index(不受時間限制) (第 10 欄)
  NGF_PREFAB = 11,          //新手遮罩 (第 11 欄)
}


//收到 m_triggerMsg 時跳到 (m_iGuideID, m_iIndex), 做完後回到 (m_iEndGuideID, m_iEndIndex)
public struct Condition
{
  public NewGuideMessage m_triggerMsg;
  public int m_iGuideID;
  /// <summary>
  /// Both index fields are stored zero-based, one less than the number written in the table.
  /// </summary>
  public int m_iIndex;
  public int m_iEndGuideID;
  public int m_iEndIndex;
}


//一個步驟: 只有一種有效 (其餘為 -1 / null / NGM_NULL / 空)
public struct Func
{
  public int m_iPlayAVGID;
  public int m_iEnableUIID;
  public int m_iForceClickID;
  public CDelay m_delay;
  public CSetupLevel m_level;
  public NewGuideMessage m_waitMsg;
  public List<Condition> m_goto;
  public bool m_bEndNewGuide;
  public bool m_bWriteGuideID;
  public CGoto m_unlimiteGoto;
  public int m_iPrefabID;
}

public class CNewGuideEntry : GUtTableEntry
{
  public int m_iGuideID;        //Key
  public List<Func> m_stepList = new List<Func>();     //指向Type, ID (UI、AVG、ForceClick)

  public override void _Update(string[] sRow)
  {
    m_iGuideID = int.Parse(sRow[0]);
    int iSeq = int.Parse(sRow[1]);

    if (iSeq != m_stepList.Count + 1)
      return;

    // Func is a struct, so every field is set here before use. These defaults mark the step kinds
    // that do not apply, and a type value matching no branch leaves all of them in place and still
    // appends the step.
    Func step;
    step.m_iPlayAVGID = -1;
    step.m_iEnableUIID = -1;
    step.m_iForceClickID = -1;
    step.m_delay = null;
    step.m_level = null;
    step.m_waitMsg = NewGuideMessage.NGM_NULL;
    // The goto list is created for every step, so m_goto is an empty list, not null, on steps of
    // other kinds.
    step.m_goto = new List<Condition>();
    step.m_bEndNewGuide = false;
    step.m_bWriteGuideID = false;
    step.m_unlimiteGoto = null;
    step.m_iPrefabID = -1;

    // Each kind reads only its own column, 3 to 11, so a row needs to fill just the column for its
    // kind; the other cells are never parsed.
    if (int.Parse(sRow[2]) == (int)NewGuideFunction.NGF_PLAYAVG)//對話
    {
      step.m_iPlayAVGID = int.Parse(sRow[3]);
    }
    else if (int.Parse(sRow[2]) == (int)NewGuideFunction.NGF_ENABLE)//部份開放UI
    {
      step.m_iEnableUIID = int.Parse(sRow[4]);
    }
    else if (int.Parse(sRow[2]) == (int)NewGuideFunction.NGF_FORCECLICK)//強迫UI必須點擊
    {
      step.m_iForceClickID = int.Parse(sRow[5]);
    }
    else if (int.Parse(sRow[2]) == (int)NewGuideFunction.NGF_DELAY)//延遲
    {
      step.m_delay = new CDelay();
      step.m_delay.m_fDelaySec = float.Parse(sRow[6]);
    }
    else if (int.Parse(sRow[2]) == (int)NewGuideFunction.NGF_SETUPLEVEL)//帶到關卡
    {
      step.m_level = new CSetupLevel();
      // The level cell has the form [world,stage]. For "[2,5]", world is 2 (between the first
      // character and the comma) and stage is 5 (from the comma to the last ]).
      step.m_level.m_iWorldID = int.Parse(sRow[7].Substring(1, sRow[7].IndexOf(",") - 1));
      step.m_level.m_iStageID = int.Parse(sRow[7].Substring(sRow[7].IndexOf(",") + 1, sRow[7].LastIndexOf("]") - (sRow[7].IndexOf(",") + 1)));
    }
    else if (int.Parse(sRow[2]) == (int)NewGuideFunction.NGF_WAITMSG)//等待訊息傳遞
    {
      step.m_waitMsg = (NewGuideMessage)(int.Parse(sRow[8]));
    }
    else if (int.Parse(sRow[2]) == (int)NewGuideFunction.NGF_GOTO)//指定新手導引上的Index
    {
      // Column 9 holds conditions separated by /, each with five comma-separated numbers: message,
      // guide, index, end guide and end index. The loop consumes every piece that ends in /, and
      // the block after it handles the last piece, which has none.
      StringBuilder temp = new StringBuilder(sRow[9]);
      while (temp.ToString().IndexOf("/") != -1)
      {
        string tempString = temp.ToString();
        int iPos = tempString.IndexOf("/");
        string cutString = tempString.Substring(0, iPos);
        // Removing the piece and its / shrinks the builder, so the loop ends once no separator
        // remains.
        temp.Remove(0, iPos + 1);

        Condition condition;
        int iStartPos = 0;
        int iEndPos = cutString.IndexOf(",");
        condition.m_triggerMsg = (NewGuideMessage)(int.Parse(cutString.Substring(iStartPos, iEndPos)));
        iStartPos = iEndPos;
        iEndPos = cutString.IndexOf(",", iStartPos + 1);
        condition.m_iGuideID = int.Parse(cutString.Substring(iStartPos + 1, iEndPos - iStartPos - 1));
        iStartPos = iEndPos;
        iEndPos = cutString.IndexOf(",", iStartPos + 1);
        // Step indexes are written 1-based and stored 0-based. The piece "3,10,2,10,5" gives
        // message 3, guide 10, index 1, end guide 10 and end index 4.
        condition.m_iIndex = int.Parse(cutString.Substring(iStartPos + 1, iEndPos - iStartPos - 1)) - 1;
        iStartPos = iEndPos;
        iEndPos = cutString.IndexOf(",", iStartPos + 1);
        condition.m_iEndGuideID = int.Parse(cutString.Substring(iStartPos + 1, iEndPos - iStartPos - 1));
        iStartPos = iEndPos;
        condition.m_iEndIndex = int.Parse(cutString.Substring(iStartPos + 1)) - 1;

        step.m_goto.Add(condition);
      }
      // A trailing / leaves the builder empty, so no extra condition is added. A cell with no / at
      // all is parsed only here.
      if (temp.Length > 0)
      {
        string cutString = temp.ToString();

        Condition condition;
        int iStartPos = 0;
        int iEndPos = cutString.IndexOf(",");
        condition.m_triggerMsg = (NewGuideMessage)(int.Parse(cutString.Substring(iStartPos, iEndPos)));
        iStartPos = iEndPos;
        iEndPos = cutString.IndexOf(",", iStartPos + 1);
        condition.m_iGuideID = int.Parse(cutString.Substring(iStartPos + 1, iEndPos - iStartPos - 1));
        iStartPos = iEndPos;
        iEndPos = cutString.IndexOf(",", iStartPos + 1);
        condition.m_iIndex = int.Parse(cutString.Substring(iStartPos + 1, iEndPos - iStartPos - 1)) - 1;
        iStartPos = iEndPos;
        iEndPos = cutString.IndexOf(",", iStartPos + 1);
        condition.m_iEndGuideID = int.Parse(cutString.Substring(iStartPos + 1, iEndPos - iStartPos - 1));
        iStartPos = iEndPos;
        condition.m_iEndIndex = int.Parse(cutString.Substring(iStartPos + 1)) - 1;

        step.m_goto.Add(condition);
      }
    }
    else if (int.Parse(sRow[2]) == (int)NewGuideFunction.NGF_ENDNEWGUIDE)//結束新手導引
    {
      step.m_bEndNewGuide = true;
    }
    else if (int.Parse(sRow[2]) == (int)NewGuideFunction.NGF_WRITEGUIDEID)//在GlobalVariables寫入新手導引的ID(因為stream傳遞時Html為0,xlsx為1)
    {
      step.m_bWriteGuideID = true;
    }
    else if (int.Parse(sRow[2]) == (int)NewGuideFunction.NGF_UNLIMITGOTO)//指定新手導引上的Index(不受時間限制)
    {
      step.m_unlimiteGoto = new CGoto();
      step.m_unlimiteGoto.m_iGuideID = int.Parse(sRow[10].Substring(1, sRow[10].IndexOf(",") - 1));
      // The cell has the form [guide,index], with the index written 1-based: "[7,3]" becomes guide
      // 7, index 2.
      step.m_unlimiteGoto.m_iIndex = int.Parse(sRow[10].Substring(sRow[10].IndexOf(",") + 1, sRow[10].LastIndexOf("]") - (sRow[10].IndexOf(",") + 1))) - 1;
    }
    else if (int.Parse(sRow[2]) == (int)NewGuideFunction.NGF_PREFAB)//新手遮罩
    {
      step.m_iPrefabID = int.Parse(sRow[11]);
    }

    // Rows that fail the sequence check never reach this line, so a step's position in m_stepList
    // equals its sequence number minus one.
    m_stepList.Add(step);
  }
}


/////////////////////////////////////////////////////////////////////
// CNewGuideTable
/////////////////////////////////////////////////////////////////////
public class CNewGuideTable : GUtTableLoader
{
  public Dictionary<int, CNewGuideEntry> m_mapEntry = new Dictionary<int, CNewGuideEntry>();

  protected override GUtTableEntry _MakeEntry(int iKey)
  {
    // Returning the stored entry instead of null lets every row of one guide append to the same
    // step list.
    if (m_mapEntry.ContainsKey(iKey))
      return m_mapEntry[iKey];

    CNewGuideEntry Entry = new CNewGuideEntry();
    m_mapEntry.Add(iKey, Entry);

    return Entry;
  }
}
