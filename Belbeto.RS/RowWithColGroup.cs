/*
 * Holds one Tablix body row after column groups have been expanded into separate cells, ready to
 * be filled in order.
 */
using System;
using System.Collections.Generic;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 主体中的一行：按列分组展开后的单元格
    /// </summary>
    public class RowWithColGroup
    {
        public RowWithColGroup()
        {
            // Cells starts as an empty list, so callers can add cells without a null check.
            this.Cells = new List<CellWithColGroup>();
        }

        /// <summary>
        /// 展开列分组后的单元格
        /// </summary>
        public List<CellWithColGroup> Cells { get; set; }
    }
}
