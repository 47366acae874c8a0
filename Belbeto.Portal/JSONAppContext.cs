namespace Belbeto.Portal
{
    /// <summary>
    /// 页面脚本中的应用上下文（var $appCtx），属性名即脚本中的字段名
    /// </summary>
    public class JSONAppContext
    {
        /// <summary>
        /// 门户地址
        /// </summary>
        public string portalUrl { get; set; }

        /// <summary>
        /// 虚拟目录
        /// </summary>
        public string appPath { get; set; }

        /// <summary>
        /// 当前用户ID
        /// </summary>
        public string userId { get; set; }

        /// <summary>
        /// 当前用户姓名
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// 浏览器的首选语言
        /// </summary>
        public string currentLan { get; set; }
    }
}
