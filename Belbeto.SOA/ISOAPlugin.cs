namespace Belbeto.SOA
{
    /// <summary>
    /// SOA平台插件
    /// </summary>
    public interface ISOAPlugin
    {
        /// <summary>
        /// 插件名称
        /// </summary>
        string PluginName { get; }
    }
}
