#region 导入命名空间
using System;
#endregion

namespace Belbeto.SOA
{
    /// <summary>
    /// 通用参数保存类型
    /// </summary>
    public enum CommonParamType
    {
        /// <summary>
        /// 自动Guid
        /// </summary>
        Guid = 0,
        /// <summary>
        /// 自动Date
        /// </summary>
        Date = 1,
        /// <summary>
        /// 自动DateTime
        /// </summary>
        DateTime = 2
    }
}
