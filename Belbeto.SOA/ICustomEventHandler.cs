using Belbeto.Portal;
using Belbeto.XPDL.Standard;
using Belbeto.Organization.Standard;
using Belbeto.Framework;

namespace Belbeto.SOA
{
    /// <summary>
    /// 自定义事件句柄
    /// </summary>
    public interface ICustomEventHandler
    {
        /// <summary>
        /// 处理自定义事件
        /// </summary>
        /// <param name="sender">和自定义事件关联的对象</param>
        /// <param name="context">事件上下文</param>
        /// <returns>事件处理结果</returns>
        object HandleEvent(object sender, EventContext context);
    }
}
