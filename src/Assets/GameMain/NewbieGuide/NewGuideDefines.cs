using System.Collections.Generic;
using UnityEngine;

// 新手導引對 UI 的介面: 以 GetInterfaceName() 登記到 CNewGuide, 表格以此名稱指定對象
public interface INewGuideListener
{
	string GetInterfaceName();
	GameObject GetGameObject();

	// 播放 AVG 對話的前後
	void BeforePlayAVG();
	void AfterPlayAVG();

	// 開放部份 UI (iUIID 為 eNGUI / CNewGuide.ID_* 的位元組合)
	void EnableUI(int iUIID);

	// 強迫點擊: 遮罩其餘 UI, 於第一個元件上放箭頭; triggerHandler 過濾點擊, hookHandler 於點擊後通知 CNewGuide
	void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler);

	// 新手遮罩: 於元件上加入 prefab
	void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize);
}

// 遊戲送給 CNewGuide.OnEvent 的訊息; 數值與新手導引表格 (NewGuide, NewGuide_PlayAVG) 中的相同
public enum NewGuideMessage
{
	/// <summary>
	/// Table rows store these numbers, so renumbering a member breaks the rows that refer to it.
	/// </summary>
	NGM_NULL = 0,
	NGM_CONTINUE = 1,               // 由玩家記錄的導引 ID 繼續
	NGM_AFTER_PLAYAVG = 2,          // AVG 後交給 listener.AfterPlayAVG
	NGM_TO_MAIN_MENU = 3,
	NGM_CREATE_CHARACTER = 4,
	NGM_SIGNINGIFT_SUCC = 5,
	NGM_TO_WORLDMAP = 6,
	NGM_BATTLE_NO_FRIEND = 7,
	NGM_BATTLE_SHOW_FRIEND = 8,
	NGM_BATTLE_SET_GROUP = 9,
	NGM_BATTLE_START = 10,
	NGM_BATTLE_WIN = 11,
	NGM_BATTLE_LEVEL_UP = 12,
	NGM_BATTLE_LEVEL_NOTHING = 13,
	NGM_BATTLE_FRIEND_RESULT = 14,
	NGM_BATTLE_ADD_FRIEND = 15,
	NGM_LEVEL_1_3_OK = 16,
	NGM_TO_GACHA = 17,
	NGM_GACHA_BOX = 18,
	NGM_TO_GARAGE = 19,
	NGM_TEAM_FINISH = 20,
	NGM_MECH_LEVELUP_OK = 21,
	NGM_MECH_MERGE_OK = 22,
	NGM_MECH_MERGE_LVUP_OK = 23,
	NGM_USE_PRESENT = 24,
	NGM_ACTIVE_MISSION = 25,
	NGM_NEW_GUIDE_FINISH = 26,
}

// EnableUI 的位元序號, 與 CNewGuide.ID_* 相同 (1 << (int)eNGUI.X == CNewGuide.ID_X)
public enum eNGUI
{
	/// <summary>
	/// These are bit positions, not masks: ITA_MANAGER = 11 means mask 1 &lt;&lt; 11 = 2048. An
	/// iUIID of 2048 | 4096 = 6144 selects the team and merge UIs.
	/// </summary>
	ITA_MANAGER = 11,               // CNewGuide.ID_TEAM_UI
	ITA_MECHMERGE = 12,             // CNewGuide.ID_MECHMERGE_UI
	ITA_MECHLEVELUP = 13,           // CNewGuide.ID_MECHLEVELUP_UI
}
