/*
 * Builds an Excel workbook from a DataTable with the Open XML SDK, working on the
 * SpreadsheetDocument held by the class. Callers first get the workbook part, then create the
 * stylesheet, then add a worksheet with frozen top rows, and finally fill that worksheet's
 * SheetData. Cell builders use hard-coded style indices 1 (title), 2 (column header) and 3
 * (content), so these only match when CreateStylesheet built the stylesheet. Without a title, the
 * header is row 1 and data starts at row 2. With a title, a merged title sits in row 1, the header
 * in row 2, and data from row 3.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using System.Data;
using System.Globalization;

namespace Belbeto.OpenXmlHelper
{
    public class ExcelEntity
    {
        public ExcelEntity(SpreadsheetDocument document)
        {
            SpreadsheetDocument = document;
        }
        /// <summary>
        /// The package that CreateWorkbookPart reads and extends; every other method works on parts
        /// obtained from it.
        /// </summary>
        public SpreadsheetDocument SpreadsheetDocument { get; set; }

        public WorkbookPart CreateWorkbookPart()
        {
            // An existing workbook part is reused, so repeated calls do not add a second one.
            WorkbookPart workbookpart = SpreadsheetDocument.WorkbookPart;
            if (workbookpart == null)
            {
                workbookpart = SpreadsheetDocument.AddWorkbookPart();
                // A new workbook starts with an empty Sheets collection and is saved into the
                // part, so CreateWorksheet can register sheets in it.
                new DocumentFormat.OpenXml.Spreadsheet.Workbook(new DocumentFormat.OpenXml.Spreadsheet.Sheets()).Save(workbookpart);
            }
            return workbookpart;
        }

        public WorksheetPart CreateWorksheet(WorkbookPart workbookPart, string sheetName, bool hasTitle)
        {
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet();
            SheetViews sheetViews = new SheetViews();
            SheetView sheetView = new SheetView { WorkbookViewId = 0 };
            // VerticalSplit counts the frozen rows and TopLeftCell is the first cell that scrolls;
            // by default only the header row 1 stays fixed.
            Pane pane = new Pane() { VerticalSplit = 1, TopLeftCell = "A2", ActivePane = PaneValues.BottomLeft, State = PaneStateValues.Frozen };
            if (hasTitle)
            {
                // With a title, both the title row and the header row stay frozen, matching the
                // row layout of the titled InsertDataIntoSheet overload.
                pane.VerticalSplit = 2;
                pane.TopLeftCell = "A3";
            }
            sheetView.Append(pane);
            Selection selection = new Selection { Pane = PaneValues.BottomLeft };
            sheetView.Append(selection);
            sheetViews.AppendChild(sheetView);
            worksheetPart.Worksheet.AppendChild(sheetViews);

            // SheetData is appended after SheetViews because the worksheet schema requires
            // sheetViews to come before sheetData.
            worksheetPart.Worksheet.AppendChild(new SheetData());
            worksheetPart.Worksheet.Save();
            Sheets sheets = workbookPart.Workbook.GetFirstChild<Sheets>();
            // Covers a workbook that was created elsewhere without a Sheets element.
            if (sheets == null) sheets = workbookPart.Workbook.AppendChild(new Sheets());
            // The relationship id links the Sheet entry in the workbook to this new worksheet
            // part.
            string relationshipId = workbookPart.GetIdOfPart(worksheetPart);
            uint sheetId = 1;
            if (sheets.Elements<Sheet>().Count() > 0)
            {
                // The new id is one more than the largest existing id, so gaps are not reused;
                // with ids 1 and 3 present, the new sheet gets 4.
                sheetId = sheets.Elements<Sheet>().Select(s => s.SheetId.Value).Max() + 1;
            }
            if (string.IsNullOrEmpty(sheetName))
            {
                // A null or empty name becomes "Sheet" plus the id, for example "Sheet4".
                sheetName = "Sheet" + sheetId;
            }

            Sheet sheet = new Sheet() { Id = relationshipId, SheetId = sheetId, Name = sheetName };

            sheets.Append(sheet);
            workbookPart.Workbook.Save();

            return worksheetPart;
        }

        public Stylesheet CreateStylesheet(WorkbookPart workbookPart)
        {
            Stylesheet stylesheet = null;
            // An existing stylesheet is returned untouched, so its indices may not match the 1, 2
            // and 3 that the cell builders assume.
            if (workbookPart.WorkbookStylesPart != null)
            {
                stylesheet = workbookPart.WorkbookStylesPart.Stylesheet;
                if (stylesheet != null)
                {
                    return stylesheet;
                }
            }


            workbookPart.AddNewPart<WorkbookStylesPart>("Style");
            workbookPart.WorkbookStylesPart.Stylesheet = new Stylesheet();
            stylesheet = workbookPart.WorkbookStylesPart.Stylesheet;

            stylesheet.Fonts = new Fonts();
            // Count is set by hand to the number of fonts appended below; the order of appends
            // defines FontId 0, 1 and 2.
            stylesheet.Fonts.Count = 3;

            // 创建3个字体
            //1.Header
            Font font0 = new Font(
                new FontSize() { Val = 11 }, new FontName() { Val = "宋体" },
                new FontFamily() { Val = 2 }, new FontScheme() { Val = FontSchemeValues.Minor });
            stylesheet.Fonts.Append(font0);

            //2.Title
            Font font1 = new Font(
                new FontSize() { Val = 15 }, new Bold() { Val = true }, new FontName() { Val = "宋体" },
                new FontFamily() { Val = 2 }, new FontScheme() { Val = FontSchemeValues.Minor });
            stylesheet.Fonts.Append(font1);
            //3.table font
            Font font2 = new Font(
                 new FontSize() { Val = 11 }, new Bold() { Val = true }, new FontName() { Val = "宋体" },
                new FontFamily() { Val = 2 }, new FontScheme() { Val = FontSchemeValues.Minor });
            stylesheet.Fonts.Append(font2);
            //建立3个背景,1个为none,1个为 Fill_PatternType_gray125,1个为黄色
            stylesheet.Fills = new Fills();
            // Index 0 is no fill and index 1 is gray125, the two fills that spreadsheet
            // applications expect first; the solid fill becomes index 2.
            stylesheet.Fills.Count = 3;

            //none
            Fill fill0 = new Fill(new PatternFill() { PatternType = PatternValues.None });
            stylesheet.Fills.Append(fill0);

            //Fill_PatternType_gray125
            Fill fill1 = new Fill();
            PatternFill p1 = new PatternFill() { PatternType = PatternValues.Gray125 };
            fill1.Append(p1);
            stylesheet.Fills.Append(fill1);

            //yellow
            Fill fill2 = new Fill();
            PatternFill pf2 = new PatternFill(new ForegroundColor { Rgb = new HexBinaryValue() { Value = "FFFFFF00" } })
            { PatternType = PatternValues.Solid };
            fill2.Append(pf2);
            stylesheet.Fills.Append(fill2);

            //建立2个边框 
            stylesheet.Borders = new Borders();
            // Border index 0 has no lines and index 1 has thin lines on all four sides;
            // CellFormats pick between them through BorderId.
            stylesheet.Borders.Count = 2;

            //第一个为空的
            Border border0 = new Border(
                new LeftBorder(),
                new RightBorder(),
                new TopBorder(),
                new BottomBorder(),
                new DiagonalBorder());
            stylesheet.Borders.Append(border0);

            //第二个
            Border border1 = new Border(
                new LeftBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                new RightBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                new TopBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                new BottomBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                new DiagonalBorder());
            stylesheet.Borders.Append(border1);

            //创建一个CellFormats包含四种CellFormat
            stylesheet.CellFormats = new CellFormats();
            // Count starts at 0 and rises with each append, so it ends at 4 and matches the
            // StyleIndex values 0 to 3.
            stylesheet.CellFormats.Count = 0;

            //No style
            CellFormat cf0 = new CellFormat();
            cf0.Alignment = new Alignment() { WrapText = true };
            cf0.NumberFormatId = (UInt32Value)0U;
            cf0.FontId = (UInt32Value)0U;
            cf0.BorderId = (UInt32Value)0U; //无边框
            cf0.FillId = (UInt32Value)0U;
            cf0.ApplyAlignment = true;
            cf0.ApplyBorder = true;
            stylesheet.CellFormats.Append(cf0);
            stylesheet.CellFormats.Count += 1;

            //标题粗体
            CellFormat cf1 = new CellFormat();
            cf1.Alignment = new Alignment() { WrapText = true };
            cf1.NumberFormatId = (UInt32Value)0U;
            cf1.FontId = (UInt32Value)1U;
            cf1.BorderId = (UInt32Value)1U;//有边框
            cf1.FillId = (UInt32Value)0U;
            cf1.ApplyBorder = true;
            cf1.ApplyAlignment = true;
            cf1.ApplyFill = true;
            cf1.Alignment.Horizontal = HorizontalAlignmentValues.Center;
            cf1.Alignment.Vertical = VerticalAlignmentValues.Top;
            stylesheet.CellFormats.Append(cf1);
            stylesheet.CellFormats.Count += 1;

            //表头粗体
            CellFormat cf2 = new CellFormat();
            cf2.Alignment = new Alignment() { WrapText = true };
            cf2.NumberFormatId = (UInt32Value)0U;
            cf2.FontId = (UInt32Value)2U;
            cf2.BorderId = (UInt32Value)1U;//有边框
            cf2.FillId = (UInt32Value)0U;
            cf2.ApplyAlignment = true;
            cf2.ApplyBorder = true;
            cf2.ApplyFill = true;
            cf2.Alignment.Horizontal = HorizontalAlignmentValues.Center;
            cf2.Alignment.Vertical = VerticalAlignmentValues.Top;
            stylesheet.CellFormats.Append(cf2);
            stylesheet.CellFormats.Count += 1;

            //常规
            CellFormat cf3 = new CellFormat();
            cf3.Alignment = new Alignment() { WrapText = true };
            cf3.NumberFormatId = (UInt32Value)0U;
            cf3.FontId = (UInt32Value)0U;
            cf3.BorderId = (UInt32Value)1U;//有边框
            cf3.FillId = (UInt32Value)0U;
            cf3.ApplyAlignment = true;
            cf3.ApplyBorder = true;
            cf3.Alignment.Vertical = VerticalAlignmentValues.Top;
            stylesheet.CellFormats.Append(cf3);
            stylesheet.CellFormats.Count += 1;

            workbookPart.WorkbookStylesPart.Stylesheet.Save();
            return stylesheet;
        }

        /// <summary>
        /// The reference combines the column letters with the row number, so column 3 and row 5
        /// give "C5".
        /// </summary>
        public Cell CreateCell(int columnIndex, int rowIndex, object cellValue, uint? styleIndex, CellValues cellType)
        {
            Cell cell = new Cell()
            {
                DataType = cellType,
                CellReference = GetCellReference(columnIndex) + rowIndex
            };
            // A null styleIndex leaves StyleIndex unset, so the cell falls back to format 0.
            if (styleIndex.HasValue) cell.StyleIndex = styleIndex.Value;
            // Number cells are formatted with the invariant culture, so 1234.5 is stored as
            // "1234.5" even where the current culture uses a decimal comma; other types use the
            // current culture.
            cell.CellValue = new CellValue(cellType == CellValues.Number ? Convert.ToString(cellValue, CultureInfo.InvariantCulture) : Convert.ToString(cellValue));
            return cell;
        }

        /// <summary>
        /// Turns a 1-based column number into letters in base 26 with no zero digit; 0 or a
        /// negative number gives an empty string.
        /// </summary>
        public String GetCellReference(int colIndex)
        {

            // 26为A-Z共26个字母
            int dividend = colIndex;
            String columnName = String.Empty;
            while (dividend > 0)
            {
                // 取余，余数对应下表，代表A-Z
                int modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                // Removing the remainder and dividing moves to the next letter; for 28 the
                // remainder is 1, giving "B", then the dividend becomes 1, giving "A", so the
                // result is "AB"; for 26 the result is "Z" alone.
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }

        /// <summary>
        /// 导出数据表数据内容
        /// </summary>
        /// <param name="dataRow">数据行</param>
        /// <param name="rowIndex">行号</param>
        /// <returns></returns>
        public Row CreateContentRow(DataRow dataRow, int rowIndex)
        {
            // Column i of the DataTable goes to spreadsheet column i + 1, because GetCellReference
            // is 1-based.
            Row row = new Row { RowIndex = (UInt32)rowIndex };
            for (int i = 0; i < dataRow.Table.Columns.Count; i++)
            {
                Cell cell;
                // A DateTime is written as text in the current culture's short date form, not as a
                // numeric date, so the spreadsheet treats it as a string.
                if (dataRow[i].GetType() == typeof(DateTime) && DateTime.TryParse(Convert.ToString(dataRow[i]), out DateTime dt))
                {
                    cell = CreateCell(i + 1, rowIndex, dt.ToShortDateString(), 3, CellValues.String);
                }
                else if (dataRow[i].GetType() == typeof(decimal) && decimal.TryParse(Convert.ToString(dataRow[i]), out decimal def))
                {
                    // Only decimal, int and double become Number cells; types such as long or
                    // float fall through to the string branch.
                    cell = CreateCell(i + 1, rowIndex, def, 3, CellValues.Number);
                }
                else if (dataRow[i].GetType() == typeof(int) && int.TryParse(Convert.ToString(dataRow[i]), out int intt))
                {
                    cell = CreateCell(i + 1, rowIndex, intt, 3, CellValues.Number);
                }
                else if (dataRow[i].GetType() == typeof(double) && double.TryParse(Convert.ToString(dataRow[i]), out double df))
                {
                    cell = CreateCell(i + 1, rowIndex, df, 3, CellValues.Number);
                }
                else
                {
                    // DBNull and every other type are stored as text through Convert.ToString.
                    cell = CreateCell(i + 1, rowIndex, dataRow[i], 3, CellValues.String);
                }

                row.AppendChild(cell);
            }
            return row;
        }

        public Row CreateTableHeader(DataTable dt, int rowIndex)
        {
            Row titleHeader = new Row { RowIndex = (UInt32)rowIndex };

            //创建表头的每个单元格
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // Column names are written in bold with StyleIndex 2, one cell per column in
                // DataTable order.
                Cell cell = CreateCell(i + 1, rowIndex, dt.Columns[i].ColumnName, 2, CellValues.String);
                titleHeader.AppendChild(cell);
            }
            return titleHeader;
        }

        public void InsertDataIntoSheet(DataTable dt, SheetData sheetData, Worksheet workSheet)
        {
            Row tableHeader = CreateTableHeader(dt, 1);

            sheetData.AppendChild(tableHeader);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Data rows start at row 2 because the header fills row 1.
                Row row = CreateContentRow(dt.Rows[i], i + 2);
                sheetData.AppendChild(row);
            }
        }

        public void InsertDataIntoSheet(DataTable dt, string title, SheetData sheetData, Worksheet workSheet)
        {
            // The title goes in row 1, and the row offsets below move down by one for it.
            sheetData.AppendChild(CreateTitleHeader(dt, title, 1, workSheet));

            Row tableHeader = CreateTableHeader(dt, 2);

            sheetData.AppendChild(tableHeader);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Data rows start at row 3, below the title row and the header row.
                Row row = CreateContentRow(dt.Rows[i], i + 3);
                sheetData.AppendChild(row);
            }
        }

        /// <summary>
        /// 创建标题行并合并标题单元格
        /// </summary>
        /// <param name="dt">dataTable</param>
        /// <param name="title">标题</param>
        /// <param name="cellIndex">标题起始列</param>
        /// <param name="workSheet">工作表</param>
        /// <returns></returns>
        public Row CreateTitleHeader(DataTable dt, string title, int cellIndex, Worksheet workSheet)
        {
            Row titleHeader = new Row();
            //创建第一行表头
            Cell cellTitle = new Cell { CellReference = GetCellReference(cellIndex) + 1, StyleIndex = 1 };
            // An inline string keeps the text inside the cell, so no shared string table is
            // needed.
            cellTitle.DataType = CellValues.InlineString;
            InlineString string1 = new InlineString();

            Text text1 = new Text();
            text1.Text = title;

            string1.AppendChild(text1);

            cellTitle.AppendChild(string1);
            titleHeader.AppendChild(cellTitle);

            for (int i = 2; i <= dt.Columns.Count; i++)
            {
                // Empty cells with style 1 fill columns 2 through the last column, so the border
                // covers the whole merged range.
                Cell cell = new Cell { CellReference = GetCellReference(i) + 1, StyleIndex = 1 };
                titleHeader.AppendChild(cell);
            }

            // 合并指定的单元格
            MergeCells mc = new MergeCells();
            // 合并第一行第一列开始，到第一行最后一列之间所有的单元格
            MergeCell mcell = new MergeCell { Reference = cellTitle.CellReference + ":" + GetCellReference(dt.Columns.Count) + 1 };
            mc.AppendChild(mcell);
            // MergeCells is appended after the SheetData that CreateWorksheet added, the order the
            // worksheet schema requires.
            workSheet.AppendChild(mc);
            return titleHeader;
        }
    }
}
