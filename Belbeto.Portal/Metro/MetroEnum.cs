using System.ComponentModel;

namespace Belbeto.Portal.Metro
{
    /// <summary>
    /// 瓦片类型
    /// </summary>
    public enum MetroTileType
    {
        /// <summary>
        /// Webpart自定义仪表板
        /// </summary>
        [Description("自定义仪表板")]
        Webpart,
        /// <summary>
        /// BDList自定义表格
        /// </summary>
        [Description("自定义列表")]
        BDList,
        /// <summary>
        /// BDChart自定义图表
        /// </summary>
        [Description("自定义图表")]
        BDChart,
        /// <summary>
        /// 门户开放页面
        /// </summary>
        [Description("系统页面")]
        PortalPage,
        /// <summary>
        /// 个人开放页面
        /// </summary>
        [Description("用户页面")]
        UserPage
    }
    /// <summary>
    /// Metro内容对象类型
    /// </summary>
    public enum MetroContentType
    {
        /// <summary>
        /// MetroView视图
        /// </summary>
        MetroView,
        /// <summary>
        /// 没有拖拽功能的MetroView视图
        /// </summary>
        UndragMetroView,
        /// <summary>
        /// 页面URL
        /// </summary>
        Page

    }
    /// <summary>
    /// 分组对齐枚举常量
    /// </summary>
    public enum MetroGroupIconAlign
    {
        /// <summary>
        /// Matches MetroGroup.IconAlign, an int field, so the numeric values matter: Left is 0 and
        /// Right is 1. A group with IconAlign unset is therefore Left, and reordering these members
        /// would change stored alignments.
        /// </summary>
        Left,
        Right
    }
}
