#region 导入命名空间
using System.ComponentModel;
#endregion


namespace Belbeto.SOA
{
    /// <summary>
    /// 应用表单权限控制
    /// </summary>
    public enum AppAccessLevel
    {
        /// <summary>
        /// 无权限
        /// </summary>
        [Description("无权限")]
        None = 0,
        /// <summary>
        /// 查看
        /// </summary>
        [Description("查看")]
        Read = 1,
        /// <summary>
        /// 编辑
        /// </summary>
        [Description("编辑")]
        Edit = 2,
        /// <summary>
        /// 新建
        /// </summary>
        [Description("新建")]
        Create = 3
    }
}
