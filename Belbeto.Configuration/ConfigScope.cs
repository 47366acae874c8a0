using System.ComponentModel;

namespace Belbeto.Configuration
{
    /// <summary>
    /// 配置范围。
    /// </summary>
    public enum ConfigScope
    {
        /// <summary>
        /// 表示应用范围。
        /// </summary>
        [Description("系统")]
        App,

        /// <summary>
        /// 表示模块范围。
        /// </summary>
        [Description("模块")]
        Module,

        /// <summary>
        /// 表示基础配置。
        /// </summary>
        [Description("基础")]
        Basic,
    }
}
