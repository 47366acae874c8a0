#region 导入命名空间
using System.Collections.Generic;
using Belbeto.XPDL.Common;
using Belbeto.Portal;
#endregion


namespace Belbeto.SOA
{
    /// <summary>
    /// 处理人提供者
    /// <remarks> 负责解析处理人，如果返回内容不是null ,替换后续所有节点的处理人</remarks>
    /// </summary>
    public interface IParticipantProvider
    {
        /// <summary>
        /// 解析处理人
        /// </summary>
        /// <param name="sender">表达式关联对象</param>
        /// <param name="args">表达式事件上下文参数</param>
        /// <returns>处理人集合</returns>
        List<IParticipant> ResolveParticipant(IParticipant sender, ParticipantEventContext args);
    }
}
