/*
 * Drives the battle scene's on-screen layer: the loading bar, one life bar per fighter, boss
 * labels, floating damage text, round and wave counters, reward counts, the speed button, and the
 * formation, result, friend, attribute and item dialogs opened under its panel fields. Life bars
 * and boss labels are built from UI assets the first time an index is seen and kept in int-keyed
 * dictionaries, so later calls only change fill, sprite or text. EnableHUD, the fade methods and
 * OnDestroy all work over those same collections. Start must run first to find MainController and
 * register with the new-guide system, and OnDestroy unregisters. Of the data classes above, only
 * EnemySet is used here, and it is passed straight on to the formation dialog.
 */
using UnityEngine;
using System.Collections.Generic;

/// @file FightingUIController.cs
/// @describe 战斗场景UI类

/// 当有动画产生攻击或需求时发送的消息用于保存服务器传下的伤害信息
public class Damage
{
    /// 类型 为 1：攻击 2：治疗
    public int m_iType;

    /// 类型的数值
    public int m_iValue;

    /// 对象最大血量
    public int m_iMaxHP;

    /// <summary>
    /// Current hit points, stored next to m_iMaxHP in the same record.
    /// </summary>
    public int m_iHP;

    /// 属性优势、劣势、无的浮动系数
    public float m_fElement = 1.0f;
}

/// <summary>
/// Groups the index of the character using a skill, the skill ID, and a per-index map of Damage
/// results; BattleMessage holds two of these.
/// </summary>
public class ExDamage
{
    /// 发动技能的角色序号
    public int m_iCharacterIndex;

    /// 技能对应的数据库ID
    public int m_iSkillID;

    /// 伤害信息<序号，对应效果>
    public Dictionary<int, Damage> m_Damage = new Dictionary<int, Damage>();
}

/// <summary>
/// Describes one battle action. m_iCharacter starts at -1, which is not a valid array index, so an
/// unfilled message can be told apart from a real one.
/// </summary>
public class BattleMessage
{
    /// 角色在数组中的序号
    public int m_iCharacter = -1;

    /// 技能对应的数据库ID
    public int m_iSkillID;

    /// 技能释放的回合数，对应相应回合的技能动作等
    public int m_iRound = 1;

    /// 判定技能姿势
    public string m_sPose = string.Empty;

    /// 己方位置
    public Vector3 m_Pos = new Vector3(0, 0, 0);

    /// 伤害信息<序号，相应效果>
    public Dictionary<int, Damage> m_Damage = new Dictionary<int, Damage>();

    /// <summary>
    /// Has no initializer, so it stays null unless a counter result is assigned; readers must check
    /// it before use.
    /// </summary>
    public ExDamage m_Counter;

    /// <summary>
    /// Also null by default, like m_Counter.
    /// </summary>
    public ExDamage m_Combat;

    /// 是否需要释放Cut in
    public bool m_IsCutIn = true;
}

/// <summary>
/// 角色信息设置结构
/// </summary>
public class CharacterSet
{
    /// <summary>
    /// IDs describing one character slot; m_sKey defaults to an empty string rather than null.
    /// </summary>
    public int m_iRobotID;
    public int m_iPilotID;
    public string m_sKey = string.Empty;
}

/// <summary>
/// Per-enemy state: dead flag, info ID, current and max HP, drop settings and boss data.
/// OpenUIBattleFormation receives an int-keyed map of these.
/// </summary>
public class EnemySet
{
    public bool m_bDead;
    public int m_iInfoID;
    public int m_iHP;
    public int m_iMaxHP;
    public int m_iDropType;
    public int m_iDropValue;
    public int m_iDropLevel;

    // BOSS
    public bool m_bBoss;
    /// <summary>
    /// Defaults to 1.0, so a unit keeps its normal scale unless a boss value is set.
    /// </summary>
    public float m_fBossScale = 1.0f;
}

/// <summary>
/// Implements INewGuideListener so the tutorial system can drive this UI. GetInterfaceName and
/// GetGameObject identify it, ForceClick hooks buttons, and the AVG, EnableUI and AddPrefab
/// callbacks do nothing here.
/// </summary>
public class FightingUIController : MonoBehaviour, INewGuideListener
{
    /// <summary>
    /// Found by object name in Start. It stays null if no object named MainController exists, and
    /// ContinueGame and OnScreenClick then do nothing.
    /// </summary>
    MainController mainController;

    /// <summary>
    /// 读条
    /// </summary>
    public UILoading m_uiLoading = null;

    /// <summary>
    /// 弹出式控件的父类
    /// </summary>
    public GameObject m_DialogParent;

    /// <summary>
    /// 伤害飘字
    /// </summary>
    public Transform m_DamagePanel;

    /// <summary>
    /// 生命条
    /// </summary>
    public Transform m_LifeBarPanel;

    /// <summary>
    /// Boss标签
    /// </summary>
    public Transform m_BossPanel;

    /// <summary>
    /// 弹出式控件的显示黄色文字内容
    /// </summary>
    public Transform m_DialogPanel;

    /// <summary>
    /// 弹出式控件的显示红紫文字内容
    /// </summary>
    public Transform m_DialogFrontPanel;


    //战斗结束结算的卡片数量
    public int m_iRewardCardCount = 0;

    //战斗结束结算的道具数量
    public int m_iRewardItemCount = 0;

    //战斗结束结算的点数数量
    public int m_iRewardMoneyCount = 0;

    /// <summary>
    /// Reward count labels. Each setter below returns without effect while its label is unassigned.
    /// </summary>
    public UILabel m_RobotAmountLabel;
    public UILabel m_ItemAmountLabel;
    public UILabel m_MoneyLabel;

    // 右上角的战斗数据
    public UILabel m_TitleLabel;
    /// <summary>
    /// Shared by the round and wave displays. Both updaters rewrite the title and the value, so
    /// whichever was called last is what shows.
    /// </summary>
    public UILabel m_ValueLabel;
    /// <summary>
    /// Cached so that setting only the current or only the max value can still redraw "cur/max".
    /// Example: SetCurRoundLabel(2) then SetMaxRoundLabel(5) shows "Round:" and "2/5".
    /// </summary>
    int m_iCurRound;
    int m_iMaxRound;
    int m_iCurWave;
    int m_iMaxWave;

    // 加速按钮
    public GameObject m_SpeedButton;

    /// <summary>
    /// Shows "X1", "X2" and so on, or "Auto" for speed 4; see SpeedLabelText.
    /// </summary>
    public UILabel m_SpeedLabel;

    /// <summary>
    /// Sprite names indexed by 1-based element and quality codes: code 1 selects entry 0, and code
    /// 0 leaves the icon unchanged.
    /// </summary>
    public List<string> m_MainElementsIconNameList = new List<string>();
    public List<string> m_QualityIconNameList = new List<string>();

    /// <summary>
    /// Tutorial arrow effect created by ForceClick. It is destroyed when the formation or result
    /// dialog opens while a guide is active.
    /// </summary>
    GameObject m_goArrowSFX = null;

    /// <summary>
    /// 玩家的生命条<Player?,对应的Sprite生命条>
    /// </summary>
    public Dictionary<int, GameObject> m_PlayerLifeBarMap = new Dictionary<int, GameObject>();

    /// <summary>
    /// 敌人的生命条<Enemy?,对应的Sprite生命条>
    /// </summary>
    public Dictionary<int, GameObject> m_EnemyLifeBarMap = new Dictionary<int, GameObject>();

    /// <summary>
    /// 保存角色的伤害信息
    /// </summary>
    public List<GameObject> m_DamageLabelList = new List<GameObject>();

    /// <summary>
    /// Boss标签
    /// </summary>
    public Dictionary<int, GameObject> m_BossLabelMap = new Dictionary<int, GameObject>();


    /// <summary>
    /// Read-only access to the controller found in Start.
    /// </summary>
    public MainController MainContrl { get { return mainController; } }

    /// <summary>
    /// 读条进度
    /// </summary>
    public float LoadingProgress
    {
        // Write-only. It forwards the value to the loading bar when one is assigned and is
        // silently ignored otherwise.
        set
        {
            if (m_uiLoading != null)
            {
                m_uiLoading.LoadingProgress(value);
            }
        }
    }

    /// <summary>
    /// Needed because Start turns off the loading bar's AutoClose, so the bar stays up until this
    /// is called.
    /// </summary>
    public void CloseLoading()
    {
        if (m_uiLoading != null)
        {
            m_uiLoading.Close();
        }
    }

    /// <summary>
    /// Toggles the active state of the speed button, every life bar and every boss label. Damage
    /// labels are not deactivated; their text alpha is set to 1 or 0 instead.
    /// </summary>
    public void EnableHUD(bool bEnable)
    {
        if (m_SpeedButton != null)
        {
            m_SpeedButton.SetActive(bEnable);
        }

        if (m_PlayerLifeBarMap != null)
        {
            foreach (GameObject go in m_PlayerLifeBarMap.Values)
            {
                go.SetActive(bEnable);
            }
        }

        if (m_EnemyLifeBarMap != null)
        {
            foreach (GameObject go in m_EnemyLifeBarMap.Values)
            {
                go.SetActive(bEnable);
            }
        }

        if (m_BossLabelMap != null)
        {
            foreach (GameObject go in m_BossLabelMap.Values)
            {
                go.SetActive(bEnable);
            }
        }

        // The collection null checks matter because OnDestroy sets all four collections to null.
        if (m_DamageLabelList != null)
        {
            foreach (GameObject go in m_DamageLabelList)
            {
                // This class only ever adds to m_DamageLabelList, so it can hold destroyed
                // objects, which Unity's overloaded comparison reports as null; those are skipped.
                if (go != null)
                {
                    UILabel[] label_list = go.GetComponentsInChildren<UILabel>();
                    foreach (UILabel lbl in label_list)
                    {
                        lbl.alpha = bEnable ? 1.0f : 0.0f;
                    }
                }
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Reference the MainContrl
        GameObject mainController_GameObject = GameObject.Find("MainController");

        if (mainController_GameObject)
        {
            mainController = mainController_GameObject.GetComponent<MainController>();
        }

        if (m_uiLoading != null)
        {
            m_uiLoading.AutoClose = false;
        }
        // Registers with the guide system; OnDestroy makes the matching RemoveListener call.
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
        }
    }

    /// <summary>
    /// Sets one alpha value on every UISprite and UILabel under go, including go itself, since
    /// GetComponentsInChildren includes the root. Each call applies a single value.
    /// </summary>
    void FadeOut(GameObject go, float fAlpha)
    {
        if (go != null)
        {
            UISprite[] sprite_list = go.GetComponentsInChildren<UISprite>();
            foreach (UISprite sp in sprite_list)
            {
                sp.alpha = fAlpha;
            }

            UILabel[] label_list = go.GetComponentsInChildren<UILabel>();
            foreach (UILabel lbl in label_list)
            {
                lbl.alpha = fAlpha;
            }
        }
    }

    /// <summary>
    /// 开始淡出生命条
    /// </summary>
    /// <param name="iIndex"></param>
    /// <param name="fAlpha"></param>
    public void FadeOutLifeBar(int iIndex, float fAlpha)
    {
        // Uses one combined index for both sides: 0 to 5 are player keys, and 6 or more are enemy
        // keys offset by 6. Example: iIndex 8 fades m_EnemyLifeBarMap[2].
        if (iIndex < 6)
        {
            // 玩家
            if (m_PlayerLifeBarMap.ContainsKey(iIndex))
            {
                FadeOut(m_PlayerLifeBarMap[iIndex], fAlpha);
            }
        }
        else
        {
            // 敌人
            if (m_EnemyLifeBarMap.ContainsKey(iIndex - 6))
            {
                FadeOut(m_EnemyLifeBarMap[iIndex - 6], fAlpha);
            }
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, but the map is cleared at once. A
    /// later SetPlayerLifeBar for the same index therefore builds a fresh bar.
    /// </summary>
    public void ClearPlayerLifeBar()
    {
        foreach (KeyValuePair<int, GameObject> go in m_PlayerLifeBarMap)
        {
            Destroy(go.Value);
        }
        m_PlayerLifeBarMap.Clear();
    }

    public void ClearEnemyLifeBar()
    {

        foreach (KeyValuePair<int, GameObject> go in m_EnemyLifeBarMap)
        {
            Destroy(go.Value);
        }
        m_EnemyLifeBarMap.Clear();
    }

    /// <summary>
    /// Code 0, or a code past the end of the list, leaves the icon as it is. Example: mainElements
    /// 3 uses m_MainElementsIconNameList[2] when the list has at least three entries.
    /// </summary>
    void _SetLifeBarMainElements(Transform mainElementsTransform, int mainElements)
    {
        UISprite mainElements_sprite = mainElementsTransform.gameObject.GetComponent<UISprite>();
        if (mainElements_sprite == null || mainElements == 0)
        {
            return;
        }

        if (mainElements - 1 >= m_MainElementsIconNameList.Count)
        {
            return;
        }

        mainElements_sprite.spriteName = m_MainElementsIconNameList[mainElements - 1];
    }

    /// <summary>
    /// Same 1-based lookup as the element icon, but against m_QualityIconNameList.
    /// </summary>
    void _SetLifeBarQuality(Transform qualityTransform, int quality)
    {
        UISprite quality_sprite = qualityTransform.gameObject.GetComponent<UISprite>();
        if (quality_sprite == null || quality == 0)
        {
            return;
        }
        if (quality - 1 >= m_QualityIconNameList.Count)
        {
            return;
        }

        quality_sprite.spriteName = m_QualityIconNameList[quality - 1];
    }

    /// <summary>
    /// Element codes 1 to 3 each swap the bar to a different sprite, and any other code keeps the
    /// current one. It then sets the fill through the two-argument overload.
    /// </summary>
    void _SetLifeBarPersent(Transform barTransform, float percent, int element)
    {
        UISprite sprite = barTransform.gameObject.GetComponent<UISprite>();
        if (sprite == null)
        {
            return;
        }

        switch (element)
        {
            case 1: sprite.spriteName = "m21_p10_g"; break;
            case 2: sprite.spriteName = "m21_p10"; break;
            case 3: sprite.spriteName = "m21_p10_b"; break;
            default: break;
        }

        _SetLifeBarPersent(barTransform, percent);
    }

    void _SetLifeBarPersent(Transform barTransform, float percent)
    {
        // Values outside 0 to 1 are dropped, not clamped, so the bar keeps its previous fill.
        // Example: 1.2 changes nothing, while 350 HP of 1000 passed as 0.35 sets 35% fill.
        if (percent > 1.0f || percent < 0.0f)
        {
            return;
        }

        UISprite sprite = barTransform.gameObject.GetComponent<UISprite>();
        if (sprite == null)
        {
            return;
        }

        sprite.fillAmount = percent;
    }

    /// <summary>
    /// On the first call for an index, this creates the bar, names it, sets the element and quality
    /// icons, records it and parents it. Every call then sets the bar sprite and fill. Icons are
    /// only applied at creation, so later element or quality values affect just the bar sprite.
    /// </summary>
    public void SetPlayerLifeBar(int playerIndex, int mainElements, int quality, float percent)
    {
        if (!m_PlayerLifeBarMap.ContainsKey(playerIndex))
        {
            GameObject lifeBarObj = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIFighting/LifeBar");
            GameObject o = Object.Instantiate(lifeBarObj) as GameObject;

            Transform life = o.transform;
            if (life == null)
            {
                return;
            }

            // 对象重命名
            life.name = "Player" + playerIndex;
            // If either child is missing, the method returns before the map entry is added, so the
            // index counts as not created.
            Transform mainElementsTransform = life.transform.FindChild("Main_Elements");
            Transform qualityTransform = life.transform.FindChild("Quality");
            if (mainElementsTransform == null || qualityTransform == null)
            {
                return;
            }

            _SetLifeBarMainElements(mainElementsTransform, mainElements);
            _SetLifeBarQuality(qualityTransform, quality);

            // 保存对象指针
            m_PlayerLifeBarMap.Add(playerIndex, life.gameObject);

            // 获取原始尺寸
            Vector3 v = life.localScale;

            // 设父对象
            life.parent = m_LifeBarPanel;

            // Setting Transform.parent keeps the world transform, which changes localScale under a
            // scaled panel. Writing back the saved localScale restores the prefab's own size.
            life.localScale = new Vector3(v.x, v.y, v.z);
        }

        // Reached both right after creation and on later calls, so the Bar child is looked up each
        // time.
        Transform tr = m_PlayerLifeBarMap[playerIndex].transform.FindChild("Bar");

        if (tr != null)
        {
            _SetLifeBarPersent(tr, percent, mainElements);
        }
    }

    /// <summary>
    /// Changes the fill only. It does nothing until SetPlayerLifeBar has created the bar for this
    /// index.
    /// </summary>
    public void SetPlayerLifeBarPercent(int playerIndex, float percent)
    {
        if (!m_PlayerLifeBarMap.ContainsKey(playerIndex))
        {
            return;
        }

        Transform tr = m_PlayerLifeBarMap[playerIndex].transform.FindChild("Bar");

        if (tr != null)
        {
            _SetLifeBarPersent(tr, percent);
        }
    }

    /// <summary>
    /// Mirrors SetPlayerLifeBar for enemies. Keys here are plain enemy indices starting at 0,
    /// without the +6 offset that FadeOutLifeBar expects.
    /// </summary>
    public void SetEnemyLifeBar(int enemyIndex, int mainElements, int quality, float percent)
    {
        if (!m_EnemyLifeBarMap.ContainsKey(enemyIndex))
        {
            GameObject lifeBarObj = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIFighting/LifeBar");
            GameObject o = Object.Instantiate(lifeBarObj) as GameObject;

            Transform life = o.transform;
            if (life == null)
            {
                return;
            }

            // 对象重命名
            life.name = "Enemy" + enemyIndex;
            Transform mainElementsTransform = life.transform.FindChild("Main_Elements");
            Transform qualityTransform = life.transform.FindChild("Quality");
            if (mainElementsTransform == null || qualityTransform == null)
            {
                return;
            }
            _SetLifeBarMainElements(mainElementsTransform, mainElements);
            _SetLifeBarQuality(qualityTransform, quality);

            // 保存对象指针
            m_EnemyLifeBarMap.Add(enemyIndex, life.gameObject);

            // 获取原始尺寸
            Vector3 v = life.localScale;

            // 设父对象
            life.parent = m_LifeBarPanel;

            // Restores the pre-parenting local scale, as for player bars.
            life.localScale = new Vector3(v.x, v.y, v.z);
        }

        Transform tr = m_EnemyLifeBarMap[enemyIndex].transform.FindChild("Bar");

        if (tr != null)
        {
            _SetLifeBarPersent(tr, percent, mainElements);
        }
    }

    /// <summary>
    /// Does nothing until SetEnemyLifeBar has created the bar for this index.
    /// </summary>
    public void SetEnemyLifeBarPercent(int enemyIndex, float percent)
    {
        if (!m_EnemyLifeBarMap.ContainsKey(enemyIndex))
        {
            return;
        }

        Transform tr = m_EnemyLifeBarMap[enemyIndex].transform.FindChild("Bar");

        if (tr != null)
        {
            _SetLifeBarPersent(tr, percent);
        }
    }

    /// <summary>
    /// Creates the boss label once per enemy index under m_BossPanel. On every call it resets the
    /// Label child's text from the common UI content table.
    /// </summary>
    public void SetBossLabel(int enemyIndex)
    {
        // Create
        if (!m_BossLabelMap.ContainsKey(enemyIndex))
        {
            GameObject lifeBarObj = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIFighting/BossLabel");
            GameObject o = Object.Instantiate(lifeBarObj) as GameObject;

            Transform bossLabelTransform = o.transform;
            if (bossLabelTransform == null)
            {
                return;
            }

            // 对象重命名
            bossLabelTransform.name = "Boss" + enemyIndex;

            // 保存对象指针
            m_BossLabelMap.Add(enemyIndex, o);

            // 获取原始尺寸
            Vector3 v = bossLabelTransform.localScale;

            // 设父对象
            bossLabelTransform.parent = m_BossPanel;

            // Restores the local scale after reparenting, as for life bars.
            bossLabelTransform.localScale = new Vector3(v.x, v.y, v.z);
        }

        Transform tr = m_BossLabelMap[enemyIndex].transform.FindChild("Label");

        if (tr != null)
        {
            UILabel lbl = tr.GetComponent<UILabel>();
            if (lbl != null)
            {
                lbl.text = CDaemon<CommonData>.Instance.UIContent(10009);
            }
        }
    }

    /// <summary>
    /// Takes the same combined index as FadeOutLifeBar. Boss labels are only kept for enemies, so
    /// indices below 6 do nothing, and 6 or more map to key iIndex - 6.
    /// </summary>
    public void FadeOutBossLabel(int iIndex, float fAlpha)
    {
        if (iIndex < 6)
        {
            // 玩家
        }
        else
        {
            // 敌人
            if (m_BossLabelMap.ContainsKey(iIndex - 6))
            {
                FadeOut(m_BossLabelMap[iIndex - 6], fAlpha);
            }
        }
    }

    /// <summary>
    /// 单体攻击飘红字，整数
    /// </summary>
    /// <param name="charScreenPos"></param>
    /// <param name="damageValue"></param>
    public void AddDamageLabel(Vector3 charScreenPos, int damageValue)
    {
        // Shorthand for red text at base scale.
        AddDamageLabel(charScreenPos, damageValue.ToString(), 1.0f, Color.red);
    }

    /// <summary>
    /// 单体攻击飘红字，字符串
    /// </summary>
    /// <param name="charScreenPos"></param>
    /// <param name="damageString"></param>
    public void AddDamageLabel(Vector3 charScreenPos, string damageString)
    {
        AddDamageLabel(charScreenPos, damageString, 1.0f, Color.red);
    }

    /// <summary>
    /// 单体攻击飘色字，字符串
    /// </summary>
    /// <param name="charScreenPos"></param>
    /// <param name="damageString"></param>
    public void AddDamageLabel(Vector3 charScreenPos, string damageString, float tweenScaleValue, Color color)
    {
        // Each call instantiates a new label at the given position. It sets a tween that rises 30
        // units, applies the text and color, parents it under m_DamagePanel, and scales its tween
        // target. The label is tracked for EnableHUD.
        GameObject asset = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIFighting/DamageLabel");
        GameObject dmg = Object.Instantiate(asset) as GameObject;
        Transform dmgTransform = dmg.transform;

        if (dmgTransform == null)
        {
            return;
        }

        // 初始位置
        dmgTransform.localPosition = charScreenPos;
        TweenPosition position = dmgTransform.GetComponent<TweenPosition>();
        position.from = charScreenPos;
        // Moves straight up 30 units, with z set to 0. Reset restarts the tween from the new start
        // point.
        position.to = new Vector3(charScreenPos.x, charScreenPos.y + 30, 0);
        position.Reset();

        // 获取动画基础缩放值
        Transform labelTranform = dmgTransform.FindChild("Label");
        if (labelTranform == null)
        {
            return;
        }
        UILabel damageUILabel = labelTranform.gameObject.GetComponent<UILabel>();
        if (damageUILabel == null)
        {
            return;
        }
        damageUILabel.text = damageString;
        damageUILabel.color = color;

        // 获取原始尺寸
        Vector3 v = dmgTransform.localScale;

        // 设父对象
        dmgTransform.parent = m_DamagePanel;

        // Restores the local scale that reparenting would otherwise alter.
        dmgTransform.localScale = new Vector3(v.x, v.y, v.z);

        TweenScale scale = dmg.GetComponent<TweenScale>();
        if (scale != null)
        {
            // The scale tween target is 20 times the factor. Example: 1.0 gives (20,20,20), and
            // 1.5 gives (30,30,30).
            float tv = 20.0f * tweenScaleValue;
            scale.to = new Vector3(tv, tv, tv);
        }

        m_DamageLabelList.Add(dmg);
    }

    public void SetRobotAmountLabel(int amount)
    {
        if (m_RobotAmountLabel == null)
        { return; }

        m_RobotAmountLabel.text = amount.ToString();
    }

    public void SetItemAmountLabel(int amount)
    {
        if (m_ItemAmountLabel == null)
        { return; }

        m_ItemAmountLabel.text = amount.ToString();
    }

    public void SetMoneyLabel(int val)
    {
        if (m_MoneyLabel == null)
        { return; }

        m_MoneyLabel.text = val.ToString();
    }

    /// <summary>
    /// Writes the "Round:" title and "cur/max" into the labels that the wave display also uses.
    /// </summary>
    void _UpdateRoundLabel()
    {
        if (m_ValueLabel == null)
        { return; }

        m_TitleLabel.text = "Round:";
        m_ValueLabel.text = m_iCurRound.ToString() + "/" + m_iMaxRound.ToString();
    }

    public void SetCurRoundLabel(int val)
    {
        m_iCurRound = val;

        _UpdateRoundLabel();
    }

    public void SetMaxRoundLabel(int val)
    {
        m_iMaxRound = val;

        _UpdateRoundLabel();
    }

    /// <summary>
    /// Same as the round updater, with the "Wave:" title and the wave counters.
    /// </summary>
    void _UpdateWaveLabel()
    {
        if (m_ValueLabel == null)
        { return; }

        m_TitleLabel.text = "Wave:";
        m_ValueLabel.text = m_iCurWave.ToString() + "/" + m_iMaxWave.ToString();
    }

    public void SetCurWaveLabel(int val)
    {
        m_iCurWave = val;

        _UpdateWaveLabel();
    }

    public void SetMaxWaveLabel(int val)
    {
        m_iMaxWave = val;

        _UpdateWaveLabel();
    }

    /// <summary>
    /// During an active guide, it first resets speed to 1 and removes the tutorial arrow. It then
    /// adds the formation dialog under m_DialogParent and passes it this controller, the dead list,
    /// the in-fight mode, the continue callback and the enemy map.
    /// </summary>
    public void OpenUIBattleFormation(Dictionary<int, EnemySet> enemy_map, List<int> dead_list)
    {
        if (m_DialogParent)
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                SetSpeed(1);
                if (m_goArrowSFX != null)
                {
                    DestroyImmediate(m_goArrowSFX);
                    m_goArrowSFX = null;
                }
            }

            GameObject battleFormationObj = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIBattleFormation/UIBattleFormation_1");
            if (battleFormationObj)
            {
                // NGUITools.AddChild instantiates the prefab as a child of m_DialogParent.
                GameObject battleFormationControlObj = NGUITools.AddChild(m_DialogParent, battleFormationObj);

                if (battleFormationControlObj)
                {
                    UIBattleFormationControl battleFormationControl = battleFormationControlObj.GetComponent<UIBattleFormationControl>();

                    if (battleFormationControl)
                    {
                        // 为被顶替的角色复制技能不需要用到FightingUIController指针
                        battleFormationControl.m_MainUI = this;

                        // 设置角色死亡
                        battleFormationControl.SetDeadList(dead_list);

                        // 设定该界面是属于战斗界面（按继续可以进入下一战）
                        battleFormationControl.ControlMode = UIBattleFormationControl.ControlModeType.InFight;

                        // 战场接收UIBattleFormationControl的伙伴Card信息
                        battleFormationControl.OnContinueClick = this.ContinueGame;

                        // 加载敌人卡片（非玩家操控）
                        battleFormationControl.LoadEnemyGroup(enemy_map);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the result dialog's controller, or null if the asset or component is missing. Like
    /// the formation dialog, it first resets speed and removes the arrow during a guide.
    /// </summary>
    public UIBattleResultController OpenUIBattleResult()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            SetSpeed(1);
            if (m_goArrowSFX != null)
            {
                DestroyImmediate(m_goArrowSFX);
                m_goArrowSFX = null;
            }
        }

        UIBattleResultController uibattleResultController = null;
        GameObject battleResultObj = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIBattleResult/UIBattleResult");
        if (battleResultObj)
        {
            GameObject battleResultControlObj = NGUITools.AddChild(m_DialogPanel.gameObject, battleResultObj);
            if (battleResultControlObj)
            {
                uibattleResultController = battleResultControlObj.GetComponent<UIBattleResultController>();
            }
        }

        return uibattleResultController;
    }

    /// <summary>
    /// Adds the friend-result dialog under m_DialogPanel and returns its controller, or null.
    /// </summary>
    public UISubFriendResultController OpenUISubFriendResult()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            // SendMessage with DontRequireReceiver notifies the guide object without raising an
            // error if nothing handles OnEvent.
            CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_BATTLE_FRIEND_RESULT, SendMessageOptions.DontRequireReceiver);
        }

        UISubFriendResultController uiSubFriendResultController = null;
        GameObject subfriendResultObj = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIBattleResult/UISubFriendResult");
        if (subfriendResultObj)
        {
            GameObject subfriendResultControlObj = NGUITools.AddChild(m_DialogPanel.gameObject, subfriendResultObj);
            if (subfriendResultControlObj)
            {
                uiSubFriendResultController = subfriendResultControlObj.GetComponent<UISubFriendResultController>();
            }
        }

        return uiSubFriendResultController;
    }


    /// <summary>
    /// 返回添加好友界面的控制脚本
    /// </summary>
    /// <returns></returns>
    public UISubAddFriendController OpenUISubAddFriend()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_BATTLE_ADD_FRIEND, SendMessageOptions.DontRequireReceiver);
        }

        UISubAddFriendController uiSubAddFriendController = null;
        GameObject subAddFriendObj = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIBattleResult/UISubAddFriend");
        if (subAddFriendObj)
        {
            GameObject subAddFriendControlObj = NGUITools.AddChild(m_DialogPanel.gameObject, subAddFriendObj);
            if (subAddFriendControlObj)
            {
                uiSubAddFriendController = subAddFriendControlObj.GetComponent<UISubAddFriendController>();
            }
        }

        return uiSubAddFriendController;
    }

    /// <summary>
    /// Opens a message-box window under m_DialogPanel at zero offset and unit scale. It returns
    /// null if the window was not created, or if the object has no UICharacterAttr.
    /// </summary>
    public UICharacterAttr OpenUICharacterAttr()
    {
        GameObject characterAttrObj = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICharacterAttr/UICharacterAttr",
 															m_DialogPanel.gameObject,
 															CUITool.WindowType.WT_MESSAGEBOX,
 															new Vector2(0, 0), new Vector3(1, 1, 1));
        if (characterAttrObj == null)
        {
            return null;
        }

        UICharacterAttr attr = characterAttrObj.GetComponent<UICharacterAttr>();

        return attr;
    }

    /// <summary>
    /// Same as OpenUICharacterAttr, but under m_DialogFrontPanel with the item dialog asset.
    /// </summary>
    public UISubItemDialogController OpenUISubItemDialog()
    {
        GameObject goItemDialog = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIItem/UISubItemDialog",
            m_DialogFrontPanel.gameObject,
            CUITool.WindowType.WT_MESSAGEBOX,
            new Vector2(0, 0), new Vector3(1, 1, 1));
        if (goItemDialog == null)
        {
            return null;
        }

        UISubItemDialogController attrDialog = goItemDialog.GetComponent<UISubItemDialogController>();

        return attrDialog;
    }

    /// <summary>
    /// Applies the player's stored speed, then hands control back to MainController. It does
    /// nothing if no MainController was found.
    /// </summary>
    public void ContinueGame()
    {
        if (mainController)
        {
            CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
            if (player != null)
            {
                SetSpeed(player.FightingSpeed);
            }

            mainController.ContinueGame();
        }
    }

    /// <summary>
    /// Asks the player object to step its speed, then applies the new value to time scale and
    /// label.
    /// </summary>
    void OnSpeedButtonClick()
    {
        CMainPlayer player = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (player != null)
        {
            player.AddFightingSpeed();
            SetSpeed(player.FightingSpeed);
        }

    }

    /// <summary>
    /// A screen tap forwards to MainController's result skip, when one exists.
    /// </summary>
    void OnScreenClick()
    {
        if (mainController != null)
        {
            mainController.SkipBattleResult();
        }
    }

    /// <summary>
    /// Speed 4 means Auto: it shows "Auto" but runs Time.timeScale at 3. Example: 2 gives timeScale
    /// 2 and "X2"; 4 gives timeScale 3 and "Auto".
    /// </summary>
    public void SetSpeed(int speed)
    {
        int time_scale = speed;
        if (speed == 4)
        {
            time_scale = 3;
        }

        Time.timeScale = time_scale;

        SpeedLabelText(speed);
    }

    /// <summary>
    /// Builds the label text: "X" plus the speed, with the speed 4 case shown as "Auto".
    /// </summary>
    public void SpeedLabelText(int speed)
    {
        string text = "X" + speed;
        if (speed == 4)
        {
            text = "Auto";
        }

        SpeedLabelText(text);
    }

    public void SpeedLabelText(string text)
    {
        if (m_SpeedLabel != null)
        {
            m_SpeedLabel.text = text;
        }
    }

    /// <summary>
    /// Any exception from the guide lookup during teardown is swallowed so the cleanup below still
    /// runs. The collections are cleared and set to null, but the GameObjects in them are not
    /// destroyed here.
    /// </summary>
    void OnDestroy()
    {
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
            }
        }
        catch { }

        if (m_PlayerLifeBarMap != null)
        {
            m_PlayerLifeBarMap.Clear();
            m_PlayerLifeBarMap = null;
        }

        if (m_EnemyLifeBarMap != null)
        {
            m_EnemyLifeBarMap.Clear();
            m_EnemyLifeBarMap = null;
        }

        if (m_BossLabelMap != null)
        {
            m_BossLabelMap.Clear();
            m_BossLabelMap = null;
        }

        if (m_DamageLabelList != null)
        {
            m_DamageLabelList.Clear();
            m_DamageLabelList = null;
        }
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Name and object the guide system uses to identify this listener.
    /// </summary>
    public string GetInterfaceName()
    { return "FightingUIController"; }

    public GameObject GetGameObject()
    { return this.gameObject; }

    /// <summary>
    /// Guide callbacks that this screen does not need.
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
    /// An empty list, or a first name that does not resolve through Transform.Find under this
    /// object, makes this a no-op. The arrow is placed under the first target's parent using the
    /// given local position, rotation and scale. Each named child that resolves then gets the
    /// handlers on its first OnClick UIButtonMessage.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        if (lstUIComponentName.Count == 0)
        { return; }

        GameObject childObj = null;
        Transform firstTransform = this.gameObject.transform.Find(lstUIComponentName[0]);
        if (firstTransform == null)
        { return; }
        childObj = firstTransform.gameObject;

        GameObject sfxObj = Assets.Load<GameObject>("SFX/arrow_UI");
        if (sfxObj)
        {
            m_goArrowSFX = Object.Instantiate(sfxObj) as GameObject;
            if (m_goArrowSFX != null)
            {
                // Parenting to the target's parent means the arrow position is read in the same
                // local space as the target button.
                m_goArrowSFX.transform.parent = childObj.transform.parent.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }

        for (var i = 0; i < lstUIComponentName.Count; i++)
        {
            Transform transfromComponent = this.gameObject.transform.Find(lstUIComponentName[i]);
            if (transfromComponent != null)
            {
                childObj = transfromComponent.gameObject;
                UIButtonMessage[] uiMsTemp = childObj.GetComponents<UIButtonMessage>();
                foreach (UIButtonMessage ms in uiMsTemp)
                {
                    if (ms.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        ms.triggerClickHandler = triggerHandler;
                        ms.hookClickHandler = hookHandler;
                        // Only the first matching OnClick message on each object is hooked.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Guide callback that does nothing on this screen.
    /// </summary>
    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {

    }
}
