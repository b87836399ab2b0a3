/// <summary>
/// 关卡怪物数据管理
/// </summary>
internal class StageMonsterData
{
    #region Instance
    private static StageMonsterData INSTANCE = null;
    public static StageMonsterData Instance
    {
        get 
        {
            // Created on the first read of Instance; every later read returns that same object.
            if (null == INSTANCE)
            {
                INSTANCE = new StageMonsterData();
            }
            return INSTANCE;
        }
    }
    #endregion 
}
