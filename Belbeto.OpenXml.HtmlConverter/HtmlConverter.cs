/*
 * Turns an HTML fragment into Word body elements. Parse emits the title paragraphs, then
 * ConvertNode walks the parsed tree. Runs of non-table content are buffered and flushed as one
 * paragraph per text line. Each table is expanded by HtmlTableGrid and written by CreateTable with
 * GridSpan and VerticalMerge. Elements that merely contain tables are recursed into, so text and
 * tables keep their document order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using HtmlAgilityPack;

namespace Belbeto.OpenXml.HtmlConverter
{
    /// <summary>
    /// HTML 转 Word 正文元素：表格转为 Word 表格（colspan、rowspan 转为合并单元格，表头加粗），
    /// 表格外的文本按行转为段落。返回的元素由调用方追加到文档的 Body。
    /// </summary>
    public class HtmlConverter
    {
        /// <summary>
        /// The part is not stored; callers append the returned elements to the Body themselves.
        /// </summary>
        public HtmlConverter(MainDocumentPart mainPart)
        {
        }

        /// <summary>
        /// 转换 HTML
        /// </summary>
        public IList<OpenXmlCompositeElement> Parse(string html)
        {
            return Parse(html, null);
        }

        /// <summary>
        /// 转换 HTML，titles 中的每个非空标题在前面各占一个居中加粗的段落
        /// </summary>
        public IList<OpenXmlCompositeElement> Parse(string html, List<string> titles)
        {
            List<OpenXmlCompositeElement> elements = new List<OpenXmlCompositeElement>();
            if (titles != null)
            {
                foreach (string title in titles)
                {
                    if (!string.IsNullOrEmpty(title))
                        elements.Add(CreateTitle(title));
                }
            }

            // Hidden and empty tables add nothing; with no titles and no content, the check below
            // still returns one empty paragraph.
            ConvertNode(HtmlTableGrid.Parse(html), elements);
            // Word 要求表格后还有段落
            if (elements.Count == 0 || elements[elements.Count - 1] is Table)
                elements.Add(new Paragraph());
            return elements;
        }

        private void ConvertNode(HtmlNode node, List<OpenXmlCompositeElement> elements)
        {
            // 连续的非表格内容收集为文本，遇到表格时输出
            List<HtmlNode> pending = new List<HtmlNode>();
            foreach (HtmlNode child in node.ChildNodes)
            {
                // Text and comment nodes go to the pending list, since only elements can be
                // hidden; TextOf later ignores the comments.
                bool element = child.NodeType == HtmlNodeType.Element;
                if (element && HtmlTableGrid.IsHidden(child)) continue;
                if (element && child.Name == "table")
                {
                    FlushText(pending, elements);
                    HtmlTableGrid grid = HtmlTableGrid.Build(child);
                    if (grid.RowCount > 0 && grid.ColumnCount > 0)
                        elements.Add(CreateTable(grid));
                }
                else if (element && child.Descendants("table").Any())
                {
                    // Text before the container is flushed first and then the container is
                    // recursed, so its own text splits around its tables.
                    FlushText(pending, elements);
                    ConvertNode(child, elements);
                }
                else
                {
                    pending.Add(child);
                }
            }
            // Emits the text that follows this node's last table.
            FlushText(pending, elements);
        }

        private static void FlushText(List<HtmlNode> nodes, List<OpenXmlCompositeElement> elements)
        {
            if (nodes.Count == 0) return;
            // One TextOf call over all the nodes keeps inline siblings such as spans and text on
            // one line. The list is cleared because ConvertNode keeps reusing it.
            string text = HtmlTableGrid.TextOf(nodes.ToArray());
            nodes.Clear();
            foreach (string line in text.Split('\n'))
            {
                if (line.Trim().Length > 0)
                    elements.Add(new Paragraph(CreateRun(line.Trim(), false)));
            }
        }

        private static Paragraph CreateTitle(string title)
        {
            return new Paragraph(
                new ParagraphProperties(new Justification { Val = JustificationValues.Center }),
                CreateRun(title, true));
        }

        /// <summary>
        /// Each newline becomes a Break inside the same run; Preserve keeps leading and trailing
        /// spaces in the text.
        /// </summary>
        private static Run CreateRun(string text, bool bold)
        {
            RunProperties properties = new RunProperties();
            if (bold) properties.Append(new Bold());
            Run run = new Run(properties);
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) run.Append(new Break());
                run.Append(new Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
            }
            return run;
        }

        private static Table CreateTable(HtmlTableGrid grid)
        {
            Table table = new Table(new TableProperties());

            // 列宽平均分配（页面正文约 9000 缇）
            int columnWidth = Math.Max(300, 9000 / grid.ColumnCount);
            // Widths are in twips: 4 columns give 2250 each, while 40 columns give 225, which is
            // raised to the 300 minimum. ColumnCount is positive here because ConvertNode skips
            // empty grids.
            TableGrid tableGrid = new TableGrid();
            for (int c = 0; c < grid.ColumnCount; c++)
                tableGrid.Append(new GridColumn { Width = columnWidth.ToString() });
            table.Append(tableGrid);

            for (int r = 0; r < grid.RowCount; r++)
            {
                TableRow row = new TableRow();
                int c = 0;
                // Columns advance by each cell's span, so positions covered by a colspan are not
                // written again.
                while (c < grid.ColumnCount)
                {
                    HtmlTableGrid.GridCell cell = grid.GetCell(r, c);
                    // A missing cell covered from above continues that vertical merge with the
                    // owner's width. A cell at row 0, column 1 with RowSpan 2 and ColSpan 2 makes
                    // row 1 write one Continue cell across columns 1 and 2. Uncovered gaps become
                    // empty single-column cells.
                    HtmlTableGrid.GridCell owner = cell == null ? grid.GetRowSpanOwner(r, c) : null;
                    int span = cell != null ? cell.ColSpan : owner != null ? owner.ColSpan : 1;

                    TableCellProperties properties = new TableCellProperties(
                        new TableCellWidth { Width = (columnWidth * span).ToString(), Type = TableWidthUnitValues.Dxa });
                    if (span > 1)
                        properties.Append(new GridSpan { Val = span });
                    if (cell != null && cell.RowSpan > 1)
                        properties.Append(new VerticalMerge { Val = MergedCellValues.Restart });
                    else if (owner != null)
                        properties.Append(new VerticalMerge { Val = MergedCellValues.Continue });

                    Paragraph paragraph = new Paragraph();
                    // Every cell gets a paragraph, even an empty one, and header text is bold.
                    if (cell != null && cell.Text.Length > 0)
                        paragraph.Append(CreateRun(cell.Text, cell.IsHeader));
                    row.Append(new TableCell(properties, paragraph));
                    c += span;
                }
                table.Append(row);
            }
            return table;
        }
    }
}
