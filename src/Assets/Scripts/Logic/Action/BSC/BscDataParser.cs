/********************************************************************
	created:	2014/03/03
	filename: 	BscDataParser.cs
	
	purpose:	用于解析Bsc文件,如果要支持新的Bsc文件格式,就在这个类中扩充.
*********************************************************************/
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 一帧数据
/// </summary>
public class BscFrameData
{
    /// <summary>
    /// Frame is the time of the frame; it is filled from the "frame" key and is also written as the
    /// first line by Serialize, despite the summary.
    /// </summary>
    public float Frame = 0;
    /// <summary>
    /// Six integer slots, filled from the keys IP1 to IP6; the digits after "IP" choose the slot,
    /// and any index outside 1..6 makes the frame be dropped.
    /// </summary>
    public int IP1 = 0;
    public int IP2 = 0;
    public int IP3 = 0;
	public int IP4 = 0;
	public int IP5 = 0;
	public int IP6 = 0;
	
    /// <summary>
    /// Five float slots, filled from the keys FP1 to FP5 in the same way as the integer slots.
    /// </summary>
    public float FP1 = 0;
    public float FP2 = 0;
    public float FP3 = 0;
	public float FP4 = 0;
	public float FP5 = 0;
	
    /// <summary>
    /// Five string slots, filled from SP1 to SP5 with the first and last character of the value
    /// removed; they stay null when a frame does not set them.
    /// </summary>
    public string SP1 = null;
    public string SP2 = null;
    public string SP3 = null;
	public string SP4 = null;
	public string SP5 = null;
	
	
	/// <summary>
	/// 把这一帧的数据序列化 通常帧数据的时间不用序列化
	/// </summary>
	public string Serialize(){
		
		// Writes one value per line in a fixed order (Frame, IP1..IP6, FP1..FP5, SP1..SP5), 17
		// lines each ending in '\n'; Deserialize reads the same order back, so both must change
		// together.
		System.Text.StringBuilder serializeBuilder = new System.Text.StringBuilder();
	
		serializeBuilder.Append(Frame);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(IP1);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(IP2);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(IP3);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(IP4);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(IP5);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(IP6);
		serializeBuilder.Append('\n');
		
		serializeBuilder.Append(FP1);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(FP2);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(FP3);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(FP4);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(FP5);
		serializeBuilder.Append('\n');
		
		
		serializeBuilder.Append(SP1);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(SP2);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(SP3);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(SP4);
		serializeBuilder.Append('\n');
		serializeBuilder.Append(SP5);
		serializeBuilder.Append('\n');		
		
		return serializeBuilder.ToString();
	}
	
	/// <summary>
	/// 反序列化bsc字符串形成这一帧的数据
	/// </summary>
	public void Deserialize(string str){
	
		// Splitting the output of Serialize gives 18 parts, the last one empty after the final
		// '\n', and indices 0..16 are read. A null string slot was written as an empty line, so it
		// comes back as an empty string, not null.
		string[] seriList = str.Split("\n".ToCharArray());
		int index = 0;
		Frame = float.Parse(seriList[index++]);
		IP1=int.Parse(seriList[index++]);
		IP2=int.Parse(seriList[index++]);
		IP3=int.Parse(seriList[index++]);
		IP4=int.Parse(seriList[index++]);
		IP5=int.Parse(seriList[index++]);
		IP6=int.Parse(seriList[index++]);
		
		
		FP1=float.Parse(seriList[index++]);
		FP2=float.Parse(seriList[index++]);
		FP3=float.Parse(seriList[index++]);
		FP4=float.Parse(seriList[index++]);
		FP5=float.Parse(seriList[index++]);
		
		
		SP1 = seriList[index++];
		SP2 = seriList[index++];
		SP3 = seriList[index++];
		SP4 = seriList[index++];
		SP5 = seriList[index++];
		
	}
}

/// <summary>
/// 出错时用于记录文件数据
/// </summary>
public class ErrorLog
{
	/// <summary>
	/// A 1-based count of full data blocks, set to 1 by Parse and raised after each block, used
	/// only in error messages.
	/// </summary>
	public int BscFullDataIndex=0;
	public string CurrentBscFileName=string.Empty;

}

/// <summary>
/// 数据类型 (bsc 文件中的类型字符串)
/// </summary>
public enum BscDataType
{
    /// <summary>
    /// _ParseType returns None for any unknown type text, and _ParseOneData then fails with an
    /// error.
    /// </summary>
    None,
    Hit,            // hit
    Sound,          // sound
    SFX,            // SFX
    FlySFX,         // FlySFX
    CameraShake,    // camera_shake
    Hold,           // hold
    HoldEnd,        // hold_end
    Take,           // take
}

/// <summary>
/// 一组数据
/// </summary>
public class BscData
{
	
    public BscDataType m_DataType;
    /// <summary>
    /// Frames in the order they appear inside this data's braces; _ParseFrameData appends to the
    /// list through mTempData.
    /// </summary>
    public List<BscFrameData> m_FrameDataList = new List<BscFrameData>();	
}

/// <summary>
/// 一完整的bsc数据
/// </summary>
public class BscFullData{
	
    /// <summary>
    /// The text before '=' at the top level of the file; Parse uses it as the key in
    /// m_FullDataList.
    /// </summary>
    public string m_ActionName;//改名字好蠢,大部分情况是技能动画名
    public List<BscData> m_DataList = new List<BscData>();
	
	public string STakeName
	{
		get{return m_ActionName;}
	}
	
	public string TakeName
	{
		// Reads SP1 of the first frame of the first data, so it throws if either list is empty.
		get{return m_DataList[0].m_FrameDataList[0].SP1;}
	}	
}

/// <summary>
/// Bsc数据解析器
/// </summary>
public class BscDataParser
{
    //临时数据
    private BscFullData mTempFullData = null;
    /// <summary>
    /// The data that is being filled. _ParseOneFullData must replace it before each _ParseOneData
    /// call, because _ParseOneData sets its type and _ParseFrameData appends frames to it.
    /// </summary>
    private BscData mTempData = null;
	
    #region Old Bsc Data
    /// <summary>
    /// Parse clears this list, but the parsing methods here add nothing to it; results go to
    /// m_FullDataList.
    /// </summary>
    public List<BscData> m_DataList = new List<BscData>();
	#endregion
	
	#region New Bsc Data
	/// <summary>
	/// FullData key.name
	/// value.bscFullData
	/// </summary>
    public Dictionary<string,BscFullData> m_FullDataList = new Dictionary<string,BscFullData>();
    #endregion
	
    /// <summary>
    /// 临时数据 - 记录每帧数据定义的字符串
    /// </summary>
    private List<string> m_TempFrameDataStringList = new List<string>();
	
	/// <summary>
	/// 记录当前解析文件的错误信息
	/// </summary>
	private ErrorLog FileErrorLog = new ErrorLog();
	
    #region Parser Function

    /// <summary>
    /// 解析数据类型字符串
    /// </summary>
    private BscDataType _ParseType(string typeText)
    {
        // Matching is exact and case sensitive after trimming, so "Hit" or "sfx" give None.
        string strTmpType = typeText.Trim();
        BscDataType type = BscDataType.None;
        if (strTmpType == "hit")
        {
            type = BscDataType.Hit;
        }
        else if (strTmpType == "sound")
        {
            type = BscDataType.Sound;
        }
        else if (strTmpType == "SFX")
        {
            type = BscDataType.SFX;
        }
        else if (strTmpType == "FlySFX")
        {
            type = BscDataType.FlySFX;
        }
        else if (strTmpType == "camera_shake")
        {
            type = BscDataType.CameraShake;
        }
        else if (strTmpType == "hold")
        {
            type = BscDataType.Hold;
        }
        else if (strTmpType == "hold_end")
        {
            type = BscDataType.HoldEnd;
        }
        else if (strTmpType == "take")
        {
            type = BscDataType.Take;
        }
        return type;
    }

    /// <summary>
    /// 解析数据定义开始结束序号
    /// </summary>
    private bool _ParseFrameDataStartAndEndIndex(string text, int stIndex, ref int dataStIndex, ref int dataEdIndex)
    {
        // Takes the first '{' at or after stIndex, even if other text comes before it.
        dataStIndex = text.IndexOf('{', stIndex);
        if (dataStIndex < 0)
        {
            Debug.Log("ERROR:Parser can't get frame data start"); return false;
        }

        bool bHaveEnd = false;
        int depth = 0;
        dataEdIndex = dataStIndex;
        while (dataEdIndex < text.Length)
        {
            if (text[dataEdIndex] == '{')
            {
                ++depth;
            }
            else if (text[dataEdIndex] == '}')
            {
                --depth;
                // The first '{' makes depth 1, so the loop stops at the brace that closes it, with
                // nested pairs skipped; for "{a{b}c}" the end is the last '}'.
                if (depth <= 0)
                {
                    bHaveEnd = true;
                    break;
                }
            }
            ++dataEdIndex;
        }
        if (!bHaveEnd)
        {
            Debug.Log("ERROR:Parser can't get frame data end");
        }
        return bHaveEnd;
    }

    /// <summary>
    /// 把每帧的数据定义放到List
    /// </summary>
    private bool _ParseFrameDataStringToList(string text, int stIndex, int edIndex)
    {
        if (edIndex <= stIndex)
        {
            return false;
        }
        // The list is shared state, overwritten by each call and then read by _ParseOneData.
        m_TempFrameDataStringList.Clear();
        bool bIsBeginFrameData = false;
        bool bIsEndOneFrameData = false;
        int depth = 0;

        int frameDataStIndex = stIndex;
        for (int i = stIndex; i <= edIndex; ++i)
        {
            // Only braces at depth zero mark where a frame starts and ends; braces nested inside a
            // frame are kept in its text.
            if (text[i] == '{')
            {
                bIsBeginFrameData = true;
                ++depth;
            }
            else if (text[i] == '}')
            {
                --depth;
                // bIsEndOneFrameData stops a second closing brace from adding text again before a
                // comma at depth zero resets it; each saved entry runs from just after the last
                // such comma through the '}' and is trimmed.
                if (depth == 0 && bIsBeginFrameData && !bIsEndOneFrameData)
                {
                    string tmpStr = text.Substring(frameDataStIndex, i - frameDataStIndex + 1);
                    m_TempFrameDataStringList.Add(tmpStr.Trim());

                    bIsEndOneFrameData = true;
                }
            }
            else if (text[i] == ',')
            {
                // Example: for "{frame=1},{frame=2}" the comma sets the start after itself, so the
                // list gets "{frame=1}" and "{frame=2}".
                bIsEndOneFrameData = false;
                if (depth == 0)
                {
                    frameDataStIndex = i + 1;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 解析每帧数据的字符串的具体值
    /// </summary>
    private void _ParseFrameData(string text)
    {
        // Drops the outer braces and splits on every comma, so no value, strings included, may
        // contain ',' or '='.
        string strTmp = text.Substring(1, text.Length - 2);
        char[] spiltChars = new char[] { ',' };

        string[] datas = strTmp.Split(spiltChars);
        BscFrameData tmpFrameData = new BscFrameData();
        bool bAbort = false;
        foreach (string data in datas)
        {
            //分割后数据
            char[] strSplit2 = new char[] { '=' };
            string[] strRst2 = data.Split(strSplit2);
            // Each part must be exactly one key=value pair; a trailing comma gives an empty part
            // and throws FormatException, which goes up through Parse to ParseFromFile.
            if (strRst2.Length != 2)
            {
                Debug.Log("Split error");
                bAbort = true;
                throw new System.FormatException("Split error");
            }

            //解析数据
            if (!_ParseFrameData(strRst2[0].Trim(), strRst2[1].Trim(), tmpFrameData))
            {
                Debug.Log("Parse frame data error");
                bAbort = true;
                break;
            }
        }
        // A frame with a key that fails its range check is not added, but the data and the other
        // frames are still kept.
        if (!bAbort)
        {
            //放到数据列表
            mTempData.m_FrameDataList.Add(tmpFrameData);
        }

    }

    /// <summary>
    /// 解析每帧数据的int段
    /// </summary>
    private bool _ParseFrameDataIntValue(string strVar, string strValue, BscFrameData data)
    {
        // The slot number is everything after the first two characters. int.Parse throws
        // FormatException on a bad number before the range check runs, so only a well-formed index
        // outside 1..6 returns false.
        int index = int.Parse(strVar.Substring(2));
        int iValue = int.Parse(strValue);

        if (index <= 0 || index > 6)
        {
            return false;
        }
		
		switch (index)
		{
			case 1: data.IP1 = iValue; break;
			case 2: data.IP2 = iValue; break;		
			case 3: data.IP3 = iValue; break;
			case 4: data.IP4 = iValue; break;
			case 5: data.IP5 = iValue; break;
			case 6: data.IP6 = iValue; break;
		}
        return true;
    }

    /// <summary>
    /// 解析每帧数据的float段
    /// </summary>
    private bool _ParseFrameDataFloatValue(string strVar, string strValue, BscFrameData data)
    {
        // Same layout as the integer case, but with five slots; float.Parse uses the current
        // culture to read the value.
        int index = int.Parse(strVar.Substring(2));
        float fValue = float.Parse(strValue);

        if (index <= 0 || index > 5)
        {
            return false;
        }
		
		switch (index)
		{
			case 1: data.FP1 = fValue; break;
			case 2: data.FP2 = fValue; break;		
			case 3: data.FP3 = fValue; break;	
			case 4: data.FP4 = fValue; break;	
			case 5: data.FP5 = fValue; break;	
		}
        return true;
    }

    /// <summary>
    /// 解析每帧数据的string段
    /// </summary>
    private bool _ParseFrameDataStringValue(string strVar, string strValue, BscFrameData data)
    {
        int index = int.Parse(strVar.Substring(2));
        // The value is expected to be wrapped in one character on each side, such as quotes;
        // "\"abc\"" becomes abc.
        string strTmp = strValue.Substring(1, strValue.Length - 2);

        if (index <= 0 || index > 5)
        {
            Debug.Log("ERROR:"+index);
            return false;
        }
		
		switch (index)
		{
			case 1: data.SP1 = strTmp; break;
			case 2: data.SP2 = strTmp; break;		
			case 3: data.SP3 = strTmp; break;	
			case 4: data.SP4 = strTmp; break;	
			case 5: data.SP5 = strTmp; break;	
		}
        return true;
    }

    private bool _ParseFrameData(string strVar, string strValue, BscFrameData data)
    {
        bool bRes = true;
        // The frame time is compared with the whole key; every other key is sorted by its first
        // two characters, and a key shorter than two characters makes Substring throw.
        if (strVar == "frame")//FrameData Time
        {
			try
			{
				float fFrame = float.Parse(strValue);
            	data.Frame = fFrame;
            	bRes = true;			
			}
			catch
			{
				UnityEngine.Debug.Log("TEST");
			}

        }
        else if (strVar.Substring(0, 2) == "IP")//integer point
        {
            // A key with an unknown prefix matches no branch, so bRes stays true and the pair is
            // ignored.
            bRes = _ParseFrameDataIntValue(strVar, strValue, data);
            if (!bRes)
            {
                Debug.Log("Parse int error"); //策划失误 或 开发修改模板了 
            }
        }
        else if (strVar.Substring(0, 2) == "FP")//float point
        {
            bRes = _ParseFrameDataFloatValue(strVar, strValue, data);
            if (!bRes)
            {
                Debug.Log("Parse float error"); //策划失误 或 开发修改模板了 
            }
        }
        else if (strVar.Substring(0, 2) == "SP")//string point
        {
            bRes = _ParseFrameDataStringValue(strVar, strValue, data);
            if (!bRes)
            {
                Debug.Log("Parse str error"); //策划失误 或 开发修改模板了 
            }
        }
        return bRes;
    }

    /// <summary>
    /// 解析一段数据
    /// </summary>
    private bool _ParseOneData(string text, int stIndex, ref int edIndex)
    {
        // Data text is "type={frames}". The type is the text between stIndex and '=', trimmed, so
        // only whitespace may come between one data entry and the next; a comma there would stay
        // in the type and make it unknown.
        int nEqual = text.IndexOf('=', stIndex);
        if (nEqual < 0)
        {
            Debug.Log("ERROR:Parser can't get a equal In " + stIndex + "at _ParseOneData"); return false;
        }

        string dataTypeText = text.Substring(stIndex, nEqual - stIndex);
        BscDataType dataType = _ParseType(dataTypeText);
        if (dataType == BscDataType.None)
        {
            Debug.LogError("ERROR:Parser can't get data type In " + stIndex + "at _ParseOneData"); return false;
        }

        //临时数据类型
        mTempData.m_DataType = dataType;

        // The frame list can only be found once the type is known.
        int frameDataStIndex = 0;
        int frameDataEdIndex = 0;

        bool bRes = _ParseFrameDataStartAndEndIndex(text, nEqual + 1, ref frameDataStIndex, ref frameDataEdIndex);
        if (!bRes)
        {
            return false;
        }
        // The caller starts the next data one character after this closing brace.
        edIndex = frameDataEdIndex;


        //获得每帧数据定义到字符串List
        bRes = _ParseFrameDataStringToList(text, frameDataStIndex + 1, frameDataEdIndex - 1);
        // Only the text inside the outer braces is split; braces that are empty give false here
        // and make the whole full data fail.
        if (!bRes)
        {
            return false;
        }

        // Frames that fail are skipped inside _ParseFrameData, so this method still returns true
        // for them.
        foreach (string data in m_TempFrameDataStringList)
        {
            _ParseFrameData(data);//解析每帧的数据
        }
        return true;
    }
    #endregion

    #region New Data
    /// <summary>
    /// 新数据格式
    /// </summary>
    private bool _FindScopeEnd(string text, int stIndex, ref int tagStIndex, ref int tafEdIndex)
    {
        bool bScopeTag = false;
        bool bScopeOver = false;

        // Like _ParseFrameDataStartAndEndIndex, but it also passes a '}' that comes before any '{'
        // instead of stopping there.
        int index = stIndex;
        int depth = 0;
        while (index < text.Length)
        {
            if (text[index] == '{')
            {
                // Only the first opening brace at depth zero is recorded as the start of the
                // scope.
                if (depth == 0 && !bScopeTag)
                {
                    tagStIndex = index;
                }
                bScopeTag = true;
                ++depth;
            }
            else if (text[index] == '}')
            {
                --depth;
                if (depth == 0 && bScopeTag)
                {
                    tafEdIndex = index;
                    bScopeOver = true;
                    break;
                }
            }
            ++index;
        }

        return bScopeOver;
    }

    /// <summary>
    /// 新数据格式
    /// </summary>
    private bool _ParseOneFullData(string text, int stIndex, ref int edIndex)
    {
        int nEqual = text.IndexOf('=', stIndex);
        if (nEqual < 0)
        {
            UnityEngine.Debug.LogError("ERROR:Parser can't get a equal In " + stIndex + "at _ParseOneFullData.");
            return false;
        }

        bool bRes = true;
        //临时数据类型
        mTempFullData = new BscFullData();
        // Takes the characters up to the one before '=', then trims; "Attack = {" gives "Attack",
        // so one character, usually a space, is expected before '='.
        mTempFullData.m_ActionName = text.Substring(stIndex, nEqual - stIndex - 1).Trim();

        //开始解析数据文件
        int dataStIndex = 0;
        int dataEdIndex = 0;

        // edIndex is set only when a scope is found; on failure the caller keeps its earlier
        // value.
        bool bFindScope = _FindScopeEnd(text, nEqual + 1, ref dataStIndex, ref dataEdIndex);
        if (!bFindScope)
        {
            UnityEngine.Debug.LogError("ERROR:Parser can't get scopeEnd In " + stIndex + "at _ParseFullData.");
            return false;
        }
        edIndex = dataEdIndex;

        mTempData = new BscData();


        //把scope内的每行数据都Parse一遍
        int nStartIndex = dataStIndex + 1;
        int edIndex2 = 0;
        do
        {
            // Stops when only whitespace and '}' remain before the closing brace, so blank lines
            // after the last data end the loop cleanly.
            bool bIsDataLine = false;
            for (int i = nStartIndex; i < dataEdIndex; ++i)
            {
                if (text[i] != '\n' && text[i] != '}' && text[i] != '\r' && text[i] != ' ' && text[i] != '\t')
                {
                    bIsDataLine = true;
                    break;
                }
            }
            if (!bIsDataLine)//已经解析完一个full data？
            {
                break;
            }
            // A new BscData for each entry keeps the frames of different types apart.
            mTempData = new BscData();
            bRes = _ParseOneData(text, nStartIndex, ref edIndex2);
            if (!bRes)
            {
                bRes = false;
                break;
            }
            mTempFullData.m_DataList.Add(mTempData);
            // If any data fails, the loop stops and the caller gets false; what was already added
            // stays in mTempFullData, but Parse does not store it.
            nStartIndex = edIndex2 + 1;
        } while (nStartIndex < dataEdIndex);
        return bRes;
    }

    /// <summary>
    /// 判断数据有效性
    /// </summary>
    private bool _HaveDataToParse(string text, int stIndex)
    {
        int index = stIndex;
        bool haveData = false;
        while (index < text.Length)
        {
            // Scans the whole rest of the text and treats '\0' as blank along with whitespace, so
            // padding at the end of a file does not start another block.
            if (text[index] != '\n' && text[index] != ' ' && text[index] != 0 && text[index] != '\r' && text[index] != '\t')
            {
                haveData = true;
            }
            ++index;
        }
        return haveData;
    }

    #endregion

    /// <summary>
    /// 解析.也是顶层入口
    /// </summary>
    public bool Parse(string text)
    {
        bool bRes = true;
        int nStartIndex = 0;
        int nEdIndex = 0;

		// Counts blocks from 1 for this call; m_FullDataList is not cleared, so blocks from
		// earlier calls stay in it.
		FileErrorLog.BscFullDataIndex=1;

        m_DataList.Clear();
        try
        {
            // Each loop reads one "name = { ... }" block and then moves past its closing brace.
            while (nStartIndex < text.Length) // Still something to parse 还有东西要解析
            {
                if (!_HaveDataToParse(text, nStartIndex))
                {
                    break;
                }
                mTempFullData = new BscFullData();
                if (!_ParseOneFullData(text, nStartIndex, ref nEdIndex))
                {
                    bRes = false;
                    // If the block failed before its scope was found, nEdIndex still ends an
                    // earlier block. Example: earlier end 40, start 41, so 40 - 41 + 1 = 0 and the
                    // excerpt is empty; Max also keeps the length from going negative.
                    int failedLength = System.Math.Max(0, nEdIndex - nStartIndex + 1);
                    Debug.LogError(string.Format("Parse BSC Failed! Text={0} at bsc number "+FileErrorLog.BscFullDataIndex+" in file "+FileErrorLog.CurrentBscFileName,text.Substring(nStartIndex, failedLength)));
                    break;
                }
                nStartIndex = nEdIndex + 1;
				
                //插入到动作数据表
                try
                {
                    // Dictionary.Add throws on a repeated name; the first block keeps the name,
                    // the new one is logged and dropped, and parsing goes on.
                    m_FullDataList.Add(mTempFullData.m_ActionName, mTempFullData);
                }
                catch (System.ArgumentException)
                {
                    Debug.LogError("Duplicated key: "+mTempFullData.m_ActionName + " at bsc num "+FileErrorLog.BscFullDataIndex+" in file "+FileErrorLog.CurrentBscFileName);
                }
				// The count rises for dropped duplicates too, so it matches the block's place in
				// the file.
				FileErrorLog.BscFullDataIndex++;
            }
        }
        catch (System.FormatException e)
        {
            // Logs the offset where the block being parsed starts, then throws the exception again
            // so ParseFromFile can name the file.
            UnityEngine.Debug.LogError("(" + nStartIndex + ") " + e.Message);
            throw e;
        }
        return bRes;
    }
	
	/// <summary>
	/// 解析Bsc文件内容 filePath
	/// </summary>
	public bool ParseFromFile(string filename){
		
		// Set before loading so that error messages raised by Parse can name the file.
		FileErrorLog.CurrentBscFileName = filename;
		
		// Resources.Load takes a path relative to a Resources folder, without the extension, and
		// gives null when nothing is found there.
		TextAsset bscTextAsset = (TextAsset)Resources.Load(filename);
        if (bscTextAsset==null)
        {
            Debug.Log("File was not exist! ... "+filename);
            return false;
        }	
		try
		{
			return Parse(bscTextAsset.text);	
		}
		catch (System.FormatException)
		{
			// Format errors end here as false; other exceptions, such as a key that is too short
			// or a bad index, are not caught here.
			UnityEngine.Debug.LogError("The file is: "+filename);
			return false;
		}
	}

}
