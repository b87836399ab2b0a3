/*
 * Shows a reward popup of up to eight slots, filled either from sign-in gift entries or from a
 * mission reward looked up by id. Both entry points turn their data into a list of Present and
 * hand it to SetPresent(List<Present>), which hides every slot and then fills one slot per present
 * with an icon, a quality frame and an amount. The component is also a new-guide listener:
 * OnStartTweenEnd registers it, after which the guide may call ForceClick. ForceClick puts a
 * screen-sized modal collider behind chosen child buttons, attaches an arrow effect and hooks
 * their click handlers. OnClose removes the arrow and collider if present, shrinks the window,
 * then destroys it and raises onClose.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.MissionDefines;

public class UIPresent: MonoBehaviour, INewGuideListener
{
    public delegate void DelegateEvent();
    /// <summary>
    /// Raised from the close tween's finish callback, right after the popup's GameObject is
    /// destroyed.
    /// </summary>
    public DelegateEvent onClose = null;

    /// <summary>
    /// SetPresent hides the first eight entries of Item and gives each present the next slot, so
    /// Item needs at least eight entries and a list longer than eight has no slot to go to.
    /// </summary>
    const int m_iMaxCount = 8;
    public GameObject[] Item;

    public UILabel ButtonLabel;

    /// <summary>
    /// Sprite names for the quality frame: card quality 1 to 5 and item quality WHITE to ORANGE map
    /// onto these in order, with ORANGE using GOLD.
    /// </summary>
    string WHITE = "m11_p9";
    string GREEN = "m11_p13";
    string BLUE = "m11_p10";
    string PURPLE = "m11_p11";
    string GOLD = "m11_p12";
  
    // 模态碰撞盒
    BoxCollider m_modalForceClickCollider = null;
    // 箭头特效
    GameObject m_goArrowSFX = null;

    /// <summary>
    /// Guided buttons in ForceClick get their collider centre at one less than this (-11), and
    /// OnClose puts the arrow's parent collider back at -0.75.
    /// </summary>
    const int ModalColliderZOrder = -10;

    void Start()
    {
        ButtonLabel.text = CDaemon<CommonData>.Instance.UIContent(100001);
    }

    void OnStartTweenEnd()
    {
        // Registration only happens when a guide exists; OnDestroy removes the listener again
        // under the same check.
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
        }
    }

    public void SetPresent(List<CSignInGiftEntry> SignInGiftList)
    {
        List<Present> Presents = new List<Present>();

        foreach (var entry in SignInGiftList)
        {
            Present p = new Present();
            p.m_iID = entry.m_iID;
            p.m_iAmount = entry.m_iAmount;

            // Gift type codes 1 to 6 map to card, friend point, silver, gold, activity point and
            // item; any other code leaves m_eType as new Present() set it.
            switch (entry.m_iType)
            {
            case 1:
                p.m_eType = EPresentType.eCard; break;

            case 2:
                p.m_eType = EPresentType.eFriendPoint; break;

            case 3:
                p.m_eType = EPresentType.eSilver; break;

            case 4:
                p.m_eType = EPresentType.eGold; break;

            case 5:
                p.m_eType = EPresentType.eActivityPoint; break;

            case 6:
                p.m_eType = EPresentType.eItem; break;
            }

            Presents.Add(p);
        }

        SetPresent(Presents);
    }

    public void SetPresent(List<Present> presents)
    {
        // All slots are hidden first so that slots filled by an earlier call, but not needed now,
        // stay hidden.
        for (int i = 0; i < m_iMaxCount; ++i)
        {
            Item[i].SetActive(false);
        }

        int n = 0;
        foreach (var p in presents)
        {
            Item[n].SetActive(true);
            // The slot name is the present id, with ":Card" or ":Item" appended for those types,
            // so card id 1203 gives "1203:Card".
            Item[n].name = p.m_iID.ToString();

            GameObject goIcon = Item[n].transform.FindChild("1ItemTexture").gameObject;
            // The quality frame is taken as the second UISprite found under the slot, so this
            // depends on the slot prefab's child order.
            UISprite Background = Item[n].GetComponentsInChildren<UISprite>()[1];
            GameObject goAmount = Item[n].transform.FindChild("4Amount").gameObject;
            UILabel Amount = goAmount.GetComponentInChildren<UILabel>();

            // A new loader component is added on every fill, and each branch sets its loaded
            // callback to scale the icon to 91 by 91.
            UIIconTextureLoader iconLoader = goIcon.AddComponent<UIIconTextureLoader>();

            switch (p.m_eType)
            {
            case EPresentType.eCard:
                Item[n].name += ":Card";

                iconLoader.OnIconLoaded = (a) =>
                {
                    iconLoader.transform.localScale = new UnityEngine.Vector3(91, 91, 1);
                };

                iconLoader.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[p.m_iID].HeadIcon;
                Background.enabled = true;
                // For cards and items the amount shows only when above 1; a single copy hides the
                // amount object instead.
                if (p.m_iAmount > 1)
                {
                    Amount.text = p.m_iAmount.ToString();
                }
                else
                {
                    goAmount.SetActive(false);
                }

                // A card quality outside 1 to 5 keeps the frame enabled with whatever sprite name
                // it already had.
                switch (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[p.m_iID].m_iQuality)
                {
                case 1:
                    Background.spriteName = WHITE;
                    break;
                case 2:
                    Background.spriteName = GREEN;
                    break;
                case 3:
                    Background.spriteName = BLUE;
                    break;
                case 4:
                    Background.spriteName = PURPLE;
                    break;
                case 5:
                    Background.spriteName = GOLD;
                    break;
                }
                break;

            case EPresentType.eFriendPoint:
                iconLoader.OnIconLoaded = (a) =>
                {
                    iconLoader.transform.localScale = new UnityEngine.Vector3(91, 91, 1);
                };

                // Friend points, silver, gold and experience use fixed icon ids, hide the frame
                // and always show the amount, even when it is 1.
                iconLoader.UIIconID = "A0015";
                Background.enabled = false;
                Amount.text = p.m_iAmount.ToString();
                break;

            case EPresentType.eSilver:
                iconLoader.OnIconLoaded = (a) =>
                {
                    iconLoader.transform.localScale = new UnityEngine.Vector3(91, 91, 1);
                };

                iconLoader.UIIconID = "k2_a0008";
                Background.enabled = false;
                Amount.text = p.m_iAmount.ToString();
                break;

            case EPresentType.eGold:
                iconLoader.OnIconLoaded = (a) =>
                {
                    iconLoader.transform.localScale = new UnityEngine.Vector3(91, 91, 1);
                };

                iconLoader.UIIconID = "k2_a0001";
                Background.enabled = false;
                Amount.text = p.m_iAmount.ToString();
                break;

            // Activity points leave the slot active with a loader but no icon id, and the amount
            // label keeps its old text.
            case EPresentType.eActivityPoint:
                break;
            case EPresentType.eItem:

                Item[n].name += ":Item";

                iconLoader.OnIconLoaded = (a) =>
                {
                    iconLoader.transform.localScale = new UnityEngine.Vector3(91, 91, 1);
                };

                iconLoader.UIIconID = CDaemon<CommonData>.Instance.ItemTable.Entries[p.m_iID].Icon;
                Background.enabled = true;
                if (p.m_iAmount > 1)
                {
                    Amount.text = p.m_iAmount.ToString();
                }
                else
                {
                    goAmount.SetActive(false);
                }

                switch (CDaemon<CommonData>.Instance.ItemTable.Entries[p.m_iID].Quality)
                {
                    case EItemQuality.WHITE:
                        Background.spriteName = WHITE;
                        break;
                    case EItemQuality.GREEN:
                        Background.spriteName = GREEN;
                        break;
                    case EItemQuality.BLUE:
                        Background.spriteName = BLUE;
                        break;
                    case EItemQuality.PURPLE:
                        Background.spriteName = PURPLE;
                        break;
                    case EItemQuality.ORANGE:
                        Background.spriteName = GOLD;
                        break;
                    // Unlike the card branch, an item quality outside the known values hides the
                    // frame.
                    default:
                        Background.enabled = false;
                        break;
                }
                break;

            case EPresentType.eEXP:
                iconLoader.OnIconLoaded = (a) =>
                {
                    iconLoader.transform.localScale = new UnityEngine.Vector3(91, 91, 1);
                };

                iconLoader.UIIconID = "M05_p11";
                Background.enabled = false;
                Amount.text = p.m_iAmount.ToString();
                break;
            }
            n++;
        }
    }

    /// <summary>
    /// The list is built as experience first, then coin as silver, then each reward pair. A missing
    /// storage instance or an unknown id gives an empty list, which leaves every slot hidden.
    /// </summary>
    public void SetMissionReward(int missionRewardID)
    {
        List<Present> Presents = new List<Present>();
        CMissionDataStorage ms = CMissionDataStorage.Instance;
        if (ms != null)
        {
            CMissionReward rewards = null;
            if (ms.MissionRewards.TryGetValue(missionRewardID, out rewards))
            {
                if (rewards.Exp > 0)
                {
                    var p = new Present();
                    p.m_eType = EPresentType.eEXP;
                    p.m_iAmount = rewards.Exp;
                    Presents.Add(p);
                }
                if (rewards.Coin > 0)
                {
                    var p = new Present();
                    p.m_eType = EPresentType.eSilver;
                    p.m_iAmount = rewards.Coin;
                    Presents.Add(p);
                }

                foreach(KeyValuePair<CMissionReward.RewardPair, int> kvp in rewards.Rewards)
                {
                    var p = new Present();
                    p.m_iID = kvp.Key.RewardID;
                    p.m_iAmount = kvp.Value;

                    // RewardType 1 is a card and 0 an item; any other value leaves m_eType at its
                    // initial value.
                    switch(kvp.Key.RewardType)
                    {
                    case 1:
                        p.m_eType = EPresentType.eCard;
                        break;
                    case 0:
                        p.m_eType = EPresentType.eItem;
                        break;
                    }
                    Presents.Add(p);
                }
            }
        }
        SetPresent(Presents);
    }
    
    void OnClose()
    {
        // 如果还没有取消模态碰撞盒和箭头特效
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null && m_goArrowSFX != null)
        {
            // The arrow sits under the first guided element, whose collider is moved back to z
            // -0.75 before the arrow is destroyed. This cleanup only runs when ForceClick actually
            // created an arrow.
            BoxCollider boxClos = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
            boxClos.center = new Vector3(boxClos.center.x, boxClos.center.y, -0.75f);

            DestroyImmediate(m_goArrowSFX);
            m_goArrowSFX = null;

            DestroyForceClickModalCollider();
        }

        // Scales the window to 0.001 over 0.3 seconds; only when that tween finishes is the object
        // destroyed and onClose called.
        TweenScale.Begin(gameObject, 0.3f, new Vector3(0.001f, 0.001f, 0.001f));
        gameObject.GetComponent<TweenScale>().onFinished = (a) =>
        {
            Object.Destroy(gameObject);
            if (onClose != null)
                onClose();
        };
    }

    void OnDestroy()
    {
        // Exceptions from reaching the guide during teardown are swallowed, so the release call
        // below still runs.
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
            }
        }
        catch
        { }

        MRelease.ClearAllObjectPoint(this);
    }
    
    #region 新手引导接口

    public string GetInterfaceName()
    {
        // Fixed name this listener reports to the guide.
        return "UIPresent";
    }
    
    public GameObject GetGameObject()
    {
        return gameObject;
    }
    
    public void BeforePlayAVG()
    {}
    
    public void AfterPlayAVG()
    {}
    
    public void EnableUI(int iUIID)
    {
    }

    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        // An empty name list does nothing, so no modal collider or arrow is created.
        if (lstUIComponentName.Count == 0)
        {
            return;
        }

        GameObject go = null;
        
        // 创建模态碰撞盒
        CreateForceClickModalCollider(gameObject);

        // 对UI上的UI元素做碰撞盒处理
        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            // Names are child paths under the popup root; names that are not found are skipped.
            Transform trans = gameObject.transform.Find(lstUIComponentName[i]);
            
            if (trans != null)
            {
                go = trans.gameObject;
                
                BoxCollider boxclos = go.GetComponent<BoxCollider>();
                // Each found element is assumed to carry a BoxCollider, which is moved to z -11,
                // one step past the modal collider's -10.
                boxclos.center = new Vector3(boxclos.center.x, boxclos.center.y, ModalColliderZOrder - 1);
            }
        }
        
        // 获取UI元素
        Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
        // The arrow goes on the first named element. If that one is missing, the method returns
        // after the colliders were changed but before any click handler is hooked.
        go = firstTransform != null ? firstTransform.gameObject : null;
        if (go == null)
        {
            return;
        }
        
        // 箭头特效
        GameObject goArrow = Assets.Load<GameObject>("SFX/arrow_UI");
        // If the arrow prefab fails to load, m_goArrowSFX stays null, and OnClose then skips
        // removing the modal collider.
        if (goArrow)
        {
            m_goArrowSFX = Instantiate(goArrow) as GameObject;
            if (m_goArrowSFX != null)
            {
                m_goArrowSFX.transform.parent = go.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }
        
        // 设置事件监听
        for (int i = 0; i < lstUIComponentName.Count; i++)
        {
            Transform trans = gameObject.transform.Find(lstUIComponentName[i]);
            
            if (trans != null)
            {
                go = trans.gameObject;
                
                UIButtonMessage[] whPegeMsgs = go.GetComponents<UIButtonMessage>();
                foreach (UIButtonMessage whPegeMsg in whPegeMsgs)
                {
                    // Only the first UIButtonMessage with an OnClick trigger on each element gets
                    // the guide's handlers.
                    if (whPegeMsg.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        whPegeMsg.triggerClickHandler = triggerHandler;
                        whPegeMsg.hookClickHandler = hookHandler;
                        break;
                    }
                }
            }
        }
    }
    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {

    }

    /// <summary>
    /// Created once: reuses a BoxCollider already on the root or adds one, then sizes it to 1366 by
    /// 768 at z -10. Later calls keep it until DestroyForceClickModalCollider clears the field.
    /// </summary>
    private void CreateForceClickModalCollider(GameObject obj)
    {
        // 新手引导模态碰撞盒
        if (m_modalForceClickCollider == null)
        {
            m_modalForceClickCollider = obj.GetComponent<BoxCollider>();
            if (m_modalForceClickCollider == null)
            {
                m_modalForceClickCollider = obj.AddComponent<BoxCollider>();
            }
            m_modalForceClickCollider.size = new Vector3(1366f, 768f, 0f);
            m_modalForceClickCollider.center = new Vector3(0f, 0f, ModalColliderZOrder);
        }
    }
    
    private void DestroyForceClickModalCollider()
    {
        // 移除模态碰撞盒
        if (m_modalForceClickCollider != null)
        {
            // Removes the component outright, including a BoxCollider that was already on the root
            // before ForceClick reused it.
            DestroyImmediate(m_modalForceClickCollider);
            m_modalForceClickCollider = null;
        }
    }
    #endregion
}
