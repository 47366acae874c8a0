using System;

namespace Belbeto.XPDL.Common
{
    /// <summary>
    /// 流程转移；转移规则的插件(ITransitionProvider)以它作为事件的发送者。
    /// </summary>
    public interface ITransition
    {
    }
}
