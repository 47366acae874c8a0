using System;

namespace Belbeto.Portal
{
    /// <summary>
    /// 门户页面（PORTALPAGES 的一行）
    /// </summary>
    [Serializable]
    public class PortalPage
    {
        /// <summary>
        /// 页面ID（安全对象ID，页面地址上的 secid）
        /// </summary>
        public string PageId { get; set; }

        /// <summary>
        /// 所属模块ID
        /// </summary>
        public string ModuleId { get; set; }

        /// <summary>
        /// 页面名称（页面标题）
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// 页面绑定的业务字典编码
        /// </summary>
        public string DictCode { get; set; }

        /// <summary>
        /// 是否公开访问
        /// </summary>
        public bool IsPublic { get; set; }

        /// <summary>
        /// 页面上的操作是否公开
        /// </summary>
        public bool ActionIsPublic { get; set; }
    }
}
