using System.ComponentModel;

namespace Belbeto.Portal.Custom
{
    /// <summary>
    /// 功能区分组、功能按钮的作用范围（PORTALRIBBONGROUP.SCOPE 按名称或数值保存）
    /// </summary>
    public enum ActionScope
    {
        /// <summary>
        /// 全部页面
        /// </summary>
        [Description("全局")]
        Global = 0,

        /// <summary>
        /// 列表页
        /// </summary>
        [Description("列表页")]
        List = 1,

        /// <summary>
        /// 编辑页
        /// </summary>
        [Description("编辑页")]
        Editor = 2
    }
}
