using System;

namespace Belbeto.Framework
{
    /// <summary>
    /// 树形数据项：以自身标识与父标识构成层次，由树形表格（TreeGridView）按层次排序并写回层级信息。
    /// </summary>
    public interface IHierarchy
    {
        /// <summary>
        /// 父节点标识；为空表示根节点
        /// </summary>
        string ParentColumnId { get; }

        /// <summary>
        /// 自身标识
        /// </summary>
        string SelfColumnId { get; }

        /// <summary>
        /// 显示的层级编号，如 1.2.3
        /// </summary>
        string HeaderLevel { get; set; }

        /// <summary>
        /// 用于元素标识的层级编号，如 1_2_3
        /// </summary>
        string RowLevel { get; set; }

        /// <summary>
        /// 层级深度，根节点为 0
        /// </summary>
        int Level { get; set; }

        /// <summary>
        /// 是否有子节点
        /// </summary>
        bool HasChild { get; set; }
    }
}
