/*
 * Runs a mech-merge screen: it copies the player's card album into a garage list, opens the main
 * selection window, copies the chosen main and material cards when confirmed, and opens a confirm
 * window once a skill-up rate has loaded. On the animation step it posts a feed request to the
 * server, parses the returned target card, loads the main mech's combine-pose assets and then
 * plays a level-up animation. The handlers OnConfirm, OnSaveSortKind, OnAnimation, OnNewCard,
 * OnAgain and OnClose have no caller in this class, while OnStartUI is reached through
 * SendMessage. OnConfirm must run before OnAnimation, because the feed request reads m_mainMech
 * and m_materialMechList. m_bFirst decides whether an album load opens the main window fresh or
 * returns to it with the merge result.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CUIMechMergeController : MonoBehaviour
{
    /// <summary>
    /// Z offset used for the modal collider's center.
    /// </summary>
    private const int ModalColliderZOrder = -6;

	private CUIRobotRoomMainController m_CUIRobotRoomMainController = null;

	// Modal collider
	private BoxCollider m_modalCollider = null;

	/// <summary>
	/// Snapshot of the player's card album, refilled on each album load and passed to the main
	/// window.
	/// </summary>
	private List<CCardData> m_garageList = null;
	private CCardData m_mainMech = null;
	/// <summary>
	/// Private copy of the selected materials; null means no confirm is pending.
	/// </summary>
	private List<CCardData> m_materialMechList = null;
	private Transform m_tfUICharAttr = null;
	private int m_iGetExp;
	/// <summary>
	/// Card returned by the server after a feed; it moves into m_mergeCard on the next album load.
	/// </summary>
	private CCard m_newCard = null;
	/// <summary>
	/// True until the first merge animation finishes loading; it selects the branch in
	/// OnCardAlbumLoaded.
	/// </summary>
	private bool m_bFirst;
	private CCard m_mergeCard = null;

	/// <summary>
	/// Sort kind kept across reopenings of the main window.
	/// </summary>
	private CUISort.SortKind m_sortKind;

    void Awake()
    {
		m_modalCollider = null;
	    
		// Created here so that OnCardAlbumLoaded can clear it without a null check.
		m_garageList = new List<CCardData>();
		m_mainMech = null;
		m_materialMechList = null;
		m_newCard = null;
		m_tfUICharAttr = null;
	}
    
	// Use this for initialization
	void Start()
    {
		// GameObject.Find returns null when no object has that name, and GetComponent on null then
		// throws.
		m_CUIRobotRoomMainController = GameObject.Find("UI_Root(2D)").GetComponent<CUIRobotRoomMainController>();
		m_bFirst = true;

		// Uses the album the player already holds, synchronously; OnAgain reloads it from the
		// server instead.
		UpdateGarage();
	}

	private void UpdateGarage()
	{
		CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
		OnCardAlbumLoaded(mainPlayer);
	}

    void CreateModalCollider()
    {
        // Only one collider is added, so repeated calls have no further effect.
        if (m_modalCollider == null)
        {
            m_modalCollider = gameObject.AddComponent<BoxCollider>();
            m_modalCollider.size = new Vector3(1366, 768, 0);
            m_modalCollider.center = new Vector3(0, 0, ModalColliderZOrder);
        }
    }

    /// <summary>
    /// Also handed to the level-up animation as its close handler.
    /// </summary>
    public void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            Destroy(m_modalCollider);
            m_modalCollider = null;
        }
    }

    private void OnCardAlbumLoaded(CPlayer player)
    {
        CMainPlayer pPlayer = (CMainPlayer)player;

        for (int i = 0; i < m_garageList.Count; i++)
            m_garageList[i] = null;
        m_garageList.Clear();
        // Each album entry's Value is copied field by field into a new CCardData.
        foreach (var card in pPlayer.m_CardAlbum)
        {
            var cardInfo = new CCardData();
			cardInfo.m_sUUID = card.Value.uuid;
			cardInfo.m_iCardID = card.Value.infoID;
			cardInfo.m_iLV = card.Value.level;
            cardInfo.m_iSkillLV = card.Value.skillLevel;
            cardInfo.m_iExp = card.Value.experience;
            m_garageList.Add(cardInfo);
        }

        m_CUIRobotRoomMainController.SetCharacterInfo();

		// On the first load the main window opens fresh; after a merge (m_bFirst false) the new
		// card becomes m_mergeCard so the reopened window receives the result.
		if(m_bFirst)
		{
			// SendMessage reaches this component's private OnStartUI, and DontRequireReceiver
			// suppresses the error if no component handles it.
			gameObject.SendMessage("OnStartUI", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			if(m_newCard != null)
			{
				m_mergeCard = m_newCard;
				m_newCard = null;				
			}
			OnBackToMain();
		}
	}

	private void OnStartUI()
	{
		GameObject uiMechMerge = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechMerge/UIMechMergeMain", this.gameObject, CUITool.WindowType.WT_WINODW, Vector2.zero, Vector3.one);
		if(uiMechMerge == null)
		{
			return;
		}

		CUIMechMergeMain uiMechMergeMain = uiMechMerge.GetComponent<CUIMechMergeMain>();
		if (uiMechMergeMain != null)
		{
			// No merge card yet on the first open, so null is passed.
			uiMechMergeMain.Init(gameObject, uiMechMerge, m_garageList, null, m_sortKind);
		}

		// Enabling the tween starts the window's scale-in.
		TweenScale tween = uiMechMerge.GetComponent<TweenScale>();
		if(tween != null)
		{
			tween.enabled = true;
		}
	}

	private void OnConfirm(CUIMechMergeMain uiMechMergeMain)
	{
		if(uiMechMergeMain != null)
		{
			m_mainMech = uiMechMergeMain.MainMech;
			m_mergeCard = null;

			// Copies the main mech into a CCard, which is also what OnBackToMain passes to the
			// main window if the user backs out.
			m_mergeCard = new CCard();
			m_mergeCard.uuid = m_mainMech.m_sUUID;
			m_mergeCard.infoID = m_mainMech.m_iCardID;
			m_mergeCard.level = m_mainMech.m_iLV;
			m_mergeCard.experience = m_mainMech.m_iExp;
			m_mergeCard.skillLevel = m_mainMech.m_iSkillLV;

			// Materials are copied only when the list is null; OnBackToMain and OnClose reset it,
			// so a repeated confirm without either keeps the earlier copy.
			if(m_materialMechList == null)
			{
				m_materialMechList = new List<CCardData>();
				List<CCardData> temeMaterialList = uiMechMergeMain.MaterialMech;
				for(int i = 0; i < temeMaterialList.Count; i ++)
				{
					CCardData cardData = new CCardData();
					cardData.m_sUUID = temeMaterialList[i].m_sUUID;
					cardData.m_iCardID = temeMaterialList[i].m_iCardID;
					cardData.m_iLV = temeMaterialList[i].m_iLV;
					cardData.m_iExp = temeMaterialList[i].m_iExp;
					cardData.m_iSkillLV = temeMaterialList[i].m_iSkillLV;
					m_materialMechList.Add(cardData);
				}
			}

			// The confirm window opens only inside this callback, after the rate has loaded.
			CDaemon<GameApp>.Instance.LoadActivitySkillUpRate(OnLoadedActivitySkillUpRate);
		}
	}

	private void OnSaveSortKind(CUISort.SortKind sortKind)
	{
		m_sortKind = sortKind;
	}

    public void OnLoadedActivitySkillUpRate()
    {
		GameObject uiMechMergeConfirm = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechMerge/UIMechMergeConfirm", this.gameObject, CUITool.WindowType.WT_WINODW, Vector2.zero, Vector3.one);
		if(uiMechMergeConfirm == null)
		{
			return;
		}
		
		CUIMechMergeConfirm uiMechMergeComfirmCompnent = uiMechMergeConfirm.GetComponent<CUIMechMergeConfirm>();
		if (uiMechMergeComfirmCompnent != null)
		{
			// The controller's own list object is passed, not a further copy.
			uiMechMergeComfirmCompnent.Init(gameObject, uiMechMergeConfirm, m_mainMech, m_materialMechList);
		}
    }

	/// <summary>
	/// Drops the current selection and any attribute panel, then reopens the main window with
	/// m_mergeCard preselected.
	/// </summary>
	private void OnBackToMain()
	{
		m_mainMech = null;
		if(m_materialMechList != null)
		{
			m_materialMechList.Clear();
			m_materialMechList = null;
		}
		
		if(m_tfUICharAttr != null)
		{
			Destroy(m_tfUICharAttr.gameObject);
			m_tfUICharAttr = null;
		}

        GameObject uiMechMerge = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechMerge/UIMechMergeMain", this.gameObject, CUITool.WindowType.WT_WINODW, Vector2.zero, Vector3.one);
        if (uiMechMerge == null)
        {
            return;
        }

        CUIMechMergeMain uiMechMergeMain = uiMechMerge.GetComponent<CUIMechMergeMain>();
        if (uiMechMergeMain != null)
        {
            uiMechMergeMain.Init(gameObject, uiMechMerge, m_garageList, m_mergeCard, m_sortKind);
        }
	}

	private void OnAnimation(CUIMechMergeConfirm uiMechMergeConfirm)
	{
		// Kept for OnNewCard, which shows it in the result window.
		m_iGetExp = uiMechMergeConfirm.GetMaterialExp;

		m_newCard = null;

        string servicePath = "card/feedCard";
        System.Text.StringBuilder request = new System.Text.StringBuilder();
        request.Append("{ \"feedcardid\":[");
        // Builds the JSON by hand: for materials a and b and main mech m it yields {
        // "feedcardid":["a","b"],"cardid":"m" }, and with no materials the array is empty.
        for (int i = 0; i < m_materialMechList.Count; i++)
        {
            request.AppendFormat("\"{0}\"", m_materialMechList[i].m_sUUID);
            if (i < m_materialMechList.Count - 1)
            {
                request.Append(",");
            }
        }
        request.Append("],");
        request.Append("\"cardid\":\"");
        request.Append(m_mainMech.m_sUUID);
        request.Append("\" }");

        WebService.CWebService.RequestWithConnectUI(servicePath, request.ToString(), true,
            (WebService.CWebServiceResult result) =>
            {
                int consume = result.jsonValue.Get<int>("charge");
                int multiple = result.jsonValue.Get<int>("expratio");

                // Without a targetcard the reconnect prompt is shown, and its close handler
                // OnClose destroys this object.
                object o = result.jsonValue.Get<object>("targetcard");
                if (o != null)
                {
                    Dictionary<string, object> joCard = o as Dictionary<string, object>;
                    if (m_newCard == null)
                        m_newCard = new CCard();

                    // Missing keys fall back to an empty id, infoID 0, level 1, experience 0,
                    // skill level 1 and false flags.
                    m_newCard.uuid = joCard.ContainsKey("id") ? Convert.ToString(joCard["id"]) : string.Empty;
                    m_newCard.infoID = joCard.ContainsKey("infoID") ? Convert.ToInt32(joCard["infoID"]) : 0;
                    m_newCard.level = joCard.ContainsKey("level") ? Convert.ToInt32(joCard["level"]) : 1;
                    m_newCard.experience = joCard.ContainsKey("experience") ? Convert.ToInt32(joCard["experience"]) : 0;
                    m_newCard.skillLevel = joCard.ContainsKey("activeSkillLevel") ? Convert.ToInt32(joCard["activeSkillLevel"]) : 1;
                    m_newCard.newGot = joCard.ContainsKey("newGot") ? Convert.ToBoolean(joCard["newGot"]) : false;
                    m_newCard.valuable = joCard.ContainsKey("valuable") ? Convert.ToBoolean(joCard["valuable"]) : false;

                    CUIMainPlayerHUD.Instance.UpdateMainPlayerHUD();

                    List<string> assets = new List<string>();
                    // Loads the combine-pose assets of the main mech before the animation is
                    // built.
                    CDaemon<CommonData>.Instance.GetCharacterAssetList(m_mainMech.m_iCardID, ref assets, EPoseType.eCombine);
                    // A connection UI is created at most once on a load error; the next progress
                    // or finish callback destroys it.
                    GameObject connector = null;
                    Assets.InceptTasks(assets, new Assets.Listener()
                    {
                        onProgress = (float progress) =>
                        {
                            if (connector) Destroy(connector);
                        },
                        onFinish = () =>
                        {
                            // Cleared so that the album load started by OnAgain takes the result
                            // branch of OnCardAlbumLoaded.
                            m_bFirst = false;

                            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
                            {
                                CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_MECH_MERGE_OK, SendMessageOptions.DontRequireReceiver);
                            }

                            GameObject uiMechLevelUpAnimationAsset = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UIMechLevelUp/UIMechLevelUpAnimationRoot");
                            GameObject uiMechLevelUpAnimation = Instantiate(uiMechLevelUpAnimationAsset) as GameObject;
                            if (connector) Destroy(connector);

                            Transform transform = uiMechLevelUpAnimation.transform;
                            // Detached to the scene root and placed 10 units up at unit scale.
                            transform.parent = null;
                            transform.localPosition = new Vector3(0, 10, 0);
                            transform.localScale = Vector3.one;

                            CUIMechLevelUpAnimation uiMechMergeAnimation = transform.GetComponent<CUIMechLevelUpAnimation>();
                            if (uiMechMergeAnimation != null)
                            {
                                uiMechMergeAnimation.Init(gameObject, transform.gameObject, m_mainMech, m_materialMechList);
                                // Closing the animation removes the modal collider.
                                uiMechMergeAnimation.closeEventHandler = new CUIMechLevelUpAnimation.CloseEventHandler(DestroyModalCollider);
                            }
                        },
                        onError = (string error) =>
                        {
                            if (connector == null)
                            {
                                connector = CDaemon<GameApp>.Instance.UIConnect();
                            }
                        }
                    });
                }
                else
                {
                    CDaemon<GameApp>.Instance.UIReconnect(new CUIMessageBox.CloseEventHandler(OnClose));
                }
            });
	}

	/// <summary>
	/// Opens the level-up result window with the mech before the merge, the server's card after it
	/// and the gained experience.
	/// </summary>
	private void OnNewCard()
	{
		GameObject uiMechMergeLVUp = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechMerge/UIMechMergeLVUp", this.gameObject, CUITool.WindowType.WT_WINODW, Vector2.zero, Vector3.one);
		if(uiMechMergeLVUp == null)
		{
			return;
		}
		
		CUIMechMergeLVUp uiMechMergeLVUpCompnent = uiMechMergeLVUp.GetComponent<CUIMechMergeLVUp>();
		if (uiMechMergeLVUpCompnent != null)
		{
			uiMechMergeLVUpCompnent.Init(gameObject, uiMechMergeLVUp, m_mainMech, m_newCard, m_iGetExp);
		}
	}

	/// <summary>
	/// Reloads the album from the server asynchronously, and OnCardAlbumLoaded then returns to the
	/// main window.
	/// </summary>
	private void OnAgain()
	{
		CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
		mainPlayer.LoadCardAlbum(OnCardAlbumLoaded);
	}

	/// <summary>
	/// Clears the selection before destroying the whole object, which triggers OnDestroy.
	/// </summary>
	private void OnClose()
	{
		m_mainMech = null;
		if(m_materialMechList != null)
		{
			m_materialMechList.Clear();
			m_materialMechList = null;
		}

		Destroy(this.gameObject);
	}

	void OnDestroy()
    {
		if(m_garageList != null)
		{
			for(int i = 0; i < m_garageList.Count; i ++)
	        	m_garageList[i] = null;
			m_garageList.Clear();
			m_garageList = null;
		}

		if(m_materialMechList != null)
		{
			for(int i = 0; i < m_materialMechList.Count; i ++)
	        	m_materialMechList[i] = null;
			m_materialMechList.Clear();
			m_materialMechList = null;
		}

		// Exceptions from the guide notification are swallowed so that the release call below
		// still runs.
		try
		{
			if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
			{
				CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_MECH_MERGE_OK, SendMessageOptions.DontRequireReceiver);
			}
		}
		catch
		{
		}

		MRelease.ClearAllObjectPoint(this);
	}

}
