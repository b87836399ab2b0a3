/*
 * Runs the mech level-up flow in the robot room. It copies the main player's card album and item
 * bag into local lists, opens the level-up main window once both are loaded, opens the confirm
 * window for a chosen card, and on confirmation posts a rank-up request, preloads the card's
 * assets and plays the level-up animation. The main and confirm windows get this object's
 * gameObject in Init, and the stored lists and sort kind are handed to the main window each time
 * it reopens. m_newCard carries the server's upgraded card from RankUpCard to OnNewCard and is
 * cleared on return to main.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using WebService;

public class CUIMechLevelUpController : MonoBehaviour
{
    /// <summary>
    /// Z offset of the modal collider's center, which places the collider in front of the UI along
    /// the z axis.
    /// </summary>
    private const int ModalColliderZOrder = -6;

    /// <summary>
    /// Copy of the materials chosen in the confirm window, kept so the request and the animation
    /// use the same list, and so a later call with a null confirm window reuses it.
    /// </summary>
    private List<CMaterialData> m_materialList = new List<CMaterialData>();

    CUIRobotRoomMainController  m_uiMainController;                        // 机甲室主界面Controller
    BoxCollider                 m_modalCollider;                           // 模态碰撞器
    List<CCardData>             m_garageList;                              // 机甲车库
    List<CItemData>             m_backpackList;                            // 仓库
    CCardData                   m_selectCard;                              // 所选机甲
    CCard                       m_newCard;                                 // 强化后的机甲
    bool                        m_bLoadCardAlbum;                          // 机甲车库是否加载完毕
    bool                        m_bLoadItemBag;                            // 仓库是否加载完毕
    /// <summary>
    /// True until OnNewCard runs; while true, each load callback tries to open the main window
    /// automatically.
    /// </summary>
    bool                        m_bFirst;                                  // 第一次强化
    CUISort.SortKind            m_sortKind;                                // 排序方式

    void Awake()
    {
        m_modalCollider = null;
        m_garageList = new List<CCardData>();
        m_backpackList = new List<CItemData>();
        m_newCard = null;
    }

    void Start()
    {
        m_bFirst = true;

        // Both loads here read data the main player already holds and run synchronously; the later
        // reload in OnNewCard goes through the player's load methods with these same callbacks.
        UpdateGarageAndBackpack();
    }

    void UpdateGarageAndBackpack()
    {
        // Both flags are cleared first so OnStartUI cannot open the window until both callbacks
        // below have run again.
        m_bLoadCardAlbum = false;
        m_bLoadItemBag = false;

        CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();

        // The album callback runs first, so its OnStartUI attempt finds the bag flag still false
        // and does nothing; the bag callback's attempt then finds both flags true and opens the
        // window.
        OnCardAlbumLoaded(pMainPlayer);
        OnItemBagLoaded(pMainPlayer);
    }

    // 创建碰撞器
    private void CreateModalCollider()
    {
        if (m_modalCollider == null)
        {
            m_modalCollider = gameObject.AddComponent<BoxCollider>();
            // Size covers a 1366 by 768 screen area with zero depth, so it blocks input across the
            // whole page.
            m_modalCollider.size = new Vector3(1366f, 768f, 0f);
            m_modalCollider.center = new Vector3(0f, 0f, ModalColliderZOrder);
        }
    }

    // 释放碰撞器
    public void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            Destroy(m_modalCollider);
            m_modalCollider = null;
        }
    }

    // 回调 --- 加载机甲车库
    void OnCardAlbumLoaded(CPlayer player)
    {
        CMainPlayer pMainPlayer = (CMainPlayer)player;

        for (int i = 0; i < m_garageList.Count; i++)
        {
            // Entries are nulled before Clear, so no element reference is left in the list.
            m_garageList[i] = null;
        }

        m_garageList.Clear();

        // Each album value becomes a new CCardData, so later edits to the list do not touch the
        // player's album entries.
        foreach (var item in pMainPlayer.m_CardAlbum)
        {
            CCardData cardData = new CCardData();
            cardData.m_sUUID = item.Value.uuid;
            cardData.m_iCardID = item.Value.infoID;
            cardData.m_iLV = item.Value.level;
            cardData.m_iSkillLV = item.Value.skillLevel;
            cardData.m_iExp = item.Value.experience;

            m_garageList.Add(cardData);
        }

        m_bLoadCardAlbum = true;

        if (m_bFirst) // 第一次才自动打开界面
        {
            gameObject.SendMessage("OnStartUI", SendMessageOptions.DontRequireReceiver);
        }
    }

    // 回调 --- 加载仓库
    void OnItemBagLoaded(CPlayer player)
    {
        CMainPlayer pMainPlayer = (CMainPlayer)player;

        for (int i = 0; i < m_backpackList.Count; i++)
        {
            m_backpackList[i] = null;
        }

        m_backpackList.Clear();

        foreach (var item in pMainPlayer.m_ItemBag)
        {
            CItemData itemData = new CItemData();
            itemData.m_ulSerialID = item.Value.serialID;
            itemData.m_iItemID = item.Value.itemID;
            itemData.m_iAmount = item.Value.amount;
            itemData.m_iNowType = item.Value.nowType;

            m_backpackList.Add(itemData);
        }

        m_bLoadItemBag = true;

        if (m_bFirst) // 第一次才自动打开界面
        {
            gameObject.SendMessage("OnStartUI", SendMessageOptions.DontRequireReceiver);
        }
    }

    // 自动打开界面
    void OnStartUI()
    {
        // Runs on every load callback while m_bFirst is true, but opens the window only after both
        // the garage and backpack lists are filled.
        if (m_bLoadCardAlbum && m_bLoadItemBag)
        {
            GameObject uiObject = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechLevelUp/UIMechLevelUpMain", gameObject, CUITool.WindowType.WT_WINODW);

            if (uiObject == null)
            {
                return;
            }

            CUIMechLevelUpMain uiMain = uiObject.GetComponent<CUIMechLevelUpMain>();
            if (uiMain != null)
            {
                uiMain.Init(gameObject, uiObject, m_garageList, m_backpackList, m_sortKind);
            }

            TweenScale ts = uiObject.GetComponent<TweenScale>();
            if (ts != null)
            {
                // Enabling the TweenScale starts the window's scale animation when it opens.
                ts.enabled = true;
            }
        }
    }

    // 回调 --- 确认强化机甲
    void OnConfirm(CCardData cardData)
    {
        GameObject uiObject = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechLevelUp/UIMechLevelUpConfirm", gameObject, CUITool.WindowType.WT_WINODW);

        if (uiObject == null)
        {
            return;
        }

        CUIMechLevelUpConfirm uiConfirm = uiObject.GetComponent<CUIMechLevelUpConfirm>();
        if (uiConfirm != null)
        {
            uiConfirm.Init(gameObject, uiObject, cardData);
        }
    }

    // 回调 --- 保存排序方式
    void OnSaveSortKind(CUISort.SortKind sortKind)
    {
        // Kept here so the main window reopens with the same sort after returning from other
        // windows.
        m_sortKind = sortKind;
    }

    // 回调 --- 返回强化主界面
    void OnBackToMain()
    {
        // Clears the result card so a later OnNewCard without a new rank-up shows no stale card.
        m_newCard = null;

        GameObject uiObject = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechLevelUp/UIMechLevelUpMain", gameObject, CUITool.WindowType.WT_WINODW);

        if (uiObject == null)
        {
            return;
        }

        CUIMechLevelUpMain uiMain = uiObject.GetComponent<CUIMechLevelUpMain>();
        if (uiMain != null)
        {
            uiMain.Init(gameObject, uiObject, m_garageList, m_backpackList, m_sortKind);
        }
    }

    // 回调 --- 动画
    void OnAnimation(CUIMechLevelUpConfirm uiConfirm)
    {
        // With a null confirm window, the previous selected card and material list are reused
        // unchanged.
        if (uiConfirm != null)
        {
            m_selectCard = uiConfirm.SelectCard;

            m_materialList.Clear();
            List<CMaterialData> materialList = uiConfirm.SelectMaterial;

            for (int i = 0; i < materialList.Count; i++)
            {
                // Each material is copied into a new CMaterialData, but its card and item data are
                // the same references as in the confirm window.
                CMaterialData materialData = new CMaterialData();
                materialData.m_bHasMaterial = materialList[i].m_bHasMaterial;
                materialData.m_cardData = materialList[i].m_cardData;
                materialData.m_itemData = materialList[i].m_itemData;

                m_materialList.Add(materialData);
            }
        }

        // Builds the request body by hand. Example: card "a" with a card material "b" and an item
        // with serial 7 gives { "cardid":"a","matid":[[1,"b"],[2,7]] }, where 1 marks a card and 2
        // an item.
        StringBuilder sb = new StringBuilder();

        // 组包
        sb.Append(@"{ ""cardid"":""");
        sb.Append(m_selectCard.m_sUUID);
        sb.Append(@""",");

        sb.Append(@"""matid"":[");
        for (int i = 0; i < m_materialList.Count; i++)
        {
            if (m_materialList[i].m_bHasMaterial)
            {
                // 机甲
                if (m_materialList[i].m_cardData.m_iCardID > 0)
                {
                    // A material is treated as a card when its card ID is positive, checked before
                    // the item ID.
                    sb.AppendFormat(@"[{0},""{1}""]", 1, m_materialList[i].m_cardData.m_sUUID);
                }
                // 道具
                else if (m_materialList[i].m_itemData.m_iItemID > 0)
                {
                    sb.AppendFormat(@"[{0},{1}]", 2, m_materialList[i].m_itemData.m_ulSerialID);
                }

                // A comma follows only an entry appended in this pass; a skipped material leaves
                // the last char as '[' or ',', so no double comma appears.
                if (sb[sb.Length - 1] == ']')
                {
                    sb.Append(@",");
                }
            }
        }
        // Drops the trailing comma after the last entry; with no materials the array stays empty
        // as "matid":[].
        if (sb[sb.Length - 1] == ',')
        {
            sb.Length--;
        }
        sb.Append(@"] }");

        // The callback runs only when the server reports success; refresh tells whether the card's
        // model changed while it sits in a card pair.
        RankUpCard(m_selectCard.m_iCardID, sb.ToString(), delegate(bool refresh)
        {
            List<string> assetPathList = new List<string>();
            GameObject connector = null;

            // Collects the combine-pose asset paths of the selected card's ID.
            CDaemon<CommonData>.Instance.GetCharacterAssetList(m_selectCard.m_iCardID, ref assetPathList, EPoseType.eCombine);
            // 先确定要加载的东西，这可以加速加载过程：也可以不加载，直接调用。不过会慢一些。若不提前预载入，会出现报错～
            Assets.InceptTasks(assetPathList, new Assets.Listener
            {
                onProgress =
                delegate(float progress)
                {
                    // Progress means loading resumed, so any connect UI shown by onError is
                    // removed.
                    if (connector)
                    {
                        Destroy(connector);
                    }
                },
                onFinish =
                delegate()
                {
                    if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                    {
                        CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_MECH_LEVELUP_OK, SendMessageOptions.DontRequireReceiver);
                    }

                    // The animation is built only after the assets have loaded, so it can use
                    // them.
                    GameObject animPrefab = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMechLevelUp/UIMechLevelUpAnimationRoot");

                    // 1 动画根节点
                    GameObject animationRoot = (GameObject)Instantiate(animPrefab);

                    if (connector)
                    {
                        Destroy(connector);
                    }

                    Transform animationRootTrans = animationRoot.transform;
                    // Unparented and placed at (0, 10, 0) with unit scale, independent of this
                    // controller's transform.
                    animationRootTrans.parent = null;
                    animationRootTrans.localPosition = new Vector3(0f, 10f, 0f);
                    animationRootTrans.localScale = Vector3.one;

                    CUIMechLevelUpAnimation ma = animationRootTrans.GetComponent<CUIMechLevelUpAnimation>();

                    if (ma != null)
                    {
                        ma.Init(gameObject, animationRootTrans.gameObject, m_selectCard, m_materialList);
                        // Closing the animation removes the modal collider, if one exists.
                        ma.closeEventHandler = DestroyModalCollider;
                    }

                    // Redraws the room's character only when the model changed and a main
                    // controller has been set through MainController.
                    if (refresh && m_uiMainController)
                    {
                        m_uiMainController.ReflushCharacter(false);
                    }
                },
                onError =
                 delegate(string error)
                 {
                     if (connector == null)
                     {
                         // Shows the connect UI at most once per request, however many errors
                         // arrive.
                         connector = CDaemon<GameApp>.Instance.UIConnect();
                     }
                 }
            });
        });
    }

    // 回调 --- 新机甲UI
    void OnNewCard()
    {
        GameObject uiObject = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICharacterAttr/UICharacterAttr", gameObject, CUITool.WindowType.WT_WINODW);

        if (uiObject == null)
        {
            return;
        }

        UICharacterAttr pCharacterAttr = uiObject.GetComponent<UICharacterAttr>();
        if (pCharacterAttr != null)
        {
            // Closing the attribute window reopens the main window with the refreshed lists.
            pCharacterAttr.onClose = OnBackToMain;

            if (m_newCard != null)
            {
                // Character type 1 shows the robot with its level, skill level and experience;
                // type 2 shows a human by ID; other types show nothing.
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_newCard.infoID].m_iCharacterType == 1)
                    pCharacterAttr.ShowRobot(m_newCard.infoID, m_newCard.level, m_newCard.skillLevel, m_newCard.experience);
                else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_newCard.infoID].m_iCharacterType == 2)
                    pCharacterAttr.ShowHuman(m_newCard.infoID);
            }
        }

        // Clearing m_bFirst stops the reload below from auto-opening the main window while the
        // attribute window is up.
        m_bFirst = false;
        m_bLoadCardAlbum = false;
        m_bLoadItemBag = false;

        CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
        // Reloads through the player's load methods so the lists reflect the cards and items
        // consumed by the rank-up.
        pMainPlayer.LoadCardAlbum(OnCardAlbumLoaded);
        pMainPlayer.LoadItemBag(OnItemBagLoaded);
    }

    // 强化机甲接口
    void RankUpCard(int iOldCardID, string sPost, Action<bool> callback)
    {
        bool refresh = false;

        CWebService.RequestWithConnectUI("card/rankupCard", sPost, true, delegate(CWebServiceResult result)
        {
            // Error codes 1, 2 and 3 show a message; any other nonzero code is silent. On any
            // error the callback is not invoked, so no animation runs.
            int iErrCode = result.jsonValue.Get<int>("errorcode");

            if (iErrCode != 0)
            {
                if (iErrCode == 1)
                {
                    CDaemon<GameApp>.Instance.UIMessage(transform, "level error");
                }
                // 金钱不足
                if (iErrCode == 2)
                {
                    CDaemon<GameApp>.Instance.UIMessage(transform, "no money");
                }
                if (iErrCode == 3)
                {
                    CDaemon<GameApp>.Instance.UIMessage(transform, "item error");
                }
            }
            else
            {
                int iCharge = result.jsonValue.Get<int>("charge");

                // The target card is optional; without it m_newCard keeps its previous value and
                // refresh stays false.
                object last = result.jsonValue.Get<object>("targetcard");

                if (last != null)
                {
                    Dictionary<string, object> dic = last as Dictionary<string, object>;

                    m_newCard = new CCard();
                    // Missing fields fall back to defaults: empty ID, info ID 0, level 1,
                    // experience 0, skill level 1, and false for both flags.
                    m_newCard.uuid = dic.ContainsKey("id") ? Convert.ToString(dic["id"]) : string.Empty;
                    m_newCard.infoID = dic.ContainsKey("infoID") ? Convert.ToInt32(dic["infoID"]) : 0;
                    m_newCard.level = dic.ContainsKey("level") ? Convert.ToInt32(dic["level"]) : 1;
                    m_newCard.experience = dic.ContainsKey("experience") ? Convert.ToInt32(dic["experience"]) : 0;
                    m_newCard.skillLevel = dic.ContainsKey("activeSkillLevel") ? Convert.ToInt32(dic["activeSkillLevel"]) : 1;
                    m_newCard.newGot = dic.ContainsKey("newGot") ? Convert.ToBoolean(dic["newGot"]) : false;
                    m_newCard.valuable = dic.ContainsKey("valuable") ? Convert.ToBoolean(dic["valuable"]) : false;

                    CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();

                    if (pMainPlayer != null)
                    {
                        // Only the info ID of the local album entry is updated here; the full
                        // album is reloaded later in OnNewCard.
                        if (pMainPlayer.m_CardAlbum.ContainsKey(m_newCard.uuid))
                        {
                            pMainPlayer.m_CardAlbum[m_newCard.uuid].infoID = m_newCard.infoID;
                        }

                        // refresh becomes true only if the card sits in a pair as robot or pilot
                        // and its model differs between the old and new info IDs; the first
                        // matching pair decides.
                        foreach (var pair in pMainPlayer.m_CardPairGroup.Values)
                        {
                            if (pair.robotCard == m_newCard.uuid || pair.pilotCard == m_newCard.uuid)
                            {
                                string sOldModel = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iOldCardID].m_sModel;
                                string sNewModel = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_newCard.infoID].m_sModel;
                                refresh = sOldModel != sNewModel;
                                break;
                            }
                        }
                    }

                    CUIMainPlayerHUD.Instance.UpdateMainPlayerHUD();
                }

                if (callback != null)
                {
                    callback(refresh);
                }
            }
        });
    }

    // 关闭
    void OnClose()
    {
        // Destroying the object runs OnDestroy, which releases the lists and notifies the guide.
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        m_modalCollider = null;

        if (m_garageList != null)
        {
            for (int i = 0; i < m_garageList.Count; i++)
            {
                m_garageList[i] = null;
            }
            m_garageList.Clear();
            m_garageList = null;
        }

        if (m_backpackList != null)
        {
            for (int i = 0; i < m_backpackList.Count; i++)
            {
                m_backpackList[i] = null;
            }
            m_backpackList.Clear();
            m_backpackList = null;
        }

        m_selectCard = null;

        if (m_materialList != null)
        {
            for (int i = 0; i < m_materialList.Count; i++)
            {
                m_materialList[i] = null;
            }
            m_materialList.Clear();
            m_materialList = null;
        }

        m_newCard = null;

        // The guide notification is wrapped so any exception it throws during teardown is
        // swallowed and the rest of OnDestroy still runs.
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_MECH_LEVELUP_OK, SendMessageOptions.DontRequireReceiver);
            }
        }
        catch
        {
        }

        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Write-only; it sets the room controller used to refresh the displayed character after a
    /// model change.
    /// </summary>
    public CUIRobotRoomMainController MainController
    {
        set
        {
            m_uiMainController = value;
        }
    }
}
