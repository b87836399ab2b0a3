/*
 * Table loader that the mission store gives a per-row parse function.
 */
using UnityEngine;
using Game.UtilityExtension;

namespace Game.MissionDefines
{
    public sealed class CMissionTableLoader : CExtendTableLoader
    {
        //  表格处理流程示例
        public CMissionTableLoader()
        {
        }
    }
}
