using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using System.Xml;
using Game.MissionDefines;
using Game.AVGDialogDefines;

using MiniJSON;

public class CommonData : CDaemon<CommonData>
{
    public string AppID = "YOUR_APP_ID";
    public string sGameURL = "https://itunes.apple.com/us/app/m2shen-jia-zhan-ji/idYOUR_APP_ID?ls=1&mt=8";
    public string sGameName = "M2 Legend of Mech Heroes";

    public int groupSize = 5;

    private bool m_bMemoryLeakDetect = false;
    public EFightingType m_eType = EFightingType.E_NORMAL;
    private System.Action<string> m_OnSceneLoaded = null;

    //Data
    private static readonly string randomToken = UnityEngine.Random.Range(0, int.MaxValue).ToString();
    private string m_sCurScene = String.Empty;
    public bool m_bLoadSceneFinished = true;
    public bool m_bReady = false;
    public bool m_bBscReady = false;

    public String m_sNextScene = String.Empty;
    public System.Action<string> OnSceneLoadCallback
    {
        get { return m_OnSceneLoaded; }
        set { m_OnSceneLoaded = value; }
    }

    // data 
    public BscDataParser m_pBscData = new BscDataParser();
    public CSceneAssetTable m_pSceneAssetTable = new CSceneAssetTable();
    public CUIAssetTable m_pUIAssetTable = new CUIAssetTable();
    public CCharacterDataTable m_pCharacterDataTable = new CCharacterDataTable();
    public CCharacterAttributeTable m_pCharacterAttributeTable = new CCharacterAttributeTable();
    public CCharacterDataNameTable m_pCharacterDataNameTable = new CCharacterDataNameTable();
    public CSkillTable m_pSkillTable = new CSkillTable();
    public CSkillTipTable m_pSkillTipTable = new CSkillTipTable();
    public CSignInGiftTable m_pSignInGiftTable = new CSignInGiftTable();
    public CLoadingTipTable m_pLoadingTipTable = new CLoadingTipTable();
    public readonly WorldMapTable WorldMap = new WorldMapTable();
    public readonly WorldMapNameTable WorldMapName = new WorldMapNameTable();

    public readonly StageTable Stage = new StageTable();
    public readonly StageMapNameTable StageMapName = new StageMapNameTable();
	public readonly StageContentTable StageContent = new StageContentTable();
    public readonly StageMonsterTable StageMonster = new StageMonsterTable();
    public readonly StageRewardTable StageReward = new StageRewardTable();

    public CUIContentTable m_pUIContentLocalTableTW = new CUIContentTable();
    public CUIContentTable m_pUIContentTableENG = new CUIContentTable();
    public CUIContentTable m_pUIContentTableTW = new CUIContentTable();
    public CUIContentTable m_pUIContentTableCN = new CUIContentTable();

    public CItemTable ItemTable = new CItemTable();
    public CItemNameTable m_pItemNameTable = new CItemNameTable();
    public CPoseTable m_pPoseTable = new CPoseTable();
    public ActivityTable Activity = new ActivityTable();
    public CAnnouncementTable m_pAnnouncementTable = new CAnnouncementTable();
    public CSceneModelPlaceTable m_pSceneModelPlaceTable = new CSceneModelPlaceTable();
    public CSceneMusicTable m_pSceneMusicTable = new CSceneMusicTable();
    public CSFXDataTable m_pSFXData = new CSFXDataTable();
    public CPartnerRewardTable m_pPartnerRewardTable = new CPartnerRewardTable();
    public CPlayerLevelDataTable m_pPlayerLevelDataTable = new CPlayerLevelDataTable();
    public CCompositeTable m_pCompositeTable = new CCompositeTable();
    public CPresentTable m_pPresentTable = new CPresentTable();
    public CUIScrollTextTable m_pUIScrollTextTableENG = new CUIScrollTextTable();
    public CUIScrollTextTable m_pUIScrollTextTableTW = new CUIScrollTextTable();
    public CUIScrollTextTable m_pUIScrollTextTableCN = new CUIScrollTextTable();
    public CNewGuideTable m_pNewGuideTable = new CNewGuideTable();
    public CNewGuidePlayAVGTable m_pNewGuidePlayAVGTable = new CNewGuidePlayAVGTable();
    public CNewGuideEnableUITable m_pNewGuideEnableUITable = new CNewGuideEnableUITable();
    public CNewGuideForceClickTable m_pNewGuideForceClickTable = new CNewGuideForceClickTable();
    public CNewGuidePrefabTable m_pNewGuidePrefabTable = new CNewGuidePrefabTable();
    public CShopTable m_pShopTable = new CShopTable();
    public CCutInDataTable m_pCutInDataTable = new CCutInDataTable();

    // misc Table
    private Dictionary<String, String> m_GameSettings = new Dictionary<String, String>();

    public Vector2 ScreenSize { get { return new Vector2(ScreenWidth, ScreenHeight); } }
    public float ScreenWidth { get { return (float)Screen.width / (float)Screen.height * ScreenHeight; } }
    public int ScreenHeight
    {
        get
        {
#if UNITY_EDITOR||UNITY_STANDALONE_WIN
			return 640;
#endif
            if (Screen.height < 768)
            {
                return 640;
            }
            else
            {
                return (float)Screen.width / Screen.height < 1.5 ? 768 : 640;
            }
        }
    }

    public Vector3 WorldToNGUIPosition(Vector3 pos, Camera cameraMain)
    {
        Vector2 flat = WorldToNGUIPoint(pos, cameraMain);
        return new Vector3(flat.x, flat.y, 0);
    }
    public Vector2 WorldToNGUIPoint(Vector3 pos, Camera cameraMain)
    {
        pos = cameraMain.WorldToViewportPoint(pos);

        Vector2 flat = new Vector2(pos.x, pos.y);

        flat = Vector2.Scale(flat, ScreenSize);

        flat -= ScreenSize * 0.5f;
        return flat;
    }

    public List<string> GetAssetList(string sPage)
    {
        List<string> assetList = new List<string>();

        foreach (CSceneAssetEntry sceneAsset in m_pSceneAssetTable.m_mapEntry.Values)
        {
            if (sceneAsset.m_sScene == sPage)
            {
                foreach (CUIAssetEntry uiAsset in m_pUIAssetTable.m_mapEntry.Values)
                {
                    if (uiAsset.m_sUIName == sceneAsset.m_sUIName)
                    {
                        if (uiAsset.m_sAsset != string.Empty && !assetList.Contains(uiAsset.m_sAsset))
                        {
                            assetList.Add(uiAsset.m_sAsset);
                        }
                    }
                }
            }
        }

        assetList.Add("ScenePageData/UICommon/UIMessageBox");

        return assetList;
    }

    public void GetUIAssetList(string sName, ref List<string> assetList)
    {
        foreach (CUIAssetEntry uiAsset in m_pUIAssetTable.m_mapEntry.Values)
        {
            if (uiAsset.m_sUIName == sName)
            {
                assetList.Add(uiAsset.m_sAsset);
            }
        }
    }

    public void GetCharacterAssetList(int iCardID, ref List<string> assetList)
    {
        GetCharacterAssetList(iCardID, ref assetList, EPoseType.eAll);
    }

    public void GetCharacterAssetList(int iCardID, ref List<string> assetList, EPoseType eType)
    {
        GetCharacterAssetList(iCardID, ref assetList, eType, true, true);
    }

    public void GetCharacterAssetList(int iCardID, ref List<string> assetList, EPoseType eType, bool bSFX, bool bSound)
    {
        if (!m_pCharacterDataTable.m_mapEntry.ContainsKey(iCardID))
        {
            return;
        }
        if (assetList == null)
        {
            assetList = new List<string>();
        }
        // Load Model
        CCharacterDataEntry characterDataEntry = m_pCharacterDataTable.m_mapEntry[iCardID];
        if (characterDataEntry.m_sModel != string.Empty && !assetList.Contains(characterDataEntry.m_sModel))
        {
            assetList.Add("Model/" + characterDataEntry.m_sModel);
        }
        if (characterDataEntry.m_sWeaponModel != string.Empty && !assetList.Contains(characterDataEntry.m_sWeaponModel))
        {
            assetList.Add("Model/" + characterDataEntry.m_sWeaponModel);
        }

        // Load SFX
        string sfxName = m_pSFXData.SFXName(characterDataEntry.m_iPoseID);
        if (sfxName != string.Empty && !assetList.Contains(sfxName))
        {
            assetList.Add("SFX/" + sfxName);
        }

        GetCharacterPoseList(iCardID, ref assetList, eType, bSFX, bSound);

    }

    public void GetCharacterPoseList(int iCardID, ref List<string> assetList, EPoseType eType, bool bSFX, bool bSound)
    {
        if (!m_pCharacterDataTable.m_mapEntry.ContainsKey(iCardID))
        {
            return;
        }
        if (assetList == null)
        {
            assetList = new List<string>();
        }

        CCharacterDataEntry characterDataEntry = m_pCharacterDataTable.m_mapEntry[iCardID];
        List<string> poseList = m_pPoseTable.GetPoseList(characterDataEntry.m_iPoseID, eType);
        foreach (string sPose in poseList)
        {
            if (!m_pBscData.m_FullDataList.ContainsKey(sPose))
            {
                continue;
            }

            BscFullData bscFullData = m_pBscData.m_FullDataList[sPose];
            foreach (BscData cell in bscFullData.m_DataList)
            {
                if (cell.m_DataType == BscDataType.Take)
                {
                    foreach (BscFrameData frameData in cell.m_FrameDataList)
                    {
                        if ((!String.IsNullOrEmpty(frameData.SP1)) && (!assetList.Contains(frameData.SP1)))
                        {
                            assetList.Add("Model/animation/" + frameData.SP1);
                        }
                    }
                }

                if (bSFX)
                {
                    if (cell.m_DataType == BscDataType.SFX)
                    {
                        foreach (BscFrameData frameData in cell.m_FrameDataList)
                        {
                            if ((!String.IsNullOrEmpty(frameData.SP1)) && (!assetList.Contains(frameData.SP1)))
                            {
                                assetList.Add("SFX/" + frameData.SP1);
                            }
                        }
                    }


                    if (cell.m_DataType == BscDataType.FlySFX)
                    {
                        foreach (BscFrameData frameData in cell.m_FrameDataList)
                        {
                            if ((!String.IsNullOrEmpty(frameData.SP1)) && (!assetList.Contains(frameData.SP1)))
                            {
                                assetList.Add("SFX/" + frameData.SP1);
                            }
                            if ((!String.IsNullOrEmpty(frameData.SP2)) && (!assetList.Contains(frameData.SP2)))
                            {
                                assetList.Add("SFX/" + frameData.SP2);
                            }
                        }
                    }

                    if (cell.m_DataType == BscDataType.Hit)
                    {
                        foreach (BscFrameData frameData in cell.m_FrameDataList)
                        {
                            if ((!String.IsNullOrEmpty(frameData.SP1)) && (!assetList.Contains(frameData.SP1)))
                            {
                                assetList.Add("SFX/" + frameData.SP1);
                            }
                            if ((!String.IsNullOrEmpty(frameData.SP2)) && (!assetList.Contains(frameData.SP2)))
                            {
                                assetList.Add("SFX/" + frameData.SP2);
                            }
                        }
                    }
                }

                if (bSound)
                {

                    if (cell.m_DataType == BscDataType.Sound)
                    {
                        foreach (BscFrameData frameData in cell.m_FrameDataList)
                        {
                            if ((!String.IsNullOrEmpty(frameData.SP1)) && (!assetList.Contains(frameData.SP1)))
                            {
                                assetList.Add("Sound/" + frameData.SP1);
                            }
                        }
                    }


                    if (cell.m_DataType == BscDataType.FlySFX)
                    {
                        foreach (BscFrameData frameData in cell.m_FrameDataList)
                        {
                            if ((!String.IsNullOrEmpty(frameData.SP3)) && (!assetList.Contains(frameData.SP3)))
                            {
                                assetList.Add("Sound/" + frameData.SP3);
                            }
                        }
                    }

                    if (cell.m_DataType == BscDataType.Hit)
                    {
                        foreach (BscFrameData frameData in cell.m_FrameDataList)
                        {
                            if ((!String.IsNullOrEmpty(frameData.SP3)) && (!assetList.Contains(frameData.SP3)))
                            {
                                assetList.Add("Sound/" + frameData.SP3);
                            }
                            if ((!String.IsNullOrEmpty(frameData.SP4)) && (!assetList.Contains(frameData.SP4)))
                            {
                                assetList.Add("Sound/" + frameData.SP4);
                            }
                        }
                    }
                }

            }
        }
    }

    private CBigLevelTable m_pBigLevelTableENG = new CBigLevelTable();
    private CBigLevelTable m_pBigLevelTableTW = new CBigLevelTable();
    public CBigLevelTable BigLevelTable
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                case "ENG":
                    return m_pBigLevelTableENG;
                case "TW":
                    return m_pBigLevelTableTW;
                default:
                    return m_pBigLevelTableENG;
            }
        }
    }

    private CSmallLevelTable m_pSmallLevelTableENG = new CSmallLevelTable();
    private CSmallLevelTable m_pSmallLevelTableTW = new CSmallLevelTable();
    public CSmallLevelTable SmallLevelTable
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                case "ENG":
                    return m_pSmallLevelTableENG;
                case "TW":
                    return m_pSmallLevelTableTW;
                default:
                    return m_pSmallLevelTableENG;
            }
        }
    }

    private CLevelInfoTable m_pLevelInfoTableENG = new CLevelInfoTable();
    private CLevelInfoTable m_pLevelInfoTableTW = new CLevelInfoTable();
    public CLevelInfoTable LevelInfoTable
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                case "ENG":
                    return m_pLevelInfoTableENG;
                case "TW":
                    return m_pLevelInfoTableTW;
                default:
                    return m_pLevelInfoTableENG;

            }
        }
    }

    public CUIScrollTextTable m_pUIScrollTextTable
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                case "ENG":
                    return m_pUIScrollTextTableENG;
                case "TW":
                    return m_pUIScrollTextTableTW;
                case "CN":
                    return m_pUIScrollTextTableCN;
                default:
                    return m_pUIScrollTextTableENG;
            }
        }
    }

    public XmlDocument m_xmlDoc = new XmlDocument();

    private string m_sVersionInfo = string.Empty;
    public string VersionInfo
    {
        get
        {
            if (m_sVersionInfo == string.Empty)
            {
                string currentVersion = "0.0.33";
                string version = ServerInterface.Version();
                if (version != string.Empty)
                {
                    currentVersion = version;
                }

                string currentLanguage = ServerInterface.GetLanguage();
                m_sVersionInfo = sGameName + "\n\nVersion " + currentVersion + ".";
                m_sVersionInfo += "\n\n[" + currentLanguage + "]";
            }
            return m_sVersionInfo;
        }
    }


    public CUIContentTable m_pUIContentTable
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                case "ENG":
                    return m_pUIContentTableENG;
                case "TW":
                    return m_pUIContentTableTW;
                case "CN":
                    return m_pUIContentTableCN;
                default:
                    return m_pUIContentTableENG;
            }
        }
    }
    public CUIContentTable m_pUIContentTableLocal
    {
        get
        {
            switch (MutiLanguage.GetCurLanguage())
            {
                default:
                    return m_pUIContentLocalTableTW;
            }
        }
    }

    public string CardName(int iCardID)
    {
        if (this.ReadyToUse && m_pCharacterDataNameTable.m_mapEntry.ContainsKey(iCardID))
        {
            return m_pCharacterDataNameTable.m_mapEntry[iCardID].m_sCharacterName;
        }
        return "*" + iCardID + "*";
    }

    public string UIContent(int iUIContentID)
    {
        if (this.ReadyToUse && m_pUIContentTable.m_mapEntry.ContainsKey(iUIContentID))
        {
            return m_pUIContentTable.m_mapEntry[iUIContentID].m_Text;
        }
        return "*" + iUIContentID + "*";
    }

    public string UIContentLocal(int iUIContentID)
    {
        if (m_pUIContentTableLocal.m_mapEntry.ContainsKey(iUIContentID))
        {
            return m_pUIContentTableLocal.m_mapEntry[iUIContentID].m_Text;
        }
        return "*" + iUIContentID + "*";
    }

    public int GetActiveSkillID(int iCharacterID, int iSkillLevel)
    {
        if (m_pCharacterDataTable.m_mapEntry.ContainsKey(iCharacterID))
        {
            return m_pCharacterDataTable.m_mapEntry[iCharacterID].m_iActiveSkill + iSkillLevel - 1;
        }
        return 0;
    }

    public string SkillName(int iSkillID)
    {
        if (this.ReadyToUse && m_pSkillTable.m_mapEntry.ContainsKey(iSkillID))
        {
            int iTipID = m_pSkillTable.m_mapEntry[iSkillID].m_iTipID;
            if (m_pSkillTipTable.m_mapEntry.ContainsKey(iTipID))
            {
                return m_pSkillTipTable.m_mapEntry[iTipID].m_sName;
            }
        }
        if (iSkillID == 0 && this.ReadyToUse && m_pSkillTipTable.m_mapEntry.ContainsKey(iSkillID))
        {
            return m_pSkillTipTable.m_mapEntry[iSkillID].m_sName;
        }
        return "*" + iSkillID + "*";
    }

    public string SkillTip(int iSkillID)
    {
        if (this.ReadyToUse && m_pSkillTable.m_mapEntry.ContainsKey(iSkillID))
        {
            int iTipID = m_pSkillTable.m_mapEntry[iSkillID].m_iTipID;
            if (m_pSkillTipTable.m_mapEntry.ContainsKey(iTipID))
            {
                return m_pSkillTipTable.m_mapEntry[iTipID].m_sTip;
            }
        }

        if (iSkillID == 0 && this.ReadyToUse && m_pSkillTipTable.m_mapEntry.ContainsKey(iSkillID))
        {
            return m_pSkillTipTable.m_mapEntry[iSkillID].m_sTip;
        }

        return "*" + iSkillID + "*";
    }

    public string PassiveSkillName(int iSkillID)
    {
        if (this.ReadyToUse && m_pSkillTipTable.m_mapEntry.ContainsKey(iSkillID))
        {
            return m_pSkillTipTable.m_mapEntry[iSkillID].m_sName;
        }
        return "*" + iSkillID + "*";
    }

    public string PassiveSkillTip(int iSkillID)
    {
        if (this.ReadyToUse && m_pSkillTipTable.m_mapEntry.ContainsKey(iSkillID))
        {
            return m_pSkillTipTable.m_mapEntry[iSkillID].m_sTip;
        }
        return "*" + iSkillID + "*";

    }

    public string ItemName(int iItemID)
    {
        if (this.ReadyToUse && m_pItemNameTable.m_mapEntry.ContainsKey(iItemID))
        {
            return m_pItemNameTable.m_mapEntry[iItemID].m_sName;
        }
        return "*" + iItemID + "*";
    }

    public string ItemTip(int iItemID)
    {
        if (this.ReadyToUse && m_pItemNameTable.m_mapEntry.ContainsKey(iItemID))
        {
            return m_pItemNameTable.m_mapEntry[iItemID].m_sTip;
        }
        return "*" + iItemID + "*";
    }

    public string ItemIconID(int iItemID)
    {
        if (this.ReadyToUse && this.ItemTable.Entries.ContainsKey(iItemID))
        {
            return this.ItemTable.Entries[iItemID].Icon;
        }

        return "*" + iItemID + "*";
    }

    public int GetCardPower(int iID, int iLevel, int iSkillLevel)
    {
        if (m_pCharacterDataTable.m_mapEntry.ContainsKey(iID))
        {
            int iAttrID = m_pCharacterDataTable.m_mapEntry[iID].GetAttrID(iLevel);
            if (m_pCharacterAttributeTable.m_mapEntry.ContainsKey(iAttrID))
            {
                CCharacterAttributeEntry attrEntry = m_pCharacterAttributeTable.m_mapEntry[iAttrID];
                float fAttack = attrEntry.m_iAttack * (attrEntry.m_iCritical / 10000f) * (attrEntry.m_iCriticalDamage / 10000f) + attrEntry.m_iAttack * (1 - attrEntry.m_iCritical / 10000f) * (attrEntry.m_iHitRate / 10000f);
                float fDefence = (attrEntry.m_iHP / (1 - attrEntry.m_iDefence / 10000f) + attrEntry.m_iHP / (1 - attrEntry.m_iMagicDefence / 10000f)) * 0.5f / (1 - attrEntry.m_iDodgeRate / 10000f);
                return (int)(fAttack + fDefence + iSkillLevel * 100 + attrEntry.m_iInitiative * 100);
            }
        }
        return 0;
    }

    public int GetCardPrice(int iID, int iLevel)
    {
        if (m_pCharacterDataTable.m_mapEntry.ContainsKey(iID))
        {
            int iAttrID = m_pCharacterDataTable.m_mapEntry[iID].GetAttrID(iLevel);
            if (m_pCharacterAttributeTable.m_mapEntry.ContainsKey(iAttrID))
            {
                CCharacterAttributeEntry attrEntry = m_pCharacterAttributeTable.m_mapEntry[iAttrID];
                return attrEntry.m_iSellPrice;
            }
        }
        return 0;
    }

    // Scene
    public string CurrentScene
    {
        get { return m_sCurScene; }
    }

    public void LoadScene(string scene)
    {
        LoadScene(scene, false);
    }

    public void LoadScene(string scene, bool force)
    {
        if (m_bMemoryLeakDetect)
        {
            m_sNextScene = scene;
            scene = "Unload";
        }

        if (!GameApp.isQuitting)
        {
            GameApp.Instance.m_bStateButton = true;
        }

        ChangeScene(scene, force);
    }

    public void ChangeScene(string scene, bool force)
    {
        if (m_sCurScene != scene || force)
        {
            if (m_bLoadSceneFinished)
            {
                m_bLoadSceneFinished = false;
                m_sCurScene = scene;
                Time.timeScale = 1f;
                Assets.StopAllTasks();
                Assets.UnloadAll(1);
                AsyncOperation asyncScene = Application.LoadLevelAsync(scene);
                StartCoroutine(_waitAsync(asyncScene));
            }
        }
    }

    private IEnumerator _waitAsync(AsyncOperation asyncScene)
    {
        while (!asyncScene.isDone)
        {
            yield return null;
        }

        if (m_OnSceneLoaded != null)
        {
            m_OnSceneLoaded(Application.loadedLevelName);
        }
    }

    public void StartFight(int stageID)
    {
        MPlayerPrefab.Instance.SetInt("StageID", stageID);
        LoadScene("scene_01");
    }

    public void StartOffline(int stageID)
    {
    }

    public bool ReadyToUse
    {
        get { return m_bReady && m_bBscReady && CMissionDataStorage.Instance.IsInitialized; }
    }

    // Load table
    public void LoadBsc()
    {
        if (m_bBscReady)
        {
            return;
        }

        Assets.LoadAsync<TextAsset>("Bsc/list", (TextAsset textAsset) =>
        {
            if (textAsset == null)
            {
                Debug.LogError("parse bsc list failed");
                return;
            }

            List<string> bscList = new List<string>();
            foreach (string sLine in textAsset.text.Split("\n\r".ToCharArray()))
            {
                if (string.IsNullOrEmpty(sLine))
                {
                    continue;
                }

                int iDot = sLine.LastIndexOf('.');
                if (iDot < 0)
                {
                    bscList.Add("Bsc/" + sLine);
                }
                else
                {
                    bscList.Add("Bsc/" + sLine.Substring(0, iDot));
                }
            }

            Assets.InceptTasks(bscList, 0, new Assets.Listener()
            {
                onFinish = () =>
                {
                    m_bBscReady = true;
                },
                onLoaded = (UnityEngine.Object asset) =>
                {
                    string text = (asset as TextAsset).text;
                    m_pBscData.Parse(text);
                },
                onError = (string error) =>
                {
                    Debug.LogError("load bsc failed\n" + error);
                }
            });
        });
    }

    public void LoadTableLocal()
    {
        TextAsset textAsset = (TextAsset)Resources.Load("Table/ui_content_local_cht", typeof(TextAsset));
        m_pUIContentLocalTableTW.ParseText(textAsset.text);
    }

    public void LoadTableAsync()
    {
        if (m_bReady)
        {
            return;
        }

        Dictionary<string, GUtTableLoader> parsers = new Dictionary<string, GUtTableLoader>();
        parsers.Add("Table/scene_asset", m_pSceneAssetTable);
        parsers.Add("Table/ui_asset", m_pUIAssetTable);
        parsers.Add("Table/CharacterData", m_pCharacterDataTable);
        parsers.Add("Table/CharacterAttributeData", m_pCharacterAttributeTable);
        parsers.Add("Table/CharacterDataTip", m_pCharacterDataNameTable);
        parsers.Add("Table/pose", m_pPoseTable);
        parsers.Add("Table/Skill", m_pSkillTable);
        parsers.Add("Table/SkillTip", m_pSkillTipTable);
        parsers.Add("Table/SignInGift", m_pSignInGiftTable);
        parsers.Add("Table/LoadingTip", m_pLoadingTipTable);
        parsers.Add("Table/ui_content", m_pUIContentTableENG);
        parsers.Add("Table/ui_content_cht", m_pUIContentTableTW);
        parsers.Add("Table/ui_content_cn", m_pUIContentTableCN);
        parsers.Add("Table/Activity", Activity);
        parsers.Add("Table/Announcement", m_pAnnouncementTable);
        parsers.Add("Table/ItemTable", ItemTable);
        parsers.Add("Table/ItemTip", m_pItemNameTable);
        parsers.Add("Table/WorldMap", WorldMap);
        parsers.Add("Table/WorldName", WorldMapName);
        parsers.Add("Table/LevelMap", Stage);
        parsers.Add("Table/LevelName", StageMapName);
        parsers.Add("Table/LevelContent", StageContent);
        parsers.Add("Table/MonsterGroup", StageMonster);
        parsers.Add("Table/LevelReward", StageReward);
        parsers.Add("Table/QuestReward", StageReward);
        parsers.Add("Table/PlayerLevelData", m_pPlayerLevelDataTable);
        parsers.Add("Table/Composite", m_pCompositeTable);
        parsers.Add("Table/present_table", m_pPresentTable);
        parsers.Add("Table/SceneModelPlace", m_pSceneModelPlaceTable);
        parsers.Add("Table/ui_scroll_text", m_pUIScrollTextTableENG);
        parsers.Add("Table/ui_scroll_text_cht", m_pUIScrollTextTableTW);
        parsers.Add("Table/ui_scroll_text_cn", m_pUIScrollTextTableCN);
        parsers.Add("Table/Shop", m_pShopTable);
        parsers.Add("Table/CutInData", m_pCutInDataTable);
        parsers.Add("Table/NewGuide", m_pNewGuideTable);
        parsers.Add("Table/NewGuide_PlayAVG", m_pNewGuidePlayAVGTable);
        parsers.Add("Table/NewGuide_EnableUI", m_pNewGuideEnableUITable);
        parsers.Add("Table/NewGuide_ForceClick", m_pNewGuideForceClickTable);
        parsers.Add("Table/NewGuide_Prefab", m_pNewGuidePrefabTable);
        parsers.Add("Table/scene_music", m_pSceneMusicTable);
        parsers.Add("Table/SFXData", m_pSFXData);
        parsers.Add("Table/PartnerReward", m_pPartnerRewardTable);
        parsers.Add("Table/MiscTable", null);

        List<string> tableList = new List<string>();
        tableList.AddRange(parsers.Keys);

        Assets.InceptTasks(tableList, 0, new Assets.Listener()
        {
            onFinish = () =>
            {
                CDialogDataStorage.Instance.Initialize();
                CMissionDataStorage.Instance.Initialize();
                m_bReady = true;
            },
            onLoaded = (UnityEngine.Object asset) =>
            {
                string text = (asset as TextAsset).text;
                switch (asset.name)
                {
                    case "MiscTable":
                        ParseGameSettingTable(text);
                        break;
                    default:
                        parsers["Table/" + asset.name].ParseText(text);
                        break;
                }
            },
            onError = (string error) =>
            {
                Debug.LogError("load table failed\n" + error);
            }
        });
    }

    private bool ParseGameSettingTable(string data)
    {
        if (data.Length == 0)
        {
            return false;
        }

        string[] lines = data.Split(new char[] { '\n' });
        foreach (string sLine in lines)
        {
            if (sLine.Length == 0 || sLine[0] != '"')
            {
                continue;
            }

            string[] separators = new string[] { "\"," };
            string[] fields = sLine.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i] = fields[i].Trim();
                fields[i] = fields[i].Trim(new char[] { '"' });
                fields[i] = fields[i].Trim(new char[] { ',' });
            }

            if (m_GameSettings.ContainsKey(fields[0]))
            {
                Debug.Log(string.Format("Duplicate Game Setting ID:{0}", fields[0]));
            }
            m_GameSettings[fields[0]] = fields[1];
        }
        return true;
    }

    public string GetSetting(string key)
    {
        return m_GameSettings.ContainsKey(key) ? m_GameSettings[key] : string.Empty;
    }

    public object GetSettingAsMiniJson(string key)
    {
        return Json.Deserialize(GetSetting(key));
    }

    public JSONObject GetSettingAsJsonObject(string key)
    {
        return new JSONObject(GetSetting(key));
    }

    public CJsonValue GetSettingAsJsonValue(string key)
    {
        return new CJsonValue(GetSetting(key));
    }

    public CommonData() { }
}
