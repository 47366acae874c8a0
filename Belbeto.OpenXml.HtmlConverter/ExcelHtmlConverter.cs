/*
 * Turns an HTML fragment into OpenXml worksheets. Parse reads the markup through HtmlTableGrid and
 * expands each visible top-level table into a grid. CreateWorksheet then writes one Worksheet per
 * non-empty grid, with the title rows first and a MergeCell for each span. When no table yields a
 * sheet, the page text becomes a one-column grid. Style indices are fixed numbers, so the
 * workbook's stylesheet must define them at those positions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using ET;
using HtmlAgilityPack;

namespace Belbeto.OpenXml.HtmlConverter
{
    /// <summary>
    /// HTML 转 Excel 工作表：每个不在其他表格内的 HTML 表格成为一个 Worksheet（colspan、rowspan 转为合并单元格），
    /// 没有表格时表格外的文本逐行写入一个工作表。样式索引沿用 ExcelEntity.CreateStylesheet：
    /// 1 标题、2 表头、3 内容。返回的工作表由调用方放入各自的 WorksheetPart。
    /// </summary>
    public class ExcelHtmlConverter
    {
        /// <summary>
        /// These are written into StyleIndex as they are, with no check that the formats exist.
        /// </summary>
        private const uint TitleStyle = 1;
        private const uint HeaderStyle = 2;
        private const uint ContentStyle = 3;

        /// <summary>
        /// The document is not kept; the caller still has to put each returned worksheet into a
        /// part.
        /// </summary>
        public ExcelHtmlConverter(SpreadsheetDocument document)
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
        /// 转换 HTML，titles 中的每个非空标题在每个工作表顶部各占一行，跨全部列合并
        /// </summary>
        public IList<OpenXmlCompositeElement> Parse(string html, List<string> titles)
        {
            // Null or empty titles are dropped so they don't produce blank merged rows, and a null
            // list means no title rows.
            List<string> titleRows = titles == null ? new List<string>() : titles.Where(t => !string.IsNullOrEmpty(t)).ToList();
            List<OpenXmlCompositeElement> sheets = new List<OpenXmlCompositeElement>();
            HtmlNode root = HtmlTableGrid.Parse(html);
            foreach (HtmlNode table in HtmlTableGrid.FindTopTables(root))
            {
                HtmlTableGrid grid = HtmlTableGrid.Build(table);
                // A table with no visible cells gives no sheet, which can lead to the text
                // fallback below.
                if (grid.RowCount > 0 && grid.ColumnCount > 0)
                    sheets.Add(CreateWorksheet(grid, titleRows));
            }
            if (sheets.Count == 0)
            {
                // 没有表格：文本逐行放在第一列
                HtmlTableGrid grid = new HtmlTableGrid();
                int row = 0;
                // TextOf already breaks lines after each block and br, so each visible line
                // becomes one row; blank lines are skipped, so the rows stay consecutive.
                foreach (string line in HtmlTableGrid.TextOf(root).Split('\n'))
                {
                    if (line.Trim().Length == 0) continue;
                    grid.Cells.Add(new HtmlTableGrid.GridCell { Row = row++, Col = 0, RowSpan = 1, ColSpan = 1, Text = line.Trim() });
                }
                // ColumnCount stays 0 because its setter is private; Math.Max in CreateWorksheet
                // still writes column A.
                grid.RowCount = row;
                sheets.Add(CreateWorksheet(grid, titleRows));
            }
            return sheets;
        }

        /// <summary>
        /// 本机没有 WPS 表格，按 ExportType=WPS 导出时抛出 NotSupportedException。
        /// </summary>
        public _Workbook Parse(string html, List<string> titles, bool visible)
        {
            // Always throws, whatever the arguments, so this overload never returns a workbook.
            throw new NotSupportedException("未安装 WPS 表格（KET.Application），不能按 ExportType=WPS 导出");
        }

        private Worksheet CreateWorksheet(HtmlTableGrid grid, List<string> titles)
        {
            int columnCount = Math.Max(1, grid.ColumnCount);
            SheetData sheetData = new SheetData();
            MergeCells mergeCells = new MergeCells();

            int rowNumber = 1;
            foreach (string title in titles)
            {
                Row row = new Row { RowIndex = (uint)rowNumber };
                row.Append(CreateTextCell(1, rowNumber, title, TitleStyle));
                sheetData.Append(row);
                // A single column needs no merge; with 4 columns, title row 1 merges A1:D1.
                if (columnCount > 1)
                    mergeCells.Append(new MergeCell { Reference = Reference(1, rowNumber) + ":" + Reference(columnCount, rowNumber) });
                rowNumber++;
            }

            // Grid rows move down by the number of titles: with 2 titles the offset is 2, so grid
            // row 0 lands on Excel row 3.
            int offset = rowNumber - 1;
            for (int r = 0; r < grid.RowCount; r++)
            {
                int excelRow = r + 1 + offset;
                Row row = new Row { RowIndex = (uint)excelRow };
                for (int c = 0; c < columnCount; c++)
                {
                    HtmlTableGrid.GridCell cell = grid.GetCell(r, c);
                    if (cell != null)
                    {
                        row.Append(CreateTextCell(c + 1, excelRow, cell.Text, cell.IsHeader ? HeaderStyle : ContentStyle));
                        // The inclusive range starts at the cell itself: a cell at c=1 on excelRow
                        // 4 with ColSpan 2 and RowSpan 3 gives B4:C6.
                        if (cell.ColSpan > 1 || cell.RowSpan > 1)
                            mergeCells.Append(new MergeCell { Reference = Reference(c + 1, excelRow) + ":" + Reference(c + cell.ColSpan, excelRow + cell.RowSpan - 1) });
                    }
                    else
                    {
                        // 合并区域中的其余位置也写带边框的空单元格
                        HtmlTableGrid.GridCell owner = grid.Cells.FirstOrDefault(o => o.Row <= r && o.Row + o.RowSpan > r && o.Col <= c && o.Col + o.ColSpan > c);
                        // The owner is whichever cell's span covers (r, c), found by scanning all
                        // cells. A position that no cell covers, such as the end of a short row,
                        // gets no Cell at all.
                        if (owner != null)
                            row.Append(new Cell { CellReference = Reference(c + 1, excelRow), StyleIndex = owner.IsHeader ? HeaderStyle : ContentStyle });
                    }
                }
                sheetData.Append(row);
            }

            Worksheet worksheet = new Worksheet();
            worksheet.Append(sheetData);
            if (mergeCells.HasChildren)
            {
                // Count is set from the merges collected; an empty MergeCells element is left out
                // entirely.
                mergeCells.Count = (uint)mergeCells.ChildElements.Count;
                worksheet.Append(mergeCells);
            }
            return worksheet;
        }

        private static Cell CreateTextCell(int column, int row, string text, uint style)
        {
            return new Cell
            {
                CellReference = Reference(column, row),
                StyleIndex = style,
                DataType = CellValues.String,
                CellValue = new CellValue(text)
            };
        }

        /// <summary>
        /// Converts a 1-based column number to letters in bijective base 26. Column 28 gives modulo
        /// 1 ('B'), then dividend 1 gives 'A', so "AB"; column 26 gives "Z". The row number is
        /// appended in the invariant culture.
        /// </summary>
        private static string Reference(int column, int row)
        {
            string name = string.Empty;
            int dividend = column;
            while (dividend > 0)
            {
                int modulo = (dividend - 1) % 26;
                name = Convert.ToChar(65 + modulo) + name;
                dividend = (dividend - modulo) / 26;
            }
            return name + row.ToString(CultureInfo.InvariantCulture);
        }
    }
}
