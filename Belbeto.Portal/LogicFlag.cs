using System.ComponentModel;

namespace Belbeto.Portal
{
    /// <summary>
    /// 业务数据的逻辑状态（FLAG 字段，按整数写入 SQL）
    /// </summary>
    public enum LogicFlag
    {
        /// <summary>
        /// 启用（正常）
        /// </summary>
        [Description("启用")]
        Activated = 0,

        /// <summary>
        /// 停用
        /// </summary>
        [Description("停用")]
        Disabled = 1,

        /// <summary>
        /// 已删除（逻辑删除）
        /// </summary>
        [Description("删除")]
        Deleted = 2
    }
}
