#region 导入命名空间
using Belbeto.XPDL.Common;
#endregion


namespace Belbeto.SOA
{
    /// <summary>
    /// 迁移判断接口
    /// </summary>
    public interface ITransitionProvider
    {
        /// <summary>
        /// 迁移判断方法
        /// </summary>
        /// <param name="sender">迁移判断规则所属的节点</param>
        /// <param name="args">迁移判断参数上下文</param>
        /// <returns>是否允许迁移</returns>
        bool ResolveTransition(ITransition sender, TransitionEventContext args);
    }
}
