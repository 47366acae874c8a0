/*
 * Expands an HTML table into a grid of positioned cells and extracts visible text for both
 * converters. Build gathers the table's rows and places each td or th at the first free column. It
 * marks every position a cell's spans cover in a per-row occupied set and drops rows that add
 * nothing. TextOf flattens nodes into newline-separated text, and every walk uses IsHidden to skip
 * elements. Lookups on a finished grid scan Cells linearly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HtmlAgilityPack;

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
            /// <summary>
            /// True for th cells and for every cell in a thead row.
            /// </summary>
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
        public int RowCount { get; set; }

        /// <summary>
        /// 列数
        /// </summary>
        public int ColumnCount { get; private set; }

        /// <summary>
        /// 取某位置起始的单元格，被合并覆盖或空缺时为 null
        /// </summary>
        public GridCell GetCell(int row, int col)
        {
            // Matches only a cell's start position; positions inside a span return null, as do the
            // gaps at the end of short rows.
            return this.Cells.FirstOrDefault(c => c.Row == row && c.Col == col);
        }

        /// <summary>
        /// 某位置是否被上方单元格的行合并覆盖（不含起始位置），返回覆盖它的单元格
        /// </summary>
        public GridCell GetRowSpanOwner(int row, int col)
        {
            // The row must lie strictly below the owner's start row, so positions covered only by
            // a colspan on the same row return null.
            return this.Cells.FirstOrDefault(c => c.Row < row && c.Row + c.RowSpan > row && c.Col <= col && c.Col + c.ColSpan > col);
        }

        /// <summary>
        /// 解析 HTML，返回文档节点
        /// </summary>
        public static HtmlNode Parse(string html)
        {
            HtmlDocument document = new HtmlDocument();
            // Null input parses as an empty document.
            document.LoadHtml(html ?? string.Empty);
            return document.DocumentNode;
        }

        /// <summary>
        /// 是否隐藏：隐藏域、脚本与样式、hidden 属性或样式 display:none
        /// </summary>
        public static bool IsHidden(HtmlNode node)
        {
            // Script and style contents would otherwise end up in the text; a hidden attribute
            // counts whatever its value.
            if (node.Name == "script" || node.Name == "style" || node.Attributes.Contains("hidden"))
                return true;
            if (node.Name == "input" && string.Compare(node.GetAttributeValue("type", null), "hidden", StringComparison.OrdinalIgnoreCase) == 0)
                return true;
            string style = node.GetAttributeValue("style", null);
            // Spaces are removed before matching, so "display : none" also hides; tabs and other
            // whitespace are not removed.
            return style != null && style.Replace(" ", string.Empty).IndexOf("display:none", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// 节点内的可见文本：连续空白合并为一个空格，br 与块元素换行；隐藏元素与注释不计，
        /// 文本框、按钮取其 value，下拉框取选中项文本。
        /// </summary>
        public static string TextOf(params HtmlNode[] nodes)
        {
            StringBuilder builder = new StringBuilder();
            foreach (HtmlNode node in nodes)
                AppendText(node, builder);
            return builder.ToString().Trim();
        }

        /// <summary>
        /// These elements start and end on their own line; inline elements such as span or td add
        /// no break.
        /// </summary>
        private static readonly HashSet<string> blockNames = new HashSet<string> { "p", "div", "li", "tr", "h1", "h2", "h3", "h4", "h5", "h6", "table", "ul", "ol" };

        private static void AppendText(HtmlNode node, StringBuilder builder)
        {
            if (node.NodeType == HtmlNodeType.Text)
            {
                foreach (char c in HtmlEntity.DeEntitize(((HtmlTextNode)node).Text))
                {
                    // Ordinary whitespace collapses to one space and never starts the text or a
                    // line. A no-break space always becomes a literal space, so two of them stay
                    // two spaces.
                    if (char.IsWhiteSpace(c) && c != '\u00a0')
                    {
                        if (builder.Length > 0 && builder[builder.Length - 1] != ' ' && builder[builder.Length - 1] != '\n')
                            builder.Append(' ');
                    }
                    else
                        builder.Append(c == '\u00a0' ? ' ' : c);
                }
                return;
            }
            if (node.NodeType == HtmlNodeType.Comment || IsHidden(node)) return;
            switch (node.Name)
            {
                case "br":
                    // Trailing spaces are trimmed before the newline so that lines don't end in a
                    // space.
                    TrimEndSpace(builder);
                    builder.Append('\n');
                    return;
                case "input":
                    // A missing type counts as text; other types, such as checkbox or password,
                    // give nothing.
                    string type = node.GetAttributeValue("type", "text").ToLowerInvariant();
                    if (type == "text" || type == "button" || type == "submit")
                        builder.Append(HtmlEntity.DeEntitize(node.GetAttributeValue("value", string.Empty)));
                    return;
                case "select":
                    // Only an option that has a selected attribute is read; with none, the select
                    // adds no text.
                    HtmlNode selected = node.Descendants("option").FirstOrDefault(o => o.Attributes.Contains("selected"));
                    if (selected != null)
                        AppendText(selected, builder);
                    return;
            }
            bool block = blockNames.Contains(node.Name);
            // Puts a newline before and after each block but never two in a row, so nested divs
            // produce one break rather than several.
            if (block && builder.Length > 0 && builder[builder.Length - 1] != '\n')
            {
                TrimEndSpace(builder);
                builder.Append('\n');
            }
            foreach (HtmlNode child in node.ChildNodes)
                AppendText(child, builder);
            if (block && builder.Length > 0 && builder[builder.Length - 1] != '\n')
            {
                TrimEndSpace(builder);
                builder.Append('\n');
            }
        }

        private static void TrimEndSpace(StringBuilder builder)
        {
            while (builder.Length > 0 && builder[builder.Length - 1] == ' ')
                builder.Length--;
        }

        /// <summary>
        /// colspan、rowspan 的值，没有或无效时为 1
        /// </summary>
        private static int Span(HtmlNode cell, string name)
        {
            int value;
            // Blank, non-numeric, zero and negative values all give 1, e.g. colspan="0" or
            // colspan="x".
            return int.TryParse(cell.GetAttributeValue(name, string.Empty).Trim(), out value) && value > 0 ? value : 1;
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

        /// <summary>
        /// Recursion stops at a table, so tables nested inside another table aren't listed; hidden
        /// subtrees are skipped.
        /// </summary>
        private static void Collect(HtmlNode node, List<HtmlNode> tables)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (child.NodeType != HtmlNodeType.Element || IsHidden(child)) continue;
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
            // Takes only direct tr children and the rows directly inside thead, tbody or tfoot; a
            // tr under any other wrapper is ignored.
            foreach (HtmlNode child in table.ChildNodes)
            {
                if (child.NodeType != HtmlNodeType.Element || IsHidden(child)) continue;
                if (child.Name == "tr")
                    rows.Add(new KeyValuePair<HtmlNode, bool>(child, false));
                else if (child.Name == "thead" || child.Name == "tbody" || child.Name == "tfoot")
                {
                    foreach (HtmlNode tr in child.ChildNodes)
                    {
                        // Rows under thead carry true, which makes all their cells headers.
                        if (tr.Name == "tr" && !IsHidden(tr))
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
                foreach (HtmlNode td in row.Key.ChildNodes)
                {
                    // Only td and th count; text nodes and other children between cells are
                    // ignored.
                    if ((td.Name != "td" && td.Name != "th") || IsHidden(td)) continue;
                    while (occupied[rowIndex].Contains(col)) col++;
                    // col has already skipped the columns taken by rowspans from earlier rows: if
                    // row 0 has a rowspan=2 cell at column 0, the first td of row 1 lands at
                    // column 1.
                    int colSpan = Span(td, "colspan");
                    int rowSpan = Span(td, "rowspan");
                    grid.Cells.Add(new GridCell
                    {
                        Row = rowIndex,
                        Col = col,
                        ColSpan = colSpan,
                        RowSpan = rowSpan,
                        Text = TextOf(td),
                        IsHeader = row.Value || td.Name == "th"
                    });
                    // Marks every covered position, adding occupied sets for rows below that
                    // haven't been reached yet.
                    for (int r = rowIndex; r < rowIndex + rowSpan; r++)
                    {
                        while (occupied.Count <= r) occupied.Add(new HashSet<int>());
                        for (int c = col; c < col + colSpan; c++)
                            occupied[r].Add(c);
                    }
                    col += colSpan;
                    hasCell = true;
                }
                // A row with no cells still counts when rowspans reach into it. An empty tr is
                // removed, so it takes no index and leaves no occupied set behind.
                if (hasCell || occupied[rowIndex].Count > 0)
                    rowIndex++;
                else
                    occupied.RemoveAt(rowIndex);
            }
            grid.RowCount = rowIndex;
            // ColumnCount is the widest right edge: a cell at column 0 spanning 2 and a cell at
            // column 2 spanning 1 give 3.
            grid.ColumnCount = grid.Cells.Count == 0 ? 0 : grid.Cells.Max(c => c.Col + c.ColSpan);
            return grid;
        }
    }
}
