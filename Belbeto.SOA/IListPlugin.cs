using Belbeto.XPDL;
using Belbeto.Organization.Standard;

namespace Belbeto.SOA
{
    /// <summary>
    /// 列表插件接口
    /// </summary>
    public interface IListPlugin
    {
        /// <summary>
        /// 列表删除时处理
        /// </summary>
        /// <param name="sender">引用该接口的对象</param>
        /// <param name="args">列表事件参数</param>
        void DeleteData(object sender, ListEventContext args);
    }
}
