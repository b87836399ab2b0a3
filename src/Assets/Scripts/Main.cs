/*
 * Drives a three-wave battle scene as a Unity component: Start sends the stage request, whose
 * reply fills the character and per-wave enemy data, builds the step script and loads the current
 * wave's assets before loading later waves in the background. Update runs one EFightingState from
 * m_eSteps per frame at index m_iState; finished steps advance the index, and steps, web replies
 * and dialog callbacks append or insert more steps, so the script grows as the battle goes. Each
 * fight requests battle actions from the server and queues them. Each action plays as a main
 * attack, an optional counter and an optional combo, chained through attack callbacks that clear
 * m_curBattleMessage. Wins lead through drops to the next wave or, after the last, to the win
 * event and result dialogs; losses lead to a revive-or-give-up choice, and the camera mode and HUD
 * life bars are refreshed at the end of every frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using WebService;
using MiniJSON;

public class MainController : MonoBehaviour {
	/// <summary>
	/// Number of waves per stage. Wave indexes run 0 to 2, and index 2 (m_iWaveCount - 1) is the
	/// last wave: it loads end-of-battle assets, adds the boss warning steps and ends in the win
	/// event.
	/// </summary>
	private const int m_iWaveCount = 3;
    
	/// <summary>
	/// Slots per side. Fighting IDs 0–5 are player slots and 6–11 are enemy slots (slot plus this
	/// count); GetCharacterByID, InitEnemy and _SkillMovePosition all rely on this split. Slots
	/// form a three-column grid where slot % 3 is the column and slot / 3 is the row.
	/// </summary>
	public const int m_iCharacterCount = 6;
	/// <summary>
	/// Cached main player, filled in Start and lazily by the player property. Several methods read
	/// this field directly and return early when it is null.
	/// </summary>
	private CMainPlayer m_PC;
	/// <summary>
	/// Counter taken from the stage reply's "count", sent with each playerEnterStage request and
	/// replaced by the "count" in that request's reply.
	/// </summary>
	private int m_iMessageCount;
	/// <summary>
	/// Default stage ID; Start replaces it with the player's current stage before InitStage sends
	/// it to the server.
	/// </summary>
	private int m_iStageID = 1010101;
	/// <summary>
	/// When set in the inspector, Update steps past every eFighting state at once, so queued battle
	/// actions are not played.
	/// </summary>
	public bool m_bSkipFighting = false;
	/// <summary>
	/// Set by LoadAssetBundle's finish handler; the eDownload step waits on it through
	/// IsLoadingFinished.
	/// </summary>
	public bool m_bAssetFinished = false;
	public FightingUIController m_HUDController;
	/// <summary>
	/// True when the server reports a stage in progress being resumed at a wave other than 0; it
	/// selects the resume branch in InitStep.
	/// </summary>
	private bool m_bRestart;
	/// <summary>
	/// Current wave index, 0-based. It is set from the server and raised by eNextWave, and several
	/// step enums are built by adding it to a Wave0 or Mode0 member.
	/// </summary>
	public int m_iWave;
	/// <summary>
	/// Index into m_eSteps of the step that Update runs this frame. Steps advance it by one, and
	/// asynchronous callbacks also increment it to leave their wait steps.
	/// </summary>
	private int m_iState;
	/// <summary>
	/// Experience and coin granted for clearing the stage, taken from the stage reply; shown on the
	/// result screen and zeroed when the player gives up.
	/// </summary>
	public int m_iClearExp;
	public int m_iClearMoney;
	/// <summary>
	/// Normal or flying battle. Start switches it to eFly for sky stages, which changes the step
	/// list built by InitStep and the creation mode used by the eInit step.
	/// </summary>
	public EFightingType m_eFightingType;
	/// <summary>
	/// Pose passed to character asset lookup and character creation; Start sets it to eFly together
	/// with m_eFightingType.
	/// </summary>
	private EPoseType m_ePoseType = EPoseType.eNormal;
	
	/// <summary>
	/// Ordered script of battle steps. Start seeds it, InitStep appends the stage-specific part,
	/// and running steps append or insert further steps; entries before m_iState are not run again.
	/// </summary>
	private List<EFightingState> m_eSteps = new List<EFightingState>();

	/// <summary>
	/// Player slot mapped to robot ID, pilot ID and card key, as sent by the server. It is rebuilt
	/// from every playerEnterStage reply.
	/// </summary>
	private Dictionary<int, CharacterSet> m_mapCharacterID = new Dictionary<int, CharacterSet>();
	/// <summary>
	/// Enemy data per wave. The outer key is the wave index (list position in the server reply) and
	/// the inner key is the enemy slot 0–5. ReliveTeam rewrites the current wave's entries.
	/// </summary>
	private Dictionary<int, Dictionary<int, EnemySet>> m_mapEnemyID = new Dictionary<int, Dictionary<int, EnemySet>>();//first key is wave
	/// <summary>
	/// Card keys of player characters the server reports as dead. InitCharacter kills and skips
	/// these, ReliveCharacter removes one key and ReliveTeam clears them all.
	/// </summary>
	private List<string> m_DeadList = new List<string>();

	/// <summary>
	/// Player characters by slot; InitCharacter replaces the whole map each time it runs.
	/// </summary>
	private Dictionary<int, CCharacter> m_mapCharacter = new Dictionary<int, CCharacter>();
	/// <summary>
	/// Enemies of the current wave by slot; ClearEnemy destroys and empties it before each wave is
	/// built.
	/// </summary>
	private Dictionary<int, CCharacter> m_mapEnemy = new Dictionary<int, CCharacter>();
	
	/// <summary>
	/// Base positions per slot, always six entries with Vector3.zero for empty slots so they can be
	/// indexed by slot. Wave offsets are added to them when teleporting or moving.
	/// </summary>
	private List<Vector3> m_OrgChracterPosList = new List<Vector3>();
	private List<Vector3> m_OrgEnemyPosList = new List<Vector3>();
	/// <summary>
	/// Anchor position and facing passed to SetTransform for every player character;
	/// m_CharacterDiff spaces the slots around it.
	/// </summary>
	public Vector3 m_CharacterPos = new Vector3(1.5f, 0, 0);
	public Vector3 m_CharacterDir = new Vector3(0, 270, 0);
	/// <summary>
	/// Spacing per grid step: a slot at column c and row r is offset by (c * x, r * y). Slot 4 is
	/// column 1, row 1.
	/// </summary>
	public Vector2 m_CharacterDiff = Vector2.zero;
	public Vector3 m_EnemyPos = new Vector3(-1.5f, 0, 0);
	public Vector3 m_EnemyDir = new Vector3(0, 90, 0);
	public Vector2 m_EnemyDiff = Vector2.zero;

	/// <summary>
	/// Drop objects still flying to the HUD. UpdateDropObject nulls finished entries, and
	/// eWaitDropObject clears the list once all are done.
	/// </summary>
	List<DropController> m_DropObjectList = new List<DropController>();
	/// <summary>
	/// Highest wave whose assets have finished loading, -1 until the first load completes.
	/// eWaitBattleMsg does not start a wave's fight until this reaches m_iWave.
	/// </summary>
	private int m_iAssetFinishedWave = -1;

	/// <summary>
	/// Set by the revive-or-give-up result to release the eWaitSelect step.
	/// </summary>
	private bool m_bSelectFinished;
	/// <summary>
	/// Set by ContinueGame to release eWaitFormation; eFormation clears it when it opens the
	/// formation dialog.
	/// </summary>
	private bool m_bFormation;

	/// <summary>
	/// Set once a playerEnterStage reply has been fully parsed, and cleared when the request is
	/// sent.
	/// </summary>
	private bool m_bBattleMessage;
	/// <summary>
	/// Set when the last result dialog closes; eWaitScore then appends eExit.
	/// </summary>
	private bool m_bScoreEnd = false;

	/// <summary>
	/// Battle actions from the server waiting to be played, in server order.
	/// </summary>
	private Queue<BattleMessage> m_BattleMsgQueue = new Queue<BattleMessage>();
	/// <summary>
	/// Action being played. The attack, counter and combo callbacks set it back to null when its
	/// chain ends, which lets CheckFighting take the next one.
	/// </summary>
	private BattleMessage m_curBattleMessage = null;

	/// <summary>
	/// Shared timer for the timed steps (fight start, boss warning, result effect); each of these
	/// steps resets it before use.
	/// </summary>
	private float m_fTimer;
	/// <summary>
	/// Win or lose effect, kept so eResultSFX can destroy it when its wait ends.
	/// </summary>
	private GameObject m_ResultSFX;

	// Camera
	public Camera m_pCamera;
	/// <summary>
	/// Lowest occupied player slot, chosen by InitCharacter. The camera is placed relative to this
	/// character or to its base position.
	/// </summary>
	private int m_iCameraLockOnCharaterIndex;
	/// <summary>
	/// Camera start position minus the anchor character's base position, so adding a position back
	/// onto it reproduces the starting framing around that position.
	/// </summary>
	private Vector3 m_OrgCameraPos = Vector3.zero;
	private Vector3 m_StartCameraPos = Vector3.zero;
	/// <summary>
	/// Camera mode. 9998 while a cut-in plays, 9999 to follow the anchor character, otherwise a
	/// wave index whose offset fixes the camera. It starts in follow mode.
	/// </summary>
	private int m_iCameraLockWave = 9999;

	// Camera Cut In
	public Camera m_pCutInCamera;
	public GameObject m_pCutInCharacterBase;
	public GameObject m_pCutInCharacterOffset;
	public GameObject m_pCutInOff;
	public GameObject m_pCutInPlane;
	public Light m_pCutInLight;

	/// <summary>
	/// Cut-in camera offset and extra rotation, overwritten from the cut-in table at the start of
	/// each cut-in attack.
	/// </summary>
	public Vector3 m_CutInCameraOffset = Vector3.zero;
	public Vector3 m_CutInCameraAddRotate = Vector3.zero;
	public float m_CutInTime = 0.5f;
	private float m_CutInTimer;

	// UI
	public FightingUIController m_pUI;
	/// <summary>
	/// When set, every main attack requests the cut-in path; _Attack still requires the player's
	/// cut-in option.
	/// </summary>
	public bool m_bIsAlwaysCutIn = false;
	public UIRoot m_pUIRoot;

	//Score
	int m_iPlayerLevelBeforeFight;
	/// <summary>
	/// Player level (above), silver and experience captured in Start before the fight and handed to
	/// the result screen as its starting values.
	/// </summary>
	int m_iPlayerSilverBeforeFight;
	int m_iPlayerExpBeforeFight;

	/// <summary>
	/// Main player, fetched from the game app on first use if Start has not cached it yet.
	/// </summary>
	protected CMainPlayer player {
		get {
			if (m_PC == null) {
				m_PC = CDaemon<GameApp>.Instance.GetMainPlayer ();
			}
			return m_PC;
		}
	}
    
    /// <summary>
    /// Loads everything the current wave needs, then starts the background chain for later waves.
    /// Progress goes to the loading bar, and a connection UI appears on error and is removed on the
    /// next progress report or on finish.
    /// </summary>
    private void LoadAssetBundle()
    {
        // The list starts with the shared fighting set and then gets each player character's robot
        // and pilot assets in the current pose.
        List<string> list = CDaemon<CommonData>.Instance.GetAssetList("Fighting");

        foreach (CharacterSet info in m_mapCharacterID.Values)
        {
			CDaemon<CommonData>.Instance.GetCharacterAssetList(info.m_iRobotID, ref list, m_ePoseType);
        	CDaemon<CommonData>.Instance.GetCharacterAssetList(info.m_iPilotID, ref list, m_ePoseType);
        }

        // Only the current wave is loaded here. End assets are included only when the resumed wave
        // is already the last one.
        _LoadFightingEndAsset(ref list, m_iWave);
        _GetWaveEnemyAssetList(ref list, m_iWave);

        // Guide UI assets are loaded only while a new-player guide object exists.
        if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<CommonData>.Instance.GetUIAssetList("NewGuide", ref list);
        }

        //Sound
        list.Add("SFX/lose");
        list.Add("Sound/Sound_Lose");
        list.Add("SFX/fight");

		// Background music is chosen by scene name, the same lookup eEndLoading uses to start
		// playback.
		list.Add("Sound/bgm/"+CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName));
            
        // Scene
        list.Add("Scene/fighting_" + Application.loadedLevelName);

        // Connection UI created on a load error when none is showing; it is destroyed on the next
        // progress report or when loading finishes.
        GameObject connector = null;
        Assets.InceptTasks(list,
            new Assets.Listener()
            {
                onProgress = (progress) =>
                {
                    if(m_pUI != null)
                    {
                        m_pUI.LoadingProgress = progress;
                    }
                    
                    if (connector)
                    {
                        Destroy(connector);
                    }
                },
                onFinish = () =>
                {
                    // Create scene
                    UnityEngine.Object sceneObj = Assets.Load("Scene/fighting_" + Application.loadedLevelName);
                    if (sceneObj != null)
                    {
                        Instantiate(sceneObj);
                    }
                    
                    if (connector)
                    {
                        Destroy(connector);
                    }

                    // Marks the current wave ready, then loads later waves one task at a time so
                    // they do not compete with the running battle. m_bAssetFinished releases the
                    // eDownload step.
                    m_iAssetFinishedWave = m_iWave;
                    Assets.Loader.LoadingLimit = 1;
                    _LoadWaveAsset(m_iWave + 1);
                    m_bAssetFinished = true;
                },
                onError = (error) =>
                {
                    if (connector == null)
                    {
                        connector = CDaemon<GameApp>.Instance.UIConnect();
                    }
                }
            }
        );
    }

    /// <summary>
    /// Loads end and enemy assets for one wave and, when done, recurses into the next. Starting
    /// from wave 1 it loads waves 1 and 2, and the call for wave 3 ends the chain and restores the
    /// default loading limit.
    /// </summary>
    private void _LoadWaveAsset(int iWave)
    {
        if(iWave >= m_iWaveCount)
        {
            Assets.UseDefaultLoadingLimit();
            return;
        }

        List<string> list = new List<string>();
        _LoadFightingEndAsset(ref list, iWave);
        _GetWaveEnemyAssetList(ref list, iWave);

        Assets.InceptTasks(list,
            new Assets.Listener()
            {
                onProgress = (progress) =>
                {
                },
                onFinish = () =>
                {
                    // Recorded before the next wave's request, so eWaitBattleMsg can start this
                    // wave while later ones still load.
                    m_iAssetFinishedWave = iWave;
                    _LoadWaveAsset(iWave + 1);
                },
                onError = (error) =>
                {
                }
            }
        );
    }

    /// <summary>
    /// Adds the victory, level-up and boss assets, but only for the last wave (index 2), which is
    /// the one that ends the stage.
    /// </summary>
    void _LoadFightingEndAsset(ref List<string> list, int iWave)
    {
        if (iWave == m_iWaveCount - 1)
        {
            List<string> listEnd = CDaemon<CommonData>.Instance.GetAssetList("FightingEnd");
            foreach(string str in listEnd)
            {
                list.Add(str);
            }
            
            // SFX
            list.Add("SFX/win");
            list.Add("SFX/lvup_text");
            list.Add("SFX/bossbattle");
            
            // Sounds
            list.Add("Sound/boss_warning");
            list.Add("Sound/Sound_Victory");
            list.Add("Sound/Sound_Exp");
            list.Add("Sound/Sound_LevelUp");
        }
    }

    /// <summary>
    /// Adds each enemy's model assets for the wave plus the model of its drop: type 1 money, type 2
    /// wood box, type 4 a box whose tier comes from the dropped card's table entry. Other drop
    /// types, unknown cards and absent waves add nothing.
    /// </summary>
    void _GetWaveEnemyAssetList(ref List<string> list, int iWave)
    {
        if (m_mapEnemyID.ContainsKey(iWave))
        {
            foreach (EnemySet set in m_mapEnemyID[iWave].Values)
            {
				CDaemon<CommonData>.Instance.GetCharacterAssetList(set.m_iInfoID, ref list, m_ePoseType);
                
                switch (set.m_iDropType)
                {
                    case 1:
                        list.Add("Model/money");
                        break;
                    case 2:
                        list.Add("Model/box_wood");
                        break;
                    case 4:
                        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(set.m_iDropValue))
                        {
                            switch (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[set.m_iDropValue].m_iBox)
                            {
                                case 1:
                                    list.Add("Model/box_bronze");
                                    break;
                                case 2:
                                    list.Add("Model/box_copper");
                                    break;
                                case 3:
                                    list.Add("Model/box_silver");
                                    break;
                                case 4:
                                    list.Add("Model/box_gold");
                                    break;
                            }
                        }
                        break;
                }
            }
        }
    }

	/// <summary>
	/// Drops references on scene teardown and asks MRelease to clear object references held by this
	/// component.
	/// </summary>
	void OnDestroy()
    {
        m_eSteps = null;

        if (m_mapCharacterID != null)
        {
            m_mapCharacterID.Clear();
            m_mapCharacterID = null;
        }
		if (m_mapEnemy != null)
        {
            m_mapEnemy.Clear();
            m_mapEnemy = null;
        }
		if (m_mapCharacter != null)
        {
            m_mapCharacter.Clear();
            m_mapCharacter = null;
        }
		if (m_mapEnemy != null)
        {
            m_mapEnemy.Clear();
            m_mapEnemy = null;
        }
		
		MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// Starts table and data loading in Awake so it is under way before Start and the server reply
	/// need the tables.
	/// </summary>
	void Awake () {
		CDaemon<CommonData>.Instance.LoadTableAsync ();
        CDaemon<CommonData>.Instance.LoadBsc();
	}

	/// <summary>
	/// Appends the stage part of the step script after Start's download and assistant steps. It is
	/// called from _CharacterDataResponse once m_bRestart, m_iWave and the fighting result are
	/// known.
	/// </summary>
	void InitStep()
	{
        if (m_bRestart)
        {
            // Resume path: adding m_iWave to a Wave0 or Mode0 member picks the step for the saved
            // wave, so the Wave0, Wave1 and Wave2 members must be consecutive. No eInit step runs
            // here; the player teleport step builds the characters.
            m_eSteps.Add((EFightingState)((int)EFightingState.eCameraLockMode0 + m_iWave));
            m_eSteps.Add(EFightingState.eInitEnemy);
            m_eSteps.Add((EFightingState)((int)EFightingState.ePlayerTeleportWave0 + m_iWave));
            m_eSteps.Add((EFightingState)((int)EFightingState.eEnemyTeleportWave0 + m_iWave));
            m_eSteps.Add(EFightingState.eEndLoading);

            // A resumed stage that was lost goes straight to the revive-or-give-up choice, with
            // every player card treated as dead until the team is revived. Otherwise the player
            // re-forms the team.
            if (player.m_eFightingResult == EFightingResult.eLose)
            {
				m_eSteps.Add(EFightingState.eSelect);

                foreach (CharacterSet info in m_mapCharacterID.Values)
                {
                    m_DeadList.Add(info.m_sKey);
                }
            }
            else
            {
				m_eSteps.Add(EFightingState.eFormation);
				m_eSteps.Add(EFightingState.eWaitFormation);
            }

			// Rebuilds the HUD reward counters from enemies already killed in waves 0 through the
			// saved wave. The drop codes are the ones used by AddReward and UpdateDropObject: 1
			// adds the drop value to money, 2 counts an item and 4 counts a card.
			for (int i = 0; i <= m_iWave; i++)
            {
                foreach (EnemySet info in m_mapEnemyID[i].Values)
                {
                    if (info.m_bDead)
                    {
                        switch (info.m_iDropType)
                        {
                            case 1:
                                m_pUI.m_iRewardMoneyCount += info.m_iDropValue;
                                m_pUI.SetMoneyLabel(m_pUI.m_iRewardMoneyCount);
                                break;
                            case 2:
                                m_pUI.m_iRewardItemCount++;
                                m_pUI.SetItemAmountLabel(m_pUI.m_iRewardItemCount);
                                break;
                            case 4:
                                m_pUI.m_iRewardCardCount++;
                                m_pUI.SetRobotAmountLabel(m_pUI.m_iRewardCardCount);
                                break;
                        }
                    }
                }
            }
        }
        else
        {
            // Fresh start: build both sides, place them, end loading, play the stage's intro
            // event, show the fight effect, then walk both sides into position.
            m_eSteps.Add(EFightingState.eInit);
            m_eSteps.Add(EFightingState.eInitEnemy);
            
            switch (m_eFightingType)
            {
                case EFightingType.eNormal:
                    m_eSteps.Add(EFightingState.eCameraLockMode0);
			
                    m_eSteps.Add(EFightingState.ePlayerTeleportWaveInit);
                    m_eSteps.Add(EFightingState.eEnemyTeleportWave0);
                    m_eSteps.Add(EFightingState.eEndLoading);

                    m_eSteps.Add(EFightingState.eBattleEvent);
                    m_eSteps.Add(EFightingState.eWaitBattleEvent);

                    m_eSteps.Add(EFightingState.eBattleStart);
                    m_eSteps.Add(EFightingState.eWaitBattleStart);

                    m_eSteps.Add(EFightingState.ePlayerMove);
                    m_eSteps.Add(EFightingState.eEnemyMove);
                    m_eSteps.Add(EFightingState.eWaitPlayerMove);
                    m_eSteps.Add(EFightingState.eWaitEnemyMove);

                    // Normal battles end with the change animation, which calls SwitchModel(1) on
                    // each player character; flying battles skip it.
                    m_eSteps.Add(EFightingState.ePlayerChange);
                    m_eSteps.Add(EFightingState.eWaitPlayerChange);
					
                    break;
                case EFightingType.eFly:
                    m_eSteps.Add(EFightingState.eCameraLockMode0);

                    m_eSteps.Add(EFightingState.ePlayerTeleportWaveInit);
                    m_eSteps.Add(EFightingState.eEnemyTeleportWave0);
                    m_eSteps.Add(EFightingState.eEndLoading);

                    m_eSteps.Add(EFightingState.eBattleEvent);
                    m_eSteps.Add(EFightingState.eWaitBattleEvent);

                    m_eSteps.Add(EFightingState.eBattleStart);
                    m_eSteps.Add(EFightingState.eWaitBattleStart);

                    m_eSteps.Add(EFightingState.ePlayerMove);
                    m_eSteps.Add(EFightingState.eEnemyMove);
                    m_eSteps.Add(EFightingState.eWaitPlayerMove);
                    m_eSteps.Add(EFightingState.eWaitEnemyMove);

                    break;
                default:
                    // Unknown fighting types replace the entire list, including Start's steps,
                    // with a single eExit; the formation steps below are still appended after it.
                    m_eSteps = new List<EFightingState>() { EFightingState.eExit };
                    break;
            }

			// Both fresh paths end by opening the formation dialog; ContinueGame then appends the
			// fight steps after eWaitFormation.
			m_eSteps.Add(EFightingState.eFormation);
			m_eSteps.Add(EFightingState.eWaitFormation);
		}
    }

    /// <summary>
    /// Requests the stage's characters and enemies. force is 0 when the player asked to restart and
    /// 1 otherwise; the restart flag is cleared so it applies to one request only.
    /// </summary>
    void InitStage()
    {
        int iForce = 1;
        if (player.m_bRestart)
        {
            iForce = 0;//repeat
            player.m_bRestart = false;
        }
        Dictionary<string, string> args = new Dictionary<string, string>
        {
            { "stage", m_iStageID.ToString() },
            { "force", iForce.ToString() },//repeat
        };
		CWebService.RequestWithConnectUI("fighting/getCharacter", Json.Serialize(args),false, new Action<CWebServiceResult>(_CharacterDataResponse));
	}

	/// <summary>
	/// Named as the close callback of the error message boxes; closing one leaves the battle for
	/// the main menu.
	/// </summary>
	void CallWhenMsgBoxClose()
	{
		CDaemon<CommonData>.Instance.LoadScene("MainMenu");
	}

	/// <summary>
	/// Handles the stage reply. It fills the character, enemy and dead lists, reads the resume
	/// state and rewards, then builds the steps and starts loading.
	/// </summary>
	void _CharacterDataResponse(CWebServiceResult result)
	{
		var data = result.jsonValue.GetMap ();

		// An empty reply shows the raw response as an error. Closing the box returns to the main
		// menu, and nothing else is set up.
		if (data.Count == 0) {
			CUIMessageBox uiMessageBox = CDaemon<GameApp>.Instance.UIMessage(m_pUI.m_DialogPanel, "Error:" + result.jsonValue.ToString(), gameObject, "CallWhenMsgBoxClose");
			if (uiMessageBox != null)
			{
				uiMessageBox.transform.localPosition = new Vector3(0, 0, -500.0f);
			}
			return;
		}

		m_mapCharacterID.Clear();
        if (data.ContainsKey("char"))
        {
            var charData = data["char"] as Dictionary<string, object>;

            // Each character entry is a list [robot ID, pilot ID, card key] stored under its slot
            // number as a string key.
            foreach (var kv in charData)
            {
                var info = kv.Value as List<object>;
                CharacterSet set = new CharacterSet();
				set.m_iRobotID = Convert.ToInt32(info[0]);
                set.m_iPilotID = Convert.ToInt32(info[1]);
                set.m_sKey = Convert.ToString(info[2]);
                m_mapCharacterID.Add(Convert.ToInt32(kv.Key), set);
            }
        }
		// "enemy" is a list with one map per wave, and its list position becomes the wave index.
		// Missing enemy fields fall back to the defaults below, and entries that are not maps are
		// skipped.
		if (data.ContainsKey ("enemy")) {
			var enemyData = data["enemy"] as List<object>;
			int map_index = 0;
			foreach(var waveObj in enemyData) {
				var map = new Dictionary<int, EnemySet>();
				var waveMap = waveObj as Dictionary<string, object>;
				foreach(var kv in waveMap) {
					var enemy = kv.Value as Dictionary<string, object>;
					if (enemy != null)
					{
						EnemySet Enemy = new EnemySet();
						Enemy.m_bDead = enemy.ContainsKey("dead") ? Convert.ToInt32(enemy["dead"]) > 0 : false;
						Enemy.m_iInfoID = enemy.ContainsKey("ID") ? Convert.ToInt32(enemy["ID"]) : 0;
						Enemy.m_iDropType = enemy.ContainsKey("dropType") ? Convert.ToInt32(enemy["dropType"]) : 0;
						Enemy.m_iDropValue = enemy.ContainsKey("dropValue") ? Convert.ToInt32(enemy["dropValue"]) : 0;
						Enemy.m_iDropLevel = enemy.ContainsKey("dropLevel") ? Convert.ToInt32(enemy["dropLevel"]) : 0;
						Enemy.m_iHP = enemy.ContainsKey("hp") ? Convert.ToInt32(enemy["hp"]) : 0;
						Enemy.m_iMaxHP = enemy.ContainsKey("max_hp") ? Convert.ToInt32(enemy["max_hp"]) : 0;
						Enemy.m_bBoss = enemy.ContainsKey("boss") ? Convert.ToInt32(enemy["boss"]) > 0 : false;
						// bossScale is sent in ten-thousandths, so 15000 becomes 1.5. Without it
						// the scale is 1.
						Enemy.m_fBossScale = enemy.ContainsKey("bossScale") ? Convert.ToInt32(enemy["bossScale"]) / 10000f : 1f;
						
						map.Add(Convert.ToInt32(kv.Key), Enemy);
					}
				}
				m_mapEnemyID.Add (map_index, map);
				map_index ++;
			}
		}

        m_DeadList.Clear();
        if (data.ContainsKey("dead"))
        {
            var deadData = data["dead"] as List<object>;

            foreach (var dead in deadData)
            {
                m_DeadList.Add(Convert.ToString(dead));
            }
        }
        // allDead is read without a key check, so the reply must carry it; when true the stage
        // counts as lost, and a resumed lost stage goes to the revive choice in InitStep.
        if (Convert.ToBoolean(data["allDead"]))
        {
            player.m_eFightingResult = EFightingResult.eLose;
        }

        m_bRestart = result.jsonValue.Get<bool>("restart");
        m_iWave = result.jsonValue.Get<int>("wave");
        m_iClearExp = result.jsonValue.Get<int>("exp");
		m_iClearMoney = result.jsonValue.Get<int>("coin");
		m_iMessageCount = result.jsonValue.Get<int>("count");

        // A resumed stage that was not lost counts as won so far. Resuming at wave 0 is handled as
        // a fresh start instead.
        if (m_bRestart && player.m_eFightingResult != EFightingResult.eLose)
        {
            player.m_eFightingResult = EFightingResult.eWin;
            
            if (m_iWave == 0)
            {
                m_bRestart = false;
            }
        }
        
		// Both calls read the wave, restart flag and character map set above. Loading finishes
		// later and then releases eDownload.
		InitStep();
        LoadAssetBundle();
	}

	/// <summary>
	/// Requests the battle actions for the current fight. The reply refreshes the characters and
	/// dead keys, queues the actions, sets the fighting result and the next count; m_bBattleMessage
	/// is set last, so eWaitBattleMsg only advances on a fully parsed reply.
	/// </summary>
	void GetBattleMessage()
	{
		m_bBattleMessage = false;
		
		Dictionary<string, string> args = new Dictionary<string, string>
        {
            { "count", m_iMessageCount.ToString() },
        };

        CWebService.RequestWithConnectUI("fighting/playerEnterStage", Json.Serialize(args), true, delegate(CWebServiceResult result)
        {
            Dictionary<string, object> s2cData = result.jsonValue.GetMap();

            if(s2cData.Count == 0)
            {
                CUIMessageBox uiMessageBox = CDaemon<GameApp>.Instance.UIMessage(m_pUI.m_DialogPanel, "Error", gameObject, "CallWhenMsgBoxClose");
                if (uiMessageBox != null)
                {
                    uiMessageBox.transform.localPosition = new Vector3(0, 0, -500.0f);
                }
                return;
            }

			// char
			m_mapCharacterID.Clear();
			if (s2cData.ContainsKey("char"))
			{
				var charData = s2cData["char"] as Dictionary<string, object>;
				
				foreach (var kv in charData)
				{
					var info = kv.Value as List<object>;
					CharacterSet set = new CharacterSet();
					set.m_iRobotID = Convert.ToInt32(info[0]);
					set.m_iPilotID = Convert.ToInt32(info[1]);
					set.m_sKey = Convert.ToString(info[2]);
					m_mapCharacterID.Add(Convert.ToInt32(kv.Key), set);
				}
			}
			
			// Dead
			m_DeadList.Clear();
			if (s2cData.ContainsKey("dead"))
			{
				var deadData = s2cData["dead"] as List<object>;
				
				foreach (var kv in deadData)
				{
					m_DeadList.Add(Convert.ToString(kv));
				}
			}

            // message
			if (s2cData.ContainsKey("message"))
            {
                var message = s2cData["message"] as List<object>;

				if(message != null) {
					foreach (var map in message)
					{
						_AddBattleMessage(map);
					}
				}
            }

            // The result is reset first. A reply without "result" leaves the fight undecided
            // (eNone); true means a win and false a loss.
            player.m_eFightingResult = EFightingResult.eNone;
            if(s2cData.ContainsKey("result"))
            {
                if(Convert.ToBoolean(s2cData["result"]))
                {
                    player.m_eFightingResult = EFightingResult.eWin;
                }
                else
                {
                    player.m_eFightingResult = EFightingResult.eLose;
                }
            }
			
			if(s2cData.ContainsKey("count"))
			{
				m_iMessageCount = Convert.ToInt32(s2cData["count"]);
			}
			
            m_bBattleMessage = true;
		});
    }

	/// <summary>
	/// Opens the character detail dialog for a reward robot tile; the dialog destroys itself when
	/// closed.
	/// </summary>
	void _OnRewardRobotInfoTileClick(CardInfoTileController sender)
	{
		UICharacterAttr uiCharacterAttr = m_pUI.OpenUICharacterAttr();
		if(uiCharacterAttr != null)
		{
			uiCharacterAttr.onClose = delegate() {
				Destroy(uiCharacterAttr.gameObject);
				uiCharacterAttr = null;
			};
			uiCharacterAttr.ShowRobot(sender.m_iInfoID, sender.Level, sender.m_iActiveSkillLevel);
		}
	}

	void _OnReWardHumanInfoTileClick(CardInfoTileController sender)
	{
		UICharacterAttr uiCharacterAttr = m_pUI.OpenUICharacterAttr();
		if(uiCharacterAttr != null)
		{
			uiCharacterAttr.onClose = delegate() {
				Destroy(uiCharacterAttr.gameObject);
				uiCharacterAttr = null;
			};
			uiCharacterAttr.ShowHuman(sender.m_iInfoID);
		}
	}
	
	/// <summary>
	/// Opens the item detail dialog for a reward item tile and shows the clicked item.
	/// </summary>
	void _OnReWardItemClick(CardInfoTileController sender)
	{
		UISubItemDialogController uiSubItemMessage = m_pUI.OpenUISubItemDialog();
		if(uiSubItemMessage != null)
		{
			uiSubItemMessage.Init();
			if(uiSubItemMessage.m_uiDetailItem != null)
			{
				uiSubItemMessage.m_uiDetailItem.ItemID = sender.m_iInfoID;
			}
		}
	}

	/// <summary>
	/// Fills and runs the battle result screen. The player portrait comes from the first card pair,
	/// and level, silver and experience are the pre-fight values. On a win it adds partner rewards,
	/// card and item drops and total coin; otherwise only portraits and stage name are set. Closing
	/// it calls _OnUIBattleResultEnd.
	/// </summary>
	void _OpenUIBattleResult()
	{
        if (m_PC == null)
        {
            return;
        }
        
		UIBattleResultController uiBattleResult = m_HUDController.OpenUIBattleResult();
		uiBattleResult.onUIEnd = new UIBattleResultController.DelegateEndEvent(this._OnUIBattleResultEnd);
        
        // Player Robot
        string robotCard = m_PC.m_CardPairGroup[0].robotCard;
        CCard robot = m_PC.GetCardInfo(robotCard);
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(robot.infoID))
        {
            CCharacterDataEntry characterDataEntry = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[robot.infoID];
			uiBattleResult.SetPlayerInfomationRobot(robot.infoID, characterDataEntry.HeadIcon, characterDataEntry.m_iMainElement, characterDataEntry.m_iQuality, robot.level, characterDataEntry.m_sJobTypeString);
        }
        
        // Player Human
        string pilotCard = m_PC.m_CardPairGroup[0].pilotCard;
        CCard pilot = m_PC.GetCardInfo(pilotCard);
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(pilot.infoID))
        {
            CCharacterDataEntry characterDataEntry = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[pilot.infoID];
			uiBattleResult.SetPlayerInfomationHuman(characterDataEntry.HeadIcon, characterDataEntry.m_iQuality, characterDataEntry.m_sJobTypeString);
        }

		//Player Level
		uiBattleResult.m_iPlayerLevel = m_iPlayerLevelBeforeFight;
		uiBattleResult.m_iPlayerMoney = m_iPlayerSilverBeforeFight;
		uiBattleResult.m_iPlayerExp = m_iPlayerExpBeforeFight;

		//Battle Name
        if (CDaemon<CommonData>.Instance.StageMapName.Entries.ContainsKey(m_iStageID))
        {
            uiBattleResult.m_StageName = CDaemon<CommonData>.Instance.StageMapName.Entries[m_iStageID].StageName;
        }
        
		if (player.m_eFightingResult == EFightingResult.eWin)
		{
            int iMoney = 0;
			
            // Partner Reward
			if(m_PC != null && !m_PC.IsWorldOrStageClear(m_iStageID))
			{
				var rewardList = CDaemon<CommonData>.Instance.m_pPartnerRewardTable.PartnerReward(m_iStageID);
	            if (rewardList.Count > 0)
	            {
	                foreach (var reward in rewardList)
	                {
	                    for (int i = 0; i < reward.m_iAmount; i++)
	                    {
	                        CCharacterDataEntry entry = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[reward.m_iCardID];
	                        // Job types below 10 get the robot detail handler and the others the
	                        // human one; card drops below use the same split.
	                        if(entry.m_iJobType < 10)
	                        {
	                            uiBattleResult.AddReward(reward.m_iCardID, entry.HeadIcon, 1, entry.m_iMainElement, string.Empty, entry.m_iQuality, 1, _OnRewardRobotInfoTileClick);
	                        }
	                        else
	                        {
	                            uiBattleResult.AddReward(reward.m_iCardID, entry.HeadIcon, 1, entry.m_iMainElement, string.Empty, entry.m_iQuality, 1, _OnReWardHumanInfoTileClick);
	                        }
	                    }
	                }
	            }
			}
			
			// Drops are read from the enemy data of every wave, not only the current one.
			foreach (var enemySet in m_mapEnemyID.Values)
            {
                foreach (var set in enemySet.Values)
                {
					switch((EDropType)set.m_iDropType)
					{
						case EDropType.eMoney:
							iMoney += set.m_iDropValue;
							break;
						case EDropType.eCard:
							if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(set.m_iDropValue))
							{
								CCharacterDataEntry entry = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[set.m_iDropValue];
								if(entry.m_iJobType < 10)
								{	
									uiBattleResult.AddReward(set.m_iDropValue, entry.HeadIcon, 1, entry.m_iMainElement, entry.m_sJobTypeString, entry.m_iQuality, set.m_iDropLevel, _OnRewardRobotInfoTileClick);
								}
								else
								{
									uiBattleResult.AddReward(set.m_iDropValue, entry.HeadIcon, 1, entry.m_iMainElement, entry.m_sJobTypeString, entry.m_iQuality, set.m_iDropLevel, _OnReWardHumanInfoTileClick);
								}
							}
							break;
						case EDropType.eItem:
							if(CDaemon<CommonData>.Instance.ItemTable.Entries.ContainsKey(set.m_iDropValue))
							{
								// Item tiles take the item table's quality plus one, with element
								// 0 and level 0.
								uiBattleResult.AddReward(
									set.m_iDropValue, 
									CDaemon<CommonData>.Instance.ItemTable.Entries[set.m_iDropValue].Icon, 
									0, 
									0, 
									string.Empty, 
									(int)CDaemon<CommonData>.Instance.ItemTable.Entries[set.m_iDropValue].Quality + 1,
									0, 
									_OnReWardItemClick);
							}
							break;
					}
                }
            }

            // Total coin is the money drops plus the clear coin: drops of 50 and 30 with a clear
            // coin of 100 show 180.
            iMoney += m_iClearMoney;
			
			uiBattleResult.m_iGetExp = m_iClearExp;
			uiBattleResult.m_iGetMoney = iMoney;
		}

		uiBattleResult.Run();
	}

	/// <summary>
	/// Shows the assistant's result when the assistant is a friend. With no assistant, or an
	/// account ID of 0, it ends the score phase at once.
	/// </summary>
	void _OpenUISubFriendResult()
	{
        if(m_PC.m_Assistant == null)
		{
			_OnUISubFriendResultEnd();
			return;
		}
		
		if(m_PC.m_Assistant.m_iAccountID == 0)
		{
			_OnUISubFriendResultEnd();
			return;
		}

		UISubFriendResultController uiSubFriendResult = m_HUDController.OpenUISubFriendResult();
        uiSubFriendResult.onUIEnd = new UISubFriendResultController.DelegateEndEvent(_OnUISubFriendResultEnd);
        uiSubFriendResult.onRobotInfoTileClick = new UISubFriendResultController.DelegateTileInfoEvent(_OnUISubFriendResultRobotInfoTileClick);
        uiSubFriendResult.onHumanInfoTileClick = new UISubFriendResultController.DelegateTileInfoEvent(_OnUISubFriendResultHumanInfoTileClick);
		uiSubFriendResult.m_FriendNameLabel.text = m_PC.m_Assistant.m_sName;
		uiSubFriendResult.m_FriendLevelLabel.text = m_PC.m_Assistant.m_iLevel.ToString();

        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(m_PC.m_Assistant.m_RobotCard.infoID))
        {
            CCharacterDataEntry characterDataEntry = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_PC.m_Assistant.m_RobotCard.infoID];
            uiSubFriendResult.m_RobotInfo.m_iInfoID = m_PC.m_Assistant.m_RobotCard.infoID;
			uiSubFriendResult.m_RobotInfo.m_iActiveSkillLevel = m_PC.m_Assistant.m_RobotCard.skillLevel;
            uiSubFriendResult.m_RobotInfo.IconID = characterDataEntry.HeadIcon;
            uiSubFriendResult.m_RobotInfo.MainElements = characterDataEntry.m_iMainElement;
            uiSubFriendResult.m_RobotInfo.JobType = characterDataEntry.m_sJobTypeString;
            uiSubFriendResult.m_RobotInfo.Quality = characterDataEntry.m_iQuality;
            uiSubFriendResult.m_RobotInfo.Level = m_PC.m_Assistant.m_RobotCard.level;
            uiSubFriendResult.m_RobotInfo.ShowExtendInfo = true;
            uiSubFriendResult.m_RobotInfo.IsShowJob = true;
        }
		
		if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(m_PC.m_Assistant.m_PilotCard.infoID))
        {
            CCharacterDataEntry characterDataEntry = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_PC.m_Assistant.m_PilotCard.infoID];
            uiSubFriendResult.m_HumanInfo.m_iInfoID = m_PC.m_Assistant.m_PilotCard.infoID;
            uiSubFriendResult.m_HumanInfo.IconID = characterDataEntry.HeadIcon;
            uiSubFriendResult.m_HumanInfo.Quality = characterDataEntry.m_iQuality;
            uiSubFriendResult.m_HumanInfo.ShowExtendInfo = false;
            uiSubFriendResult.m_HumanInfo.IsShowJob = true;
        }
		
        // Friend value earned from this assistant, shown beside the player's current friend point
        // total.
        int gotFriendValue = m_PC.m_Assistant.m_iFriendValue;
        uiSubFriendResult.m_GotFriendValueLabel.text = gotFriendValue.ToString();
        uiSubFriendResult.m_CurrentFriendValueLabel.text = m_PC.FriendPoint.ToString();
	}

    /// <summary>
    /// Same layout as the friend result, but offers to add the assistant as a friend. Both early
    /// exits end the score phase.
    /// </summary>
    void _OpenUISubAddFriend()
    {
        if(m_PC.m_Assistant == null)
        {
            _OnUISubFriendResultEnd();
            return;
        }
        
        if(m_PC.m_Assistant.m_iAccountID == 0)
        {
            _OnUISubAddFriendEnd();
            return;
        }
        
        UISubAddFriendController uiSubAddFriend = m_HUDController.OpenUISubAddFriend();
        uiSubAddFriend.onUIBeforeEnd = new UISubAddFriendController.DelegateBeforeEndEvent(_OnUISubAddFriendBeforeEnd);
        uiSubAddFriend.onUIEnd = new UISubAddFriendController.DelegateEndEvent(_OnUISubAddFriendEnd);
        uiSubAddFriend.onRobotInfoTileClick = new UISubAddFriendController.DelegateTileInfoEvent(_OnUISubAddFriendRobotInfoTileClick);
        uiSubAddFriend.onHumanInfoTileClick = new UISubAddFriendController.DelegateTileInfoEvent(_OnUISubAddFriendHumanInfoTileClick);
        uiSubAddFriend.m_FriendNameLabel.text = m_PC.m_Assistant.m_sName;
        uiSubAddFriend.m_FriendLevelLabel.text = m_PC.m_Assistant.m_iLevel.ToString();
        
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(m_PC.m_Assistant.m_RobotCard.infoID))
        {
            CCharacterDataEntry characterDataEntry = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_PC.m_Assistant.m_RobotCard.infoID];
            uiSubAddFriend.m_RobotInfo.m_iInfoID = m_PC.m_Assistant.m_RobotCard.infoID;
            uiSubAddFriend.m_RobotInfo.m_iActiveSkillLevel = m_PC.m_Assistant.m_RobotCard.skillLevel;
            uiSubAddFriend.m_RobotInfo.IconID = characterDataEntry.HeadIcon;
            uiSubAddFriend.m_RobotInfo.MainElements = characterDataEntry.m_iMainElement;
            uiSubAddFriend.m_RobotInfo.JobType = characterDataEntry.m_sJobTypeString;
            uiSubAddFriend.m_RobotInfo.Quality = characterDataEntry.m_iQuality;
            uiSubAddFriend.m_RobotInfo.Level = m_PC.m_Assistant.m_RobotCard.level;
            uiSubAddFriend.m_RobotInfo.ShowExtendInfo = true;
            uiSubAddFriend.m_RobotInfo.IsShowJob = true;
        }

        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(m_PC.m_Assistant.m_PilotCard.infoID))
        {
            CCharacterDataEntry characterDataEntry = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_PC.m_Assistant.m_PilotCard.infoID];
            uiSubAddFriend.m_HumanInfo.m_iInfoID = m_PC.m_Assistant.m_PilotCard.infoID;
            uiSubAddFriend.m_HumanInfo.IconID = characterDataEntry.HeadIcon;
            uiSubAddFriend.m_HumanInfo.Quality = characterDataEntry.m_iQuality;
            uiSubAddFriend.m_HumanInfo.ShowExtendInfo = false;
            uiSubAddFriend.m_HumanInfo.IsShowJob = true;
        }
        
        int gotFriendValue = m_PC.m_Assistant.m_iFriendValue;
        uiSubAddFriend.m_GotFriendValueLabel.text = gotFriendValue.ToString();
        uiSubAddFriend.m_CurrentFriendValueLabel.text = m_PC.FriendPoint.ToString();
    }
	
	/// <summary>
	/// Sets the HUD labels, records the starting camera and player stats, sends the stage request
	/// and seeds the first steps; the server reply later appends the rest.
	/// </summary>
	void Start () {

		if(m_pUI != null)
		{
			// MaxRound is parsed with Int32.Parse, so the setting must hold a valid integer.
			int iMaxRound = Int32.Parse(CDaemon<CommonData>.Instance.GetSetting("MaxRound"));
			m_pUI.SetMaxRoundLabel(iMaxRound);

			m_pUI.SetMaxWaveLabel(m_iWaveCount);
			m_pUI.SetCurWaveLabel(1);
		}
        
		if(m_pCamera != null)
		{
			m_StartCameraPos = m_pCamera.transform.position;
		}
		
		m_PC = CDaemon<GameApp>.Instance.GetMainPlayer ();
		if(m_PC != null)
		{
			// InitStage needs the stage ID, so it is set first. The stage reply is handled by
			// _CharacterDataResponse.
			m_iStageID = m_PC.currentStageID;
			InitStage();

			// Record Player Level
			m_iPlayerLevelBeforeFight = m_PC.LV;
			m_iPlayerSilverBeforeFight = m_PC.Silver;
			m_iPlayerExpBeforeFight = (int)m_PC.Exp;
		}

		// Sky stages become flying battles. InitStep, character creation and the asset lists read
		// these two fields.
		if (CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(m_iStageID) && CDaemon<CommonData>.Instance.Stage.Entries[m_iStageID].Landform == ELandform.SKY)
        {
            m_eFightingType = EFightingType.eFly;
            m_ePoseType = EPoseType.eFly;
        }

        // eDownload waits for assets. eGetAssistant requests assistant data and moves onto
        // eWaitAssistant, which the request's callback leaves.
        m_eSteps.Add(EFightingState.eDownload);
		m_eSteps.Add(EFightingState.eGetAssistant);
		m_eSteps.Add(EFightingState.eWaitAssistant);
	}

    /// <summary>
    /// Public reward counter update. Only type 1 (money) changes the HUD here; item and card counts
    /// rise in UpdateDropObject when their drops reach the HUD.
    /// </summary>
    public void AddReward(int iType, int iValue)
    {
        if (m_pUI == null)
        {
            return;
        }
        
        switch(iType)
        {
            case 1:
                m_pUI.m_iRewardMoneyCount += iValue;
                m_pUI.SetMoneyLabel(m_pUI.m_iRewardMoneyCount);
                break;
            case 2:
                break;
            case 4:
                break;
        }
    }

	/// <summary>
	/// Turns one server action into a BattleMessage and queues it. The defaults are character -1,
	/// round 1, skill 0 and no cut-in. An entry that is not a map still queues a BattleMessage with
	/// the class's own field values.
	/// </summary>
	void _AddBattleMessage(object obj)
	{
		BattleMessage msg = new BattleMessage();
		var map = obj as Dictionary<string, object>;
		if (map != null)
		{
			msg.m_iCharacter = map.ContainsKey("character") ? Convert.ToInt32(map["character"]) : -1;
			msg.m_iRound = map.ContainsKey("round") ? Convert.ToInt32(map["round"]) : 1;
			msg.m_iSkillID = map.ContainsKey("skill") ? Convert.ToInt32(map["skill"]) : 0;
			if (map.ContainsKey("damage"))
			{
				var damage = map["damage"] as Dictionary<string, object>;
				// "damage" maps target fighting IDs (0–11, as string keys) to hit data; entries
				// without a type are dropped.
				foreach (var kv in damage)
				{
					Damage dmg = new Damage();
					var d = kv.Value as Dictionary<string, object>;
					if (_AddDamageMessage(ref dmg, d))
					{
						msg.m_Damage.Add(Convert.ToInt32(kv.Key), dmg);
					}
				}
			}
			// Optional counterattack and combo attack, each with its own attacker, skill and
			// damage map. They play after the main attack, counter first.
			if (map.ContainsKey("counter"))
			{
				msg.m_Counter = new ExDamage();
				msg.m_Counter.m_iCharacterIndex = map.ContainsKey("counterID") ? Convert.ToInt32(map["counterID"]) : 0;
				msg.m_Counter.m_iSkillID = map.ContainsKey("counterskill") ? Convert.ToInt32(map["counterskill"]) : 0;
				var counter = map["counter"] as Dictionary<string, object>;
				foreach (var kv in counter)
				{
					Damage dmg = new Damage();
					var d = kv.Value as Dictionary<string, object>;
					if (_AddDamageMessage(ref dmg, d))
					{
						msg.m_Counter.m_Damage.Add(Convert.ToInt32(kv.Key), dmg);
					}
				}
			}
			if (map.ContainsKey("combat"))
			{
				msg.m_Combat = new ExDamage();
				msg.m_Combat.m_iCharacterIndex = map.ContainsKey("combatID") ? Convert.ToInt32(map["combatID"]) : 0;
				msg.m_Combat.m_iSkillID = map.ContainsKey("combatskill") ? Convert.ToInt32(map["combatskill"]) : 0;
				var combat = map["combat"] as Dictionary<string, object>;
				foreach (var kv in combat)
				{
					Damage dmg = new Damage();
					var d = kv.Value as Dictionary<string, object>;
					if (_AddDamageMessage(ref dmg, d))
					{
						msg.m_Combat.m_Damage.Add(Convert.ToInt32(kv.Key), dmg);
					}
				}
			}
			msg.m_IsCutIn = map.ContainsKey("cutin") ? Convert.ToBoolean(map["cutin"]) : false;
		}
        m_BattleMsgQueue.Enqueue(msg);
	}

	/// <summary>
	/// Fills one hit from a damage map and returns true only when "type" is present. Missing
	/// damage, HP and max HP default to 1, and element defaults to 1.0.
	/// </summary>
	bool _AddDamageMessage(ref Damage dmg, Dictionary<string, object> map)
	{
		if (map.ContainsKey("type"))
		{
			dmg.m_iType = Convert.ToInt32(map["type"]);
			dmg.m_iValue = map.ContainsKey("damage") ? Convert.ToInt32(map["damage"]) : 1;
			dmg.m_iMaxHP = map.ContainsKey("maxhp") ? Convert.ToInt32(map["maxhp"]) : 1;
			dmg.m_iHP = map.ContainsKey("hp") ? Convert.ToInt32(map["hp"]) : 1;
			dmg.m_fElement = map.ContainsKey("element") ? Convert.ToSingle(map["element"]) : 1.0f;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Revives one dead player character by card key. On success the server's new currency balance
	/// is applied, the key leaves the dead list and the callback runs; otherwise a message box
	/// shows UI text 10010.
	/// </summary>
	public void ReliveCharacter(string sKey, System.Action callback)
	{
		Dictionary<string, string> args = new Dictionary<string, string>
        {
            { "key", sKey },
        };

		CWebService.RequestWithConnectUI("fighting/reliveCharacter", Json.Serialize(args), true, delegate(CWebServiceResult result)
		{
			Dictionary<string, object> s2cData = result.jsonValue.GetMap();

			if(s2cData.Count == 0)
			{
				CUIMessageBox uiMessageBox = CDaemon<GameApp>.Instance.UIMessage(m_pUI.m_DialogPanel, "Error", gameObject, "CallWhenMsgBoxClose");
				if (uiMessageBox != null)
				{
					uiMessageBox.transform.localPosition = new Vector3(0, 0, -500.0f);
				}
				return;
			}

			int iResult = result.jsonValue.Get<int>("result");
            if(iResult == 0)
        	{
				int type = result.jsonValue.Get<int>("type");
				int money = result.jsonValue.Get<int>("money");
				CDaemon<GameApp>.Instance.GetMainPlayer().SetMoney(type, money);

				// Removing the key means the next InitCharacter neither kills nor skips this card.
				m_DeadList.Remove(sKey);

                if (callback != null)
                    callback();
			}
			else
			{
				CUIMessageBox uiDialog = CDaemon<GameApp>.Instance.UIMessage(m_pUI.m_DialogPanel, CDaemon<CommonData>.Instance.UIContent(10010), null, string.Empty);
				if (uiDialog != null)
				{
					uiDialog.transform.localPosition = new Vector3(0, 0, -500.0f);
				}
			}
		});
	}
	
	/// <summary>
	/// Resolves a fighting ID: the quotient by the slot count picks the side and the remainder
	/// picks the slot. ID 8 gives side 1, slot 2 (enemy slot 2), and ID 3 gives player slot 3. IDs
	/// of 12 or more return null, and so does -1 (quotient 0, remainder -1).
	/// </summary>
	public CCharacter GetCharacterByID(int iID)
	{
		int index = iID % m_iCharacterCount;
		switch (iID / m_iCharacterCount)
		{
		case 0:
			if (m_mapCharacter.ContainsKey(index))
			{
				return m_mapCharacter[index];
			}
			break;
		case 1:
			if (m_mapEnemy.ContainsKey(index))
			{
				return m_mapEnemy[index];
			}
			break;
		}

		return null;
	}

    /// <summary>
    /// Polled by the eDownload step.
    /// </summary>
    bool IsLoadingFinished()
    {
        return m_bAssetFinished;
    }

	/// <summary>
	/// Builds the player map from m_mapCharacterID. A character already present with the same card
	/// key is reused with its object and state, and the rest are created with the given mode. Live
	/// characters are then placed and get life bars, base positions are recorded and the camera
	/// anchor is chosen.
	/// </summary>
	void InitCharacter(int mode)
    {
        Dictionary<int, CCharacter> mapNew = new Dictionary<int, CCharacter>();

        // clear player life bar
        m_pUI.ClearPlayerLifeBar();

        foreach (var item in m_mapCharacterID)
        {
            bool bExist = false;
            foreach (var obj in m_mapCharacter.Values)
            {
                if (obj.m_sCardKey == item.Value.m_sKey)
                {
                    bExist = true;
                    mapNew.Add(item.Key, obj);
                    break;
                }
            }

            if (!bExist)
            {
                CCharacter character = CDaemon<GameApp>.Instance.CreateCharacter(item.Value.m_iRobotID, item.Value.m_iPilotID, mode, m_ePoseType, m_eFightingType, true);
                if (character != null)
                {
                    mapNew.Add(item.Key, character);
                }
            }

            // A character that failed to create has no entry, so later lookups of that slot find
            // nothing.
            if (mapNew.ContainsKey(item.Key))
            {
                mapNew[item.Key].m_iFightingIndex = item.Key;
                mapNew[item.Key].m_sCardKey = item.Value.m_sKey;

                // Cards on the dead list are marked and killed at once, and they get no HP refill,
                // placement or life bar below.
                bool bSystemDead = m_DeadList.Contains(item.Value.m_sKey);
                mapNew[item.Key].m_bSystemDead = bSystemDead;
                if (bSystemDead)
                {
                    mapNew[item.Key].Dead();
                }
            }
        }

        m_mapCharacter = mapNew;

        // life bar
        foreach (var kv in m_mapCharacter)
        {
            if (m_DeadList.Contains(kv.Value.m_sCardKey))
                continue;
            
            // Each call refills the HP of every live character and returns it to its grid position
            // around m_CharacterPos.
            kv.Value.FullHP(true);

            // Slot 5 with a spacing of (2, 1) sits at column 2, row 1, which gives an offset of
            // (4, 1).
            Vector2 diff = new Vector2(kv.Key % 3 * m_CharacterDiff.x, kv.Key / 3 * m_CharacterDiff.y);
            kv.Value.SetTransform(m_CharacterPos, m_CharacterDir, diff);

            if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(kv.Value.m_iRobotID))
            {
                CCharacterDataEntry entry = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[kv.Value.m_iRobotID];
                m_pUI.SetPlayerLifeBar(kv.Key, entry.m_iMainElement, entry.m_iQuality, 1.0f);
            }

            kv.Value.m_CharCon.m_pUI = m_pUI;
        }

        // Base positions are read back from the characters after SetTransform; empty slots hold
        // Vector3.zero.
        m_OrgChracterPosList.Clear();
        for (int i = 0; i < m_iCharacterCount; i++)
        {
            if (m_mapCharacter.ContainsKey(i))
            {
                m_OrgChracterPosList.Add(m_mapCharacter[i].m_OriPos);
            }
            else
            {
                m_OrgChracterPosList.Add(Vector3.zero);
            }
        }

		_UpdateCharacterCenterPos(m_iWave);
		// The anchor is the lowest occupied slot, and the camera offset keeps the start framing
		// relative to it.
		if(m_pCamera != null && m_OrgChracterPosList.Count > 0)
		{
			for(int i = 0; i < m_iCharacterCount ;i++)
			{
				if(m_mapCharacter.ContainsKey(i))
				{
					m_iCameraLockOnCharaterIndex = i;
					break;
				}
			}
			
			if (m_mapCharacter.ContainsKey(m_iCameraLockOnCharaterIndex))
			{
				// With the camera starting at (0, 5, -10) and the anchor at (1.5, 0, 0), the
				// stored offset is (-1.5, 5, -10).
				var org = m_mapCharacter[m_iCameraLockOnCharaterIndex].m_OriPos;
				m_OrgCameraPos = m_StartCameraPos - org;
			}
		}
	}

    /// <summary>
    /// Destroys every enemy object and empties the enemy map, the enemy base positions and the
    /// enemy life bars.
    /// </summary>
    void ClearEnemy()
    {
        foreach (var item in m_mapEnemy.Values)
        {
            item.DestroyCharacter();
        }
        m_mapEnemy.Clear();
        m_OrgEnemyPosList.Clear();

        if(m_pUI != null)
        {
            m_pUI.ClearEnemyLifeBar();
        }
    }

	/// <summary>
	/// Creates the enemies of the current wave, applies boss scale, drops and any saved HP,
	/// registers life bars and boss labels, then shifts base positions by the wave offset. A wave
	/// index outside the server's list leaves the enemy side empty.
	/// </summary>
	void InitEnemy()
    {
        ClearEnemy();
        
        if (m_iWave >= 0 && m_iWave < m_mapEnemyID.Count)
        {
            foreach (var item in m_mapEnemyID[m_iWave])
            {
                Vector2 diff = new Vector2(item.Key % 3 * m_EnemyDiff.x, item.Key / 3 * m_EnemyDiff.y);
                // Enemies are created from a single ID, with pilot 0 and mode 1.
                CCharacter character = CDaemon<GameApp>.Instance.CreateCharacter(item.Value.m_iInfoID, 0, 1, m_ePoseType, m_eFightingType, true);
                if (character != null)
                {
                    character.m_bBoss = item.Value.m_bBoss;
                    character.m_fBossScale = item.Value.m_fBossScale;
                    character.SetTransform(m_EnemyPos, m_EnemyDir, diff, character.m_bBoss ? character.m_OriScale * character.m_fBossScale : character.m_OriScale);
                    character.m_MainController = this;
                    character.m_iDropType = item.Value.m_iDropType;
                    character.m_iDropValue = item.Value.m_iDropValue;
                    character.m_iDropLevel = item.Value.m_iDropLevel;
                    // Saved HP (from a resumed stage or from ReliveTeam) is applied only when both
                    // values are non-zero; otherwise the created character keeps its own values.
                    if (item.Value.m_iHP != 0 && item.Value.m_iMaxHP != 0)
                    {
                        character.m_CharAttr.SetAttr(CCharacterAttr.AttrType.eHitPoint, item.Value.m_iHP);
                        character.m_CharAttr.SetAttr(CCharacterAttr.AttrType.eMaxHP, item.Value.m_iMaxHP);
                    }

                    // Enemy fighting IDs are the slot plus 6, matching GetCharacterByID and the
                    // server's damage keys.
                    character.m_iFightingIndex = item.Key + m_iCharacterCount;
					character.m_CharCon.m_pUI = m_pUI;
					m_mapEnemy.Add(item.Key, character);
                }
                
                if(m_pUI != null)
                {
                    // life bar
                    if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(item.Value.m_iInfoID))
                    {
                        CCharacterDataEntry entry = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[item.Value.m_iInfoID];
                        m_pUI.SetEnemyLifeBar(item.Key, entry.m_iMainElement, entry.m_iQuality, 1.0f);
                    }
                
                    // boss
                    if(item.Value.m_bBoss)
                    {
                        m_pUI.SetBossLabel(item.Key);
                    }
                }
            }
        }

        // Filled in slot order 0–5 after ClearEnemy emptied it, so the list index equals the slot.
        for (int i = 0; i < m_iCharacterCount; i++)
        {
            if (m_mapEnemy.ContainsKey(i))
            {
                m_OrgEnemyPosList.Add(m_mapEnemy[i].m_OriPos);
            }
            else
            {
                m_OrgEnemyPosList.Add(Vector3.zero);
            }
        }

		// Base and center positions include the wave offset: for wave 2 each base position moves
		// by (-1.33, 0, -1.33).
		float offset = _GetWaveOffsetValue(m_iWave);
        Vector3 posOffset = new Vector3(offset, 0, offset);

        foreach (var item in m_mapEnemy)
        {
            if (item.Key >= m_iCharacterCount)
                continue;
            
            item.Value.m_OriPos = m_OrgEnemyPosList[item.Key] + posOffset;
			item.Value.m_CenterPos = posOffset;
        }
	}

	/// <summary>
	/// Switches every character in the map with SwitchModel(2); CharacterRobotMode below uses 1.
	/// </summary>
	void CharacterHumanMode(Dictionary<int, CCharacter> mapChar)
	{
		foreach (var item in mapChar.Values)
		{
			item.SwitchModel(2);
		}
	}
     
	void CharacterRobotMode(Dictionary<int, CCharacter> mapChar)
	{
		foreach (var item in mapChar.Values)
		{
			item.SwitchModel(1);
		}
	}

	void CharacterOutScreenPosition(Dictionary<int, CCharacter> mapChar)
	{
		foreach (var item in mapChar)
        {
            // Moves each character 4 units backwards along its own facing.
            item.Value.m_CharObj.transform.position = item.Value.m_CharObj.transform.position - item.Value.m_CharObj.transform.forward * 4.0f;
        }
	}
	
	/// <summary>
	/// Diagonal shift per wave along x and z: -1 gives 3.99, 0 gives 1.33, 2 gives -1.33 and 3
	/// gives -2.66, while wave 1 and any other value give 0. Neighbouring waves are 1.33 apart, so
	/// moving to the next wave is a step of (-1.33, 0, -1.33).
	/// </summary>
	float _GetWaveOffsetValue(int wave)
	{
		float result = 0;
		switch(wave)
		{
		case -1:
			result = 3.99f;
			break;
		case 0:
			result = 1.33f;
			break;
		case 2:
			result = -1.33f;
			break;
		case 3:
			result = -2.66f;
			break;
		}

		return result;
	}

	/// <summary>
	/// Stores the wave offset as the center position of each player character in slots 0–5.
	/// </summary>
	void _UpdateCharacterCenterPos(int wave)
	{
		float offset = _GetWaveOffsetValue(wave);
		Vector3 posOffset = new Vector3(offset, 0, offset);
		
		foreach (var item in m_mapCharacter)
        {
            if (item.Key >= m_iCharacterCount)
                continue;
            
			item.Value.m_CenterPos = posOffset;
        }
	}
	
	/// <summary>
	/// Places characters instantly at base position plus the wave offset and makes that their new
	/// origin. Wave -1 is the opening placement, one step behind wave 0, and slots beyond the list
	/// are put at the offset itself.
	/// </summary>
	void CharacterTeleport(Dictionary<int, CCharacter> mapChar, List<Vector3> orgPosList, int wave)
	{
		float offset = _GetWaveOffsetValue(wave);
        Vector3 posOffset = new Vector3(offset, 0, offset);
        
		foreach (var item in mapChar)
        {
            if (item.Key < orgPosList.Count)
            {
                item.Value.m_CharObj.transform.position = orgPosList[item.Key] + posOffset;
                item.Value.m_OriPos = orgPosList[item.Key] + posOffset;
            }
            else
            {
                item.Value.m_CharObj.transform.position = posOffset;
                item.Value.m_OriPos = posOffset;
            }
        }
	}

	/// <summary>
	/// Starts a walk to base position plus the current wave's offset; WaitCharacterMove checks the
	/// same targets.
	/// </summary>
	void CharacterMove(Dictionary<int, CCharacter> mapChar, List<Vector3> orgPosList)
	{
		float offset = _GetWaveOffsetValue(m_iWave);
        Vector3 posOffset = new Vector3(offset, 0, offset);
        
		foreach (var item in mapChar)
        {
            if (item.Key < orgPosList.Count)
            {
                Vector3 target = orgPosList[item.Key] + posOffset;
                item.Value.m_OriPos = target;
                item.Value.m_CharCon.Goto(target);
            }
        }
	}
    
	/// <summary>
	/// True only when every character that has a base position stands on its target. Unity's
	/// Vector3 equality allows only a tiny error, so the controller's Goto must bring the character
	/// that close.
	/// </summary>
	bool WaitCharacterMove(Dictionary<int, CCharacter> mapChar, List<Vector3> orgPosList)
	{
		float offset = _GetWaveOffsetValue(m_iWave);
        Vector3 posOffset = new Vector3(offset, 0, offset);
        
		foreach (var item in mapChar)
        {
            if (item.Key < orgPosList.Count)
            {
                Vector3 target = orgPosList[item.Key] + posOffset;
                if (item.Value.m_CharObj.transform.position != target)
                {
                    return false;
                }
            }
        }
        
        return true;
	}

	void CharacterChangeAnimation(Dictionary<int, CCharacter> mapChar)
	{
		foreach (var item in mapChar.Values)
		{
			item.SwitchModel(1);
		}
	}
    
    /// <summary>
    /// True once every character that still exists reports eComplete. Destroyed entries are
    /// skipped, so an empty map passes at once.
    /// </summary>
    bool WaitCharacterChangeAnimation(Dictionary<int, CCharacter> mapChar)
    {
        foreach (var item in mapChar.Values)
        {
			if (item)
			{
				if (item.m_eChangeState != EChangeState.eComplete)
				{
					return false;
				}
			}
		}
		return true;
	}

	void CharacterFlyAnimation(Dictionary<int, CCharacter> mapChar)
	{
		foreach (var item in mapChar.Values)
		{
			item.Fly();
		}
	}
    
    /// <summary>
    /// Same check as the change wait, using the fly state.
    /// </summary>
    bool WaitCharacterFlyAnimation(Dictionary<int, CCharacter> mapChar)
    {
        foreach (var item in mapChar.Values)
        {
			if (item)
			{
				if (item.m_eFlyState != EFlyState.eComplete)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// True when no existing character in the map is alive, which includes an empty map.
	/// </summary>
	bool CheckCharacterDead(Dictionary<int, CCharacter> mapChar)
	{
		foreach (var item in mapChar.Values)
		{
			if (item)
			{
				if (!item.m_CharAttr.IsDead())
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns true when nothing is left to play. With no running action it takes the next queued
	/// one, updates the round label and starts it, and it returns false while an action runs. An
	/// action ends when the attack callbacks clear m_curBattleMessage.
	/// </summary>
	bool CheckFighting()
	{
        if (m_curBattleMessage == null)
		{
            if (m_BattleMsgQueue.Count > 0)
			{
                m_curBattleMessage = m_BattleMsgQueue.Dequeue();
				
				if (m_pUI != null)
				{
					m_pUI.SetCurRoundLabel(m_curBattleMessage.m_iRound);
				}

                DoAttack();
			}
			else
				return true;
		}

		return false;
	}

	/// <summary>
	/// Per-frame HUD sync. During a cut-in every life bar is hidden. Otherwise each bar follows its
	/// character's screen position (10 right, 20 down) and shows HP divided by max HP, and boss
	/// labels sit 100 above.
	/// </summary>
	void _UpdateUI()
	{
		if(m_pUI == null || m_pUIRoot == null)
		{
			return;
		}

		if(m_iCameraLockWave == 9998)
		{
			foreach(var kv in m_pUI.m_PlayerLifeBarMap)
			{
				kv.Value.SetActive(false);
			}
			foreach(var kv in m_pUI.m_EnemyLifeBarMap)
			{
				kv.Value.SetActive(false);
			}
		}
		else 
		{
			foreach(var kv in m_mapCharacter)
			{
				// Slots without a bar, such as dead cards after InitCharacter, are skipped.
				if(!m_pUI.m_PlayerLifeBarMap.ContainsKey(kv.Key))
				{
					continue;
				}

				Vector2 pos = CDaemon<CommonData>.Instance.WorldToNGUIPoint(kv.Value.m_CharObj.transform.position, m_pCamera);
				m_pUI.m_PlayerLifeBarMap [kv.Key].transform.localPosition =  new Vector3(pos.x + 10.0f, pos.y - 20.0f, 0);

				float percent = kv.Value.m_CharAttr.HP;
				percent /= (float)kv.Value.m_CharAttr.MaxHP;
				m_pUI.SetPlayerLifeBarPercent(kv.Key, percent);
				m_pUI.m_PlayerLifeBarMap [kv.Key].SetActive(true);
			}
			
			foreach(var kv in m_mapEnemy)
			{
				Vector2 pos = CDaemon<CommonData>.Instance.WorldToNGUIPoint(kv.Value.m_CharObj.transform.position, m_pCamera);
				
				if(m_pUI.m_EnemyLifeBarMap.ContainsKey(kv.Key))
				{
					m_pUI.m_EnemyLifeBarMap [kv.Key].transform.localPosition =  new Vector3(pos.x + 10.0f, pos.y - 20.0f, 0);
					
					float percent = kv.Value.m_CharAttr.HP;
					percent /= (float)kv.Value.m_CharAttr.MaxHP;
					m_pUI.SetEnemyLifeBarPercent(kv.Key, percent);
					m_pUI.m_EnemyLifeBarMap [kv.Key].SetActive(true);
				}
				
				if(m_pUI.m_BossLabelMap.ContainsKey(kv.Key))
				{
					m_pUI.m_BossLabelMap[kv.Key].transform.localPosition = new Vector3(pos.x + 10.0f, pos.y + 100.0f, 0);
				}
			}
		}
	}

    /// <summary>
    /// Appends the fight after the pending formation wait: get actions, wait for them and the
    /// wave's assets, lock the camera on the wave, play, then check the result. m_bFormation
    /// releases eWaitFormation, and the round label is reset.
    /// </summary>
    public void ContinueGame()
    {
        if (m_eSteps == null)
            return;
        
        if (player.m_eFightingResult != EFightingResult.eLose)
		{
            m_eSteps.Add(EFightingState.eGetBattleMsg);
            m_eSteps.Add(EFightingState.eWaitBattleMsg);
            // eCameraLockMode0 + m_iWave relies on the lock-mode members being consecutive.
            m_eSteps.Add(EFightingState.eCameraLockMode0 + m_iWave);
            m_eSteps.Add(EFightingState.eFighting);
			m_eSteps.Add(EFightingState.eResult);
        }
        else
        {
            m_eSteps.Add(EFightingState.eGetBattleMsg);
            m_eSteps.Add(EFightingState.eWaitBattleMsg);
            m_eSteps.Add(EFightingState.eCameraLockMode0 + m_iWave);
            m_eSteps.Add(EFightingState.eFighting);
            m_eSteps.Add(EFightingState.eResult);
        }
        
        ShowWaveLabel(false);
        m_bFormation = true;
    }

    /// <summary>
    /// Asks whether to revive the team at the ContinueGamePrice cost; the answer goes to
    /// CallWhenReliveTeamResult.
    /// </summary>
    public void ShowReliveTeamDialog()
    {
        CUIMessageBox uiReliveTeamMessageBox = CDaemon<GameApp>.Instance.UIDialog(
            m_HUDController.m_DialogParent.transform, 
            CDaemon<CommonData>.Instance.UIContent(10001).Replace("%cost", CDaemon<CommonData>.Instance.GetSetting("ContinueGamePrice")), 
            gameObject, 
            "CallWhenReliveTeamResult"
        );
        if (uiReliveTeamMessageBox != null)
        {
            uiReliveTeamMessageBox.transform.localPosition = new Vector3(0, 0, -500.0f);
        }
    }

    void CallWhenReliveTeamResult(ResultPacket result)
    {
        // Bit 0 of the answer id selects revive. Otherwise the stage is given up: rewards are
        // zeroed and eWaitSelect is released with nothing after it, so Update runs past the list
        // end, treats that as eExit and loads the world map.
        if ((result.m_id & 1) == 1)
        {
            ReliveTeam();
        }
        else
        {
            CWebService.Request("fighting/giveupstage", new Dictionary<string, string>{}, null);
            m_iClearExp = 0;
            m_iClearMoney = 0;
            m_bSelectFinished = true;
        }
    }

    /// <summary>
    /// Revives the whole team. The enemy save at the end runs right away, before the reply arrives:
    /// dead enemies of the current wave are removed from its data and survivors keep their HP, so
    /// the formation dialog and any later InitEnemy see the current state.
    /// </summary>
    public void ReliveTeam()
    {
        CWebService.RequestWithConnectUI("fighting/reliveTeam", "{}", false,
            delegate(CWebServiceResult result)
            {
                Dictionary<string, object> s2cData = result.jsonValue.GetMap();

                if(s2cData.Count == 0)
                {
                    CUIMessageBox uiMessageBox = CDaemon<GameApp>.Instance.UIMessage(m_pUI.m_DialogPanel, "Error", gameObject, "CallWhenMsgBoxClose");
                    if (uiMessageBox != null)
                    {
                        uiMessageBox.transform.localPosition = new Vector3(0, 0, -500.0f);
                    }
                    return;
                }

				int iResult = result.jsonValue.Get<int>("result");
				if (iResult == 0)
				{
					int type = result.jsonValue.Get<int>("type");
					int money = result.jsonValue.Get<int>("money");
					CDaemon<GameApp>.Instance.GetMainPlayer().SetMoney(type, money);

                    // On success every character is refilled, the formation steps are appended
                    // after eWaitSelect, music restarts, the dead list is cleared and the wait is
                    // released.
                    foreach(var character in m_mapCharacter.Values)
                    {
                        if(character != null)
                        {
                            character.FullHP(false);
                        }
                    }
					
					m_eSteps.Add(EFightingState.eFormation);
					m_eSteps.Add(EFightingState.eWaitFormation);
				    CDaemon<GameSoundManager>.Instance.PlayBGM(CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName)); 
					m_DeadList.Clear();
                    m_bSelectFinished = true;
				}
				else
				{
                    // Failure offers a second dialog (UI texts 10007 and 18007), handled by
                    // CallWhenReliveTeam2Result.
                    CUIMessageBox uiMsgBox = CDaemon<GameApp>.Instance.UIDialog(m_pUI.m_DialogPanel, CDaemon<CommonData>.Instance.UIContent(10007), CDaemon<CommonData>.Instance.UIContent(18007), string.Empty, gameObject, "CallWhenReliveTeam2Result");
                    if (uiMsgBox != null)
                    {
                        uiMsgBox.transform.localPosition = new Vector3(0, 0, -500.0f);
                    }
                }
			});

        if (m_mapEnemyID.ContainsKey(m_iWave))
        {
            foreach (var character in m_mapEnemy.Values)
            {
                // Fighting index minus 6 gives back the enemy slot used as the inner key.
                int index = character.m_iFightingIndex - m_iCharacterCount;
                if(m_mapEnemyID[m_iWave].ContainsKey(index))
                {
                    if(character.IsDead())
                    {
                        m_mapEnemyID[m_iWave].Remove(index);
                    }
                    else
                    {
                        m_mapEnemyID[m_iWave][index].m_iHP = character.m_CharAttr.HP;
                        m_mapEnemyID[m_iWave][index].m_iMaxHP = character.m_CharAttr.MaxHP;
                    }
                }
            }
        }
    }

    /// <summary>
    /// With bit 0 set, the in-game purchase screen opens and the revive question is asked again
    /// when it closes; otherwise the question returns after 0.3 seconds. Either way the player
    /// comes back to the revive-or-give-up choice.
    /// </summary>
    void CallWhenReliveTeam2Result(ResultPacket result)
    {
        if ((result.m_id & 1) == 1)
        {
            CDaemon<GameApp>.Instance._OpenInGamePurchase(m_pUI.m_DialogPanel, (uiIAP) => {
                if(uiIAP != null)
                {
                    uiIAP.OnUIControlClose = delegate (UIInGamePurchaseControl sender, object parameter) {
                        this.ShowReliveTeamDialog();
                    };
                }
            });
        }
        else
        {
			StartCoroutine(WaitForExtendResult(0.3f));
        }
    }

	/// <summary>
	/// Waits the given number of seconds, then re-opens the revive dialog.
	/// </summary>
	IEnumerator WaitForExtendResult(float duration)
	{
		yield return new WaitForSeconds(duration);
		this.ShowReliveTeamDialog();
	}

    /// <summary>
    /// Lets the player cut the result effect short: a timer of 5 meets eResultSFX's limit on the
    /// next frame.
    /// </summary>
    public void SkipBattleResult()
    {
        if(m_eSteps[m_iState] == EFightingState.eResultSFX)
		{
			m_fTimer = 5f;
		}
    }

	/// <summary>
	/// Runs the current step of m_eSteps, then updates drop objects, the camera and the HUD. Steps
	/// that finish increment m_iState, and wait steps hold until their condition is met. An index
	/// past the list end is treated as eExit.
	/// </summary>
	void Update () {
		EFightingState eState = EFightingState.eExit;
		if (m_eSteps.Count > m_iState)
		{
			eState = m_eSteps[m_iState];
		}

        // With skip on, eFighting is passed without playing actions, and the return skips the rest
        // of this frame's update.
        if (m_bSkipFighting && eState == EFightingState.eFighting)
        {
            m_iState++;
			return;
        }

		switch (eState)
		{
            case EFightingState.eDownload:
                if (IsLoadingFinished())
                {
                    m_iState++;
                }
                break;
			case EFightingState.eInit:
				if (m_eFightingType == EFightingType.eFly)
				{
					InitCharacter(1);
				}
				else
				{
					InitCharacter(2);
				}

				m_iState++;
				break;
			case EFightingState.eInitEnemy:
				InitEnemy();
				m_iState++;
				break;
			case EFightingState.eGetBattleMsg:
				GetBattleMessage();
				m_iState++;
				break;
			case EFightingState.eWaitBattleMsg:
				// The fight starts only when the actions have arrived and this wave's assets have
				// loaded.
				if (m_bBattleMessage && m_iAssetFinishedWave >= m_iWave)
				{
					m_iState++;
				}
				break;
			case EFightingState.eGetAssistant:
				// Two increments move past eWaitAssistant: one now, onto the wait step, and one
				// when the assistant data arrives.
				player.UpdateAssistantData(delegate (CPlayer pc)
				{
					m_iState++;
				});
				m_iState++;

				break;
			case EFightingState.eWaitAssistant:
			break;
			case EFightingState.eBattleEvent:
				if(m_pUI != null)
				{
					int iEventID = 0;
					if(CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(m_iStageID))
					{
						iEventID = CDaemon<CommonData>.Instance.Stage.Entries[m_iStageID].BattleEvent;
					}
					// Same pattern: the increment below moves onto eWaitBattleEvent, and the
					// dialog's close callback moves past it.
					UIAVGDialoggerControl uiAVGDialoggerControl = UIAVGDialoggerControl.ShowAVG(m_pUI.m_DialogParent, iEventID,
						delegate(UIAVGDialoggerControl sender, object parameter) {
							m_iState++;
						});
					if (uiAVGDialoggerControl != null)
					{
						uiAVGDialoggerControl.transform.localPosition = new Vector3(uiAVGDialoggerControl.transform.localPosition.x, uiAVGDialoggerControl.transform.localPosition.y, 0.0f);
					}
				}
				m_iState++;
				break;
			case EFightingState.eWaitBattleEvent:

				break;
			case EFightingState.eBattleStart:
				m_fTimer = 0;
				// The fight effect lasts 1.3 seconds, matched by the eWaitBattleStart timer.
				ShowSFX("fight", Vector3.zero, new Vector3(750, 750, 320), 1.3f);
				m_iState++;

				if (CDaemon<GameApp>.Instance.GetNewGuide () != null) 
				{
					CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_BATTLE_START, SendMessageOptions.DontRequireReceiver);
				}

				break;

			case EFightingState.eWaitBattleStart:
				m_fTimer += Time.deltaTime;
				if (m_fTimer >= 1.3f)
				{
					m_iState++;
				}
				break;
			case EFightingState.ePlayerTeleportWaveInit:
                // The opening placement uses wave -1, one step behind wave 0, so the later move
                // step walks the team forward.
                CharacterTeleport(m_mapCharacter, m_OrgChracterPosList, -1);
				m_iState++;
				break;
			case EFightingState.ePlayerTeleportWave0:
                // Teleport steps rebuild the player map first, reusing existing characters, so
                // revived or newly sent characters are in place for the wave.
                InitCharacter(1);
                CharacterTeleport(m_mapCharacter, m_OrgChracterPosList, 0);
				m_iState++;
				break;
            case EFightingState.ePlayerTeleportWave1:
                InitCharacter(1);
                CharacterTeleport(m_mapCharacter, m_OrgChracterPosList, 1);
                m_iState++;
                break;
            case EFightingState.ePlayerTeleportWave2:
                InitCharacter(1);
                CharacterTeleport(m_mapCharacter, m_OrgChracterPosList, 2);
                m_iState++;
                break;
			case EFightingState.eEnemyTeleportWave0:
				CharacterTeleport(m_mapEnemy, m_OrgEnemyPosList, 0);
				m_iState++;
				break;
            case EFightingState.eEnemyTeleportWave1:
                CharacterTeleport(m_mapEnemy, m_OrgEnemyPosList, 1);
                m_iState++;
                break;
            case EFightingState.eEnemyTeleportWave2:
                CharacterTeleport(m_mapEnemy, m_OrgEnemyPosList, 2);
                m_iState++;
                break;
			case EFightingState.ePlayerMove:
				CharacterMove(m_mapCharacter, m_OrgChracterPosList);
				// Unused assets are released while the team walks.
				Assets.UnloadUnusedAssets();
				m_iState++;
				break;
			case EFightingState.eCameraLockMode0:
                // Lock modes fix the camera on a wave's offset, and follow mode tracks the anchor
                // character.
                m_iCameraLockWave = 0;
                m_iState++;
				break;
            case EFightingState.eCameraLockMode1:
                m_iCameraLockWave = 1;
                m_iState++;
                break;
            case EFightingState.eCameraLockMode2:
                m_iCameraLockWave = 2;
                m_iState++;
                break;
            case EFightingState.eCameraFollowMode:
                m_iCameraLockWave = 9999;
                m_iState++;
                break;
			case EFightingState.eWaitPlayerMove:
				if (WaitCharacterMove(m_mapCharacter, m_OrgChracterPosList))
				{
					m_iState++;
				}
				break;
			case EFightingState.eEnemyMove:
				CharacterMove(m_mapEnemy, m_OrgEnemyPosList);
				m_iState++;
				break;
			case EFightingState.eWaitEnemyMove:
				if (WaitCharacterMove(m_mapEnemy, m_OrgEnemyPosList))
				{
					m_iState++;
				}
				break;
			case EFightingState.eEndLoading:
                // Loading ends here: music starts, the loading screen closes and the HUD gets the
                // player's fighting speed.
                CDaemon<GameSoundManager>.Instance.PlayBGM(CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName)); 
				if(m_pUI != null)
				{
					m_pUI.CloseLoading();
					m_pUI.SpeedLabelText(player.FightingSpeed);
					if(m_PC != null)
					{
						m_pUI.SetSpeed(player.FightingSpeed);
					}
				}

				m_iState++;
				break;
			case EFightingState.ePlayerChange:
				CharacterChangeAnimation(m_mapCharacter);
				m_iState++;
				break;
			case EFightingState.eWaitPlayerChange:
                if (WaitCharacterChangeAnimation(m_mapCharacter))
				{
					m_iState++;
				}
				break;
			case EFightingState.eEnemyChange:
				CharacterChangeAnimation(m_mapEnemy);
				m_iState++;
				break;
			case EFightingState.eWaitEnemyChange:
                if (WaitCharacterChangeAnimation(m_mapEnemy))
				{
					m_iState++;
				}
				break;
			case EFightingState.ePlayerFly:
				CharacterFlyAnimation(m_mapCharacter);
				m_iState++;
				break;
			case EFightingState.eWaitPlayerFly:
                if (WaitCharacterFlyAnimation(m_mapCharacter))
				{
					m_iState++;
				}
				break;
			case EFightingState.eEnemyFly:
				CharacterFlyAnimation(m_mapEnemy);
				m_iState++;
				break;
			case EFightingState.eWaitEnemyFly:
                if (WaitCharacterFlyAnimation(m_mapEnemy))
				{
					m_iState++;
				}
				break;
			case EFightingState.eFighting:
				// Done once no action is running and the queue is empty; the HUD then shows the
				// next wave number.
				if (CheckFighting())
				{
                    ShowWaveLabel(true);
					m_iState++;
				}
				break;
            case EFightingState.eBossBattle:
                m_fTimer = 0;

                CDaemon<GameSoundManager>.Instance.PlaySound("boss_warning");
                ShowSFX("bossbattle", Vector3.zero, new Vector3(750, 750, 320), 2f);
                
                m_iState++;
                break;
            case EFightingState.eWaitBossBattle:
                m_fTimer += Time.deltaTime;
                if (m_fTimer >= 2f)
                {
                    m_iState++;
                }
                break;
			case EFightingState.eResult:
                // On a win, the step returns early (so drops, camera and HUD are not updated this
                // frame) until every dead enemy has m_bShowDropObject set. On a loss it starts the
                // 5-second lose effect. An undecided result stays on this step.
                if (player.m_eFightingResult == EFightingResult.eWin)
                {
                    foreach (CCharacter item in m_mapEnemy.Values)
                    {
                        if (!item.m_bShowDropObject && item.IsDead())
                        {
                            return;
                        }
                    }
                    // Drops are waited on as a separate step, appended at the end of the list.
                    m_eSteps.Add(EFightingState.eWaitDropObject);
                    m_iState++;
                }
                else if(player.m_eFightingResult == EFightingResult.eLose)
                {
                    m_fTimer = 0;
					CDaemon<GameSoundManager>.Instance.StopBGM(); 
                    CDaemon<GameSoundManager>.Instance.PlaySound("Sound_Lose");
					ShowResultSFX(player.m_eFightingResult);
					// The lose effect runs in eResultSFX, which then queues the revive choice.
					m_eSteps.Add(EFightingState.eResultSFX);
                    m_iState++;
                }
				break;
            case EFightingState.eWaitDropObject:
                // Once every drop has reached the HUD, the last wave records the stage as cleared
                // and queues the win event, and other waves queue eNextWave.
                if(UpdateDropObject())
                {
                    m_DropObjectList.Clear();

                    if (m_iWave == m_iWaveCount - 1)
                    {
                        player.clearStageID = player.currentStageID;
						m_eSteps.Add(EFightingState.eWinEvent);
			
						if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
						{
							CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_BATTLE_WIN, SendMessageOptions.DontRequireReceiver);
						}
                    }
                    else
                    {
                        m_eSteps.Add(EFightingState.eNextWave);

						if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
						{
							CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_BATTLE_WIN, SendMessageOptions.DontRequireReceiver);
						}
                    }
                    m_iState++;
                }
                break;
            case EFightingState.eResultSFX:
				if(m_pUI != null)
				{
					m_pUI.SetSpeed(1);
				}
				m_fTimer += Time.deltaTime;
                
                // After 5 seconds a win goes to scoring and a loss to the revive choice.
                if (m_fTimer >= 5f)
                {
                    if(player.m_eFightingResult == EFightingResult.eWin)
					{
                    	m_eSteps.Add(EFightingState.eScore);
					}
					else if(player.m_eFightingResult == EFightingResult.eLose)
					{
						m_eSteps.Add(EFightingState.eSelect);
					}
					
					if(m_ResultSFX != null)
					{
						Destroy(m_ResultSFX);
					}
					m_iState++;
                }
                break;
			case EFightingState.eSelect:
                ShowReliveTeamDialog();
				m_bSelectFinished = false;
				// The dialog result releases eWaitSelect and, on revive, appends the formation
				// steps after it.
				m_eSteps.Add(EFightingState.eWaitSelect);
				m_iState++;
				break;
			case EFightingState.eWaitSelect:
				if (m_bSelectFinished)
				{
					m_iState++;
				}
				break;
			case EFightingState.eFormation:
                if (m_HUDController)
                {
					List<int> lstDead = new List<int>();
					foreach(var kv in m_mapCharacter)
					{
						if(kv.Value.IsDead())
						{
							lstDead.Add(kv.Key);
						}
					}
					
                    // At fighting speed 4 the formation dialog is skipped and the fight continues
                    // at once. Otherwise the dialog gets this wave's enemies and the dead player
                    // slots, and m_bFormation stays false until ContinueGame sets it.
                    if (player.FightingSpeed == 4)
                    {
                        ContinueGame();
                    }
                    else
                    {
                        if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
                        {
                            CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_BATTLE_SET_GROUP, SendMessageOptions.DontRequireReceiver);
                        }
                    
                        m_HUDController.OpenUIBattleFormation(m_mapEnemyID.ContainsKey(m_iWave) ? m_mapEnemyID[m_iWave] : null, lstDead);
                        m_bFormation = false;
                    }
                }
				m_iState++;
				break;
            case EFightingState.eWaitFormation:
                if (m_bFormation)
                {
					if(m_pUI != null)
					{
						m_pUI.SetSpeed(player.FightingSpeed);
					}
					
                    m_iState++;
                }
                break;
            // Advances the wave and inserts its steps right after this one: build enemies,
            // teleport players, follow camera, walk, wait, teleport enemies, then formation. For
            // the last wave the boss warning steps go between the walk and its wait.
            case EFightingState.eNextWave:
                if (m_iWave < m_iWaveCount - 1)
                {
                    m_iWave++;
                    _UpdateCharacterCenterPos(m_iWave);
                    
                    List<EFightingState> eList = new List<EFightingState>();
                    eList.Add(EFightingState.eInitEnemy);
                    // For wave 1 this is the Wave0 member plus 1, relying on consecutive enum
                    // values.
                    eList.Add(EFightingState.ePlayerTeleportWave0 + m_iWave);
                    eList.Add(EFightingState.eCameraFollowMode);
                    eList.Add(EFightingState.ePlayerMove);
                    
                    if (m_iWave == m_iWaveCount - 1)
                    {
                        eList.Add(EFightingState.eBossBattle);
                        eList.Add(EFightingState.eWaitBossBattle);
                    }
                    
                    eList.Add(EFightingState.eWaitPlayerMove);
                    eList.Add(EFightingState.eEnemyTeleportWave0 + m_iWave);
                    
                    eList.Add(EFightingState.eFormation);
                    eList.Add(EFightingState.eWaitFormation);
                    
                    // Inserting at m_iState + 1 puts the new steps right after eNextWave, ahead of
                    // anything already queued after it.
                    m_eSteps.InsertRange(m_iState + 1, eList);
                    m_iState++;
                }
                break;
			case EFightingState.eWinEvent:
				// Plays the stage's win event. Its close callback starts the victory sound and
				// effect, appends eResultSFX and moves past eWaitWinEvent.
				if(m_pUI != null)
				{
					int iEventID = 0;
					if(CDaemon<CommonData>.Instance.Stage.Entries.ContainsKey(m_iStageID))
					{
						iEventID = CDaemon<CommonData>.Instance.Stage.Entries[m_iStageID].WinEvent;
					}
					UIAVGDialoggerControl uiAVGDialoggerControl = UIAVGDialoggerControl.ShowAVG(m_pUI.m_DialogParent, iEventID,
					                                            delegate(UIAVGDialoggerControl sender, object parameter) {
						m_fTimer = 0;
                        CDaemon<GameSoundManager>.Instance.StopBGM(); 
				    	CDaemon<GameSoundManager>.Instance.PlaySound("Sound_Victory");
						ShowResultSFX(player.m_eFightingResult);
						m_eSteps.Add(EFightingState.eResultSFX);
						m_iState++;
					});
					if (uiAVGDialoggerControl != null)
					{
						uiAVGDialoggerControl.transform.localPosition = new Vector3(uiAVGDialoggerControl.transform.localPosition.x, uiAVGDialoggerControl.transform.localPosition.y, 0.0f);
					}
				}
				m_eSteps.Add(EFightingState.eWaitWinEvent);
				m_iState++;
				break;
			case EFightingState.eWaitWinEvent:
				
				break;
			// Refreshes player data (plus card album and items after a win) and opens the result
			// screen; its dialogs end by setting m_bScoreEnd.
			case EFightingState.eScore:
				if(m_pUI != null)
				{
					m_pUI.SetSpeed(1);
				}
				
				m_bScoreEnd = false;
				player.UpdateData(null);
                if (player.m_eFightingResult == EFightingResult.eWin)
                {
                    player.LoadCardAlbum(null);
                    player.LoadItemBag(null);
                }
				Score(player.m_eFightingResult);
				// eWaitScore appends eExit once m_bScoreEnd is set.
				m_eSteps.Add(EFightingState.eWaitScore);
				m_iState++;
				break;
			case EFightingState.eWaitScore:
				if (m_bScoreEnd)
				{
					m_eSteps.Add(EFightingState.eExit);
					m_iState++;
				}
				break;
			case EFightingState.eExit:
			default:
				// Time scale is reset before leaving for the world map.
				Time.timeScale = 1;
				CDaemon<CommonData>.Instance.LoadScene("WorldMap");
				m_iState++;
				break;
		}
		
        // Drop objects move every frame, whatever the current step is.
        UpdateDropObject();
        
		if(m_pCamera != null && m_OrgChracterPosList.Count > 0)
		{
            if (m_iCameraLockWave == 9998)
            {
                // Cut-in: the main camera is swapped for the cut-in camera. That camera takes the
                // attacker's position and rotation, adds the table rotation, turns 180 degrees
                // about y to face the attacker, then moves to the offset child's position.
                if (m_curBattleMessage != null)
                {
                    CCharacter character = GetCharacterByID(m_curBattleMessage.m_iCharacter);
                    
                    m_pCamera.gameObject.SetActive(false);
                    m_pCutInCamera.gameObject.SetActive(true);
                    
                    // character pos
                    m_pCutInCamera.gameObject.transform.position = character.m_CharObj.transform.position;
                    m_pCutInCamera.gameObject.transform.rotation = character.m_CharObj.transform.rotation;
                    Vector3 r = m_pCutInCamera.gameObject.transform.rotation.eulerAngles + m_CutInCameraAddRotate;
                    m_pCutInCamera.gameObject.transform.eulerAngles = new Vector3(r.x, r.y + 180, r.z);
                    
                    // camera pos
                    m_pCutInCharacterOffset.transform.localPosition = m_CutInCameraOffset;
                    m_pCutInCamera.gameObject.transform.position = m_pCutInCharacterOffset.transform.position;
                    
                    m_pCutInPlane.SetActive(true);
					if(m_pCutInPlane.renderer)
					{
                    	m_pCutInPlane.renderer.enabled = true;
					}
                }
            }
            else if (m_iCameraLockWave == 9999)
			{
				// Follow mode: the camera sits at the start offset plus the anchor character's
				// current position.
				Vector3 pos = m_OrgCameraPos + m_mapCharacter[m_iCameraLockOnCharaterIndex].m_CharCon.transform.position;
				m_pCamera.transform.position = new Vector3(pos.x, pos.y, pos.z);
			}
			else
			{
                // Lock mode: the anchor's base position is shifted by the locked wave's offset,
                // and then the start offset is added.
                float offset = _GetWaveOffsetValue(m_iCameraLockWave);
                Vector3 posOffset = new Vector3(offset, 0, offset);
                Vector3 pos = m_OrgCameraPos + posOffset + m_OrgChracterPosList[m_iCameraLockOnCharaterIndex];
                m_pCamera.transform.position = new Vector3(pos.x, pos.y, pos.z);
			}
		}

		_UpdateUI();
	}

    /// <summary>
    /// Advances each drop still flying and returns true only when none remain. When one arrives,
    /// the item or card counter goes up (money is not counted here) and the object is destroyed.
    /// Its entry becomes null instead of being removed, so indexes stay valid during the loop.
    /// </summary>
    bool UpdateDropObject()
    {
        bool bResult = true;
        for (int i = 0; i < m_DropObjectList.Count; i++)
        {
            if (m_DropObjectList[i] != null)
            {
                bResult = false;
                if (m_DropObjectList[i].UpdateTransform())
                {
                    switch (m_DropObjectList[i].m_iType)
                    {
                        case 1:
                            break;
                        case 2:
                            m_pUI.m_iRewardItemCount++;
                            m_pUI.SetItemAmountLabel(m_pUI.m_iRewardItemCount);
                            break;
                        case 4:
                            m_pUI.m_iRewardCardCount++;
                            m_pUI.SetRobotAmountLabel(m_pUI.m_iRewardCardCount);
                            break;
                    }
                    Destroy(m_DropObjectList[i].gameObject);
                    m_DropObjectList[i] = null;
                }
            }
        }
        return bResult;
    }

    /// <summary>
    /// Sets a layer on an object and on all its descendants; used to put the attacker on the cut-in
    /// layer and back on layer 0.
    /// </summary>
    void _SetLayerToObject(GameObject obj, int layer)
    {
        if(obj == null)
        {
            return;
        }
        
        obj.layer = layer;
        foreach (Transform child in obj.transform)
        {
            if (child == null)
            {
                continue;
            }
            _SetLayerToObject(child.gameObject, layer);
        }
    }

	/// <summary>
	/// Starts the current action's main attack. Cut-in is requested when m_bIsAlwaysCutIn forces it
	/// or the message asks for it.
	/// </summary>
	public void DoAttack()
	{
        CCharacter attacker = GetCharacterByID(m_curBattleMessage.m_iCharacter);
        _Attack(attacker, m_curBattleMessage.m_iSkillID, m_bIsAlwaysCutIn || m_curBattleMessage.m_IsCutIn, m_curBattleMessage.m_Damage, _OnAttackEnd);
    }

    /// <summary>
    /// Plays the current action's combo attack without cut-in; its end clears the action.
    /// </summary>
    void DoCombat()
    {
        CCharacter character = GetCharacterByID(m_curBattleMessage.m_Combat.m_iCharacterIndex);
        _Attack(character, m_curBattleMessage.m_Combat.m_iSkillID, false, m_curBattleMessage.m_Combat.m_Damage, _OnCombatEnd);

		if (character != null && !character.IsDead())
        {
            if (character.m_CharCon != null)
            {
                character.m_CharCon.OnCombat();
            }
        }
    }

    /// <summary>
    /// Finds where an attacker should move. Only skills whose damage type is not 3 and whose range
    /// parameter is 2 move. Other skills, unknown skills and the case with no target give
    /// Vector3.zero.
    /// </summary>
    Vector3 _SkillMovePosition(int iAttackerIndex, int iSkillID, Dictionary<int, Damage> mapDamage)
    {
        int targetIndex = -1;

        if (CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry.ContainsKey(iSkillID))
        {
            CSkillEntry skill = CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry[iSkillID];
            if (skill.m_iDamageType != 3 && skill.m_iRangeParam == 2)
            {
                if (skill.m_iRangeParam2 == 5) // Single Target
                {
					// Single target: the first hit among front slots 0, 1, 2 of the players, then
					// 6, 7, 8 of the enemies, else the first key of the damage map.
					List<int> orderedIndex = new List<int>(){0, 1, 2, 6, 7, 8};
                    foreach (var item in orderedIndex)
                    {
                        if (mapDamage.ContainsKey(item))
                        {
                            targetIndex = item;
                            break;
                        }
                    }

                    if (targetIndex == -1)
                    {
                        foreach (var item in mapDamage.Keys)
                        {
                            targetIndex = item;
                            break;
                        }
                    }
                }
                else if (skill.m_iRangeParam2 == 6) // SplashTarget
                {
                    // Splash: a player attacker searches enemy slots (offset 6) and an enemy
                    // attacker searches player slots. The order is same column front, then front
                    // centre, left, right, then same column rear, then rear centre, left, right.
                    // An enemy in slot 7 (column 1) checks 1, then 1, 0, 2, then 4, then 4, 3, 5.
                    int iOffset = 0;
                    if (iAttackerIndex < m_iCharacterCount)
                    {
                        iOffset = m_iCharacterCount;
                    }

                    // same path column
                    if (mapDamage.ContainsKey(iAttackerIndex % 3 + iOffset))
                    {
						targetIndex = iAttackerIndex % 3 + iOffset;
                    }

                    // center path
                    if (targetIndex == -1)
                    {
						List<int> orderedIndex = new List<int>(){1 + iOffset, 0 + iOffset, 2 + iOffset};
                        foreach (var item in orderedIndex)
                        {
                            if (mapDamage.ContainsKey(item))
                            {
                                targetIndex = item;
                                break;
                            }
                        }
                    }

                    // rear path column
                    if (targetIndex == -1 && mapDamage.ContainsKey(iAttackerIndex % 3 + iOffset + 3))
                    {
						targetIndex = iAttackerIndex % 3 + iOffset + 3;
                    }

                    // rear path
                    if (targetIndex == -1)
                    {
						List<int> orderedIndex = new List<int>(){4 + iOffset, 3 + iOffset, 5 + iOffset};
                        foreach (var item in orderedIndex)
                        {
                            if (mapDamage.ContainsKey(item))
                            {
                                targetIndex = item;
                                break;
                            }
                        }
                    }
                }
            }
        }

        if (targetIndex != -1)
        {
            CCharacter objTarget = GetCharacterByID(targetIndex);
            if (objTarget)
            {
                return objTarget.GetForwardPosition();
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Cut-in start: sets the HUD speed to 1 and hides the HUD, puts the attacker on the CutIn
    /// layer at its unscaled size and switches the camera to cut-in mode. It then loads camera
    /// offset, rotation and duration from the cut-in table by the robot's pose, using the second
    /// set of values for enemy attackers.
    /// </summary>
    void _OnCharacterCutInSkillStart(bool bResult)
    {
        if (m_pUI != null)
		{
			m_pUI.SetSpeed(1);
            m_pUI.EnableHUD(false);
		}
        
        CCharacter character = GetCharacterByID(m_curBattleMessage.m_iCharacter);
        if (character != null)
        {
            // Set CutIn LAYER
            int iLayer = LayerMask.NameToLayer("CutIn");
            _SetLayerToObject(character.m_CharObj, iLayer);

            // Set Character
			m_iCameraLockWave = 9998;
			character.m_CharObj.transform.localScale = character.m_OriScale;

            m_CutInTimer = 0;
            
            int iPoseID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[character.m_iRobotID].m_iPoseID;
            
            if (CDaemon<CommonData>.Instance.m_pCutInDataTable.m_mapEntry.ContainsKey(iPoseID))
            {
                CCutInDataEntry cutInDataEntry = CDaemon<CommonData>.Instance.m_pCutInDataTable.m_mapEntry[iPoseID];
                if (m_curBattleMessage.m_iCharacter < m_iCharacterCount) 
                {
                    m_CutInCameraOffset = new Vector3(cutInDataEntry.m_fPX, cutInDataEntry.m_fPY, cutInDataEntry.m_fPZ);
                    m_CutInCameraAddRotate = new Vector3(cutInDataEntry.m_fRX, cutInDataEntry.m_fRY, cutInDataEntry.m_fRZ);
                    character.m_CharCon.m_fMaxCutInTime = cutInDataEntry.m_fTime;
                }
                else
                {
                    m_CutInCameraOffset = new Vector3(cutInDataEntry.m_fPX_2, cutInDataEntry.m_fPY_2, cutInDataEntry.m_fPZ_2);
                    m_CutInCameraAddRotate = new Vector3(cutInDataEntry.m_fRX_2, cutInDataEntry.m_fRY_2, cutInDataEntry.m_fRZ_2);
                    character.m_CharCon.m_fMaxCutInTime = cutInDataEntry.m_fTime_2;
                }
            }
        }
    }

    /// <summary>
    /// Cut-in end: restores boss scale and the default layer, returns the camera to the current
    /// wave, and restores the HUD and fighting speed.
    /// </summary>
    void _OnCharacterCutInSkillEnd(bool bResult)
    {
        CCharacter character = GetCharacterByID(m_curBattleMessage.m_iCharacter);
        if (character != null)
        {
            // Clear CutIn LAYER
			if(character.m_bBoss)
			{
				character.m_CharObj.transform.localScale = character.m_OriScale * character.m_fBossScale;
			}
            _SetLayerToObject(character.m_CharObj, 0);
            

            m_iCameraLockWave = m_iWave;
            m_pCamera.gameObject.SetActive(true);
            m_pCutInCamera.gameObject.SetActive(false);
			if(m_pCutInPlane.renderer)
			{
				m_pCutInPlane.renderer.enabled = false;
			}
            m_pCutInPlane.SetActive(false);
        }

        if (m_pUI != null)
        {
			m_pUI.SetSpeed(player.FightingSpeed);
            m_pUI.EnableHUD(true);
        }
    }

    /// <summary>
    /// Resolves target IDs to characters, dropping missing ones, finds the move position and starts
    /// a cut-in or a normal attack. If the attacker is null or not in the character table, the
    /// callback runs at once with false so the action chain still advances.
    /// </summary>
    bool _Attack(CCharacter attacker, int iSkillID, bool bCutIn, Dictionary<int, Damage> mapDamage, System.Action<bool> callback)
	{
		if (attacker != null && CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(attacker.m_iRobotID))
		{
            Dictionary<CCharacter, Damage> mapTarget = new Dictionary<CCharacter, Damage>();

            foreach (var item in mapDamage)
            {
				CCharacter character = GetCharacterByID(item.Key);
                if (character)
                {
					mapTarget.Add(character, item.Value);
				}
            }

            int iPoseID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[attacker.m_iRobotID].m_iPoseID;
            
            Vector3 vecMove = _SkillMovePosition(attacker.m_iFightingIndex, iSkillID, mapDamage);

		    // Cut-in also needs the player's cut-in option to be on.
		    if (bCutIn && CDaemon<OptionSetting>.Instance.Cutin)
            {
                return attacker.m_CharCon.CutInAttack(iSkillID, iPoseID, mapTarget, vecMove, _OnCharacterCutInSkillStart, _OnCharacterCutInSkillEnd, callback);
            }
            else
            {
                return attacker.m_CharCon.Attack(iSkillID, iPoseID, mapTarget, vecMove, callback);
            }
		}

        if (callback != null)
        {
            callback(false);
        }
		return false;
	}

	/// <summary>
	/// After the main attack: returns the attacker to the default layer and the camera to normal,
	/// which also covers attacks that had no cut-in. It then plays the counter, else the combo,
	/// else ends the action.
	/// </summary>
	void _OnAttackEnd(bool bResult)
	{
        if (m_curBattleMessage != null)
        {
            CCharacter attacker = GetCharacterByID(m_curBattleMessage.m_iCharacter);
            if (attacker != null)
            {
                _SetLayerToObject(attacker.m_CharObj, 0);
            }
            
            m_iCameraLockWave = m_iWave;
            m_pCamera.gameObject.SetActive(true);
            m_pCutInCamera.gameObject.SetActive(false);
            if(m_pCutInPlane.renderer)
			{
            	m_pCutInPlane.renderer.enabled = false;
			}
            m_pCutInPlane.SetActive(false);

            if (m_curBattleMessage.m_Counter != null)
            {
                CCharacter counterCharacter = GetCharacterByID(m_curBattleMessage.m_Counter.m_iCharacterIndex);
                _Attack(counterCharacter, m_curBattleMessage.m_Counter.m_iSkillID, false, m_curBattleMessage.m_Counter.m_Damage, _OnCounterEnd);

                if (counterCharacter != null && !counterCharacter.IsDead())
                {
                    if (counterCharacter.m_CharCon != null)
                    {
                        counterCharacter.m_CharCon.OnCounter();
                    }
                }
            }
            else if (m_curBattleMessage.m_Combat != null)
            {
                DoCombat();
            }
            else
            {
                m_curBattleMessage = null;
            }
        }
	}

	/// <summary>
	/// After a counter: plays the combo if there is one, otherwise the action ends.
	/// </summary>
	void _OnCounterEnd(bool bResult)
	{
        if (m_curBattleMessage != null)
        {
            if (m_curBattleMessage.m_Combat != null)
            {
                DoCombat();
            }
            else
            {
                m_curBattleMessage = null;
            }
        }
	}

	/// <summary>
	/// The combo is the last part of an action, so the action ends here.
	/// </summary>
	void _OnCombatEnd(bool bResult)
    {
        m_curBattleMessage = null;
	}

    /// <summary>
    /// Spawns a drop box at a world position and sends it flying to its HUD counter: type 2 to the
    /// item label, type 4 to the card label with a box tier from the card's table entry. Money and
    /// unknown types spawn nothing, and objects without a DropController are destroyed.
    /// </summary>
    public void ShowDropObject(int iDropType, int iDropValue, Vector3 pos, Vector3 dir)
	{
        // Drop Target
        string strName = string.Empty;
        
        Vector3 targetPos = Vector3.zero;
        
		switch (iDropType)
		{
		case 1:
			// Money
			return;
		case 2:
			// Woodbox
			strName = "box_wood";
			targetPos = m_pUI.m_ItemAmountLabel.transform.position;
			break;
		case 4:
			if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(iDropValue))
			{
				switch (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iDropValue].m_iBox)
				{
				case 1:
					strName = "box_bronze";
					break;
				case 2:
					strName = "box_copper";
					break;
				case 3:
					strName = "box_silver";
					break;
				case 4:
					strName = "box_gold";
					break;
				}
			}
			targetPos = m_pUI.m_RobotAmountLabel.transform.position;
			break;
		default:
			return;
		}
        
		UnityEngine.Object asset = Assets.Load("Model/" + strName);
		if (asset == null)
		{
			return;
		}
		
		GameObject obj = Instantiate(asset) as GameObject;
		if (obj == null)
		{
			return;
		}

		obj.transform.localPosition = pos;
        obj.transform.localEulerAngles = dir;
		DropController dropController = obj.GetComponent<DropController>();
		if (dropController != null)
        {
            dropController.m_TargetPos = targetPos;
            dropController.m_iType = iDropType;
            dropController.ChangePositionToUI(m_pUI.m_DialogPanel, m_pCamera, new Vector3(100, 100, 100));

			m_DropObjectList.Add(dropController);
        }
		else
        {
			Destroy(obj);
		}
    }

    /// <summary>
    /// Shows the 5-second win or lose effect and keeps it in m_ResultSFX so eResultSFX can remove
    /// it.
    /// </summary>
    void ShowResultSFX(EFightingResult eResult)
    {
        string sName = string.Empty;
        if(eResult == EFightingResult.eWin)
        {
            sName = "win";
        }
        else if(eResult == EFightingResult.eLose)
        {
            sName = "lose";
        }
        m_ResultSFX = ShowSFX(sName, Vector3.zero, new Vector3(750, 750, 320), 5f);
    }

	/// <summary>
	/// Loads an effect and spawns it under the damage panel, set to be destroyed after the given
	/// time. Returns null when the asset is missing.
	/// </summary>
	GameObject ShowSFX(string name, Vector3 pos, Vector3 scale, float time)
	{
		UnityEngine.Object asset = Assets.Load("SFX/" + name);
		if (asset != null)
		{
			GameObject obj = Instantiate(asset) as GameObject;
			if (obj != null)
			{
                if(m_pUI != null)
                {
				    obj.transform.parent = m_pUI.m_DamagePanel;
                }
				obj.transform.localPosition = pos;
				obj.transform.localScale = scale;
				Destroy(obj, time);
			}
			return obj;
		}
		return null;
	}

    /// <summary>
    /// With true, shows the next wave's 1-based number after a fight (wave 0 shows 2), except after
    /// the last wave. With false, resets the round label to 1.
    /// </summary>
    void ShowWaveLabel(bool bShow)
    {
        if (m_pUI != null)
        {
            if (bShow)
            {
                if (m_iWave < m_iWaveCount - 1)
                {
                    m_pUI.SetCurWaveLabel(m_iWave + 2);
                }
            }
            else
            {
                m_pUI.SetCurRoundLabel(1);
            }
        }
    }

	/// <summary>
	/// Scoring consists of the battle result screen.
	/// </summary>
	void Score(EFightingResult result)
	{
		_OpenUIBattleResult();
	}

    void _OnUISubFriendResultRobotInfoTileClick(CardInfoTileController sender)
    {
		UICharacterAttr uiCharacterAttr = m_pUI.OpenUICharacterAttr();
		if(uiCharacterAttr != null)
		{
			uiCharacterAttr.onClose = delegate() {
				Destroy(uiCharacterAttr.gameObject);
				uiCharacterAttr = null;
			};
			uiCharacterAttr.ShowRobot(sender.m_iInfoID, sender.Level, sender.m_iActiveSkillLevel);
		}
    }
    
    void _OnUISubFriendResultHumanInfoTileClick(CardInfoTileController sender)
    {
		UICharacterAttr uiCharacterAttr = m_pUI.OpenUICharacterAttr();
		if(uiCharacterAttr != null)
		{
			uiCharacterAttr.onClose = delegate() {
				Destroy(uiCharacterAttr.gameObject);
				uiCharacterAttr = null;
			};
			uiCharacterAttr.ShowHuman(sender.m_iInfoID);
		}
    }

	/// <summary>
	/// After the result screen: a friend assistant leads to the friend result, any other assistant
	/// to the add-friend offer, and no assistant ends scoring. With no player nothing follows.
	/// </summary>
	void _OnUIBattleResultEnd()
	{
		if(m_PC == null)
		{
			return;
		}
		
		if(m_PC.m_Assistant == null)
		{
			_OnUISubFriendResultEnd();
			return;
		}
		
		if(m_PC.m_Assistant.m_bFriend)
		{
			_OpenUISubFriendResult();
		}
		else
		{
			_OpenUISubAddFriend();
		}
	}

    /// <summary>
    /// The end of either friend dialog releases eWaitScore.
    /// </summary>
    void _OnUISubFriendResultEnd()
    {
		m_bScoreEnd = true;
    }

    void _OnUISubAddFriendRobotInfoTileClick(CardInfoTileController sender)
    {
		UICharacterAttr uiCharacterAttr = m_pUI.OpenUICharacterAttr();
		if(uiCharacterAttr != null)
		{
			uiCharacterAttr.onClose = delegate() {
				Destroy(uiCharacterAttr.gameObject);
				uiCharacterAttr = null;
			};
			uiCharacterAttr.ShowRobot(sender.m_iInfoID, sender.Level, sender.m_iActiveSkillLevel);
		}
    }
    
    void _OnUISubAddFriendHumanInfoTileClick(CardInfoTileController sender)
    {
		UICharacterAttr uiCharacterAttr = m_pUI.OpenUICharacterAttr();
		if(uiCharacterAttr != null)
		{
			uiCharacterAttr.onClose = delegate() {
				Destroy(uiCharacterAttr.gameObject);
				uiCharacterAttr = null;
			};
			uiCharacterAttr.ShowHuman(sender.m_iInfoID);
		}
    }

    /// <summary>
    /// Only writes a log line.
    /// </summary>
    void _OnUISubAddFriendBeforeEnd(UISubAddFriendController sender)
    {
        Debug.Log("UISubAddFriend before end...");
    }

    void _OnUISubAddFriendEnd()
    {
		m_bScoreEnd = true;
    }
}
