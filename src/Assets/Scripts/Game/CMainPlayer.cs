/*
 * Holds the signed-in player's state and keeps it in step with the game server: currencies,
 * stamina, card album, pair group, assistant, item bag, level and AVG records, activities and
 * sign-in data. Each Load/Update method sends one request through CWebService and, in its reply
 * callback, rewrites the matching fields and then calls the optional callback with this player.
 * Level-based caps come from the CommonData tables when LoadData runs, and the group figures
 * (initiative, power, leading cost) join m_CardPairGroup with the album and those tables. Order
 * matters: LoadCardAlbum splits cards by the current pair group, so UpdateCardGroup should finish
 * first. Changes to the group, positions or currency are sent to the server, and the local state
 * only changes once the server reports result 0, except in ChangePosition.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WebService;
using MiniJSON;

public class CMainPlayer : CPlayer
{
    public SexType Sex;

    /// <summary>
    /// One slot per Money enum value. The code treats slot 0 as silver, 1 as gold, 2 as friendship
    /// points and 3 as activity points (see LoadData and the properties below). ExpendMoneyByType
    /// writes whichever slot index the server returns.
    /// </summary>
    [SerializeField]
    protected int[] m_iMoney = new int[System.Enum.GetValues(typeof(Money)).Length]; //虚拟币
    /// <summary>
    /// Lifetime charge total, compared with the SpeedNMoney settings when faster fight speeds are
    /// unlocked.
    /// </summary>
    protected int m_iChargeMoney = 0; //充值金额
    protected int m_iStamina = 0;
    /// <summary>
    /// Server timestamp of the last stamina change, shown through StaminaUpdateTime. LoadData reads
    /// it as an int and widens it into this long.
    /// </summary>
    protected long m_iStaminaUpdateTime = 0;
    /// <summary>
    /// UpdateActivity clears and refills this list, and activityList shows it read-only.
    /// </summary>
    protected List<int> m_ActivityList = new List<int>();
    public bool m_bLogin = false;
    /// <summary>
    /// Helper pair that joins the group sums. It stays null until UpdateAssistantData gets a
    /// non-empty reply, and _SendChangePostion replaces it when a position change succeeds.
    /// </summary>
    public AssistantInfo m_Assistant = null;

    /// <summary>
    /// Server-granted extensions added on top of the level caps in MaxCardCapacity and MaxFriend.
    /// LoadData refreshes them, and so does ExpendMoneyByType when its reply carries cardsize or
    /// friendsize.
    /// </summary>
    protected int m_iExtendCardSize = 0;
    protected int m_iExtendFriendSize = 0;
    /// <summary>
    /// LoadData only takes world and stage from the server while these are 0, so a selection made
    /// in the client survives a refresh. ClearStageInfo sets both back to 0 so that the next
    /// LoadData adopts the server values.
    /// </summary>
    public int currentWorldID = 0;
    public int currentStageID = 0;
    public bool m_bRestart = false;
    public int clearStageID = 0;
    public EFightingResult m_eFightingResult;

    //编组信息
    public Dictionary<int, CPairRobotInfo> m_CardPairGroup = new Dictionary<int, CPairRobotInfo>();

    /// <summary>
    /// Keyed by card uuid, and it includes the cards that are in the pair group. After
    /// LoadCardAlbum, enumeration follows the order built by SortCardAlbum.
    /// </summary>
    public Dictionary<string, CCard> m_CardAlbum = new Dictionary<string, CCard>();//卡组
    /// <summary>
    /// Sort wrapper used only by SortCardAlbum, so that List.Sort can order the cards through
    /// IComparable.
    /// </summary>
    class CCardAlbum : System.IComparable
    {
        public CCard m_Card;

        /// <summary>
        /// Orders by quality descending, then infoID ascending, then level descending. A card whose
        /// infoID is missing from the character table counts as quality 0. Example: A (quality 3,
        /// infoID 10, level 5) against B (quality 3, infoID 10, level 8): quality and infoID tie,
        /// A's level is lower, so this returns 1 and B sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            CCardAlbum pInfo = (CCardAlbum)obj;
            int iQuality = 0;
            if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(m_Card.infoID))
            {
                iQuality = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_Card.infoID].m_iQuality;
            }
            int iQualityCompare = 0;
            if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(pInfo.m_Card.infoID))
            {
                iQualityCompare = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[pInfo.m_Card.infoID].m_iQuality;
            }
            //品质高的在前面
            if (iQuality < iQualityCompare) return 1;
            if (iQuality > iQualityCompare) return -1;

            //infoID小的在前面
            if (m_Card.infoID > pInfo.m_Card.infoID) return 1;
            if (m_Card.infoID < pInfo.m_Card.infoID) return -1;

            //级别高的在前面
            if (m_Card.level < pInfo.m_Card.level) return 1;
            if (m_Card.level > pInfo.m_Card.level) return -1;

            return 0;
        }
    }
    /// <summary>
    /// Card IDs reported by card/records. UpdateCardRecord appends without clearing, so a repeat
    /// call can add duplicates; IsCardRecordContains is unaffected by them.
    /// </summary>
    public List<int> m_CardRecord = new List<int>();//已获得卡牌ID

    //关卡\活动记录
    public Dictionary<int, int> m_LevelRecords = new Dictionary<int, int>();//关卡编号\难度
    /// <summary>
    /// Maps an AVG ID to a view count. GetAVGRecord merges server counts into it, and AddAVGRecord
    /// bumps the local count before telling the server. IsAVGPlayed only checks whether the key
    /// exists.
    /// </summary>
    public Dictionary<int, int> m_AVGRecord = new Dictionary<int, int>();//AVGID\玩家收看次数

    //道具背包
    public Dictionary<ulong, CItem> m_ItemBag = new Dictionary<ulong, CItem>();//Key = 序列号，Value = 道具实例
    /// <summary>
    /// Set from the 'Max' field of getitembag, or from 'itemsize' in an ExpendMoneyByType reply.
    /// IsItemFull compares the bag size against it.
    /// </summary>
    protected int m_iMaxItemBag = 0;
    /// <summary>
    /// Kept on the server: LoadNewItemSerialID reads it, and every assignment to NewItemSerialID
    /// writes it back.
    /// </summary>
    protected ulong m_ulNewItemSerialID = 0;

    public int m_iBackpackPageIndex = 0;
    //升级界面额外记录上个界面
    public int m_iMechLevelUpPageIndex_MechTab = 0;
    public int m_iMechLevelUpPageIndex_ManTab = 0;
    //合成界面额外记录上个界面
    public int m_iMechMergePageIndex = 0;

    //From DataTable
    protected long m_lMaxExp = 0;
    /// <summary>
    /// Per-level caps copied from the player level table in LoadData. If the current level has no
    /// entry in that table, they keep their previous values.
    /// </summary>
    protected int m_iMaxStamina = 0;
    protected int m_iStaminaRecovery = 0;
    protected int m_iStaminaRecoveryTime = 0;
    protected int m_iLeadingCapacity = 0;
    protected int m_iMaxFriend = 0;
    protected int m_iMaxCardCapacity = 0;

    //签到
    protected int m_iSignInDatePattern;
    /// <summary>
    /// Filled by UpdateOnlineGift. The pattern is a bitmask in which bit (day - 1) marks a
    /// signed-in day of the month, as IsPlayerSignInToday reads it. The day count comes from the
    /// reply's 'step' field.
    /// </summary>
    protected int m_iSignInDays;

    //聊天
    protected int m_iChatSID = 0;

    public bool m_bOpenBulletin = false;

    /// <summary>
    /// Screens register themselves through the properties below. While the HUD is unset, UpdateHUD
    /// does nothing.
    /// </summary>
    private CUIMainPlayerHUD m_uiMainPlayerHUD;
    private CUIBackpack m_uiBackpack;
    /// <summary>
    /// Starts at -1, and LoadData also falls back to -1 when the reply has no newGuideID.
    /// </summary>
    protected int m_iNewGuideID = -1;

    //MAin Player HUD
    public ReadOnlyCollection<int> activityList
    {
        get
        {
            // AsReadOnly wraps the live list rather than copying it. Callers therefore see later
            // refills by UpdateActivity but cannot change the list themselves.
            return m_ActivityList.AsReadOnly();
        }
    }

    //单例property，供外部各个界面快捷调用
    public CUIMainPlayerHUD UIMainPlayerHUD
    {
        get { return m_uiMainPlayerHUD; }
        set { m_uiMainPlayerHUD = value; }
    }

    public void UpdateHUD()
    {
        // Every setter and loader that refreshes the HUD goes through here, so a missing HUD never
        // throws.
        if (m_uiMainPlayerHUD != null)
        {
            m_uiMainPlayerHUD.OnPlayerUpdate(this);
        }
    }

    public CUIBackpack UIBackpack
    {
        get { return m_uiBackpack; }
        set { m_uiBackpack = value; }
    }

    /// <summary>
    /// Holds an EPresentSpeed value cast to int. It starts at 1 and only changes through
    /// AddFightingSpeed.
    /// </summary>
    private int m_iFightingSpeed = 1;
    public int FightingSpeed
    {
        get { return m_iFightingSpeed; }
    }

    /// <summary>
    /// Steps to the next speed after the current one that IsFightingSpeedEnable accepts, wrapping
    /// from eAuto back to eNormal. It stores and returns that speed. Example: at eNormal, with
    /// Speed2 and Speed3 locked and Auto unlocked, the candidates go Speed2 (no), Speed3 (no), Auto
    /// (yes), and the result is Auto.
    /// </summary>
    public int AddFightingSpeed()
    {
        int addSpeed = FightingSpeed;
        while (true)
        {
            addSpeed++;
            // Wrap point. Since eNormal is always enabled, the search normally ends at the latest
            // once it wraps to eNormal.
            if (addSpeed == (int)EPresentSpeed.eAuto + 1)
            {
                addSpeed = (int)EPresentSpeed.eNormal;
            }

            if (IsFightingSpeedEnable(addSpeed))
            {
                break;
            }
            else
            {
                // Only reached when the candidate has come back round to the current speed and
                // that speed is no longer enabled. The loop stops there and keeps the current
                // speed.
                if (addSpeed == FightingSpeed)
                {
                    break;
                }
            }
        }
        m_iFightingSpeed = addSpeed;
        return m_iFightingSpeed;
    }

    /// <summary>
    /// Each faster speed needs both a minimum player level and a minimum lifetime charge, read from
    /// the CommonData settings. Int32.Parse throws if a setting is not numeric. Example: with
    /// Speed2Level 10 and Speed2Money 100, a level 12 player with 50 charged is refused. Values
    /// that match no case return false.
    /// </summary>
    private bool IsFightingSpeedEnable(int speed)
    {
        switch (speed)
        {
            case (int)EPresentSpeed.eNormal: return true;
            case (int)EPresentSpeed.eSpeed2:
                if (LV >= System.Int32.Parse(CDaemon<CommonData>.Instance.GetSetting("Speed2Level")) && m_iChargeMoney >= System.Int32.Parse(CDaemon<CommonData>.Instance.GetSetting("Speed2Money")))
                {
                    return true;
                }
                return false;
            case (int)EPresentSpeed.eSpeed3:
                if (LV >= System.Int32.Parse(CDaemon<CommonData>.Instance.GetSetting("Speed3Level")) && m_iChargeMoney >= System.Int32.Parse(CDaemon<CommonData>.Instance.GetSetting("Speed3Money")))
                {
                    return true;
                }
                return false;
            case (int)EPresentSpeed.eAuto:
                // Auto play stays locked while a new-player guide is active, whatever the level
                // and charge.
                if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                {
                    return false;
                }
                if (LV >= System.Int32.Parse(CDaemon<CommonData>.Instance.GetSetting("SpeedAutoLevel")) && m_iChargeMoney >= System.Int32.Parse(CDaemon<CommonData>.Instance.GetSetting("SpeedAutoMoney")))
                {
                    return true;
                }
                return false;
        }

        return false;
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();
        MRelease.ClearAllObjectPoint(this);
	}


    #region 数据接口
    //////////////////////////////////////////////////////////////////////////

    #endregion

    public bool IsCardFull()
    {
        // The album counts as full only once it exceeds the cap. With MaxCardCapacity 100 (level
        // cap plus extension), 100 cards returns false and 101 returns true. Group cards are part
        // of m_CardAlbum, so they count too.
        if (m_CardAlbum.Count > MaxCardCapacity) return true;
        return false;
    }

    public bool IsItemFull()
    {
        // Same strict rule as IsCardFull, against the bag size from getitembag or
        // ExpendMoneyByType.
        if (m_ItemBag.Count > MaxItemBag) return true;
        return false;
    }

    #region 客户端访问
    //////////////////////////////////////////////////////////////////////////


    //清理战斗场景的状态
    public void ClearStageInfo()
    {
        currentWorldID = 0;
        currentStageID = 0;
    }

    public CCard GetCardInfo(string sID)
    {
        // Returns null for an unknown uuid; every caller below checks for it.
        if (m_CardAlbum.ContainsKey(sID))
        {
            return m_CardAlbum[sID];
        }
        return null;
    }

    public CCharacterDataEntry GetCardData(string sID)
    {
        // Two lookups: the uuid gives the owned card, and its infoID gives the static character
        // entry. The result is null if either lookup misses.
        CCard pCard = GetCardInfo(sID);

        if ((pCard != null) && (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(pCard.infoID)))
        {
            return CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[pCard.infoID];
        }
        return null;
    }

    public CCharacterAttributeEntry GetCardAttr(string sID)
    {
		// Resolves the owned card and delegates using that card's current level.
		CCard pCard = GetCardInfo (sID);
		if( pCard != null ){

			return GetCardAttr(pCard.infoID, pCard.level);

		}

        return null;
    }

    public CCharacterAttributeEntry GetCardAttr(int iInfoID, int iLv)
    {
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(iInfoID))
        {
            CCharacterDataEntry pData = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iInfoID];
            if (pData != null)
            {
                // The attribute row depends on level through GetAttrID. The result is null if the
                // character entry, its data or the attribute row is missing.
                int iAttrID = pData.GetAttrID(iLv);
                if (CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry.ContainsKey(iAttrID))
                {
                    return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iAttrID];
                }
            }
        }

        return null;
    }

    public bool IsInCardGroup(string sKey)
    {
        // Checks a uuid against both the robot and the pilot of every slot. The assistant's pair
        // is not in m_CardPairGroup, so it is never matched here.
        foreach (CPairRobotInfo pInfo in m_CardPairGroup.Values)
        {
            if (sKey == pInfo.robotCard) return true;
            if (sKey == pInfo.pilotCard) return true;
        }

        return false;
    }

    public int GetCardGroupInitiative()
    {
        // Sums initiative over both cards of every slot. A card missing from the album or the
        // tables adds 0.
        int iInitiative = 0;

        foreach (CPairRobotInfo pInfo in m_CardPairGroup.Values)
        {
            CCharacterAttributeEntry pRobot = GetCardAttr(pInfo.robotCard);
            if (pRobot != null)
            {
                iInitiative += pRobot.m_iInitiative;
            }

            CCharacterAttributeEntry pPilot = GetCardAttr(pInfo.pilotCard);
            if (pPilot != null)
            {
                iInitiative += pPilot.m_iInitiative;
            }
        }

        // The assistant's cards carry placeholder uuids rather than album keys, so they are looked
        // up by infoID and level directly.
        if (m_Assistant != null)
        {
            if (m_Assistant.m_RobotCard != null)
            {
                CCharacterAttributeEntry pAssistRobotAttribute = GetCardAttr(m_Assistant.m_RobotCard.infoID, m_Assistant.m_RobotCard.level);
                if (pAssistRobotAttribute != null)
                {
                    iInitiative += pAssistRobotAttribute.m_iInitiative;
                }
            }

            if (m_Assistant.m_PilotCard != null)
            {
                CCharacterAttributeEntry pAssistPilotAttribute = GetCardAttr(m_Assistant.m_PilotCard.infoID, m_Assistant.m_PilotCard.level);
                if (pAssistPilotAttribute != null)
                {
                    iInitiative += pAssistPilotAttribute.m_iInitiative;
                }
            }
        }

        return iInitiative;
    }

    public int GetCardGroupPower()
    {
        int iPower = 0;

        foreach (CPairRobotInfo pInfo in m_CardPairGroup.Values)
        {
            CCard pRobot = GetCardInfo(pInfo.robotCard);
            // Card power comes from CommonData.GetCardPower, using infoID, level and active skill
            // level.
            if (pRobot != null) iPower += CDaemon<CommonData>.Instance.GetCardPower(pRobot.infoID, pRobot.level, pRobot.skillLevel);

            CCard pPilot = GetCardInfo(pInfo.pilotCard);
            if (pPilot != null) iPower += CDaemon<CommonData>.Instance.GetCardPower(pPilot.infoID, pPilot.level, pPilot.skillLevel);
        }

        if (m_Assistant != null)
        {
            if (m_Assistant.m_RobotCard != null)
            {
                // The assistant's cards are added by their own infoID, level and skill level, for
                // the same reason as in GetCardGroupInitiative.
                iPower += CDaemon<CommonData>.Instance.GetCardPower(m_Assistant.m_RobotCard.infoID, m_Assistant.m_RobotCard.level, m_Assistant.m_RobotCard.skillLevel);
            }

            if (m_Assistant.m_PilotCard != null)
            {
                iPower += CDaemon<CommonData>.Instance.GetCardPower(m_Assistant.m_PilotCard.infoID, m_Assistant.m_PilotCard.level, m_Assistant.m_PilotCard.skillLevel);
            }
        }

        return iPower;
    }

    public int GetCardGroupLeadingCost()
    {
        // Leadership cost covers the group cards only; the assistant adds nothing. This matches
        // the capacity check in ChangePairGroup.
        int iCost = 0;

        foreach (CPairRobotInfo pInfo in m_CardPairGroup.Values)
        {
            CCharacterDataEntry pRobot = GetCardData(pInfo.robotCard);
            if (pRobot != null) iCost += pRobot.m_iLeadValue;

            CCharacterDataEntry pPilot = GetCardData(pInfo.pilotCard);
            if (pPilot != null) iCost += pPilot.m_iLeadValue;
        }

        return iCost;
    }

    #endregion

    //从网络同步数据到客户端
    #region 网络数据同步
    //////////////////////////////////////////////////////////////////////////

    //基础数据请求
    public void UpdateData(System.Action<CPlayer> onUpdated = null)
    {
        // Asks for the basic profile with detail "0". The callback runs after LoadData, so it sees
        // the refreshed fields.
        var dict = new Dictionary<string, string>();
        dict.Add("detail", "0");
        string strParam = MiniJSON.Json.Serialize(dict);

        CWebService.RequestWithConnectUI("player/getplayer", strParam, false, onUpdated != null, delegate(CWebServiceResult result)
        {
            LoadData(result.jsonValue);

            if (onUpdated != null)
            {
                onUpdated(this);
            }
        });
    }

    public void LoadData(CJsonValue js)
    {
        // A null reply changes nothing, and the HUD is not refreshed either.
        if (js != null)
        {
            m_sName = js.Get<string>("name");
            m_iLevel = js.Get<int>("level");
            Sex = (SexType)js.Get<int>("sex");
            Exp = js.Get<long>("exp");
            m_iNewGuideID = js.Get<int>("newGuideID", -1);

            if (currentWorldID == 0)
                currentWorldID = js.Get<int>("world");

            // The world ID is checked even when it was kept from the client, and an unknown world
            // falls back to the default. The stage ID gets no such check.
            if (!WorldMapData.IsWorldExist(currentWorldID))
            {
                currentWorldID = WorldMapData.GetDefaultWorldID();
            }
                
            if( currentStageID == 0 )
                currentStageID = js.Get<int>("stage");
            
            m_iExtendCardSize = js.Get<int>("maxCard");
            m_iExtendFriendSize = js.Get<int>("maxFriend");

            m_iStamina = js.Get<int>("stamina");
            m_iStaminaUpdateTime = js.Get<int>("staminaLastUpdateTime");
            // Currency slots are filled in the fixed order silver, gold, friendship, activity.
            m_iMoney[0] = js.Get<int>("silverCoin");
            m_iMoney[1] = js.Get<int>("goldCoin");
            m_iMoney[2] = js.Get<int>("friendshipValue");
            m_iMoney[3] = js.Get<int>("activityPoint");
            m_iChargeMoney = js.Get<int>("chargeMoney");

            // The caps follow the level just read, so a level-up reported by the server also
            // raises stamina, leadership and capacity limits.
            if (CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry.ContainsKey(m_iLevel))
            {
                m_lMaxExp = CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[m_iLevel].m_lMaxExp;
                m_iMaxStamina = CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[m_iLevel].m_iMaxStamina;
                m_iStaminaRecovery = CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[m_iLevel].m_iStaminaRecovery;
                m_iStaminaRecoveryTime = CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[m_iLevel].m_iStaminaRecoveryTime;
                m_iLeadingCapacity = CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[m_iLevel].m_iLeadingCapacity;
                m_iMaxFriend = CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[m_iLevel].m_iMaxFriend;
                m_iMaxCardCapacity = CDaemon<CommonData>.Instance.m_pPlayerLevelDataTable.m_mapEntry[m_iLevel].m_iMaxCardCapacity;
            }

            UpdateHUD();
        }
    }

    /// <summary>
    /// 队伍数据获取
    /// </summary>
    public void UpdateCardGroup(System.Action<CPlayer> onUpdated)
    {
        // Slot keys are indexes in the server's grouplist (0, 1, 2, and so on), not the 'position'
        // field, which is stored on each pair. Existing slots at those indexes are overwritten.
        CWebService.RequestWithConnectUI("player/getcardpairgroup", "{}", false, onUpdated != null, delegate(CWebServiceResult result)
        {
            var teamCards = result.jsonValue.Get<object>("grouplist") as List<object>;
            if (teamCards != null)
            {
                int iTeamIndex = 0;
                foreach (var teamCard in teamCards)
                {
                    // Unknown keys are ignored. A member or pilot that is missing from the entry
                    // leaves that field unset on the new pair.
                    var teamInfo = teamCard as Dictionary<string, object>;
                    CPairRobotInfo teamCardPair = new CPairRobotInfo();

                    foreach (var pair in teamInfo)
                    {
                        switch (pair.Key)
                        {
                            case "member":
                                teamCardPair.robotCard = pair.Value as string;
                                break;
                            case "pilot":
                                teamCardPair.pilotCard = pair.Value as string;
                                break;
                            case "position":
                                // Convert.ToInt32 accepts whatever numeric type the JSON parser
                                // boxed.
                                teamCardPair.position = System.Convert.ToInt32(pair.Value);
                                break;
                        }
                    }

                    if (m_CardPairGroup.ContainsKey(iTeamIndex))
                    {
                        m_CardPairGroup[iTeamIndex] = teamCardPair;
                    }
                    else
                    {
                        m_CardPairGroup.Add(iTeamIndex, teamCardPair);
                    }

                    iTeamIndex++;
                }
            }

            if (onUpdated != null)
            {
                onUpdated(this);
            }
        });
    }

    public void LoadCardAlbum(System.Action<CPlayer> onLoaded = null)
    {
        // IsInCardGroup reads m_CardPairGroup to split the cards, so the group should be loaded
        // first. With an empty group, every card lands in the sorted part.
        CWebService.RequestWithConnectUI("player/getcardalbum", "{}", false, onLoaded != null, delegate(CWebServiceResult result)
        {
            // Rebuilt from scratch, so cards the server no longer lists disappear.
            m_CardAlbum.Clear();
            Dictionary<string, CCard> teamCards = new Dictionary<string, CCard>();
            List<object> cards = result.jsonValue.Get<object>("cardlist") as List<object>;
            if( cards != null )
            {
                foreach (var card in cards)
                {
                    var item = card as Dictionary<string, object>;
					CCard cardInfo = new CCard();
                    foreach (var pair in item)
                    {
                        switch (pair.Key)
                        {
                            case "id":
                                cardInfo.uuid = pair.Value as string;
                                break;
                            case "infoID":
                                cardInfo.infoID = System.Convert.ToInt32(pair.Value);
                                break;
                            case "level":
                                cardInfo.level = System.Convert.ToInt32(pair.Value);
                                break;
                            case "experience":
                                cardInfo.experience = System.Convert.ToInt32(pair.Value);
                                break;
                            case "activeSkillLevel":
                                cardInfo.skillLevel = System.Convert.ToInt32(pair.Value);
                                break;
                            case "newGot":
                                cardInfo.newGot = System.Convert.ToBoolean(pair.Value);
                                break;
                            case "valuable":
                                cardInfo.valuable = System.Convert.ToBoolean(pair.Value);
                                break;
                        }
                    }

                    // Group cards are set aside so that SortCardAlbum can put them ahead of the
                    // sorted cards. A duplicate uuid keeps the last entry.
                    if (IsInCardGroup(cardInfo.uuid))
                    {
                        if (teamCards.ContainsKey(cardInfo.uuid))
                        {
                            teamCards[cardInfo.uuid] = cardInfo;
                        }
                        else
                        {
                            teamCards.Add(cardInfo.uuid, cardInfo);

                        }
                    }
                    else
                    {
                        if (m_CardAlbum.ContainsKey(cardInfo.uuid))
                        {
                            m_CardAlbum[cardInfo.uuid] = cardInfo;
                        }
                        else
                        {
                            m_CardAlbum.Add(cardInfo.uuid, cardInfo);
                        }
                    }
                }
            }

            SortCardAlbum(teamCards);

            Debug.Log("card album loaded" + '\n' + m_CardAlbum.Count + " card(s) totally");
            if (onLoaded != null)
            {
                onLoaded(this);
            }
        });
    }

    /// <summary>
    /// Rebuilds m_CardAlbum in display order. First come the group cards from teamCards, slot by
    /// slot in the group's enumeration order, robot before pilot. Then come every card already in
    /// m_CardAlbum, sorted by CCardAlbum. Example: slot 0 holds robot A and pilot B, and the loose
    /// cards are C (quality 2) and D (quality 4); the result is A, B, D, C. Cards in teamCards that
    /// no slot references are dropped.
    /// </summary>
    public void SortCardAlbum(Dictionary<string, CCard> teamCards)
    {
        List<CCardAlbum> list = new List<CCardAlbum>();
        list.Clear();
        foreach (var info in m_CardAlbum.Values)
        {
            CCardAlbum albumInfo = new CCardAlbum();
            albumInfo.m_Card = info;
            list.Add(albumInfo);
        }
        // List.Sort uses CCardAlbum.CompareTo through IComparable.
        list.Sort();
        m_CardAlbum.Clear();
        foreach (CPairRobotInfo pairInfo in m_CardPairGroup.Values)
        {
            // A slot card that is missing from teamCards is skipped rather than added.
            if (teamCards.ContainsKey(pairInfo.robotCard))
            {
                m_CardAlbum.Add(pairInfo.robotCard, teamCards[pairInfo.robotCard]);
            }

            if (teamCards.ContainsKey(pairInfo.pilotCard))
            {
                m_CardAlbum.Add(pairInfo.pilotCard, teamCards[pairInfo.pilotCard]);
            }
        }

        foreach (var info in list)
        {
            m_CardAlbum.Add(info.m_Card.uuid, info.m_Card);
        }
        list.Clear();
        list = null;
    }

    /// <summary>
    /// 关卡记录
    /// </summary>
    public void LoadLevelRecord(System.Action<CPlayer> onLoaded)
    {
        // An empty dictionary serializes to an empty JSON object.
        Dictionary<string, object> dict = new Dictionary<string, object>();
        CWebService.RequestWithConnectUI("player/levelrecord", Json.Serialize(dict), false, onLoaded != null, delegate(CWebServiceResult result)
        {
            // A new dictionary replaces the old one rather than clearing it, so any other
            // reference to the old dictionary keeps the old records.
            m_LevelRecords = new Dictionary<int, int>();
            var values = result.jsonValue.Get<object>("records") as List<object>;
            if (values != null)
            {
                foreach (var record in values)
                {
                    var rec = record as Dictionary<string, object>;
                    // A record that fails (a value Convert cannot turn into an int, or a duplicate
                    // id making Add throw) is logged with all its keys and values. Parsing then
                    // continues with the next record.
                    try
                    {
                        object value;
                        int id = 0;
                        int state = 0;
                        if (rec.TryGetValue("id", out value))
                        {
                            id = Convert.ToInt32(value);
                        }
                        if (rec.TryGetValue("status", out value))
                        {
                            state = Convert.ToInt32(value);
                        }
                        // Records with no id, or with an id of 0 or below, are skipped.
                        if (id > 0)
                        {
                            // The status becomes the value that GetEnterCount returns and that
                            // IsWorldOrStageClear tests for being above 0.
                            m_LevelRecords.Add(id, state);
                        }
                    }
                    catch (Exception e)
                    {
                        string logInfo = string.Empty;
                        foreach (var kv in rec)
                        {
                            logInfo += kv.Key + ": " + kv.Value + '\n';
                        }
                        Debug.LogWarning("parse level record failed" + '\n' + logInfo + e.ToString());
                    }
                }
            }

            Debug.Log("level records loaded" + '\n' + m_LevelRecords.Count + " record(s) totally");
            if (onLoaded != null)
            {
                onLoaded(this);
            }
        });
    }

    /// <summary>
    /// 道具背包数据
    /// </summary>
    public void LoadItemBag(System.Action<CPlayer> onLoaded)
    {
        CWebService.RequestWithConnectUI("player/getitembag", "{}", false, onLoaded != null, delegate(CWebServiceResult result)
        {
            m_ItemBag.Clear();
            // The server sends the bag capacity together with the list, so one call refreshes
            // both.
            m_iMaxItemBag = result.jsonValue.Get<int>("Max");
            List<object> items = result.jsonValue.Get<object>("itemlist") as List<object>;
            if ( items != null )
            {
                foreach (var it in items)
                {
                    var item = it as Dictionary<string, object>;
                    CItem itemInfo = new CItem();
                    foreach (var pair in item)
                    {
                        switch (pair.Key)
                        {
                            case "id":
                                itemInfo.serialID = System.Convert.ToUInt64(pair.Value);
                                break;
                            case "itemID":
                                itemInfo.itemID = System.Convert.ToInt32(pair.Value);
                                break;
                            case "amount":
                                itemInfo.amount = System.Convert.ToInt32(pair.Value);
                                break;
                            case "nowtype":
                                itemInfo.nowType = System.Convert.ToInt32(pair.Value);
                                break;
                        }
                    }

                    // Keyed by serial ID. If a serial appears twice, the later entry wins.
                    if (m_ItemBag.ContainsKey(itemInfo.serialID))
                    {
                        m_ItemBag[itemInfo.serialID] = itemInfo;
                    }
                    else
                    {
                        m_ItemBag.Add(itemInfo.serialID, itemInfo);
                    }
                }
            }

            Debug.Log("item bag loaded" + '\n' + m_ItemBag.Count + " item(s) totally");
            if (onLoaded != null)
            {
                onLoaded(this);
            }
        });
    }

    public void UpdateActivity(System.Action<CPlayer> onUpdated)
    {
        CWebService.RequestWithConnectUI("activity/get", "{}", false, onUpdated != null, delegate(CWebServiceResult result)
        {
            // The list is cleared first, so a reply without activitylist leaves it empty.
            m_ActivityList.Clear();
            var map = result.jsonValue.GetMap();
            if (map != null && map.ContainsKey("activitylist"))
            {
                var lst = map["activitylist"] as List<object>;
                if (lst != null)
                {
                    foreach (var item in lst)
                    {
                        m_ActivityList.Add(System.Convert.ToInt32(item));
                    }
                }
            }

            if (onUpdated != null)
            {
                onUpdated(this);
            }
        });
    }

    public void UpdateOnlineGift(System.Action<CPlayer> onUpdated)
    {
        var dict = new Dictionary<string, object>();
        // The flag is sent as a JSON boolean false in the request.
        dict.Add("notify", false);
        string strParam = MiniJSON.Json.Serialize(dict);

        CWebService.RequestWithConnectUI("player/onlinegift", strParam, false, onUpdated != null, delegate(CWebServiceResult result)
        {
            SigninDatePattern = result.jsonValue.Get<int>("pattern");
            SigninDays = result.jsonValue.Get<int>("step");

            if (onUpdated != null)
            {
                onUpdated(this);
            }
        });
    }

    public void UpdateCardRecord(System.Action<CPlayer> onUpdated)
    {
        CWebService.RequestWithConnectUI("card/records", "{}", false, onUpdated != null, delegate(CWebServiceResult result)
        {
            // Appends to the existing records without clearing them.
            var ids = result.jsonValue.Get<object>("idlist") as List<object>;
            if (ids != null)
            {
                foreach (var id in ids)
                {
                    m_CardRecord.Add(System.Convert.ToInt32(id));
                }
            }

            if (onUpdated != null)
            {
                onUpdated(this);
            }
        });
    }

    public void UpdateAssistantData(System.Action<CPlayer> callback)
    {
        CWebService.RequestWithConnectUI("player/getassistant", "{}", false, callback != null, delegate(CWebServiceResult result)
        {
            var info = result.jsonValue.GetMap();
            // An empty reply keeps the previous assistant, or null if none was set. Fields missing
            // from a non-empty reply fall back to 0, an empty string or false.
            if (info.Count > 0)
            {
                m_Assistant = new AssistantInfo();

                m_Assistant.m_iAccountID = info.ContainsKey("id") ? System.Convert.ToInt32(info["id"]) : 0;
                m_Assistant.m_iLevel = info.ContainsKey("level") ? System.Convert.ToInt32(info["level"]) : 0;
                m_Assistant.m_sName = info.ContainsKey("name") ? System.Convert.ToString(info["name"]) : string.Empty;
                m_Assistant.m_bFriend = info.ContainsKey("friend") ? System.Convert.ToBoolean(info["friend"]) : false;
                m_Assistant.m_iFriendValue = info.ContainsKey("point") ? System.Convert.ToInt32(info["point"]) : 0;
                // The two cards get the placeholder uuids "0" and "1", and m_PairInfo points at
                // them by those same strings. This ties the pair to the cards without going
                // through the album.
                m_Assistant.m_RobotCard = new CCard();
                m_Assistant.m_RobotCard.uuid = "0";
                m_Assistant.m_RobotCard.infoID = info.ContainsKey("robotInfo") ? System.Convert.ToInt32(info["robotInfo"]) : 0;
                m_Assistant.m_RobotCard.level = info.ContainsKey("robotLevel") ? System.Convert.ToInt32(info["robotLevel"]) : 0;
                m_Assistant.m_RobotCard.skillLevel = info.ContainsKey("robotSkillLevel") ? System.Convert.ToInt32(info["robotSkillLevel"]) : 0;
                m_Assistant.m_PilotCard = new CCard();
                m_Assistant.m_PilotCard.uuid = "1";
                m_Assistant.m_PilotCard.infoID = info.ContainsKey("pilotInfo") ? System.Convert.ToInt32(info["pilotInfo"]) : 0;
                m_Assistant.m_PilotCard.level = info.ContainsKey("pilotLevel") ? System.Convert.ToInt32(info["pilotLevel"]) : 0;
                m_Assistant.m_PairInfo = new CPairRobotInfo();
                m_Assistant.m_PairInfo.position = info.ContainsKey("position") ? System.Convert.ToInt32(info["position"]) : 0;
                m_Assistant.m_PairInfo.robotCard = "0";
                m_Assistant.m_PairInfo.pilotCard = "1";
            }

            if (callback != null)
            {
                callback(this);
            }
        });
    }

    public void GetAVGRecord(System.Action<CPlayer> callback)
    {
        CWebService.RequestWithConnectUI("player/getavgrecord", "{}", false, callback != null, delegate(CWebServiceResult result)
        {
            // Merges the server counts into the existing record: keys are parsed as AVG IDs and
            // overwrite local counts. Entries absent from the reply are kept. int.Parse throws on
            // a non-numeric key.
            var js = result.jsonValue.GetMap();

            foreach (KeyValuePair<string, object> pair in js)
            {
                m_AVGRecord[int.Parse(pair.Key)] = Convert.ToInt32(pair.Value);
            }

            if (callback != null)
            {
                callback(this);
            }
        });
    }

    public void AddAVGRecord(int iAVGID)
    {
        // The local count goes up first, so IsAVGPlayed is true right away.
        if (m_AVGRecord.ContainsKey(iAVGID))
        {
            ++m_AVGRecord[iAVGID];
        }
        else
        {
            m_AVGRecord.Add(iAVGID, 1);
        }

        var dict = new Dictionary<string, string>();
        dict.Add("avg", iAVGID.ToString());
        // Sent with no callback, so the local count stays advanced whatever the server answers.
        CWebService.Request("player/addavgrecord", dict);
    }

    public void ExpendMoneyByType(ExpendMoneyType eType, System.Action<int> fn)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("type", ((int)eType).ToString());
        string strParam = MiniJSON.Json.Serialize(dict);
        // The server picks the cost and effect from the type code alone. The client only mirrors
        // what the reply reports.
        CWebService.RequestWithConnectUI("player/expendmoneyByType", strParam, true, true, delegate(CWebServiceResult result)
        {
            int iResult = result.jsonValue.Get<int>("result");
            // Result 0 means the purchase went through. Any other code leaves local state
            // untouched.
            if (iResult == 0)
            {           
                int iType = result.jsonValue.Get<int>("type");
                int iMoney = result.jsonValue.Get<int>("money");
                // The reply names the currency slot it charged and its new balance, which replaces
                // the local value instead of being subtracted locally.
                m_iMoney[iType] = iMoney;

                // Each optional field is applied only when present, so one call can extend cards,
                // friends or the bag, or refill stamina.
                if (result.jsonValue.Contains("cardsize"))
                {
                    m_iExtendCardSize = result.jsonValue.Get<int>("cardsize");
                }
                if (result.jsonValue.Contains("friendsize"))
                {
                    m_iExtendFriendSize = result.jsonValue.Get<int>("friendsize");
                }
                if (result.jsonValue.Contains("itemsize"))
                {
                    m_iMaxItemBag = result.jsonValue.Get<int>("itemsize");
                }
                if (result.jsonValue.Contains("stamina"))
                {
                    m_iStamina = result.jsonValue.Get<int>("stamina");
                }

                UpdateHUD();
            }
            // The callback gets the raw result code on both success and failure.
            if (fn != null)
            {
                fn(iResult);
            }
        });
    }

    public void LoadInviterCount(System.Action<int> onLoaded)
    {
        // Only passes the count through; no player state changes.
        CWebService.RequestWithConnectUI("contact/invitercount", "{}", false, false, delegate(CWebServiceResult result)
        {
            if (onLoaded != null)
            {
                onLoaded(result.jsonValue.Get<int>("count"));
            }
        });
    }

    public void LoadNewMailCount(System.Action<int> onLoaded)
    {
        CWebService.RequestWithConnectUI("mail/newmailcount", "{}", false, false, delegate(CWebServiceResult result)
        {
            if (onLoaded != null)
            {
                onLoaded(result.jsonValue.Get<int>("count"));
            }
        });
    }

    //////////////////////////////////////////////////////////////////////////
    #endregion

    #region 客户端属性
    //////////////////////////////////////////////////////////////////////////
    public void SetMoney(int iType, int iValue)
    {
        // An index at or past the end of the array is ignored, but the HUD is still refreshed.
        if (m_iMoney.Length > iType)
        {
            m_iMoney[iType] = iValue;
        }

        UpdateHUD();
    }

    public int ActivityPoint
    {
        // Unlike Silver, Gold and FriendPoint, this setter does not refresh the HUD.
        get { return m_iMoney[3]; }
        set { m_iMoney[3] = value; }
    }

    public int Silver
    {
        get { return m_iMoney[0]; }
        set { m_iMoney[0] = value; UpdateHUD(); }
    }

    public int Gold
    {
        get { return m_iMoney[1]; }
        set { m_iMoney[1] = value; UpdateHUD(); }
    }

    public int FriendPoint
    {
        get { return m_iMoney[2]; }
        set { m_iMoney[2] = value; UpdateHUD(); }
    }

    public long MaxExp
    {
        get { return m_lMaxExp; }
    }

    public int Stamina
    {
        get { return m_iStamina; }
        set { m_iStamina = value; UpdateHUD(); }
    }

    public int MaxStamina
    {
        get { return m_iMaxStamina; }
    }

    public int StaminaRecovery
    {
        get { return m_iStaminaRecovery; }
    }
    public int StaminaRecoveryTime
    {
        get { return m_iStaminaRecoveryTime; }
    }

    public long StaminaUpdateTime
    {
        get { return m_iStaminaUpdateTime; }
    }

    public int LeadingCapacity
    {
        get { return m_iLeadingCapacity; }
    }

    public int ExtendFriend
    {
        get
        {
            return m_iExtendFriendSize;
        }
    }

    public int MaxFriend
    {
        // The level cap plus purchased extensions.
        get { return m_iMaxFriend + ExtendFriend; }
    }

    public int MaxCardCapacity
    {
        // The level cap plus purchased extensions. Example: a level cap of 100 with 20 extra slots
        // gives 120.
        get { return m_iMaxCardCapacity + m_iExtendCardSize; }
    }

    public int SigninDatePattern
    {
        get { return m_iSignInDatePattern; }
        set { m_iSignInDatePattern = value; }
    }

    public int SigninDays
    {
        get { return m_iSignInDays; }
        set { m_iSignInDays = value; }
    }

    public int ChatSID
    {
        get { return m_iChatSID; }
        set { m_iChatSID = value; }
    }


    public int MaxItemBag
    {
        get { return m_iMaxItemBag; }
    }

    public void LoadNewItemSerialID(System.Action<CPlayer> onLoaded)
    {
        CWebService.RequestWithConnectUI("item/loadserial", "{}", false, false, delegate(CWebServiceResult result)
        {
            // The server sends the serial as a string, which is converted to ulong here.
            m_ulNewItemSerialID = System.Convert.ToUInt64(result.jsonValue.Get<string>("SerialID"));
            if (onLoaded != null)
            {
                onLoaded(this);
            }
        });
    }

    public ulong NewItemSerialID
    {
        set
        {
            // Every assignment is sent to the server, even if the value is unchanged. No callback
            // is passed, so the local value does not wait for a reply.
            m_ulNewItemSerialID = value;
            var dic = new Dictionary<string, string>();
            dic.Add("id", m_ulNewItemSerialID.ToString());
            CWebService.RequestWithConnectUI("item/saveserial", Json.Serialize(dic), false);
        }
        get { return m_ulNewItemSerialID; }
    }

    public int NewGuideID
    {
        set
        {
            // Saved the same way as NewItemSerialID: the value is stored locally first and then
            // sent without waiting for a reply.
            m_iNewGuideID = value;
            var dict = new Dictionary<string, object>();
            dict.Add("newGuide", m_iNewGuideID.ToString());
            CWebService.RequestWithConnectUI("player/newGuideID", Json.Serialize(dict), false);
        }
        get { return m_iNewGuideID; }
    }
    #endregion

    #region 自我状态管理
    //////////////////////////////////////////////////////////////////////////
    public bool IsWorldOrStageClear(int id)
    {
        // A world ID is first mapped to its last stage through GetLastStageID(id, 0), if that
        // returns a stage above 0. A stage ID is checked as given. Example: if world 3's last
        // stage is 305, IsWorldOrStageClear(3) tests record 305.
        int stageID;
        if (WorldMapData.IsWorldExist(id))
        {
            stageID = WorldMapData.GetLastStageID(id, 0);
            if (stageID > 0)
            {
                id = stageID;
            }
        }

        int enterCount = 0;
        // TryGetValue leaves 0 when there is no record, which reads as not cleared.
        m_LevelRecords.TryGetValue(id, out enterCount);
        
        return enterCount > 0;
    }

    public int GetEnterCount(int stageID)
    {
        // Returns the stored record status, or 0 for a stage with no record.
        if (m_LevelRecords.ContainsKey(stageID))
        {
            return m_LevelRecords[stageID];
        }

        return 0;
    }

    public bool IsAVGPlayed(int iAVGID)
    {
        // Presence only: any recorded count, even one view, counts as played.
        return m_AVGRecord.ContainsKey(iAVGID); ;
    }

    public bool IsCardRecordContains(int iCardID)
    {
        return m_CardRecord.Contains(iCardID);
    }

    /// <summary>
    /// 今日是否已经签到
    /// </summary>
    public bool IsPlayerSignInToday()
    {
        // Bit (day - 1) of the pattern marks today. Example: on the 5th, the mask is 1 << 4 = 16,
        // so a pattern of 16 or 17 counts as signed in and 15 does not.
        if ((m_iSignInDatePattern & (1 << (System.DateTime.Today.Day - 1))) == 0) //今日未签到
            return false;

        return true;
    }

    /// <summary>
    /// 判断编组是否已经更改
    /// </summary>
    private bool _IsCardPairGroupChanged(Dictionary<int, CPairRobotInfo> cardPairGroup)
    {
        // Compares slots 0 to 4 only, by robot and pilot uuid. A slot present on one side but not
        // the other counts as a change. Positions are not compared.
        for (int i = 0; i < 5; i++)
        {
            if (m_CardPairGroup.ContainsKey(i) && cardPairGroup.ContainsKey(i))
            {

                if (m_CardPairGroup[i].robotCard != cardPairGroup[i].robotCard)
                    return true;

                if (m_CardPairGroup[i].pilotCard != cardPairGroup[i].pilotCard)
                    return true;
            }
            else if (m_CardPairGroup.ContainsKey(i) || cardPairGroup.ContainsKey(i))
            {
                return true;
            }
        }

        return false;
    }

    public EChangePairGroupResult ChangePairGroup(Dictionary<int, CPairRobotInfo> cardPairGroup, System.Action<int> fn)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        Dictionary<int, string> dictRobot = new Dictionary<int, string>();
        Dictionary<int, string> dictPilot = new Dictionary<int, string>();

        //编组未更改
        if (!_IsCardPairGroupChanged(cardPairGroup))
        {
            // An unchanged group returns at once: the callback runs synchronously with 0 and no
            // request is sent.
            if (fn != null)
            {
                fn(0);
            }

            return EChangePairGroupResult.eNotChange;
        }

        // Recomputes leadership cost for the proposed group, using the same rule as
        // GetCardGroupLeadingCost.
        int iLeaderCost = 0;

        foreach (KeyValuePair<int, CPairRobotInfo> pair in cardPairGroup)
        {
            dictRobot.Add(pair.Key, pair.Value.robotCard);
            CCharacterDataEntry pCardData1 = GetCardData(pair.Value.robotCard);
            if (pCardData1 != null)
            {
                iLeaderCost += pCardData1.m_iLeadValue;
            }

            dictPilot.Add(pair.Key, pair.Value.pilotCard);
            CCharacterDataEntry pCardData2 = GetCardData(pair.Value.pilotCard);
            if (pCardData2 != null)
            {
                iLeaderCost += pCardData2.m_iLeadValue;
            }
        }

        // Over capacity, the method returns without calling the callback or sending anything.
        if (iLeaderCost > m_iLeadingCapacity)
        {
            return EChangePairGroupResult.eLeaderValueOver;
        }

        dict.Add("robotlist", dictRobot);
        dict.Add("pilotlist", dictPilot);

        // Only the callback reads this; the method's own return value does not depend on it.
        int _returnvalue = -1;
        CWebService.RequestWithConnectUI("player/formpairgroup", MiniJSON.Json.Serialize(dict), true, true, delegate(CWebServiceResult result)
        {
            _returnvalue = result.jsonValue.Get<int>("result");
            if (_returnvalue == 0)
            {
                // The caller's dictionary is adopted by reference, so later edits to it show up in
                // m_CardPairGroup.
                m_CardPairGroup = cardPairGroup;
            }

            if (fn != null)
            {
                fn(_returnvalue);
            }
        });

        // Returned as soon as the request is sent, before the server answers. The outcome arrives
        // through the callback.
        return EChangePairGroupResult.eChanged;
    }

    /// <summary>
    /// Sends each slot's position plus the assistant's position. Unlike ChangePairGroup, it adopts
    /// the new group locally before the server replies. The assistant must not be null, because its
    /// m_PairInfo is read directly.
    /// </summary>
    public void ChangePosition(Dictionary<int, CPairRobotInfo> cardPairGroup, AssistantInfo assistant, System.Action<int> fn)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        Dictionary<int, int> dictPos = new Dictionary<int, int>();

        m_CardPairGroup = cardPairGroup;

        foreach (KeyValuePair<int, CPairRobotInfo> pair in m_CardPairGroup)
        {
            dictPos.Add(pair.Key, pair.Value.position);
        }

        //对编组位置信息进行补全和调整
        for (int i = 0; i < 6; i++)
        {
            // Each slot from 0 to 5 with no entry gets the lowest position not used by any slot or
            // by the assistant. Example: slots {0: 2, 1: 0} with the assistant at 1 give slot 2
            // position 3, slot 3 position 4 and slot 4 position 5. Slot 5 finds nothing free and
            // stays absent.
            if (!dictPos.ContainsKey(i))
            {

                for (int j = 0; j < 6; j++)
                {
                    bool bFind = true;

                    foreach (int iPos in dictPos.Values)
                    {
                        if (iPos == j)
                        {
                            bFind = false;
                            break;
                        }
                    }

                    // The assistant's position is reserved so that no slot is placed on top of it.
                    if (assistant.m_PairInfo.position == j)
                    {
                        bFind = false;
                    }

                    if (bFind)
                    {
                        dictPos.Add(i, j);
                        break;
                    }
                }
            }
        }

        dict.Add("poslist", dictPos);
        dict.Add("helperposition", assistant.m_PairInfo.position);

        _SendChangePostion(dict, assistant, fn);
    }

    /// <summary>
    /// Sends the prepared position list. Only on result 0 does it adopt the assistant passed in,
    /// and then it hands the result code to the callback.
    /// </summary>
    private void _SendChangePostion(Dictionary<string, object> param, AssistantInfo assistant, System.Action<int> fn)
    {
        CWebService.RequestWithConnectUI("player/pairposition", MiniJSON.Json.Serialize(param), true, true, delegate(CWebServiceResult result)
        {
            int iResult = result.jsonValue.Get<int>("result");
            if (iResult == 0)
            {
                m_Assistant = assistant;
            }

            if (fn != null)
            {
                fn(iResult);
            }
        });
    }
}
//////////////////////////////////////////////////////////////////////////
#endregion
