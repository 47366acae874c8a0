using System;
using System.Collections.Generic;

namespace Belbeto.RS
{
    /// <summary>
    /// 主体行中的一个单元格及其所在的列分组：Group 的键为分组字段列表，值为该列对应的分组值，
    /// 取值时用它筛选数据；Width 为单元格所在列的列宽（如 2.5cm）。
    /// </summary>
    public class CellWithColGroup
    {
        /// <summary>
        /// 单元格定义
        /// </summary>
        public TablixCellType Cell { get; set; }

        /// <summary>
        /// 列分组：分组字段列表 → 分组值
        /// </summary>
        public Dictionary<List<string>, CompareList> Group { get; set; }

        /// <summary>
        /// 列宽
        /// </summary>
        public string Width { get; set; }
    }
}
