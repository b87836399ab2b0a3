// 角色用的列舉

// 角色種類 (CharacterData 表的 CharacterType, 亦為 CCharacter 的模式)
public enum CHARACTERTYPE
{
	CT_ROBOT = 1,
	CT_HUMAN = 2,
}

// 載入哪些動作 (CPoseTable.GetPoseList)
public enum EPoseType
{
	eAll,
	eNormal,
	eFly,
	eCreateCharacter,
	eCombine,
	eStage,
	eMainMenu,
	eRobotRoom,
}

// 場景模型擺放 (SceneModelPlace 表的第 0 欄)
public enum ESceneModelType
{
	eMainMenu = 1,
	eRobotRoom = 2,
}

// 動作編號 (pose 表)
public enum ANI_INDEX
{
	IDLE = 1,
	SKILL_3 = 401,
}

// 人變機體的變身動作
public enum EChangeState
{
	eComplete,
	eChange,
	eWaitChange,
}

// 起飛動作
public enum EFlyState
{
	eComplete,
	eFly,
	eWaitFly,
}
