/*
 * Plain data holders for a returned assistant: account, friend flag and value, nickname and level,
 * plus the paired robot and pilot card keys and the full robot and pilot card records.
 */
using UnityEngine;


public class CPairRobotInfo
{
    public int    position  = 0;
    public string robotCard = string.Empty;
    public string pilotCard = string.Empty;
}

public class CCard
{
	public int    infoID      = 0 ;
	public int    experience  = 0 ;
    /// <summary>
    /// New cards start at level 1 and skill level 1.
    /// </summary>
    public int    level       = 1 ;
    public int    skillLevel  = 1 ;
    public bool   newGot      = false ;
    public bool   valuable    = false ;
    public string uuid        = "" ;
};

public class AssistantInfo
{ //回傳的助手資訊內容
    public int              m_iAccountID = 0;                //助手的TWID
    public bool             m_bFriend = false;               //是不是好友
    public string           m_sName = string.Empty;          //助手的暱稱
    public int              m_iFriendValue = 0;              //好友值
    public int              m_iLevel = 1;                    //玩家等級
    public CPairRobotInfo   m_PairInfo = null;
    public CCard            m_RobotCard = null;//API的工作內容詳細說明裡沒有這個Card
    public CCard            m_PilotCard = null;
 };
