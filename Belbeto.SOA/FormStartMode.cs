#region 
using System.ComponentModel;
#endregion

namespace Belbeto.SOA
{
    /// <summary>
    /// 表单启动模式
    /// </summary>
    public enum FormStartMode
    {
        /// <summary>
        /// 默认方式
        /// </summary>
        [Description("默认")]
        Normal=0,
        /// <summary>
        /// 直接发送方式
        /// </summary>
        [Description("可直接发送")]
        DirectSend = 1,
        /// <summary>
        /// 创建后立即保存方式
        /// </summary>
        [Description("自动新建")]
        AutoCreate = 2
    }
}
