using Belbeto.XPDL.Standard;
using Belbeto.XPDL.Common;

namespace Belbeto.SOA
{
    /// <summary>
    /// 消息插件接口
    /// </summary>
    public interface IMessagePlugin : ISOAPlugin
    {
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="msgType">消息类型</param>
        /// <param name="msg">消息对象</param> 
        int SendMessage(Message msg, params MessageType[] msgType);

        /// <summary>
        /// 处理的应用标记
        /// </summary>
        string[] HandleAppFlag { get; }
    }
}
