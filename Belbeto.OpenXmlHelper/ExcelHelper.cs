/*
 * Builds .xlsx workbooks in memory from a DataTable, a DataSet or an HTML string, and returns each
 * one as a stream. Each overload follows the same path. It creates a SpreadsheetDocument over a
 * new MemoryStream and lets ExcelEntity add the workbook part and stylesheet. It then adds one
 * worksheet part per table or per parsed worksheet. Finally it disposes the document so the
 * package is written out, and rewinds the stream. The HTML overloads hand parsing to
 * ExcelHtmlConverter, and the overload with titles can switch converter paths through the
 * ExportType application setting.
 */
using Belbeto.OpenXml.HtmlConverter;
using Belbeto.OpenXmlHelper;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using ET;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;

namespace Belbeto.OpenXmlHelper
{
    /// <summary>
    /// Static entry points only; each call gets its own document and ExcelEntity, so calls share no
    /// state.
    /// </summary>
    public class ExcelHelper
    {
        /// <summary>
        /// 将数据集导出到Excel中
        /// </summary>
        /// <param name="table">数据集</param>
        /// <param name="hasTitle">是否包含标题</param>
        /// <returns></returns>
        public static MemoryStream ExportToExcel(DataTable table, bool hasTitle)
        {
            // The caller owns the returned stream and is responsible for disposing it.
            MemoryStream ms = new MemoryStream();

            // Disposing the document at the end of this block saves the package into ms, so the
            // stream is only complete after the block ends.
            using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook, true))
            {
                ExcelEntity excelEntity = new ExcelEntity(document);
                WorkbookPart workbookPart = excelEntity.CreateWorkbookPart();
                // The workbook part and stylesheet are created before any worksheet, because every
                // worksheet is added to this workbook part.
                excelEntity.CreateStylesheet(workbookPart);

                WorksheetPart worksheetPart = excelEntity.CreateWorksheet(workbookPart, table.TableName, hasTitle);
                SheetData sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();

                // hasTitle selects the InsertDataIntoSheet overload that also receives the table
                // name as a title. The same flag went to CreateWorksheet above, so both calls
                // agree on whether a title is present.
                if (hasTitle)
                {
                    excelEntity.InsertDataIntoSheet(table, table.TableName, sheetData, worksheetPart.Worksheet);
                }
                else
                {
                    excelEntity.InsertDataIntoSheet(table, sheetData, worksheetPart.Worksheet);
                }
            }

            // Rewinds to position 0 so a caller can read or copy the workbook from its start
            // without seeking.
            ms.Seek(0, SeekOrigin.Begin);

            return ms;
        }

        /// <summary>
        /// 将数据集导出到Excel中
        /// </summary>
        /// <param name="ds">数据集</param>
        /// <param name="hasTitle">是否包含标题</param>
        /// <returns></returns>
        public static MemoryStream ExportToExcel(DataSet ds, bool hasTitle)
        {
            MemoryStream ms = new MemoryStream();

            using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook, true))
            {
                ExcelEntity excelEntity = new ExcelEntity(document);
                WorkbookPart workbookPart = excelEntity.CreateWorkbookPart();
                excelEntity.CreateStylesheet(workbookPart);

                // Each table becomes its own worksheet, in DataSet order, and all of them share
                // one workbook part and stylesheet. An empty DataSet adds no worksheet.
                foreach (DataTable table in ds.Tables)
                {
                    WorksheetPart worksheetPart = excelEntity.CreateWorksheet(workbookPart, table.TableName, hasTitle);
                    SheetData sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();

                    if (hasTitle)
                    {
                        excelEntity.InsertDataIntoSheet(table, table.TableName, sheetData, worksheetPart.Worksheet);
                    }
                    else
                    {
                        excelEntity.InsertDataIntoSheet(table, sheetData, worksheetPart.Worksheet);
                    }
                }
            }

            ms.Seek(0, SeekOrigin.Begin);

            return ms;
        }

        /// <summary>
        /// 将Html字符串导出到Excel中
        /// </summary>
        /// <param name="htmlString"></param>
        /// <returns></returns>
        public static MemoryStream ExportToExcel(string htmlString)
        {
            MemoryStream ms = new MemoryStream();

            using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook, true))
            {
                ExcelEntity excelEntity = new ExcelEntity(document);
                WorkbookPart workbookPart = excelEntity.CreateWorkbookPart();
                excelEntity.CreateStylesheet(workbookPart);

                ExcelHtmlConverter converter = new ExcelHtmlConverter(document);
                // Parse can return elements of other types; only Worksheet elements become
                // worksheet parts, and the rest are skipped.
                var worksheets = converter.Parse(htmlString);
                for (int i = 0; i < worksheets.Count; i++)
                {
                    if (worksheets[i] is DocumentFormat.OpenXml.Spreadsheet.Worksheet)
                    {
                        // The part is created with an empty name and no title. Its worksheet root
                        // is then replaced by the parsed one, so the content CreateWorksheet put
                        // there does not survive.
                        WorksheetPart worksheetPart = excelEntity.CreateWorksheet(workbookPart, "", false);
                        worksheetPart.Worksheet = (DocumentFormat.OpenXml.Spreadsheet.Worksheet)worksheets[i];
                    }
                }
            }

            ms.Seek(0, SeekOrigin.Begin);

            return ms;
        }

        /// <summary>
        /// 将Html字符串导出到Excel中
        /// </summary>
        /// <param name="htmlString"></param>
        /// <returns></returns>
        public static MemoryStream ExportToExcel(string htmlString, List<string> titles)
        {
            //获取web.config中的需要导出的excel类型
            string exportType = string.Empty;
            // A missing key leaves exportType empty, which selects the second branch.
            if (ConfigurationSettings.AppSettings["ExportType"] != null)
            {
                exportType = ConfigurationSettings.AppSettings["ExportType"].ToString();
            }
            // The comparison is exact and case-sensitive, so only the value "WPS" selects this
            // branch.
            if (!string.IsNullOrEmpty(exportType) && exportType == "WPS")
            {
                //生成文件流
                MemoryStream ms = new MemoryStream();
                using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook, true))
                {
                    // This branch creates no workbook part or stylesheet itself. The package holds
                    // whatever the converter builds in document from the HTML, the titles and the
                    // false argument.
                    ExcelHtmlConverter converter = new ExcelHtmlConverter(document);
                    _Workbook sheet = converter.Parse(htmlString, titles, false);
                }
                ms.Seek(0, SeekOrigin.Begin);
                return ms;
            }
            else
            {
                //生成文件流
                MemoryStream ms = new MemoryStream();

                using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook, true))
                {
                    ExcelEntity excelEntity = new ExcelEntity(document);
                    WorkbookPart workbookPart = excelEntity.CreateWorkbookPart();
                    excelEntity.CreateStylesheet(workbookPart);

                    ExcelHtmlConverter converter = new ExcelHtmlConverter(document);
                    // Works like the single-argument overload, except that the titles list is
                    // passed to Parse as well.
                    var worksheets = converter.Parse(htmlString, titles);
                    for (int i = 0; i < worksheets.Count; i++)
                    {
                        if (worksheets[i] is DocumentFormat.OpenXml.Spreadsheet.Worksheet)
                        {
                            WorksheetPart worksheetPart = excelEntity.CreateWorksheet(workbookPart, "", false);
                            worksheetPart.Worksheet = (DocumentFormat.OpenXml.Spreadsheet.Worksheet)worksheets[i];
                        }
                    }
                }
                ms.Seek(0, SeekOrigin.Begin);
                return ms;
            }
        }
    }
}
