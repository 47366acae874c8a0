#region 导入命名空间
using System.ComponentModel;
#endregion


namespace Belbeto.SOA
{
    /// <summary>
    /// 匹配标记步骤类型作用域
    /// </summary>
    public enum MatchFlagActType
    {
        /// <summary>
        /// 当前步骤 
        /// </summary>
        [Description("当前步骤")]
        CurActName = 0,
        /// <summary>
        /// 目标步骤
        /// </summary>
        [Description("目标步骤")]
        TarActName = 1
    }
}
