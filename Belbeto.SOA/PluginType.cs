#region 导入命名空间
#endregion


namespace Belbeto.SOA
{
    /// <summary>
    /// 插件类型枚举
    /// </summary>
    public enum PluginType
    {
        /// <summary>
        /// 消息插件
        /// </summary>
        Message = 0,

        /// <summary>
        /// 流程插件
        /// </summary>
        Workflow = 1
    }
}
