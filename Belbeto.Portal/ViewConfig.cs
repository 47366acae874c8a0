using System.ComponentModel;

namespace Belbeto.Portal
{
    /// <summary>
    /// Resource language. CN has the value 0, so it is the default of an unset field.
    /// </summary>
    public enum ResType
    {
        /// <summary>
        /// Adding members only at the end keeps the numeric values of CN and EN unchanged.
        /// </summary>
        CN, EN
    }

    /// <summary>
    /// 页面类型
    /// </summary>
    public enum PageType
    {
        /// <summary>
        /// 列表页
        /// </summary>
        [Description("列表页")]
        List,
        /// <summary>
        /// 编辑页
        /// </summary>
        [Description("编辑页")]
        Editor,
        /// <summary>
        /// 选择页
        /// </summary>
        [Description("选择页")]
        Selector,
        /// <summary>
        /// 仪表板
        /// </summary>
        [Description("仪表板")]
        Dashboard,
        /// <summary>
        /// 权限管理页
        /// </summary>
        [Description("权限页")]
        AclPage,
        /// <summary>
        /// 其他
        /// </summary>
        [Description("其他")]
        Other
    }
    /// <summary>
    /// 页面范围
    /// </summary>
    public enum PageScope
    {
        /// <summary>
        /// 表示此页面为一个菜单对应页面
        /// </summary>
        [Description("菜单页面")]
        MenuPage,
        /// <summary>
        /// 表示此页面为功能页面
        /// </summary>
        [Description("功能页面")]
        FunctionPage
    }
    /// <summary>
    /// 菜单目标
    /// </summary>
    public enum MenuTarget
    {
        /// <summary>
        /// 在当前页面打开
        /// </summary>
        [Description("当前页面")]
        workSpace,
        /// <summary>
        /// 弹出一个新的窗口浏览
        /// </summary>
        [Description("弹出页面")]
        _blank
    }
}
