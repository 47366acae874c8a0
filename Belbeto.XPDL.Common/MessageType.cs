using System;

namespace Belbeto.XPDL.Common
{
    /// <summary>
    /// 消息类型。
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// 不发送。
        /// </summary>
        NA = 0,

        /// <summary>
        /// 电子邮件。
        /// </summary>
        Email = 1,

        /// <summary>
        /// 短信。
        /// </summary>
        SMS = 2,
    }
}
