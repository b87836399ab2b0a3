/*
 * Drives a character-creation screen as a step machine: the player picks a human, then a robot,
 * then enters a fleet name and confirms, and the account creates the player before the game
 * starts. Awake reads option ID lists from settings, fills names and icons, and queues an asset
 * download whose finish callback spawns the scene and preview models and sets m_bInit, which gates
 * the selection handlers. NextStep and BackStep slide panels with TweenPosition and move m_eStep.
 * Update polls the account's create flag and the app's load state to go through WaitCreatePlayer,
 * Final and End, where the new guide is started. iSex and iRobot hold the current picks and index
 * both ID lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UICreateCharacter : MonoBehaviour, INewGuideListener
{
	public GameObject m_SelectHuman = null;
	public GameObject m_SelectRobot = null;
	public GameObject m_EnterFleetName = null;
	public GameObject m_Final = null;
	public GameObject m_BackButton = null;
	public GameObject m_SelectedCharacters = null;
	
	public UISprite m_Background = null;
	public UIImageButton m_NextButton = null;
	public UILabel m_NextButtonLabel = null;
	public UISprite m_SelectedHuman = null;
	public UISprite m_SelectedRobot = null;
	public UILabel m_ConfirmLabel = null;
	public UILabel m_FleetNameInput = null;
	public UILabel m_FleetName = null;
	public UILabel m_HumanName = null;
	public UILabel m_RobotName = null;
	public UILabel m_MaleName = null;
	public UILabel m_FemaleName = null;
	public UILabel m_Robot1Name = null;
	public UILabel m_Robot2Name = null;
	public UILabel m_Robot3Name = null;
	public UILabel m_HumanInfo = null;
	public UILabel m_RobotInfo = null;
	public GameObject m_Robot1Icon = null;
	public GameObject m_Robot2Icon = null;
	public GameObject m_Robot3Icon = null;
	public GameObject m_Robot1JobIcon = null;
	public GameObject m_Robot2JobIcon = null;
	public GameObject m_Robot3JobIcon = null;
	public UILoading m_uiLoading = null;

    public GameObject CharacterAttr = null;        // 人物属性
    private Transform m_tfUICharAttr = null;         // 人物属性

    private bool m_bInit = false;
	
	/// <summary>
	/// Each inner list is one selectable option's character IDs. Only element [0] drives the name,
	/// icon and model, but every ID is preloaded. Awake indexes human options [0] and [1] and robot
	/// options [0] to [2], so the settings must supply at least two and three options.
	/// </summary>
	private List<List<int>> m_HumanID = new List<List<int>>();
	private List<List<int>> m_RobotID = new List<List<int>>();
	
	/// <summary>
	/// NextStep advances SelectHuman, SelectRobot, EnterFleetName, CreatePlayer and
	/// WaitCreatePlayer. Update then moves WaitCreatePlayer to Final to End. A failed create
	/// callback drops back to CreatePlayer.
	/// </summary>
	enum eStep
	{
		SelectHuman = 0,
		SelectRobot,
		EnterFleetName,
		CreatePlayer,
		WaitCreatePlayer,
		Final,
		End,
	}
	
	private eStep m_eStep = eStep.SelectHuman;
	
	/// <summary>
	/// Preview models for the selection panels. The chosen one is shown by scaling it up and the
	/// rest are hidden by scaling to 0.001, so all of them stay alive.
	/// </summary>
	private CCharacter[] m_HumanModel = new CCharacter[2];
	private CCharacter[] m_RobotModel = new CCharacter[3];

	private Vector3 m_NameInputOriPosition = new Vector3();
	
	private void Awake()
	{
		// Width follows screen height at a 1365:768 ratio. Height 768 gives width 1365, and height
		// 1080 gives 1080 / 768 * 1365 ≈ 1919.5.
		m_Background.transform.localScale = new Vector3(CDaemon<CommonData>.Instance.ScreenHeight / 768.0f * 1365.0f, CDaemon<CommonData>.Instance.ScreenHeight, 1.0f);

        CDaemon<CommonData>.Instance.LoadTableAsync();
		// The prompt text has %NUM replaced by the name-length setting. Update and NextStep
		// compare the input against this exact string to tell that no name was typed.
		m_sDefaultInput = CDaemon<CommonData>.Instance.UIContent(12001).Replace("%NUM", CDaemon<CommonData>.Instance.GetSetting("PlayerNameLength"));
		
		m_FleetNameInput.text = m_sDefaultInput;
		
		// parse config
		CJsonValue jsonValue = CDaemon<CommonData>.Instance.GetSettingAsJsonValue("CreateCharacterHumanID");
		// Each element of the setting's list is treated as a nested list whose values go through
		// Convert.ToInt32. For example, [[5,6],[7]] yields two options, the first holding IDs 5
		// and 6.
		foreach (var x in jsonValue.GetList())
		{
			List<object> lst = x as List<object>;
			List<int> data = new List<int>();
			foreach (var y in lst)
			{
				data.Add(Convert.ToInt32(y));
			}
			m_HumanID.Add(data);
		}
		jsonValue = CDaemon<CommonData>.Instance.GetSettingAsJsonValue("CreateCharacterRobotID");
		foreach (var x in jsonValue.GetList())
		{
			List<object> lst = x as List<object>;
			List<int> data = new List<int>();
			foreach (var y in lst)
			{
				data.Add(Convert.ToInt32(y));
			}
			m_RobotID.Add(data);
		}
		
		// set name
		m_MaleName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_HumanID[0][0]].m_sCharacterName;
		m_FemaleName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_HumanID[1][0]].m_sCharacterName;
		m_Robot1Name.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_RobotID[0][0]].m_sCharacterName;
		m_Robot2Name.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_RobotID[1][0]].m_sCharacterName;
		m_Robot3Name.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_RobotID[2][0]].m_sCharacterName;
		// The header labels start on option 0, matching the default iSex and iRobot of 0 and the
		// models LoadHumanModel and LoadRobotModel show at full size.
		m_HumanName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_HumanID[0][0]].m_sCharacterName;
		m_RobotName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_RobotID[0][0]].m_sCharacterName;
		
		// set icon
		UIIconTextureLoader Robot1IconLoader = m_Robot1Icon.AddComponent<UIIconTextureLoader>();
		// Each head-icon callback captures its own loader and sets it to 85×85 once the texture
		// has loaded.
		Robot1IconLoader.OnIconLoaded = delegate(UIIconTextureLoader loader)
		{
			Robot1IconLoader.transform.localScale = new Vector3(85.0f, 85.0f, 1.0f);
		};
		Robot1IconLoader.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_RobotID[0][0]].HeadIcon;
		UIIconTextureLoader Robot2IconLoader = m_Robot2Icon.AddComponent<UIIconTextureLoader>();
		Robot2IconLoader.OnIconLoaded = delegate(UIIconTextureLoader loader)
		{
			Robot2IconLoader.transform.localScale = new Vector3(85.0f, 85.0f, 1.0f);
		};
		Robot2IconLoader.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_RobotID[1][0]].HeadIcon;
		UIIconTextureLoader Robot3IconLoader = m_Robot3Icon.AddComponent<UIIconTextureLoader>();
		Robot3IconLoader.OnIconLoaded = delegate(UIIconTextureLoader loader)
		{
			Robot3IconLoader.transform.localScale = new Vector3(85.0f, 85.0f, 1.0f);
		};
		Robot3IconLoader.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_RobotID[2][0]].HeadIcon;
		
		UIIconTextureLoader Robot1JobIconLoader = m_Robot1JobIcon.AddComponent<UIIconTextureLoader>();
		// Job icons use the job type string as their icon ID, not HeadIcon, and are drawn at half
		// alpha once loaded.
		Robot1JobIconLoader.OnIconLoaded = delegate(UIIconTextureLoader loader)
		{
			UITexture texture = m_Robot1JobIcon.GetComponent<UITexture>();
			texture.alpha = 0.5f;
		};
		Robot1JobIconLoader.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_RobotID[0][0]].m_sJobTypeString;
		UIIconTextureLoader Robot2JobIconLoader = m_Robot2JobIcon.AddComponent<UIIconTextureLoader>();
		Robot2JobIconLoader.OnIconLoaded = delegate(UIIconTextureLoader loader)
		{
			UITexture texture = m_Robot2JobIcon.GetComponent<UITexture>();
			texture.alpha = 0.5f;
		};
		Robot2JobIconLoader.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_RobotID[1][0]].m_sJobTypeString ;
		UIIconTextureLoader Robot3JobIconLoader = m_Robot3JobIcon.AddComponent<UIIconTextureLoader>();
		Robot3JobIconLoader.OnIconLoaded = delegate(UIIconTextureLoader loader)
		{
			UITexture texture = m_Robot3JobIcon.GetComponent<UITexture>();
			texture.alpha = 0.5f;
		};
		Robot3JobIconLoader.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_RobotID[2][0]].m_sJobTypeString;
		
		// loading
		if (m_uiLoading != null)
			m_uiLoading.AutoClose = false;
		
		// make resource list
		List<string> resource = CDaemon<CommonData>.Instance.GetAssetList("CreateCharacter");
		// Every ID in every option list, not just the first, is added to the asset list, so all
		// variants load with the eCreateCharacter pose before models are built.
		foreach (var x in m_HumanID)
		{
			foreach (var y in x)
			{
				CDaemon<CommonData>.Instance.GetCharacterAssetList(y, ref resource, EPoseType.eCreateCharacter, false, false);
			}
		}
		foreach (var x in m_RobotID)
		{
			foreach (var y in x)
			{
				CDaemon<CommonData>.Instance.GetCharacterAssetList(y, ref resource, EPoseType.eCreateCharacter, false, false);
			}
		}
		// The music path comes from the current scene's name. onFinish uses the same lookup for
		// PlayBGM, so the loaded track is the one played.
		resource.Add("Sound/bgm/" + CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName));
		resource.Add("Scene/CreateCharacterScene");
		// Holds the UI created on a download error. onError creates it only when none exists, and
		// the next progress tick or onFinish destroys it.
		GameObject connector = null;
		// Only onFinish builds the scene and models and sets m_bInit. Until it runs, the OnSelect
		// handlers ignore toggles, because ChangeHumanModel and ChangeRobotModel need the model
		// arrays filled.
		Assets.InceptTasks(resource, new Assets.Listener()
		{
			onProgress = (float progress) => 
			{
				if (m_uiLoading != null)
					m_uiLoading.LoadingProgress(progress);
				if (connector != null)
					Destroy(connector);
			},
			onFinish = () =>
			{
				// scene
				var res = Assets.Load("Scene/CreateCharacterScene");
				// If the scene asset is missing, nothing is instantiated, but the models, music
				// and m_bInit still go ahead.
				if (res != null)
					GameObject.Instantiate(res);
				if (connector != null)
					Destroy(connector);
				
				// load human model
				LoadHumanModel();
				
				// load robot model
				LoadRobotModel();
				
				// play bgm
				CDaemon<GameSoundManager>.Instance.PlayBGM(CDaemon<CommonData>.Instance.m_pSceneMusicTable.SceneMusic(Application.loadedLevelName));
				
				m_bInit = true;
				
				// close
				if (m_uiLoading != null)
					m_uiLoading.Close();
			},
			onError = (string error) => 
			{
				if (connector == null)
                    connector = CDaemon<GameApp>.Instance.UIConnect();
			},
		});
		

		
		// intro
		m_HumanInfo.text = CDaemon<CommonData>.Instance.UIContent(15001);
		m_RobotInfo.text = CDaemon<CommonData>.Instance.UIContent(15002);
		UIInput input = m_FleetNameInput.gameObject.GetComponent<UIInput>();
		// The field accepts five characters beyond the configured limit, and NextStep then rejects
		// the overlong name with a message. With a limit of 8, up to 13 characters can be typed.
		if (input != null)
			input.maxChars = int.Parse(CDaemon<CommonData>.Instance.GetSetting("PlayerNameLength")) + 5;

		m_NameInputOriPosition = m_FleetNameInput.transform.parent.localPosition;
	}
	
	private void Update()
	{
		if (m_eStep == eStep.EnterFleetName)
		{
			{
				// Next stays disabled only during EnterFleetName, while the text is still the
				// prompt or a lone "|". BackStep re-enables it when leaving that step.
				if (m_FleetNameInput.text == m_sDefaultInput || m_FleetNameInput.text == "|")
				{
					m_NextButton.isEnabled = false;
				}
				else
				{
					m_NextButton.isEnabled = true;
				}
			}
		}
		
		// Polled every frame. Once the account reports creation finished while this screen is
		// waiting, game initialisation starts and the step becomes Final.
		if (CDaemon<CAccount>.Instance.m_bCreatePlayerFinish && m_eStep == eStep.WaitCreatePlayer)
		{
			EnterGame();
			m_eStep = eStep.Final;
		}

		// load finish
		if (CDaemon<GameApp>.Instance.IsLoadFinished() && m_eStep == eStep.Final)
		{
			// Setting End first makes this block run only once. The guide is created, this
			// listener registered, the guide begun and the create-character event sent.
			m_eStep = eStep.End;

			CDaemon<GameApp>.Instance.CreateNewGuide();
			CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
			CDaemon<GameApp>.Instance.GetNewGuide().Begin();

			CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_CREATE_CHARACTER, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Each forward step tweens the current panel to x = -2000 and the next to x = 0 over 0.5 s.
	/// BackStep reverses this by sending panels to x = +2000.
	/// </summary>
	void NextStep()
	{
		switch (m_eStep)
		{
		case eStep.SelectHuman:
			TweenPosition.Begin(m_SelectHuman, 0.5f, new Vector3(-2000.0f, 0.0f, 0.0f));
			TweenPosition.Begin(m_SelectRobot, 0.5f, new Vector3(0.0f, 0.0f, 0.0f));
            // The back button is shown by scaling it to 1 here and hidden in BackStep by scaling
            // it to 0.001.
            m_BackButton.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			m_eStep = eStep.SelectRobot;
			break;
		case eStep.SelectRobot:
			TweenPosition.Begin(m_SelectRobot, 0.5f, new Vector3(-2000.0f, 0.0f, 0.0f));
			TweenPosition.Begin(m_EnterFleetName, 0.5f, new Vector3(0.0f, 0.0f, 0.0f));
			TweenPosition.Begin(m_SelectedCharacters, 0.5f, new Vector3(0.0f, 0.0f, 0.0f));
			m_eStep = eStep.EnterFleetName;
			break;
		case eStep.EnterFleetName:
			// An overlong name pops a message naming ToManyWord as its callback and keeps the
			// step. A name equal to the prompt does nothing. Only other text advances to the
			// confirm panel.
			if (m_FleetNameInput.text.Length > int.Parse(CDaemon<CommonData>.Instance.GetSetting("PlayerNameLength")))
			{
				CDaemon<GameApp>.Instance.UIMessage( 
					m_EnterFleetName.transform, 
					CDaemon<CommonData>.Instance.UIContent(15005).Replace("%MAX", CDaemon<CommonData>.Instance.GetSetting("PlayerNameLength")), 
					gameObject, 
					"ToManyWord");
			}
			else if (m_FleetNameInput.text != m_sDefaultInput)
			{
				TweenPosition.Begin(m_EnterFleetName, 0.5f, new Vector3(-2000.0f, 0.0f, 0.0f));
				TweenPosition.Begin(m_Final, 0.5f, new Vector3(0.0f, 0.0f, 0.0f));
				m_ConfirmLabel.enabled = true;
				// The confirmed name is copied to m_FleetName, and the CreatePlayer case sends
				// this label's text rather than the input's.
				m_FleetName.text = m_FleetNameInput.text;
				m_NextButtonLabel.text = CDaemon<CommonData>.Instance.UIContent(12002);
				m_eStep = eStep.CreatePlayer;
			}
			break;
		case eStep.CreatePlayer:
			// The step moves to WaitCreatePlayer straight after the request. The error callback in
			// CreatePlayer resets it to CreatePlayer so that Next retries.
			CreatePlayer(iSex, iRobot, m_FleetName.text);
			m_eStep = eStep.WaitCreatePlayer;
			break;
		}
	}
	
	/// <summary>
	/// Mirrors NextStep one step back. It does nothing at SelectHuman, and WaitCreatePlayer and
	/// later steps cannot be undone.
	/// </summary>
	void BackStep()
	{
		switch (m_eStep)
		{
		case eStep.SelectHuman:
			break;
		case eStep.SelectRobot:
			TweenPosition.Begin(m_SelectHuman, 0.5f, new Vector3(0.0f, 0.0f, 0.0f));
			TweenPosition.Begin(m_SelectRobot, 0.5f, new Vector3(2000.0f, 0.0f, 0.0f));
            m_BackButton.transform.localScale = new Vector3(0.001f, 0.001f, 1.0f);
			m_eStep = eStep.SelectHuman;
			break;
		case eStep.EnterFleetName:
			TweenPosition.Begin(m_SelectRobot, 0.5f, new Vector3(0.0f, 0.0f, 0.0f));
			TweenPosition.Begin(m_EnterFleetName, 0.5f, new Vector3(2000.0f, 0.0f, 0.0f));
			TweenPosition.Begin(m_SelectedCharacters, 0.5f, new Vector3(2000.0f, 0.0f, 0.0f));
			// Update manages Next only during EnterFleetName, so leaving that step could otherwise
			// leave the button disabled.
			m_NextButton.isEnabled = true;
			m_eStep = eStep.SelectRobot;
			break;
		case eStep.CreatePlayer:
			TweenPosition.Begin(m_EnterFleetName, 0.5f, new Vector3(0.0f, 0.0f, 0.0f));
			TweenPosition.Begin(m_Final, 0.5f, new Vector3(2000.0f, 0.0f, 0.0f));
			m_ConfirmLabel.enabled = false;
			// Restores the Next label that NextStep switched to text 12002 on reaching the confirm
			// panel.
			m_NextButtonLabel.text = CDaemon<CommonData>.Instance.UIContent(12003);
			m_eStep = eStep.EnterFleetName;
			break;
		}
	}
	
	/// <summary>
	/// Callback named in the name-length message from NextStep. It does nothing.
	/// </summary>
	public void ToManyWord()
	{
	}
	
	/// <summary>
	/// Builds both human options in the select panel, with option 0 at scale 1000 and option 1
	/// hidden at 0.001. A third copy of option 0 goes to the summary panel at scale 750.
	/// </summary>
	void LoadHumanModel()
	{
		m_HumanModel[0] = CDaemon<GameApp>.Instance.CreateCharacter(
			0,
			m_HumanID[0][0],
			2, 
			EPoseType.eCreateCharacter);
		if (m_HumanModel[0] != null)
		{
			m_HumanModel[0].SetParent(m_SelectHuman);
			m_HumanModel[0].SetLocalTrasform(new Vector3(162.0f, -86.0f, 200.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(1000.0f, 1000.0f, 1000.0f));
		}
		
		m_HumanModel[1] = CDaemon<GameApp>.Instance.CreateCharacter(
			0,
			m_HumanID[1][0],
			2, 
			EPoseType.eCreateCharacter);
		if (m_HumanModel[1] != null)
		{
			m_HumanModel[1].SetParent(m_SelectHuman);
			m_HumanModel[1].SetLocalTrasform(new Vector3(162.0f, -86.0f, 200.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(0.001f, 0.001f, 0.001f));
		}
		
		m_SelectedHumanModel = CDaemon<GameApp>.Instance.CreateCharacter(
			0,
			m_HumanID[0][0],
			2,
			EPoseType.eCreateCharacter);
		if (m_SelectedHumanModel != null)
		{
			m_SelectedHumanModel.SetParent(m_SelectedCharacters);
			m_SelectedHumanModel.SetLocalTrasform(new Vector3(-60.0f, -115.0f, 200.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(750.0f, 750.0f, 750.0f));
		}
	}
	
	/// <summary>
	/// Same layout as LoadHumanModel, but the robot ID is the first argument of CreateCharacter.
	/// Option 0 is shown at 500, options 1 and 2 are hidden, and a summary copy is created at 500.
	/// </summary>
	void LoadRobotModel()
	{
		m_RobotModel[0] = CDaemon<GameApp>.Instance.CreateCharacter(
			m_RobotID[0][0],
			0,
			1, 
			EPoseType.eCreateCharacter);
		if (m_RobotModel[0] != null)
		{
			m_RobotModel[0].SetParent(m_SelectRobot);
			m_RobotModel[0].SetLocalTrasform(new Vector3(155.0f, -100.0f, 300.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(500.0f, 500.0f, 500.0f));
		}
		
		m_RobotModel[1] = CDaemon<GameApp>.Instance.CreateCharacter(
			m_RobotID[1][0],
			0,
			1, 
			EPoseType.eCreateCharacter);
		if (m_RobotModel[1] != null)
		{
			m_RobotModel[1].SetParent(m_SelectRobot);
			m_RobotModel[1].SetLocalTrasform(new Vector3(155.0f, -100.0f, 300.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(0.001f, 0.001f, 0.001f));
		}
		
		m_RobotModel[2] = CDaemon<GameApp>.Instance.CreateCharacter(
			m_RobotID[2][0],
			0,
			1, 
			EPoseType.eCreateCharacter);
		if (m_RobotModel[2] != null)
		{
			m_RobotModel[2].SetParent(m_SelectRobot);
			m_RobotModel[2].SetLocalTrasform(new Vector3(155.0f, -100.0f, 300.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(0.001f, 0.001f, 0.001f));
		}
		
		m_SelectedRobotModel = CDaemon<GameApp>.Instance.CreateCharacter(
			m_RobotID[0][0],
			0,
			1,
			EPoseType.eCreateCharacter);
		if (m_SelectedRobotModel != null)
		{
			m_SelectedRobotModel.SetParent(m_SelectedCharacters);
			m_SelectedRobotModel.SetLocalTrasform(new Vector3(100.0f, -115.0f, 300.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(500.0f, 500.0f, 500.0f));
		}
	}
	
	/// <summary>
	/// index must be 0 or 1. All previews are shrunk, then the chosen one is grown. The summary
	/// copy is destroyed and rebuilt from m_HumanID[index][0] instead of being reused.
	/// </summary>
	void ChangeHumanModel(int index)
	{
		for (int i=0; i<2; ++i)
		{
			m_HumanModel[i].SetLocalTrasform(new Vector3(162.0f, -86.0f, 200.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(0.001f, 0.001f, 0.001f));
		}
		m_HumanModel[index].SetLocalTrasform(new Vector3(162.0f, -86.0f, 200.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(1000.0f, 1000.0f, 1000.0f));
		
		// 先删除
		m_SelectedHumanModel.DestroyCharacter();
		
		m_SelectedHumanModel = CDaemon<GameApp>.Instance.CreateCharacter(
			0,
			m_HumanID[index][0],
			2,
			EPoseType.eCreateCharacter);
		if (m_SelectedHumanModel != null)
		{
			m_SelectedHumanModel.SetParent(m_SelectedCharacters);
			m_SelectedHumanModel.SetLocalTrasform(new Vector3(-60.0f, -115.0f, 200.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(750.0f, 750.0f, 750.0f));
		}
	}
	
	/// <summary>
	/// index must be 0 to 2. Works like ChangeHumanModel for the three robot previews and the robot
	/// summary copy.
	/// </summary>
	void ChangeRobotModel(int index)
	{
		for (int i=0; i<3; ++i)
		{
			m_RobotModel[i].SetLocalTrasform(new Vector3(155.0f, -100.0f, 300.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(0.001f, 0.001f, 0.001f));
		}
		m_RobotModel[index].SetLocalTrasform(new Vector3(155.0f, -100.0f, 300.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(500.0f, 500.0f, 500.0f));
		
		// 先删除
		m_SelectedRobotModel.DestroyCharacter();
		
		m_SelectedRobotModel = CDaemon<GameApp>.Instance.CreateCharacter(
			m_RobotID[index][0],
			0,
			1,
			EPoseType.eCreateCharacter);
		if (m_SelectedRobotModel != null)
		{
			m_SelectedRobotModel.SetParent(m_SelectedCharacters);
			m_SelectedRobotModel.SetLocalTrasform(new Vector3(100.0f, -115.0f, 300.0f), new Vector3(10.0f, 180.0f, 0.0f), new Vector3(500.0f, 500.0f, 500.0f));
		}
	}
	
	/// <summary>
	/// Toggle callbacks also fire with state false for the option losing selection, so only the
	/// true call acts. Calls before m_bInit are ignored because no models exist yet.
	/// </summary>
	public void OnSelectMale(bool state)
	{
		if (state && m_bInit)
		{
			iSex = 0;
			m_HumanName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_HumanID[0][0]].m_sCharacterName;
			m_HumanInfo.text = CDaemon<CommonData>.Instance.UIContent(15001);
			ChangeHumanModel(0);
		}
	}
	public void OnSelectFemale(bool state)
	{
		if (state && m_bInit)
		{
			iSex = 1;
			m_HumanName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_HumanID[1][0]].m_sCharacterName;
			m_HumanInfo.text = CDaemon<CommonData>.Instance.UIContent(15001);
			ChangeHumanModel(1);
		}
	}
	public void OnSelectRobot1(bool state)
	{
		if (state && m_bInit)
		{
			iRobot = 0;
			m_RobotName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_RobotID[0][0]].m_sCharacterName;
			m_RobotInfo.text = CDaemon<CommonData>.Instance.UIContent(15002);
			ChangeRobotModel(0);
		}
	}
	public void OnSelectRobot2(bool state)
	{
		if (state && m_bInit)
		{
			iRobot = 1;
			m_RobotName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_RobotID[1][0]].m_sCharacterName;
			// Each robot option has its own info text (15002 to 15004), whereas both human options
			// show 15001.
			m_RobotInfo.text = CDaemon<CommonData>.Instance.UIContent(15003);
			ChangeRobotModel(1);
		}
	}
	public void OnSelectRobot3(bool state)
	{
		if (state && m_bInit)
		{
			iRobot = 2;
			m_RobotName.text = CDaemon<CommonData>.Instance.m_pCharacterDataNameTable.m_mapEntry[m_RobotID[2][0]].m_sCharacterName;
			m_RobotInfo.text = CDaemon<CommonData>.Instance.UIContent(15004);
			ChangeRobotModel(2);
		}
	}
	
	/// <summary>
	/// The parameters shadow the iSex and iRobot fields. A nonzero errorCode shows message 12004
	/// and returns to CreatePlayer. Success is picked up by Update through m_bCreatePlayerFinish.
	/// </summary>
	public void CreatePlayer(int iSex, int iRobot, string sFleetName)
	{
		CDaemon<CAccount>.Instance.CreatePlayer(iSex, iRobot, sFleetName, delegate(int errorCode)
		{
			if (errorCode != 0)
			{
				CDaemon<GameApp>.Instance.UIMessage(
					transform, 
					CDaemon<CommonData>.Instance.UIContent(12004),
				    null,
					string.Empty);
				m_eStep = eStep.CreatePlayer;
			}
		});
	}

    /// <summary>
    /// 显示人物属性
    /// </summary>
    public void OnHumanClick()
    {
        // m_bClicked blocks a second attribute card, whether human or robot, until OnCardClose
        // clears it.
        if (m_bClicked)
            return;

        m_bClicked = true;

        // Shows the first ID of the currently picked human option.
        ShowCharacterAttr(m_HumanID[iSex][0]);
    }
    public void OnRobotClick()
    {
        if (m_bClicked)
            return;

        m_bClicked = true;

        ShowCharacterAttr(m_RobotID[iRobot][0]);
    }
    /// <summary>
    /// IDs missing from the character table are ignored. The card is parented under CharacterAttr.
    /// Character type 1 shows the robot view, type 2 the human view, and any other type shows
    /// neither.
    /// </summary>
    private void ShowCharacterAttr(int ID)
    {
        if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(ID) == false)
            return;

        GameObject prefabCard = CDaemon<CUITool>.Instance.GetUIAsset("ScenePageData/UICharacterAttr/UICharacterAttr");
        if (prefabCard != null)
        {
            GameObject objCard = (Instantiate(prefabCard) as GameObject);
            m_tfUICharAttr = objCard.transform;
            m_tfUICharAttr.parent = CharacterAttr.transform;
            m_tfUICharAttr.localPosition = new Vector3(0, 0, 0);
            m_tfUICharAttr.localScale = Vector3.one;
            UICharacterAttr cardInfo = m_tfUICharAttr.GetComponent<UICharacterAttr>();
            if (cardInfo != null)
            {
                cardInfo.onClose = OnCardClose;
                if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[ID].m_iCharacterType == 1)
                {
                    cardInfo.ShowRobot(ID);
                }
                else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[ID].m_iCharacterType == 2)
                {
                    cardInfo.ShowHuman(ID);
                }
            }
        }
    }

    // 卡牌关闭
    private void OnCardClose()
    {
        // Clears m_bClicked only when a card exists, then destroys the card and forgets its
        // transform.
        if (m_tfUICharAttr != null)
        {
            m_bClicked = false;

            Destroy(m_tfUICharAttr.gameObject);
            m_tfUICharAttr = null;
        }
    }

	/// <summary>
	/// Starts game initialisation. Update waits for IsLoadFinished before starting the guide.
	/// </summary>
	public void EnterGame()
	{
		CDaemon<GameApp>.Instance.Initialize(null);
	}
	
	/// <summary>
	/// Any exception from the guide lookup is swallowed, so destruction finishes even if the app or
	/// guide is already gone.
	/// </summary>
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);

		try
		{
			if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
				CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
		}
		catch
		{
		}
	}
	
	bool m_bClicked = false;
	bool m_bChangePos = false;
	/// <summary>
	/// Indices into m_HumanID and m_RobotID for the current picks. They default to 0, matching the
	/// option shown first.
	/// </summary>
	int iSex = 0;
	int iRobot = 0;
	string sFleetName = string.Empty;

	CCharacter m_SelectedHumanModel = null;
	CCharacter m_SelectedRobotModel = null;
	
	private string m_sDefaultInput = string.Empty;
	#region INewGuideListener
	/// <summary>
	/// Identifies this listener to the new guide. The other interface members below are empty.
	/// </summary>
	public string GetInterfaceName()
	{
		return "UICreateCharacter";
	}
	
	public GameObject GetGameObject()
	{
		return gameObject;
	}
	
	public void BeforePlayAVG()
	{
	
	}
	
	public void AfterPlayAVG()
	{
	
	}
	
	public void EnableUI(int iUIID)
	{
	
	}
	
	public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
	{
	
	}
	
	public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
	{
	
	}
	#endregion
}
