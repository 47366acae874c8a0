namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// How a selector field fetches its choices: by opening a page or by calling a server handler.
    /// </summary>
    public enum SourceMode
    {
        /// <summary>
        /// 选择时打开选择的HTML 页面
        /// </summary>
        SelectorPage = 0,
        /// <summary>
        /// 选择时发送Ajax请求到服务器端页面方法
        /// </summary>
        SelectorHandler = 1
    }
}
