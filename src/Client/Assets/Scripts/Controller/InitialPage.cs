/*
 * Starts the client: it loads the local tables, downloads and updates assets while driving the
 * loading UI, and logs in. Login is web-based on web player, iPhone and Android or when forced,
 * and account-based otherwise. Update then polls each frame until login, the player-existence
 * reply and the common data are all ready, and picks the next scene: the saved stage, the main
 * menu or character creation. Asset errors pause the download and show one reconnect box, which
 * resumes the download when used.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class InitialPage : MonoBehaviour {

	private UILoading uiLoading;

	public bool m_bWebLogin = false;
	public bool m_bFastLogin = false;
	public string m_sNextPage = string.Empty;
	public string m_sAccount = "test";
	public string m_sPassword = string.Empty;
	public string m_sPlayerName = "test";

	private static bool m_bInitialize = false;
	private int m_iType = 0;
	private bool m_bCreateChar = false;

	[Conditional("DEBUG")]
	private void Awake() {
		// The base type of DebugMain, if one exists, must expose a public static parameterless
		// Create, because it is invoked with a null target and no arguments.
		Type type = Type.GetType("DebugMain");
		if (type != null) {
			type = type.BaseType;
		}
		if (type != null) {
			MethodInfo method = type.GetMethod("Create");
			if (method != null) {
				method.Invoke(null, null);
			}
		}
		
		CDaemon<ISPayment>.Create();
	}

	private void Start() {
		// 載入本地端表格
		CDaemon<CommonData>.Instance.LoadTableLocal();
		// The flag is static, so it is cleared each time this page starts, which lets Initialize
		// run again.
		m_bInitialize = false;

		uiLoading = FindObjectOfType(typeof(UILoading)) as UILoading;

		InitialAssets(); // 初始化下載

		// These cases return before the fast-login check, so fast login only applies on the other
		// platforms.
		if(Application.isWebPlayer || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || m_bWebLogin || CAccount.forceWebLogin) {
			CDaemon<CAccount>.Instance.WebLogin();
			return;
		}

		if(m_bFastLogin) {
			// Fast login sends the device identifier as the account with type 1, and the password
			// field as it stands.
			m_sAccount = SystemInfo.deviceUniqueIdentifier;
			m_iType = 1;
		}

		CDaemon<CAccount>.Instance.Login(m_iType, m_sAccount, m_sPassword);
	}

	private void Update() {
		if(CDaemon<CAccount>.Instance.m_bLogin == false) {
			return;
		}

		if(CDaemon<CAccount>.Instance.m_ePlayerExist == CREATE_PLAYER_STATE.eWaitReply) {
			return;
		}

		// 等待載入
		if(CDaemon<CommonData>.Instance.ReadyToUse == false) {
			return;
		}

		// Initialize runs once, and the rest waits until GameApp reports loading finished.
		if(CDaemon<CAccount>.Instance.m_ePlayerExist == CREATE_PLAYER_STATE.eExist) {
			Initialize();

			if(CDaemon<GameApp>.Instance.IsLoadFinished()) {
				CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
				// A negative NewGuideID takes the resume path; otherwise the guide is created and
				// sent NGM_CONTINUE before the main menu loads.
				if(mainPlayer.NewGuideID < 0) {
					// A stage ID of 0, or one missing from the Stage table, goes to the main menu
					// with m_bLogin set. A known stage sets m_bRestart and loads the scene of its
					// monster group's StageContent entry, or MainMenu if there is none.
					if(mainPlayer.currentStageID != 0 && CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(mainPlayer.currentStageID)) {
						mainPlayer.m_bRestart = true;
						int iMonsterGroupID = CDaemon<CommonData>.Instance.Stage.Entries[mainPlayer.currentStageID].MonsterGroupID;
						if(CDaemon<CommonData>.Instance.StageContent.Entries.ContainsKey(iMonsterGroupID)) {
							string sScene = CDaemon<CommonData>.Instance.StageContent.Entries[iMonsterGroupID].SceneName;
							NextPage(sScene);
						}
						else {
							NextPage("MainMenu");
						}
					}
					else {
						mainPlayer.m_bLogin = true;
						NextPage("MainMenu");
					}
				}
				else {
					CDaemon<GameApp>.Instance.CreateNewGuide();
					CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent",NewGuideMessage.NGM_CONTINUE,SendMessageOptions.DontRequireReceiver);
					NextPage("MainMenu");
				}
			}
		}
		else if(CDaemon<CAccount>.Instance.m_ePlayerExist == CREATE_PLAYER_STATE.eNonePlayer && !m_bCreateChar) {
			NextPage("CreateCharacter");
		}
	}

	private void Initialize() {
		if(m_bInitialize == false) {
			CDaemon<GameApp>.Instance.Initialize(uiLoading.transform.parent);
			m_bInitialize = true;
		}
	}

	private void NextPage(string sPage) {
        CDaemon<CommonData>.Instance.m_bLoadSceneFinished = true;
		m_bCreateChar = true;
		// A non-empty m_sNextPage overrides whichever scene the caller chose.
		if(m_sNextPage == string.Empty) {
			CDaemon<CommonData>.Instance.LoadScene(sPage);
		}
		else {
			CDaemon<CommonData>.Instance.LoadScene(m_sNextPage);
		}
	}

	private void InitialAssets () {
		if (uiLoading)
			uiLoading.AutoClose = false;

		// Shared by all the callbacks below, so there is at most one reconnect box at a time.
		CUIMessageBox connector = null;

		Assets.Initialize(new Assets.Listener {
			onProgress = progress => {
				if (uiLoading)
					uiLoading.LoadingProgress(progress);

				// Any progress means the connection is back, so an open reconnect box is removed.
				if (connector)
					Destroy(connector.gameObject);
			},
			
			onFinish = () => {
				if(uiLoading) {
					uiLoading.Reset();
				}

				if (connector)
					Destroy(connector.gameObject);

				if (uiLoading && uiLoading.Tip)
					uiLoading.Tip.text = CDaemon<CommonData>.Instance.UIContentLocal( 100006 );

				// The asset update starts only after initialization has finished.
				Assets.Update(new Assets.Listener {
					onProgress = progress => {
						if (uiLoading)
							uiLoading.LoadingProgress(progress);

						if (connector)
							Destroy(connector.gameObject);
					},

					onFinish = delegate {
						if (! CDaemon<CommonData>.isQuitting) {
							// 表格下載, in-game loading
							CDaemon<CommonData>.Instance.LoadTableAsync();
							CDaemon<CommonData>.Instance.LoadBsc();
						}

						if (uiLoading) {
							uiLoading.CloseProgress();
							if (uiLoading.Tip) {
								uiLoading.Tip.text = string.Empty;
							}
						}

						if (! CDaemon<GameApp>.isQuitting) {
							// Login 之前就需要建立連線
							CDaemon<GameApp>.Instance.UIConnect();
						}
					},

					onError = error => {
						Assets.Pause(true);

						// The box's callback resumes the paused asset transfer.
						if (connector == null && !CDaemon<GameApp>.isQuitting)
							connector = CDaemon<GameApp>.Instance.UIReconnect(delegate {
								Assets.Pause(false);
							});

						Debug.LogError(error);
					}
				});
			},

			onError = error => {
				Assets.Pause(true);

				if (connector == null && !CDaemon<GameApp>.isQuitting)
					connector = CDaemon<GameApp>.Instance.UIReconnect(delegate {
						Assets.Pause(false);
					});

				Debug.LogError(error);
			}
		});
	}
}
