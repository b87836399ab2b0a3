// 戰鬥用的列舉

// 戰鬥方式 (關卡地形為 SKY 時為 eFly)
public enum EFightingType
{
	eNormal,
	eFly,

	eGround = eNormal,
	E_NORMAL = eNormal,
}

// 戰鬥流程的步驟; 各 Wave0/1/2 須連續 (以 Wave0 + m_iWave 取得)
public enum EFightingState
{
	eDownload,
	eInit,
	eInitEnemy,
	eGetBattleMsg,
	eWaitBattleMsg,
	eGetAssistant,
	eWaitAssistant,
	eBattleEvent,
	eWaitBattleEvent,
	eBattleStart,
	eWaitBattleStart,
	ePlayerTeleportWaveInit,
	ePlayerTeleportWave0,
	ePlayerTeleportWave1,
	ePlayerTeleportWave2,
	eEnemyTeleportWave0,
	eEnemyTeleportWave1,
	eEnemyTeleportWave2,
	ePlayerMove,
	eCameraLockMode0,
	eCameraLockMode1,
	eCameraLockMode2,
	eCameraFollowMode,
	eWaitPlayerMove,
	eEnemyMove,
	eWaitEnemyMove,
	eEndLoading,
	ePlayerChange,
	eWaitPlayerChange,
	eEnemyChange,
	eWaitEnemyChange,
	ePlayerFly,
	eWaitPlayerFly,
	eEnemyFly,
	eWaitEnemyFly,
	eFighting,
	eBossBattle,
	eWaitBossBattle,
	eResult,
	eWaitDropObject,
	eResultSFX,
	eSelect,
	eWaitSelect,
	eFormation,
	eWaitFormation,
	eNextWave,
	eWinEvent,
	eWaitWinEvent,
	eScore,
	eWaitScore,
	eExit,
}

public enum EFightingResult
{
	eNone,
	eWin,
	eLose,
}

// 敵人掉落物 (伺服器的 dropType)
public enum EDropType
{
	eMoney = 1,
	eItem = 2,
	eCard = 4,
}

// 技能的移動方式 (技能表的 MoveType)
public enum EMoveType
{
	eNone = 0,
	eTarget = 1,
	eCenter = 2,
}

// 戰鬥速度 (CMainPlayer.FightingSpeed, 亦為 Time.timeScale; eAuto 以 3 倍速自動戰鬥)
public enum EPresentSpeed
{
	eNormal = 1,
	eSpeed2 = 2,
	eSpeed3 = 3,
	eAuto = 4,
}
