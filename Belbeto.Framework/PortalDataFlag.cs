using System.ComponentModel;

namespace Belbeto.Framework
{
    /// <summary>
    /// 门户数据状态，按整数存储。
    /// </summary>
    public enum PortalDataFlag
    {
        /// <summary>
        /// 正常。
        /// </summary>
        [Description("正常")]
        Normal = 0,

        /// <summary>
        /// 有效。
        /// </summary>
        [Description("有效")]
        Efficacy = 1,

        /// <summary>
        /// 失效。
        /// </summary>
        [Description("失效")]
        Failure = 2,
    }
}
