/*
 * Shows a character detail card in one panel, filled either for a robot (ShowRobot) or for a
 * trainer (ShowHuman). Start sets the fixed captions and registers the panel with the new-player
 * guide, and OnDestroy removes it again. Each Show call reads the CommonData tables by character
 * ID, fills the labels and icon loaders, and then makes one info block visible by scaling the
 * other down to almost nothing. OnClose plays a shrink tween, then calls onClose and, if
 * m_bSelfDestroy is set, destroys the panel; it also removes the guide arrow that ForceClick
 * placed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Implements INewGuideListener so the guide can point at child widgets through ForceClick and take
/// over their click handlers.
/// </summary>
public class UICharacterAttr : MonoBehaviour, INewGuideListener
{
    // Declare DelegateFunction
    public delegate void DelegateEvent();

    // Declare the delegate function variable it's an instance of
    // DelegateEvent
    public UICharacterAttr.DelegateEvent onClose;
	
	// CharacterID
	public int CharacterID;
    // 詳細資料類型
    public enum eType
    {
        Human,
        Robot
    }
    public eType Type;

    // 角色詳細資料
    public GameObject RobotInfo;
    // 訓練師詳細資料
    public GameObject HumanInfo;


    // 標題
    public UISprite m_Title;

    // 卡片背景
    public UITexture m_CardBackground;

    // 兵種圖示
    public GameObject m_JobIcon;

    // 角色名稱
    public UILabel m_CharacterName;

    // 兵種稀有度
    public UISprite m_Rank;

    // 克雷點
    public UILabel m_LeadValue;

    // 角色圖片
    public GameObject m_Model;

    // 適正
    public GameObject m_Land;
    /// <summary>
    /// The land, sea and air markers are switched on or off by SetActive from the character's
    /// terrain flags in ShowRobot and ShowHuman.
    /// </summary>
    public GameObject m_Sea;
    public GameObject m_Air;

    // 先攻值
    public UILabel m_InitiativeValue;

    // 攻擊力
    public UILabel m_ATK;

    // 血量
    public UILabel m_HP;

    // 主要屬性
    public GameObject m_MainElement;

    // 文字區
    public UILabel m_LandWord;
    /// <summary>
    /// These caption labels are filled once in Start from UI content IDs 6109 to 6111, not in the
    /// Show methods.
    /// </summary>
    public UILabel m_SeaWord;
    public UILabel m_AirWord;

    // 角色名稱
    public UILabel m_RobotName;

    // 角色等級
    public UILabel m_RobotLevel;

    // 兵種
    public UILabel m_RobotJobType;

    // 主動技能描述
    public UILabel m_RobotActiveSkillInfo;

    // 主動技等級Max
    public UILabel m_RobotActiveSkillMax;

    // 主動技能效果
    public UILabel m_RobotActiveSkillTip;

    // 攻擊可發動判定
    public UILabel m_RobotLaunchRound;

    // 屬性技能
    public UILabel m_RobotAttributeSkill;

    // 被動技能描述
    public UILabel m_RobotPassiveSkillInfo;

    // 被動技能效果
    public UILabel m_RobotPassiveSkillTip;

    // 介紹
    public UILabel m_RobotCharacterTip;

    // 進化文字
    public UILabel m_RobotEvolution;

    // 入手管道
    public UILabel m_RobotSource;

    // 技能名稱
    public UILabel m_RobotActiveSkillWord;
    /// <summary>
    /// Start sets these skill heading captions from UI content IDs 6104 to 6107.
    /// </summary>
    public UILabel m_RobotAttributeSkillWord;
    public UILabel m_RobotPassiveSkillWord;

    // 訓練師名稱
    public UILabel m_HumanName;

    // 訓練師兵種
    public UILabel m_HumanJobType;

    // 訓練師被動技能
    public UILabel m_HumanPassiveSkillInfo;

    // 訓練師被動技能效果
    public UILabel m_HumanPassiveSkillTip;

    // 訓練師介紹
    public UILabel m_HumanCharacterTip;

    // 訓練師進化文字
    public UILabel m_HumanEvolution;

    // 訓練師入手管道
    public UILabel m_HumanSource;

    // 訓練師技能名稱
    public UILabel m_HumanPassiveSkillWord;
	
	// 新手引導箭頭特效
	GameObject m_goArrowSFX = null;
	
    // --------------------------------------------------
    // Name : Awake()
    // --------------------------------------------------
    void Awake()
    {

    }

    // 卡片直與星星的比率
    float RankSize = 28;

    // --------------------------------------------------
    // Name : Start()
    // Desc : Unity Function，場景物件初始化後執行一次
    // --------------------------------------------------
    void Start()
    {
        // The tables are requested before the caption lookups below read UI content from the same
        // CommonData instance.
        CDaemon<CommonData>.Instance.LoadTableAsync();

        m_LandWord.text = CDaemon<CommonData>.Instance.UIContent(6109);
        m_SeaWord.text = CDaemon<CommonData>.Instance.UIContent(6110);
        m_AirWord.text = CDaemon<CommonData>.Instance.UIContent(6111);

        m_RobotActiveSkillWord.text = CDaemon<CommonData>.Instance.UIContent(6104);
        m_RobotAttributeSkillWord.text = CDaemon<CommonData>.Instance.UIContent(6105);
        m_RobotPassiveSkillWord.text = CDaemon<CommonData>.Instance.UIContent(6106);
        m_HumanPassiveSkillWord.text = CDaemon<CommonData>.Instance.UIContent(6107);

		// The panel registers only when a guide object exists; OnDestroy makes the matching
		// RemoveListener call.
		if( CDaemon<GameApp>.Instance.GetNewGuide() != null )
			CDaemon<GameApp>.Instance.GetNewGuide().AddListener( this );
    }

    /// <summary>
    /// Unhooks the panel from the guide and then calls MRelease.ClearAllObjectPoint on the
    /// component.
    /// </summary>
    void OnDestroy()
    {
        // The guide lookup sits inside a try with an empty catch, so an exception during teardown
        // is swallowed and ClearAllObjectPoint below still runs.
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
        }
        catch
        { }

		MRelease.ClearAllObjectPoint( this );
    }

    /// <summary>
    /// Closes the panel in this order: remove the guide arrow, shrink over 0.3 seconds, then notify
    /// and optionally destroy the panel in the tween's finish callback.
    /// </summary>
    void OnClose()
    {
		// The arrow is destroyed here only when a guide exists; it is cleared to null so a later
		// close does not touch it again.
		if( CDaemon<GameApp>.Instance.GetNewGuide() != null )
		{
			if( m_goArrowSFX != null )
			{
				DestroyImmediate( m_goArrowSFX );
				m_goArrowSFX = null;
			}
		}
        // 縮小動畫
        TweenScale.Begin(this.gameObject, 0.3f, new Vector3(0.001f, 0.001f, 0.001f));

        // TweenScale callback
        this.gameObject.GetComponent<TweenScale>().onFinished = delegate(UITweener a)
        {
            // Runs only after the 0.3-second shrink to 0.001 scale finishes, so listeners hear
            // about the close once the panel is visually gone.
            if (onClose != null)
                onClose();

            // 刪除物件
            if(m_bSelfDestroy) GameObject.Destroy(this.gameObject);
        };
    }
	/// <summary>
	/// When false, the panel stays in the scene, shrunk, after OnClose; onClose is still invoked
	/// either way.
	/// </summary>
	public bool m_bSelfDestroy = true;
    // --------------------------------------------------
    // Name : ShowRobot()
    // Desc : 顯示角色詳細資料
    // --------------------------------------------------
    public void ShowRobot(int RobotID, int RobotLv, int ActiveSkillLv, float CardExp)
    {
        // 標題
        m_Title.spriteName = "M01_title_p1";

        // 卡片背景
        m_CardBackground.mainTexture = (Texture2D)Resources.Load("ScenePageData/UICharacterAttr/card_0" + CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iQuality.ToString());

        // A new loader component is added on each call, and its icon ID is set after it is
        // attached.
        UIIconTextureLoader load1 = m_JobIcon.AddComponent<UIIconTextureLoader>();
        load1.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_sJobTypeString;

        // 角色名稱
        m_CharacterName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[RobotID].m_sCharacterName;

        // 角色稀有度
        int RankNum = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iRank;
        // Multiplication binds before the subtraction, so the stars' width is RankSize times the
        // rank minus one; rank 3 gives 28*3-1 = 83, while y and z keep their current scale.
        m_Rank.transform.localScale = new Vector3(RankSize * RankNum - 1, m_Rank.transform.localScale.y, m_Rank.transform.localScale.z);

        // 克雷數值
        m_LeadValue.text = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iLeadValue.ToString();

        // OnIconLoaded is assigned before UIIconID is set, and when it fires it forces the model
        // texture to 512 by 512.
        UIIconTextureLoader load2 = m_Model.AddComponent<UIIconTextureLoader>();
        load2.OnIconLoaded = delegate(UIIconTextureLoader a)
        {
            UITexture tex = m_Model.GetComponent<UITexture>();
            tex.transform.localScale = new Vector3(512, 512, 1);
        };
        load2.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].CardPic;

        // 適性
        m_Land.SetActive(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_bLand == true ? true : false);
        m_Sea.SetActive(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_bSea == true ? true : false);
        m_Air.SetActive(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_bAir == true ? true : false);

        // 先攻力、攻擊力、血量
        int AttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].GetAttrID(RobotLv);

        // If there is no attribute row, the initiative, attack and HP labels keep whatever text
        // they showed before.
        if (CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry.ContainsKey(AttrID))
        {
            string InitiativeStr = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[AttrID].m_iInitiative.ToString();
            // UI content 6112 is a template; its "%Value" placeholder is replaced by the
            // initiative number.
            m_InitiativeValue.text = CDaemon<CommonData>.Instance.UIContent(6112).Replace("%Value", InitiativeStr);

            m_ATK.text = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[AttrID].m_iAttack.ToString();

            m_HP.text = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[AttrID].m_iHP.ToString();
        }

        // 兵種主要屬性
        UIIconTextureLoader load3 = m_MainElement.AddComponent<UIIconTextureLoader>();
        // The element icon ID is "card_p" followed by the main element number, so element 2 gives
        // "card_p2".
        load3.UIIconID = "card_p" + CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iMainElement.ToString();

        // 角色名稱
        m_RobotName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[RobotID].m_sCharacterName;

        // 角色等級
        if(RobotLv < CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iMaxLevel)
            m_RobotLevel.text = RobotLv.ToString() + "/" + CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iMaxLevel.ToString();
        else
            m_RobotLevel.text = "MAX";

        // 兵種
        m_RobotJobType.text = CDaemon<CommonData>.Instance.UIContent(6000 + CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iJobType);

        // 主動技能描述
        int SkillID = CDaemon<CommonData>.Instance.GetActiveSkillID(RobotID, ActiveSkillLv);
        // If the character has no row, the maximum skill level falls back to 0.
        int maxSkillLevel = (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(RobotID)) ? CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iMaxSkillLevel : 0;
        // A SkillID of 0 takes the else branch: the name shows with no level, the launch text
        // becomes UI content 7027, and the MAX marker is hidden.
        if (SkillID != 0)
        {
            m_RobotActiveSkillInfo.text = CDaemon<CommonData>.Instance.SkillName(SkillID) + " LV." + ActiveSkillLv + "/" + maxSkillLevel.ToString();
            m_RobotActiveSkillTip.text = CDaemon<CommonData>.Instance.SkillTip(SkillID);
            // The MAX marker is enabled once the active skill level reaches or passes the
            // character's maximum skill level.
            m_RobotActiveSkillMax.enabled = (ActiveSkillLv >= maxSkillLevel) ? true : false;
        }
        else
        {
            m_RobotActiveSkillInfo.text = CDaemon<CommonData>.Instance.SkillName(SkillID);
            m_RobotActiveSkillTip.text = CDaemon<CommonData>.Instance.SkillTip(SkillID);
            m_RobotLaunchRound.text = CDaemon<CommonData>.Instance.UIContent(7027);
            m_RobotActiveSkillMax.enabled = false;
        }

        // 主動技能R數
        if (CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry.ContainsKey(SkillID) == true)
        {
            // m_iRound packs two numbers: the hundreds give the launch round and the remainder
            // gives the cooldown, so 305 means launch round 3 and cooldown 5.
            if (CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry[SkillID].m_iRound != 0)
            {
                int LaunchRoundNum = CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry[SkillID].m_iRound / 100;
                int CDRoundNum = CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry[SkillID].m_iRound % 100;
                // UI content 6101 is a template with "&LaunchRound" and "%CDRound" placeholders
                // that are filled with the two unpacked numbers.
                m_RobotLaunchRound.text = CDaemon<CommonData>.Instance.UIContent(6101).Replace("&LaunchRound", LaunchRoundNum.ToString()).Replace("%CDRound", CDRoundNum.ToString());
            }
            else
            {
                // A round value of 0 shows UI content 7027 instead; if SkillID has no skill table
                // row, the launch label is left unchanged.
                m_RobotLaunchRound.text = CDaemon<CommonData>.Instance.UIContent(7027);
            }
        }

        // 屬性技能
        m_RobotAttributeSkill.text = "[00FF14]" + CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[RobotID].m_sPassiveSkillName + "[-]  " + CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[RobotID].m_sPassiveSkillTip;

        // 被動技能描述
        int SkillTipID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iPassiveSkill;
        // The passive skill labels are written only when the tip table has the ID; otherwise they
        // keep text from an earlier call.
        if (CDaemon<CommonData>.Instance.m_pSkillTipTable.m_mapEntry.ContainsKey(SkillTipID))
        {
            m_RobotPassiveSkillInfo.text = CDaemon<CommonData>.Instance.m_pSkillTipTable.m_mapEntry[SkillTipID].m_sName;
            m_RobotPassiveSkillTip.text = CDaemon<CommonData>.Instance.m_pSkillTipTable.m_mapEntry[SkillTipID].m_sTip;
        }

        // 角色介紹
        m_RobotCharacterTip.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[RobotID].m_sCharacterTip;

        // 入手管道
        {
            // SourceID holds up to three one-digit acquisition codes, and each digit d becomes UI
            // content 6200+d, with the parts joined by "、".
            string Source = "";
            int SourceID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iSourceID;
            bool bComma = false;
            // For SourceID 123 the hundreds digit adds 6201, the tens digit adds 6202, and the
            // ones digit adds 6203, giving "6201、6202、6203" in content form.
            if (SourceID >= 100) // X00
            {
                Source += CDaemon<CommonData>.Instance.UIContent(6200 + SourceID / 100);
                bComma = true;
            }
            // Any value of 10 or more also adds the tens digit, even when it is zero: SourceID 100
            // yields 6201, 6200 and then 6200 again.
            if (SourceID >= 10) // XX0
            {
                if (bComma == true)
                    Source += "、";
                Source += CDaemon<CommonData>.Instance.UIContent(6200 + (SourceID % 100) / 10);
                bComma = true;
            }
            // The separator before the ones digit is added whenever an earlier part was written,
            // so SourceID 40 yields 6204, "、" and then 6200 for the zero ones digit.
            if (bComma == true)
                Source += "、";
            // A single-digit SourceID such as 5 yields only 6205 with no separator, and 0 yields
            // an empty string.
            if (SourceID != 0) // XXX
                Source += CDaemon<CommonData>.Instance.UIContent(6200 + SourceID % 10);

            // The joined sources follow the caption from UI content 6108.
            m_RobotSource.text = CDaemon<CommonData>.Instance.UIContent(6108) + Source;
        }
        


        // 如果可以進化
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_bEvolution == true)
        {
            m_RobotEvolution.text = CDaemon<CommonData>.Instance.UIContent(6102);
        }

        // 如果不能進化
        else
        {
            m_RobotEvolution.text = CDaemon<CommonData>.Instance.UIContent(6103);
        }

        // 切換Info
        RobotInfo.transform.localScale = new Vector3(1, 1, 1);
        HumanInfo.transform.localScale = new Vector3(0.0001f, 0.0001f, 1.0f);
    }
    /// <summary>
    /// Passes -1 for CardExp, which ShowRobot does not read.
    /// </summary>
    public void ShowRobot(int RobotID, int RobotLv, int ActiveSkillLv)
    {
        ShowRobot(RobotID, RobotLv, ActiveSkillLv, -1.0f);
    }
    /// <summary>
    /// Shows the robot at level 1 with active skill level 1.
    /// </summary>
    public void ShowRobot(int RobotID)
    {
        ShowRobot(RobotID, 1, 1, -1.0f);
    }

    // --------------------------------------------------
    // Name : ShowHuman()
    // Desc : 顯示訓練師詳細資料
    // --------------------------------------------------
    public void ShowHuman(int HumanID)
    {
        // 標題
        m_Title.spriteName = "M01_title_p1a";

        // 卡片背景
        m_CardBackground.mainTexture = (Texture2D)Resources.Load("ScenePageData/UICharacterAttr/card_0" + CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_iQuality.ToString());

        UIIconTextureLoader load1 = m_JobIcon.AddComponent<UIIconTextureLoader>();
        load1.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_sJobTypeString;

        // 角色名稱
        m_CharacterName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[HumanID].m_sCharacterName;

        // 角色稀有度
        int RankNum = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_iRank;
        m_Rank.transform.localScale = new Vector3(RankSize * RankNum - 1, m_Rank.transform.localScale.y, m_Rank.transform.localScale.z);

        // 克雷數值
        m_LeadValue.text = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_iLeadValue.ToString();

        UIIconTextureLoader load2 = m_Model.AddComponent<UIIconTextureLoader>();
        load2.OnIconLoaded = delegate(UIIconTextureLoader a)
        {
            UITexture tex = m_Model.GetComponent<UITexture>();
            tex.transform.localScale = new Vector3(512, 512, 1);
        };
        load2.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].CardPic;

        // 適性
        m_Land.SetActive(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_bLand == true ? true : false);
        m_Sea.SetActive(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_bSea == true ? true : false);
        m_Air.SetActive(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_bAir == true ? true : false);

        // 先攻力、攻擊力、血量
        int AttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].GetAttrID(1);

        if (CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry.ContainsKey(AttrID))
        {
            string InitiativeStr = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[AttrID].m_iInitiative.ToString();
            m_InitiativeValue.text = CDaemon<CommonData>.Instance.UIContent(6112).Replace("%Value", InitiativeStr);

            m_ATK.text = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[AttrID].m_iAttack.ToString();

            m_HP.text = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[AttrID].m_iHP.ToString();
        }

        // 主要屬性
        UIIconTextureLoader load3 = m_MainElement.AddComponent<UIIconTextureLoader>();
        // The fixed icon ID is used in place of a table lookup for the trainer's main element.
        load3.UIIconID = "card_p7";

        // 訓練師名稱
        m_HumanName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[HumanID].m_sCharacterName;

        // 兵種
        m_HumanJobType.text = CDaemon<CommonData>.Instance.UIContent(6000 + CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_iJobType);

        // 被動描述
        int SkillTipID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_iPassiveSkill;
        if (CDaemon<CommonData>.Instance.m_pSkillTipTable.m_mapEntry.ContainsKey(SkillTipID))
        {
            m_HumanPassiveSkillInfo.text = CDaemon<CommonData>.Instance.m_pSkillTipTable.m_mapEntry[SkillTipID].m_sName;
            m_HumanPassiveSkillTip.text = CDaemon<CommonData>.Instance.m_pSkillTipTable.m_mapEntry[SkillTipID].m_sTip;
        }

        // 訓練師介紹
        m_HumanCharacterTip.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[HumanID].m_sCharacterTip;

        // 訓練師入手管道
        {
            // Uses the same three-digit source decoding as ShowRobot, writing to the trainer's
            // source label instead.
            string Source = "";
            int SourceID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_iSourceID;
            bool bComma = false;
            if (SourceID >= 100) // X00
            {
                Source += CDaemon<CommonData>.Instance.UIContent(6200 + SourceID / 100);
                bComma = true;
            }
            if (SourceID >= 10) // XX0
            {
                if (bComma == true)
                    Source += "、";
                Source += CDaemon<CommonData>.Instance.UIContent(6200 + (SourceID % 100) / 10);
                bComma = true;
            }
            if (bComma == true)
                Source += "、";
            if (SourceID != 0) // XXX
                Source += CDaemon<CommonData>.Instance.UIContent(6200 + SourceID % 10);

            m_HumanSource.text = CDaemon<CommonData>.Instance.UIContent(6108) + Source;
        }


        // 如果可以進化
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_bEvolution == true)
        {
            m_HumanEvolution.text = CDaemon<CommonData>.Instance.UIContent(6102);
        }

        // 如果不能進化
        else
        {
            m_HumanEvolution.text = CDaemon<CommonData>.Instance.UIContent(6103);
        }

        // 切換Info
        RobotInfo.transform.localScale = new Vector3(0.0001f, 0.0001f, 1.0f);
        HumanInfo.transform.localScale = new Vector3(1, 1, 1);
    }

    // --------------------------------------------------
    // Name : OnDisable()
    // Desc : Unity Function，物件停用時執行
    // --------------------------------------------------
    void OnDisable()
    {
        // Removes the UITexture components from the job icon, model and element objects when the
        // panel is disabled; the loader components added by the Show methods are not removed here.
        UITexture JobIconTex = m_JobIcon.GetComponent<UITexture>();
        UITexture ModelTex = m_Model.GetComponent<UITexture>();
        UITexture MainElementTex = m_MainElement.GetComponent<UITexture>();

        Destroy(JobIconTex);
        Destroy(ModelTex);
        Destroy(MainElementTex);
    }

	public string GetInterfaceName()
	{
		// Returns a fixed identifier for this listener.
		return "UICharacterAttr";
	}
	public GameObject GetGameObject()
	{
		return this.gameObject;
	}
	/// <summary>
	/// The AVG hooks and EnableUI are empty, so this panel does nothing at those guide events.
	/// </summary>
	public void BeforePlayAVG()
	{
	}
	public void AfterPlayAVG()
	{
	}
	
	public void EnableUI(int iUIID)
	{
	}
	
	/// <summary>
	/// Puts the guide arrow on the first named child, then hands the given click handlers to every
	/// named child that has an OnClick button message.
	/// </summary>
	public void ForceClick( List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
	{
		// With an empty list, no arrow is placed and no handlers change.
		if( lstUIComponentName.Count == 0 ) return;
		
		GameObject obj = null;
		
		// Only the first name decides where the arrow goes; if that child is missing, the method
		// returns before any handlers are set, even for names later in the list.
		Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
		obj = firstTransform != null ? firstTransform.gameObject : null;
		if( obj == null ) return;

		// The arrow prefab is parented to the target, and the given position, Euler rotation and
		// scale are applied in the target's local space.
		GameObject res = Assets.Load<GameObject>("SFX/arrow_UI");
		if( res )
		{
			m_goArrowSFX = Instantiate( res ) as GameObject;
			if( m_goArrowSFX != null )
			{
				m_goArrowSFX.transform.parent = obj.transform;
				m_goArrowSFX.transform.localPosition = arrowPosition;
				m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
				m_goArrowSFX.transform.localScale = arrowSize;;
			}
		}

		// Names that match no child are skipped; for each one that is found, only its first
		// UIButtonMessage with an OnClick trigger gets the handlers, because of the break.
		for( int i = 0 ; i < lstUIComponentName.Count ; i++ )
		{
			Transform tc = gameObject.transform.Find(lstUIComponentName[i]);
			if( tc != null )
			{
				obj = tc.gameObject;
				
				UIButtonMessage[] UIBms = obj.GetComponents<UIButtonMessage>();
				foreach( UIButtonMessage UIBm in UIBms )
				{
					if( UIBm.trigger == UIButtonMessage.Trigger.OnClick )
					{
						UIBm.triggerClickHandler = triggerHandler;
						UIBm.hookClickHandler = hookHandler;
						break;
					}
				}		
			}		
			
		}	
	}
	
	/// <summary>
	/// Empty, so the guide's prefab requests have no effect on this panel.
	/// </summary>
	public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
	{
	}		
	  
}
