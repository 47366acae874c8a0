using System;
using System.Collections.Generic;
using System.Linq;

namespace Belbeto.OpenXml.HtmlConverter
{
    /// <summary>
    /// HTML 表格按行列展开后的网格：每个单元格有起始行列与合并的行数、列数（colspan/rowspan），
    /// 被合并覆盖的位置不再有单元格。thead 中的行与 th 单元格为表头。隐藏的行与单元格不计。
    /// 嵌套表格作为所在单元格的文本。
    /// </summary>
    public class HtmlTableGrid
    {
        /// <summary>
        /// 网格中的单元格
        /// </summary>
        public class GridCell
        {
            public int Row { get; set; }
            public int Col { get; set; }
            public int RowSpan { get; set; }
            public int ColSpan { get; set; }
            public string Text { get; set; }
            public bool IsHeader { get; set; }
        }

        public HtmlTableGrid()
        {
            this.Cells = new List<GridCell>();
        }

        /// <summary>
        /// 单元格（按行、列顺序）
        /// </summary>
        public List<GridCell> Cells { get; private set; }

        /// <summary>
        /// 行数
        /// </summary>
        public int RowCount { get; private set; }

        /// <summary>
        /// 列数
        /// </summary>
        public int ColumnCount { get; private set; }

        /// <summary>
        /// 取某位置起始的单元格，被合并覆盖或空缺时为 null
        /// </summary>
        public GridCell GetCell(int row, int col)
        {
            return this.Cells.FirstOrDefault(c => c.Row == row && c.Col == col);
        }

        /// <summary>
        /// 某位置是否被上方单元格的行合并覆盖（不含起始位置），返回覆盖它的单元格
        /// </summary>
        public GridCell GetRowSpanOwner(int row, int col)
        {
            return this.Cells.FirstOrDefault(c => c.Row < row && c.Row + c.RowSpan > row && c.Col <= col && c.Col + c.ColSpan > col);
        }

        /// <summary>
        /// 文档中不在其他表格内的表格
        /// </summary>
        public static List<HtmlNode> FindTopTables(HtmlNode root)
        {
            List<HtmlNode> tables = new List<HtmlNode>();
            Collect(root, tables);
            return tables;
        }

        private static void Collect(HtmlNode node, List<HtmlNode> tables)
        {
            foreach (HtmlNode child in node.Children)
            {
                if (child.IsText || child.IsHidden) continue;
                if (child.Name == "table")
                    tables.Add(child);
                else
                    Collect(child, tables);
            }
        }

        /// <summary>
        /// 展开一个 table 元素
        /// </summary>
        public static HtmlTableGrid Build(HtmlNode table)
        {
            HtmlTableGrid grid = new HtmlTableGrid();
            // 行：table 下的 tr，以及 thead、tbody、tfoot 中的 tr（按文档顺序）
            List<KeyValuePair<HtmlNode, bool>> rows = new List<KeyValuePair<HtmlNode, bool>>();
            foreach (HtmlNode child in table.Children)
            {
                if (child.IsText || child.IsHidden) continue;
                if (child.Name == "tr")
                    rows.Add(new KeyValuePair<HtmlNode, bool>(child, false));
                else if (child.Name == "thead" || child.Name == "tbody" || child.Name == "tfoot")
                {
                    foreach (HtmlNode tr in child.Children)
                    {
                        if (!tr.IsText && tr.Name == "tr" && !tr.IsHidden)
                            rows.Add(new KeyValuePair<HtmlNode, bool>(tr, child.Name == "thead"));
                    }
                }
            }

            // occupied[row] 记录已被占用的列
            List<HashSet<int>> occupied = new List<HashSet<int>>();
            int rowIndex = 0;
            foreach (KeyValuePair<HtmlNode, bool> row in rows)
            {
                while (occupied.Count <= rowIndex) occupied.Add(new HashSet<int>());
                int col = 0;
                bool hasCell = false;
                foreach (HtmlNode td in row.Key.Children)
                {
                    if (td.IsText || (td.Name != "td" && td.Name != "th") || td.IsHidden) continue;
                    while (occupied[rowIndex].Contains(col)) col++;
                    int colSpan = td.GetIntAttribute("colspan", 1);
                    int rowSpan = td.GetIntAttribute("rowspan", 1);
                    grid.Cells.Add(new GridCell
                    {
                        Row = rowIndex,
                        Col = col,
                        ColSpan = colSpan,
                        RowSpan = rowSpan,
                        Text = td.InnerText,
                        IsHeader = row.Value || td.Name == "th"
                    });
                    for (int r = rowIndex; r < rowIndex + rowSpan; r++)
                    {
                        while (occupied.Count <= r) occupied.Add(new HashSet<int>());
                        for (int c = col; c < col + colSpan; c++)
                            occupied[r].Add(c);
                    }
                    col += colSpan;
                    hasCell = true;
                }
                if (hasCell || occupied[rowIndex].Count > 0)
                    rowIndex++;
                else
                    occupied.RemoveAt(rowIndex);
            }
            // 行合并超出表格末行时截断
            foreach (GridCell cell in grid.Cells)
            {
                if (cell.Row + cell.RowSpan > rowIndex)
                    cell.RowSpan = Math.Max(1, rowIndex - cell.Row);
            }
            grid.RowCount = rowIndex;
            grid.ColumnCount = grid.Cells.Count == 0 ? 0 : grid.Cells.Max(c => c.Col + c.ColSpan);
            return grid;
        }
    }
}
