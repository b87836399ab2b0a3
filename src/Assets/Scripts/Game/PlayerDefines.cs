// 玩家数据用的枚举

/// <summary>
/// 性别 (伺服器的 sex, 建立角色时送出)
/// </summary>
public enum SexType
{
    ST_MALE = 0,
    ST_FEMALE = 1,
}

/// <summary>
/// 虚拟币种类 (CMainPlayer.m_iMoney 的索引, 亦为伺服器回传的 type)
/// </summary>
public enum Money
{
    Silver = 0,
    Gold = 1,
    FriendPoint = 2,
    ActivityPoint = 3,
}

/// <summary>
/// 花费虚拟币的用途 (player/expendmoneyByType 的 type)
/// </summary>
public enum ExpendMoneyType
{
    eRecoverStamina = 1,
    eExtendCardCapacity = 2,
    eExtendItemCapacity = 3,
    eExtendFriendCapacity = 4,
}

/// <summary>
/// 变更编组的结果
/// </summary>
public enum EChangePairGroupResult
{
    eNotChange,
    eChanged,
    eLeaderValueOver,
}
