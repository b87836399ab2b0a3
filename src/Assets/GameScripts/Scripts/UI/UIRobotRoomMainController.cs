/*
 * Drives the robot room screen. Start builds an asset list of the scene, sounds, info prefabs and
 * one model per group slot, loads it with Assets.InceptTasks while showing progress, and then
 * creates the scene and characters and registers with the new-player guide. ReflushCharacter
 * rebuilds the 3D characters, attribute buttons and info panels from the main player's
 * m_CardPairGroup, whose int keys act as slot indices. Each button opens a sub-window in its own
 * UIPanel and switches which panel is enabled; Update re-enables the main panel once no opened
 * window remains. While a guide is active, colliders block input, and ForceClick lifts chosen
 * buttons past that layer and attaches an arrow effect.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CUIRobotRoomMainController : MonoBehaviour, INewGuideListener
{
	/// <summary>
	/// Progress display for the initial load; Start turns AutoClose off so it stays up until
	/// onFinish calls Close.
	/// </summary>
	public UILoading m_uiLoading = null;

	public GameObject m_CaptainSkill = null;
	public UILabel m_uiCaptainSkillWordlabel = null;
	public UILabel m_uiCaptainSkilllabel = null;

	public GameObject m_GroupPower = null;
	public UILabel m_uiGroupPowerWordLabel = null;
	public UILabel m_uiGroupPowerLabel = null;

	public GameObject m_RobotInfo = null;
	public GameObject m_HumanInfo = null;
	public UILabel m_uiInfoButtonlabel = null;

	/// <summary>
	/// Indexed by slot key 0..4; RobotAttrButtonControl always touches the first five entries, so
	/// the array needs at least five.
	/// </summary>
	public GameObject[] m_RobotAttrButton = null;

	public GameObject m_PlayerHUD = null;

	/// <summary>
	/// Info panels created by SetRobotInfo and SetHumanInfo; kept so SetCharacterInfo and OnDestroy
	/// can destroy them before a rebuild or on teardown.
	/// </summary>
	private List<GameObject> m_RobotInfoElememt = new List<GameObject>();
	private List<GameObject> m_HumanInfoElememt = new List<GameObject>();
	/// <summary>
	/// Local positions of the info panels, indexed by slot key: slot 0 is centred, slots 1 and 2
	/// form the outer pair, and slots 3 and 4 the inner pair. For example, slot 3 at height 768
	/// lands at (-210,-35). There are only five entries, so slot keys must stay within 0..4.
	/// </summary>
	List<Vector2> m_InfoPosition768 = new List<Vector2>()
	{
		new Vector2(0,-20),
		new Vector2(-420,-60),
		new Vector2(420,-60),
		new Vector2(-210,-35),
		new Vector2(210,-35),
	};
	List<Vector2> m_InfoPosition640 = new List<Vector2>()
	{
		new Vector2(0,-20),
		new Vector2(-360,-60),
		new Vector2(360,-60),
		new Vector2(-180,-35),
		new Vector2(180,-35),
	};
	/// <summary>
	/// The 768 table is used only when ScreenHeight is exactly 768; every other height, 640
	/// included, falls back to the 640 table.
	/// </summary>
	private List<Vector2> InfoPosition
	{
		get
		{
			return (CDaemon<CommonData>.Instance.ScreenHeight == 768) ? m_InfoPosition768 : m_InfoPosition640;
		}
	}

	/// <summary>
	/// OnButtonInfoClick steps through NoInfo, RobotInfo and HumanInfo; Count is only the wrap
	/// sentinel and is never displayed.
	/// </summary>
	private enum eInfo
	{
		NoInfo = 0,
		RobotInfo = 1,
		HumanInfo,
		Count,
	}

	private eInfo m_eInfo = eInfo.NoInfo;

	public UIPanel m_UIPanelMain = null;
	public UIPanel m_UIPanelEvolution = null;
	public UIPanel m_UIPanelManager = null;
	public UIPanel m_UIPanelCombine = null;
	public UIPanel m_UIPanelPurchase = null;

	/// <summary>
	/// Buttons found in Start; the hover, click and guide handlers all dereference these.
	/// </summary>
	private Transform m_tfUIEvolution = null;
	private Transform m_tfUIManager = null;
	private Transform m_tfUICombine = null;
	private Transform m_tfUIInformation = null;

	/// <summary>
	/// Roots of the opened sub-windows, null until first opened. Unity compares a destroyed object
	/// equal to null, so once a window destroys itself Update sees null and restores the main
	/// panel.
	/// </summary>
	private Transform m_tfUIEvolutionPrab = null;
	private Transform m_tfUIManagerPrab = null;
	private Transform m_tfUICombinePrab = null;

	public UILabel m_uiReturnLabel = null;
	public UILabel m_uiStageLabel = null;

    // 按钮悬停缩放倍数
    public float m_fUIHoverScaleSizeMin;
	/// <summary>
	/// The hover handlers tween x and y toward Max on mouse over and toward Min on mouse out.
	/// </summary>
	public float m_fUIHoverScaleSizeMax;

	private UILabel m_lblActivityTip;
	/// <summary>
	/// Z centre used by the anchor and modal blocking colliders. ForceClick moves target buttons'
	/// colliders to -11, beyond this layer, so only they stay reachable, and the click handlers
	/// later put them back at -0.75.
	/// </summary>
	private const int ModalColliderZOrder = -10;
	private BoxCollider m_modalCollider = null;
	/// <summary>
	/// Root-level blocker placed at z -20 while the guide runs; removed by the AVG callbacks and at
	/// the end of ForceClick.
	/// </summary>
	private BoxCollider m_screenCollider = null;

    /// <summary>
    /// Guide arrow created by ForceClick; a non-null value tells the click handlers they must
    /// remove it and restore the clicked collider's depth.
    /// </summary>
    private GameObject m_goArrowSFX = null;

	/// <summary>
	/// Card per slot used by ShowRobotAttr; RobotAttrButtonControl fills only slots that currently
	/// have a card.
	/// </summary>
	private CCard[] m_iRobotCard = new CCard[5];
	/// <summary>
	/// Slot key to spawned character. Dictionary.Add throws on a duplicate key, so this map must be
	/// cleared before _CreateCharacter runs again, as ReflushCharacter does.
	/// </summary>
	private Dictionary<int, CCharacter> m_mapCharacter = new Dictionary<int, CCharacter>();

	public CUIRobotRoomMainController()
	{

	}

	/// <summary>
	/// Destroys the info panels and drops references, then unregisters from the guide. That last
	/// step is skipped when GameApp is quitting or its instance is gone, so no calls are made into
	/// a GameApp that is being torn down.
	/// </summary>
	void OnDestroy()
	{
		// 释放机器人信息组件
		foreach (GameObject obj in m_RobotInfoElememt)
		{
			UnityEngine.Object.Destroy(obj);
		}
		m_RobotInfoElememt.Clear();
		m_RobotInfoElememt = null;
		// 释放管理人员信息组件
		foreach (GameObject obj in m_HumanInfoElememt)
		{
			UnityEngine.Object.Destroy(obj);
		}
		m_HumanInfoElememt.Clear();
		m_HumanInfoElememt = null;
		
		m_mapCharacter = null;
		
		// 释放框架内存
		MRelease.ClearAllObjectPoint(this);

		if (CDaemon<GameApp>.isQuitting == false && CDaemon<GameApp>.Instance &&
			CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
			CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
		}
	}

	void Awake()
	{
		// Awake runs before Start, so the tables and UI text that Start reads through UIContent
		// and the asset lookups are requested first.
		CDaemon<CommonData>.Instance.LoadTableAsync();
        CDaemon<CommonData>.Instance.LoadBsc();

		// The zActivityTip label under the combine button; OnLoadedActivitySkillUpRate writes into
		// it.
		m_lblActivityTip = gameObject.transform.Find("Camera/Anchor/MainPanel/ButtonCombine/zActivityTip").GetComponent<UILabel>();
	}

	/// <summary>
	/// With bFirstTime true the assets are already loaded by Start, so characters are created at
	/// once. Otherwise it gathers the model assets for the current cards, shows a UI connect
	/// object, and creates the characters in onFinish. In both paths SetCharacterInfo and
	/// RobotAttrButtonControl run right away, because they need only card data and not the spawned
	/// characters.
	/// </summary>
	public void ReflushCharacter(bool bFirstTime)
	{
		CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
		if (pMainPlayer != null)
		{
			// 释放角色
			foreach (CCharacter pCharacter in m_mapCharacter.Values)
			{
				pCharacter.DestroyCharacter();
			}
			m_mapCharacter.Clear();
			if (bFirstTime)
			{
				// 创建角色
				_CreateCharacter();
			}
			else
			{
				// 提供UI连接
				GameObject objUIConnect = CDaemon<GameApp>.Instance.UIConnect();
				
				// 读取资源
				List<string> lstAssetPath = new List<string>();
				foreach (KeyValuePair<int, CPairRobotInfo> pairRobotInfo in pMainPlayer.m_CardPairGroup)
				{
					CCard pCard = pMainPlayer.GetCardInfo(pairRobotInfo.Value.robotCard);
					if (pCard != null)
					{
						CDaemon<CommonData>.Instance.GetCharacterAssetList(pCard.infoID, ref lstAssetPath, EPoseType.eRobotRoom);
					}
				}
				// Only the refreshed cards' model assets are requested here; the scene and UI
				// assets from Start are not requested again.
				Assets.InceptTasks(lstAssetPath, new Assets.Listener()
					{
						onFinish = () =>
						{
							// 创建角色
							_CreateCharacter();

							// 销毁UI连接
							if (objUIConnect != null)
							{
								GameObject.Destroy(objUIConnect);
							}
						}
					});
			}

			// 更新攻防属性(需要角色信息)
			SetCharacterInfo();
			// 机器人攻防属性按钮控制
			RobotAttrButtonControl();
		}
	}

	/// <summary>
	/// For each slot holding a valid robot card, spawns the model and looks up that slot's
	/// placement entry. With an entry the character loops the entry's pose and moves to its
	/// position and rotation; without one it keeps its default transform but is still recorded.
	/// </summary>
	private void _CreateCharacter()
	{
		CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
		if (pMainPlayer != null)
		{
			foreach (KeyValuePair<int, CPairRobotInfo> pairRobotInfo in pMainPlayer.m_CardPairGroup)
			{
				CCard pCard = pMainPlayer.GetCardInfo(pairRobotInfo.Value.robotCard);
				if (pCard != null)
				{
					// 创建角色
					CCharacter pCharacter = CDaemon<GameApp>.Instance.CreateCharacter(pCard.infoID, 0, 1, EPoseType.eRobotRoom, false);
					// 设置动作
					CSceneModelPlaceEntry pEntry = CDaemon<CommonData>.Instance.m_pSceneModelPlaceTable.GetEntry(ESceneModelType.eRobotRoom, pairRobotInfo.Key);
					if (pCharacter != null)
					{
						if (pEntry != null)
						{
							pCharacter.PlayAnimationLoop(pEntry.m_iPoseID);
							// The character's current local scale is passed back in, so placement
							// changes only position and rotation.
							pCharacter.SetTransform(pEntry.m_vPos, pEntry.m_vRotation, pCharacter.m_CharObj.transform.localScale);
                        }

						m_mapCharacter.Add(pairRobotInfo.Key, pCharacter);
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets button captions, applies the 640 layout, prepares the guide blockers, then starts the
	/// single asynchronous load; everything that needs the loaded assets waits for onFinish.
	/// </summary>
	void Start()
	{
		//按钮初始化文本
		m_tfUIEvolution = gameObject.transform.Find("Camera/Anchor/MainPanel/ButtonEvolution");
		if (m_tfUIEvolution != null)
		{
			UILabel uiLabel = m_tfUIEvolution.GetComponentInChildren<UILabel>();
			if (uiLabel != null)
			{
				uiLabel.text = CDaemon<CommonData>.Instance.UIContent(22001);
			}
		}

		m_tfUIManager = gameObject.transform.Find("Camera/Anchor/MainPanel/ButtonManager");
		if (m_tfUIManager != null)
		{
			UILabel uiLabel = m_tfUIManager.GetComponentInChildren<UILabel>();
			if (uiLabel != null)
			{
				uiLabel.text = CDaemon<CommonData>.Instance.UIContent(22002);
			}
		}

		m_tfUICombine = gameObject.transform.Find("Camera/Anchor/MainPanel/ButtonCombine");
		if (m_tfUICombine != null)
		{
			UILabel uiLabel = m_tfUICombine.GetComponentInChildren<UILabel>();
			if (uiLabel != null)
			{
				uiLabel.text = CDaemon<CommonData>.Instance.UIContent(22003);
			}
		}

		m_tfUIInformation = gameObject.transform.Find("Camera/AnchorBC/MainPanel/ButtonInfo");

		if (m_uiReturnLabel != null)
		{
			m_uiReturnLabel.text = CDaemon<CommonData>.Instance.UIContent(1012);
		}
		if (m_uiStageLabel != null)
		{
			m_uiStageLabel.text = CDaemon<CommonData>.Instance.UIContent(1009);
		}

		// The sub-panels start disabled so that only the main panel is visible until a button
		// opens a window.
		m_UIPanelEvolution.enabled = false;
		m_UIPanelManager.enabled = false;
		m_UIPanelCombine.enabled = false;

		// 调整按钮位置(640)
		if (CDaemon<CommonData>.Instance.ScreenHeight == 640)
		{
			if (m_tfUIEvolution != null)
			{
				m_tfUIEvolution.localPosition = new Vector3(-275f, -175f, 0f);
			}
			if (m_tfUIManager != null)
			{
				m_tfUIManager.localPosition = new Vector3(0f, -152, 0f);
			}
			if (m_tfUICombine != null)
			{
				m_tfUICombine.localPosition = new Vector3(275f, -175f, 0f);
			}
		}

		// The activity tip is filled in when the skill-up rate arrives, separately from the asset
		// load.
		CDaemon<GameApp>.Instance.LoadActivitySkillUpRate(new System.Action(OnLoadedActivitySkillUpRate));

		// With a guide active, a root collider at z -20 and a full-screen anchor collider at the
		// modal depth block input until the guide calls ForceClick or an AVG callback.
		if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
			this.CreateScreenCollider();

			GameObject objAnchor = gameObject.transform.Find("Camera/Anchor").gameObject;
			BoxCollider anchorCollider = objAnchor.AddComponent<BoxCollider>();
			anchorCollider.size = new Vector3(1366.0f, 768.0f, 0.0f);
			anchorCollider.center = new Vector3(0.0f, 0.0f, ModalColliderZOrder);
		}

		if (m_uiLoading != null)
		{
			m_uiLoading.AutoClose = false;
		}

		m_uiInfoButtonlabel.text = CDaemon<CommonData>.Instance.UIContent(9013);
		m_uiCaptainSkillWordlabel.text = CDaemon<CommonData>.Instance.UIContent(9016);
		m_uiGroupPowerWordLabel.text = CDaemon<CommonData>.Instance.UIContent(9017);

		// 请求角色
		List<string> lstAssetPath = CDaemon<CommonData>.Instance.GetAssetList("RobotRoom");

		// 读取已有角色
		CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
		if (pMainPlayer != null)
		{
			// Empty slots fall back to the placement table's default card, so every slot's model
			// is preloaded. For example, if slot 2 has no card, the asset list for slot 2's
			// m_sDefaultCardID is requested; with no entry either, ID 0 is passed.
			for (int i = 0; i < CDaemon<CommonData>.Instance.groupSize; i++)
			{
				int iCharacterID = 0;
				if (pMainPlayer.m_CardPairGroup.ContainsKey(i))
				{
					CCard pCard = pMainPlayer.GetCardInfo(pMainPlayer.m_CardPairGroup[i].robotCard);
					if (pCard != null)
					{
						iCharacterID = pCard.infoID;
					}
				}

				if (iCharacterID == 0)
				{
					CSceneModelPlaceEntry pEntry = CDaemon<CommonData>.Instance.m_pSceneModelPlaceTable.GetEntry(ESceneModelType.eRobotRoom, i);
					if (pEntry != null)
					{
						iCharacterID = pEntry.m_sDefaultCardID;
					}
				}

				// 请求角色模型
				CDaemon<CommonData>.Instance.GetCharacterAssetList(iCharacterID, ref lstAssetPath, EPoseType.eRobotRoom);
			}

			pMainPlayer.LoadCardAlbum();		// 读取卡片信息(显示队伍攻防属性数值)
            pMainPlayer.LoadItemBag(null);		// 读取资源信息(显示左上角体力/金钱/钻石信息)
		}

		// 请求工具
		lstAssetPath.Add("Sound/Sound_Trans");
		// The music asset name is looked up for the current scene; onFinish plays the same entry.
		lstAssetPath.Add("Sound/bgm/" + CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName));

		// 请求界面
		lstAssetPath.Add("Scene/RobotRoomScene");
		lstAssetPath.Add("Sound/Sound_LevelUp");
		lstAssetPath.Add("Sound/Sound_Exp");
		lstAssetPath.Add("ScenePageData/RobotRoom/RobotInfo");
		lstAssetPath.Add("ScenePageData/RobotRoom/HumanInfo");

		// Shared by the three callbacks: onError creates the connect object at most once while it
		// is null, and onProgress or onFinish destroy it. Because a destroyed object tests as
		// null, a later error can create a new one.
		GameObject objUIConnect = null;
		Assets.InceptTasks(lstAssetPath, new Assets.Listener()
		{
			onProgress = (float progress) => 
			{
				// Display
				if (m_uiLoading != null)
				{
					m_uiLoading.LoadingProgress(progress);
				}
				// 销毁UI连接
				if (objUIConnect)
				{
					GameObject.Destroy(objUIConnect);
				}
			},
			onFinish = () => 
			{
				// 创建场景
				UnityEngine.Object objScene = Assets.Load("Scene/RobotRoomScene");
				if (objScene != null)
				{
					Instantiate(objScene);
				}

				// 销毁UI连接
				if (objUIConnect)
				{
					GameObject.Destroy(objUIConnect);
				}

				// 创建角色
				ReflushCharacter(true);

				// 设置背景音乐(角色动作结束新手引导的回调用)
				CDaemon<GameSoundManager>.Instance.PlayBGM(CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName));

				if (m_uiLoading != null)
				{
					m_uiLoading.Close();
				}

				if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
				{
					CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
					HideUI();
					CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_TO_GARAGE, SendMessageOptions.DontRequireReceiver);
				}
			},
			onError = (string error) => 
			{
				// 提供UI连接
				if (objUIConnect == null)
				{
					objUIConnect = CDaemon<GameApp>.Instance.UIConnect();
				}
				
			}
		});
	}

	/// <summary>
	/// A rate of zero or less clears the tip; any positive rate shows the activity text.
	/// </summary>
	void OnLoadedActivitySkillUpRate()
	{
		if (m_lblActivityTip)
		{
			if (CDaemon<GameApp>.Instance.ActivitySkillUpRate <= 0)
			{
				m_lblActivityTip.text = string.Empty;
			}
			else
			{
				m_lblActivityTip.text = CDaemon<CommonData>.Instance.UIContent(7024);
			}
		}
	}

	/// <summary>
	/// Runs every frame: if none of the three sub-windows exists, the main panel is forced back on
	/// and every other panel off, including purchase.
	/// </summary>
	void Update()
	{
		// 界面自动关闭
		if (m_tfUIEvolutionPrab == null && m_tfUIManagerPrab == null && m_tfUICombinePrab == null)
		{
            m_UIPanelMain.enabled = true;
            m_UIPanelEvolution.enabled = false;
            m_UIPanelManager.enabled = false;
            m_UIPanelCombine.enabled = false;
			m_UIPanelPurchase.enabled = false;
		}
	}

	// 机器人攻防属性
	void RobotAttrButtonControl()
	{
		CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
		if (pMainPlayer != null)
		{
			for (int i = 0; i < 5; i++)
			{
				m_RobotAttrButton[i].SetActive(false);
			}

			foreach (KeyValuePair<int, CPairRobotInfo> pairRobotInfo in pMainPlayer.m_CardPairGroup)
			{
				CCard pCard = pMainPlayer.GetCardInfo(pairRobotInfo.Value.robotCard);
				if (pCard != null)
				{
					m_iRobotCard[pairRobotInfo.Key] = pCard;
					m_RobotAttrButton[pairRobotInfo.Key].SetActive(true);
				}
			}
		}
	}

	// 显示角色信息(通用组件)
	void ShowRobotAttr(int Index)
	{
		if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(m_iRobotCard[Index].infoID))
		{
			GameObject objCharacterAttr = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICharacterAttr/UICharacterAttr", m_UIPanelManager.gameObject);
			if (objCharacterAttr == null)
			{
				return;
			}
			UICharacterAttr uiCharacterAttr = objCharacterAttr.GetComponent<UICharacterAttr>();
			if (uiCharacterAttr != null)
			{
				CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
				if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_iRobotCard[Index].infoID].m_iCharacterType == 1)
				{
					uiCharacterAttr.ShowRobot(pMainPlayer.m_CardAlbum[m_iRobotCard[Index].uuid].infoID,
						pMainPlayer.m_CardAlbum[m_iRobotCard[Index].uuid].level,
						pMainPlayer.m_CardAlbum[m_iRobotCard[Index].uuid].skillLevel,
						pMainPlayer.m_CardAlbum[m_iRobotCard[Index].uuid].experience);
				}
				else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_iRobotCard[Index].infoID].m_iCharacterType == 2)
				{
					uiCharacterAttr.ShowHuman(m_iRobotCard[Index].infoID);
				}
			}
		}
	}
	// 机器人攻防属性(End)

	// 设置角色信息
	public void SetCharacterInfo()
	{
		CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
		if (pMainPlayer != null)
		{
			// 团队评分
			m_uiGroupPowerLabel.text = pMainPlayer.GetCardGroupPower().ToString();

			// 清空信息
			foreach (GameObject obj in m_RobotInfoElememt)
			{
				UnityEngine.Object.Destroy(obj);
			}
			m_RobotInfoElememt.Clear();
			foreach (GameObject obj in m_HumanInfoElememt)
			{
				UnityEngine.Object.Destroy(obj);
			}
			m_HumanInfoElememt.Clear();

			foreach (KeyValuePair<int, CPairRobotInfo> pairRobotInfo in pMainPlayer.m_CardPairGroup)
			{
				// 机器人
				CCard robotCard = pMainPlayer.GetCardInfo(pairRobotInfo.Value.robotCard);
				if (robotCard != null)
				{
					SetRobotInfo(pairRobotInfo.Key, robotCard.infoID, robotCard.level, robotCard.skillLevel);
				}
				// 人员
				CCard humanCard = pMainPlayer.GetCardInfo(pairRobotInfo.Value.pilotCard);
				if (humanCard != null)
				{
					SetHumanInfo(pairRobotInfo.Key, humanCard.infoID);
				}
			}
		}
	}

	// 设置机器人信息
	private void SetRobotInfo(int Index, int RobotID, int RobotLv, int SkillLv)
	{
		GameObject robotInfo = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/RobotRoom/RobotInfo");
		GameObject robot = NGUITools.AddChild(this.m_RobotInfo, robotInfo);

		if (robot)
		{
			robot.transform.localPosition = this.InfoPosition[Index];
			robot.transform.localScale = new Vector3(1, 1, 1);
		}

		// 队长
		if (Index == 0)
		{
			// 设置队长技
			SetCaptainSkill(RobotID);
		}

		// 属性
		UIRobotInfo uiRobotinfo = robot.GetComponent<UIRobotInfo>();
		uiRobotinfo.m_uiName.text = CDaemon<CommonData>.Instance.CardName(RobotID);
		uiRobotinfo.m_Lv.text = RobotLv.ToString();
		if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(RobotID))
		{
			uiRobotinfo.m_Type.text = CDaemon<CommonData>.Instance.UIContent(6000
				+ CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iJobType);
			uiRobotinfo.m_Cost.text = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iLeadValue.ToString();
			int iAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].GetAttrID(RobotLv);
			if (CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry.ContainsKey(iAttrID))
			{
				uiRobotinfo.m_HP.text = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iAttrID].m_iHP.ToString();
				uiRobotinfo.m_Atk.text = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iAttrID].m_iAttack.ToString();
			}
			// The active skill shown depends on the card's skill level, not on the robot level.
			int iSkillID = CDaemon<CommonData>.Instance.GetActiveSkillID(RobotID, SkillLv);
			uiRobotinfo.m_Skill.text = CDaemon<CommonData>.Instance.SkillName(iSkillID);
		}
		
		m_RobotInfoElememt.Add(robot);
	}

	// 设置管理人员信息
	private void SetHumanInfo(int Index, int HumanID)
	{
		GameObject humanInfo = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/RobotRoom/HumanInfo");
		GameObject human = NGUITools.AddChild(this.m_HumanInfo, humanInfo);

		if (human)
		{
			human.transform.localPosition = this.InfoPosition[Index];
			human.transform.localScale = new Vector3(1, 1, 1);
		}

		// 属性
		UIHumanInfo uiHumaninfo = human.GetComponent<UIHumanInfo>();
		uiHumaninfo.m_uiName.text = CDaemon<CommonData>.Instance.CardName(HumanID);
		if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(HumanID))
		{
			uiHumaninfo.m_Cost.text = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_iLeadValue.ToString();
			int iAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].GetAttrID(1);
			if (CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry.ContainsKey(iAttrID))
			{
				uiHumaninfo.m_HP.text = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iAttrID].m_iHP.ToString();
				uiHumaninfo.m_Atk.text = CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iAttrID].m_iAttack.ToString();
			}
			int iSkillID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[HumanID].m_iPassiveSkill;
			uiHumaninfo.m_Skill.text = CDaemon<CommonData>.Instance.PassiveSkillName(iSkillID);
		}

		m_HumanInfoElememt.Add(human);
	}

	// 设置队长技
	private void SetCaptainSkill(int RobotID)
	{
		int iSkillID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[RobotID].m_iPassiveSkill;
		m_uiCaptainSkilllabel.text = CDaemon<CommonData>.Instance.PassiveSkillName(iSkillID);
	}

	/// <summary>
	/// In guide mode the arrow is removed, the button's collider goes back to depth -0.75 from
	/// ForceClick's -11, and the modal layer is destroyed. The window is opened only once and given
	/// a back-reference to this controller; if opening fails the panels are not switched.
	/// </summary>
	private void OnButtonEvolutionClick()
	{
		if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
            if (m_goArrowSFX != null)
			{
				BoxCollider collider = m_tfUIEvolution.GetComponent<BoxCollider>();
				collider.center = new Vector3(collider.center.x, collider.center.y, -0.75f);

				UnityEngine.Object.Destroy(m_goArrowSFX);
				m_goArrowSFX = null;
			}
			
			DestroyModalCollider();
		}

		if (m_tfUIEvolutionPrab == null)
		{
			GameObject obj = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechLevelUp/UIMechLevelUpController", m_UIPanelEvolution.gameObject);
			if (obj == null)
			{
				return;
			}
			m_tfUIEvolutionPrab = obj.transform;

			CUIMechLevelUpController uiCombine = obj.GetComponent<CUIMechLevelUpController>();
			if (uiCombine != null)
			{
				uiCombine.MainController = this;
			}
		}
        m_UIPanelMain.enabled = false;
        m_UIPanelEvolution.enabled = true;
        m_UIPanelManager.enabled = false;
        m_UIPanelCombine.enabled = false;
		m_UIPanelPurchase.enabled = false;
	}
	/// <summary>
	/// Reset runs before from and to are set, so the tween restarts from the button's current scale
	/// and grows only x and y toward Max.
	/// </summary>
	private void OnButtonEvolutionMouseOver()
	{
		TweenScale ts = m_tfUIEvolution.gameObject.GetComponent<TweenScale>();
		if (ts != null)
		{
			ts.enabled = true;

			Vector3 to = m_tfUIEvolution.gameObject.transform.localScale;
			ts.Reset();
			ts.from = to;
			ts.to.x = this.m_fUIHoverScaleSizeMax;
			ts.to.y = this.m_fUIHoverScaleSizeMax;
			ts.to.z = to.z;
		}
	}
	private void OnButtonEvolutionMouseOut()
	{
		TweenScale ts = m_tfUIEvolution.gameObject.GetComponent<TweenScale>();
		if (ts != null)
		{
			ts.enabled = true;

			Vector3 to = m_tfUIEvolution.gameObject.transform.localScale;
			ts.Reset();
			ts.from = to;
			ts.to.x = this.m_fUIHoverScaleSizeMin;
			ts.to.y = this.m_fUIHoverScaleSizeMin;
			ts.to.z = to.z;
		}
	}

	/// <summary>
	/// Same guide cleanup and open-once pattern as evolution, with the team arrange window in the
	/// manager panel.
	/// </summary>
	private void OnButtonManagerClick()
	{
		if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
            if (m_goArrowSFX != null)
			{
				BoxCollider collider = m_tfUIManager.GetComponent<BoxCollider>();
				collider.center = new Vector3(collider.center.x, collider.center.y, -0.75f);

				UnityEngine.Object.Destroy(m_goArrowSFX);
				m_goArrowSFX = null;
			}
			
			DestroyModalCollider();
		}

		if (m_tfUIManagerPrab == null)
		{
			GameObject obj = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UITeamArrange/UITeamArrange", m_UIPanelManager.gameObject);
			if (obj == null)
			{
				return;
			}
			m_tfUIManagerPrab = obj.transform;
		}
        m_UIPanelMain.enabled = false;
        m_UIPanelEvolution.enabled = false;
        m_UIPanelManager.enabled = true;
        m_UIPanelCombine.enabled = false;
		m_UIPanelPurchase.enabled = false;

    }
	private void OnButtonManagerMouseOver()
	{
		TweenScale ts = m_tfUIManager.gameObject.GetComponent<TweenScale>();
		if (ts != null)
		{
			ts.enabled = true;

			Vector3 to = m_tfUIManager.gameObject.transform.localScale;
			ts.Reset();
			ts.from = to;
			ts.to.x = this.m_fUIHoverScaleSizeMax;
			ts.to.y = this.m_fUIHoverScaleSizeMax;
			ts.to.z = to.z;
		}
	}
	private void OnButtonManagerMouseOut()
	{
		TweenScale ts = m_tfUIManager.gameObject.GetComponent<TweenScale>();
		if (ts != null)
		{
			ts.enabled = true;

			Vector3 to = m_tfUIManager.gameObject.transform.localScale;
			ts.Reset();
			ts.from = to;
			ts.to.x = this.m_fUIHoverScaleSizeMin;
			ts.to.y = this.m_fUIHoverScaleSizeMin;
			ts.to.z = to.z;
		}
	}

	/// <summary>
	/// Same pattern, with the merge window in the combine panel.
	/// </summary>
	private void OnButtonCombineClick()
	{
		if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
            if (m_goArrowSFX != null)
			{
				BoxCollider collider = m_tfUICombine.GetComponent<BoxCollider>();
				collider.center = new Vector3(collider.center.x, collider.center.y, -0.75f);

				UnityEngine.Object.Destroy(m_goArrowSFX);
				m_goArrowSFX = null;
			}
			
			DestroyModalCollider();
		}

		if (m_tfUICombinePrab == null)
		{
			GameObject obj = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIMechMerge/UIMechMergeController", m_UIPanelCombine.gameObject);
			if (obj == null)
			{
				return;
			}
			m_tfUICombinePrab = obj.transform;
		}
        m_UIPanelMain.enabled = false;
        m_UIPanelEvolution.enabled = false;
        m_UIPanelManager.enabled = false;
        m_UIPanelCombine.enabled = true;
		m_UIPanelPurchase.enabled = false;
    }
	private void OnButtonCombineMouseOver()
	{
		TweenScale ts = m_tfUICombine.gameObject.GetComponent<TweenScale>();
		if (ts != null)
		{
			ts.enabled = true;

			Vector3 to = m_tfUICombine.gameObject.transform.localScale;
			ts.Reset();
			ts.from = to;
			ts.to.x = this.m_fUIHoverScaleSizeMax;
			ts.to.y = this.m_fUIHoverScaleSizeMax;
			ts.to.z = to.z;
		}
	}
	private void OnButtonCombineMouseOut()
	{
		TweenScale ts = m_tfUICombine.gameObject.GetComponent<TweenScale>();
		if (ts != null)
		{
			ts.enabled = true;

			Vector3 to = m_tfUICombine.gameObject.transform.localScale;
			ts.Reset();
			ts.from = to;
			ts.to.x = this.m_fUIHoverScaleSizeMin;
			ts.to.y = this.m_fUIHoverScaleSizeMin;
			ts.to.z = 1.0f;
		}
	}

	/// <summary>
	/// The arrow's collider is found as the first BoxCollider under the arrow's parent, which is
	/// where ForceClick placed the arrow.
	/// </summary>
	private void OnButtonReturnClick()
	{
		if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
            if (m_goArrowSFX != null)
			{
				Transform parent = m_goArrowSFX.gameObject.transform.parent;
				BoxCollider collider = parent.GetComponentInChildren<BoxCollider>();
				collider.center = new Vector3(collider.center.x, collider.center.y, -0.75f);

				UnityEngine.Object.Destroy(m_goArrowSFX);
				m_goArrowSFX = null;
			}
			
			DestroyModalCollider();
		}

		CDaemon<CommonData>.Instance.LoadScene("MainMenu");
	}

	private void OnButtonStageClick()
	{
		// If CheckPlayerState returns true the handler stops here, leaving the guide arrow and the
		// current scene as they are.
		if (CDaemon<GameApp>.Instance.CheckPlayerState(m_UIPanelMain.transform))
		{
			return;
		}

		if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
            if (m_goArrowSFX != null)
			{
				Transform parent = m_goArrowSFX.gameObject.transform.parent;
				BoxCollider collider = parent.GetComponentInChildren<BoxCollider>();
				collider.center = new Vector3(collider.center.x, collider.center.y, -0.75f);

				UnityEngine.Object.Destroy(m_goArrowSFX);
				m_goArrowSFX = null;
			}
			
			DestroyModalCollider();
		}
		
		CDaemon<CommonData>.Instance.LoadScene("WorldMap");
	}

	// 机器人信息控制
	private void OnButtonInfoClick()
	{
		// The cycle runs RobotInfo(1), HumanInfo(2), then Count(3), which wraps to NoInfo(0). The
		// player HUD shows only in NoInfo.
		m_eInfo = (eInfo)((int)m_eInfo + 1);
		if(m_eInfo ==  eInfo.Count)
		{
			m_eInfo = eInfo.NoInfo;
		}
		switch(m_eInfo)
		{
		case eInfo.NoInfo:
			m_RobotInfo.SetActive(false);
			m_HumanInfo.SetActive(false);
			m_GroupPower.SetActive(false);
			m_CaptainSkill.SetActive(false);
			m_uiInfoButtonlabel.text = CDaemon<CommonData>.Instance.UIContent(9013);
			m_PlayerHUD.SetActive(true);
			break;

		case eInfo.RobotInfo:
			m_RobotInfo.SetActive(true);
			m_HumanInfo.SetActive(false);
			m_GroupPower.SetActive(false);
			m_CaptainSkill.SetActive(true);
			m_uiInfoButtonlabel.text = CDaemon<CommonData>.Instance.UIContent(9014);
			m_PlayerHUD.SetActive(false);
			break;

		case eInfo.HumanInfo:
			m_RobotInfo.SetActive(false);
			m_HumanInfo.SetActive(true);
			m_GroupPower.SetActive(true);
			m_CaptainSkill.SetActive(false);
			m_uiInfoButtonlabel.text = CDaemon<CommonData>.Instance.UIContent(9015);
			m_PlayerHUD.SetActive(false);
			break;
		}
		
	}
	private void OnButtonInfoMouseOver()
	{
		TweenScale ts = m_tfUIInformation.gameObject.GetComponent<TweenScale>();
		if(ts != null)
		{
			ts.enabled = true;
			
			Vector3 to = m_tfUIInformation.gameObject.transform.localScale;
			ts.Reset();
			ts.from = to;
			ts.to.x = this.m_fUIHoverScaleSizeMax;
			ts.to.y = this.m_fUIHoverScaleSizeMax;
			ts.to.z = to.z;
		}
	}
	private void OnButtonInfoMouseOut()
	{
		TweenScale ts = m_tfUIInformation.gameObject.GetComponent<TweenScale>();
		if(ts != null)
		{
			ts.enabled = true;
			
			Vector3 to = m_tfUIInformation.gameObject.transform.localScale;
			ts.Reset();
			ts.from = to;
			ts.to.x = this.m_fUIHoverScaleSizeMin;
			ts.to.y = this.m_fUIHoverScaleSizeMin;
			ts.to.z = to.z;
		}
	}

	/// <summary>
	/// The purchase UI opens under the purchase panel; Update turns that panel back off on the next
	/// frame unless a sub-window exists.
	/// </summary>
	private void OnButtonPurchaseClick()
	{
		CDaemon<GameApp>.Instance._OpenInGamePurchase(m_UIPanelPurchase.gameObject.transform);

		m_UIPanelMain.enabled = false;
		m_UIPanelEvolution.enabled = false;
		m_UIPanelManager.enabled = false;
		m_UIPanelCombine.enabled = false;
		m_UIPanelPurchase.enabled = true;
	}

	/// <summary>
	/// Hides the three main buttons while the guide runs; EnableUI turns them back on one at a
	/// time.
	/// </summary>
	void HideUI()
	{
		NGUITools.SetActive(m_tfUIManager.gameObject, false);
		NGUITools.SetActive(m_tfUICombine.gameObject, false);
		NGUITools.SetActive(m_tfUIEvolution.gameObject, false);
	}

	#region INewGuideListener

	public string GetInterfaceName()
	{
		return "CUIRobotRoomMainController";
	}

	/// <summary>
	/// The guide works with the anchor object, the same object that got the blocking collider in
	/// Start.
	/// </summary>
	public GameObject GetGameObject()
	{
		return gameObject.transform.Find("Camera/Anchor").gameObject;
	}

	public void BeforePlayAVG()
	{
		this.DestroyScreenCollider();
	}

	public void AfterPlayAVG()
	{
		this.DestroyScreenCollider();
	}

	public void EnableUI(int iUIID)
	{
		// iUIID is a bit mask with one bit per eNGUI value. A mask with only the manager bit set
		// shows only the manager button, and buttons are never hidden here.
		if ((iUIID & (1 << (int)eNGUI.ITA_MANAGER)) == (1 << (int)eNGUI.ITA_MANAGER))
		{
			NGUITools.SetActive(m_tfUIManager.gameObject, true);
		}
		if ((iUIID & (1 << (int)eNGUI.ITA_MECHMERGE)) == (1 << (int)eNGUI.ITA_MECHMERGE))
		{
			NGUITools.SetActive(m_tfUICombine.gameObject, true);
		}
		if ((iUIID & (1 << (int)eNGUI.ITA_MECHLEVELUP)) == (1 << (int)eNGUI.ITA_MECHLEVELUP))
		{
			NGUITools.SetActive(m_tfUIEvolution.gameObject, true);
		}
	}

	/// <summary>
	/// An empty list does nothing. Otherwise it adds the modal layer on Camera and moves each found
	/// target's collider to depth -11. If the first name is not found it returns before the arrow
	/// and hooks. Otherwise it puts the arrow beside that first target, attaches the guide handlers
	/// to each target's first OnClick message, and drops the screen blocker.
	/// </summary>
	public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
	{
		if (lstUIComponentName.Count == 0)
		{
			return;
		}

		// 模式层
		GameObject objTemp = null;
		objTemp = gameObject.transform.Find("Camera").gameObject;
		this.CreateModalCollider(objTemp);

		// 更新层次
		for (int i = 0; i < lstUIComponentName.Count; ++i)
		{
			Transform tfChild = gameObject.transform.Find(lstUIComponentName[i]);
			if (tfChild != null)
			{
				objTemp = tfChild.gameObject;
				BoxCollider collider = objTemp.GetComponent<BoxCollider>();
				collider.center = new Vector3(collider.center.x, collider.center.y, -11.0f);
			}
		}

		// 箭头控制
		Transform tfFirst = gameObject.transform.Find(lstUIComponentName[0]);
		if (tfFirst == null)
		{
			return;
		}
		objTemp = tfFirst.gameObject;

		GameObject arrowSFXPrefab = Assets.Load<GameObject>("SFX/arrow_UI");
        if (arrowSFXPrefab)
		{
            // The arrow becomes a sibling of the first target, so the position, rotation and size
            // given are relative to that target's parent.
            m_goArrowSFX = UnityEngine.Object.Instantiate(arrowSFXPrefab) as GameObject;
            if (m_goArrowSFX != null)
			{
                m_goArrowSFX.transform.parent = objTemp.transform.parent;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
			}
		}

		// 强制点击
		for (int i = 0; i < lstUIComponentName.Count; ++i)
		{
			Transform tfChild = gameObject.transform.Find(lstUIComponentName[i]);
			if (tfChild != null)
			{
				objTemp = tfChild.gameObject;
				UIButtonMessage[] arrayComponentMessage = objTemp.GetComponents<UIButtonMessage>();
				foreach (UIButtonMessage componentMessage in arrayComponentMessage)
				{
					if (componentMessage.trigger == UIButtonMessage.Trigger.OnClick)
					{
						componentMessage.triggerClickHandler = triggerHandler;
						componentMessage.hookClickHandler = hookHandler;
						break;
					}
				}
			}
		}

		this.DestroyScreenCollider();
	}

	public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
	{

	}
	#endregion // INewGuideListener

	/// <summary>
	/// The five handlers map to slots 0 to 4 in order.
	/// </summary>
	public void OnClickRobot1()
	{
		ShowRobotAttr(0);
	}

	public void OnClickRobot2()
	{
		ShowRobotAttr(1);
	}

	public void OnClickRobot3()
	{
		ShowRobotAttr(2);
	}

	public void OnClickRobot4()
	{
		ShowRobotAttr(3);
	}

	public void OnClickRobot5()
	{
		ShowRobotAttr(4);
	}

	void CreateModalCollider(GameObject obj)
	{
		// Nothing is added when a modal collider is already tracked or obj already has a
		// BoxCollider; in that case DestroyModalCollider has nothing to remove.
		if (m_modalCollider == null)
		{
			BoxCollider objCollider = obj.GetComponent<BoxCollider>();
			if (objCollider == null)
			{
				m_modalCollider = obj.AddComponent<BoxCollider>();
				m_modalCollider.size = new Vector3(1366.0f, 768.0f, 0.0f);
				m_modalCollider.center = new Vector3(0.0f, 0.0f, ModalColliderZOrder);
			}
		}
	}
	void DestroyModalCollider()
	{
		if (m_modalCollider != null)
		{
			// DestroyImmediate removes the blocker at once instead of at the end of the frame, so
			// it does not block input in the meantime.
			DestroyImmediate(m_modalCollider);
			m_modalCollider = null;
		}
	}

	void CreateScreenCollider()
	{
		if (m_screenCollider == null)
		{
			// Added to the root object at depth -20, deeper than the modal layer at -10.
			m_screenCollider = gameObject.AddComponent<BoxCollider>();
			m_screenCollider.size = new Vector3(1366.0f, 768.0f, 0.0f);
			m_screenCollider.center = new Vector3(0.0f, 0.0f, -20.0f);
		}
	}
	void DestroyScreenCollider()
	{
		if (m_screenCollider != null)
		{
			DestroyImmediate(m_screenCollider);
			m_screenCollider = null;
		}
	}
}
