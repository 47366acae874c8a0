/*
 * Converts spreadsheets to fixed-layout files through one Excel instance kept in a static field
 * and shared by every ConvertExcel object. The instance is created on first use with alerts off
 * and the window hidden, and lives until Dispose quits it; a later call then starts a fresh one.
 * Each conversion opens the workbook, exports it, and closes it without saving in a finally block,
 * so a failed export still releases the workbook. Any exception becomes a false return.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace Belbeto.Product.Office.ConvertToPDF
{
    /// <summary>
    /// Excel转换类
    /// </summary>
    public class ConvertExcel : ConvertBase
    {
        public override FileType FileType
        {
            get { return FileType.Excel; }
        }

        /// <summary>
        /// Lazy getter: every conversion reaches the application through here, so it is created on
        /// demand, including again after Dispose.
        /// </summary>
        private static Excel.ApplicationClass ExcelApplication
        {
            get
            {
                if (excelApplication == null)
                {
                    excelApplication = new Excel.ApplicationClass();
                    excelApplication.DisplayAlerts = false;
                    excelApplication.WindowState = Excel.XlWindowState.xlNormal;
                    excelApplication.Visible = false;
                }
                return excelApplication;
            }
        }

        /// <summary>
        /// 手工回收内存
        /// </summary>
        public override void Dispose()
        {
            // Because the field is static, this quits the shared instance for all ConvertExcel
            // objects, not just this one.
            if (excelApplication != null)
            {
                excelApplication.Quit();
                excelApplication = null;
                GC.Collect();
            }
        }

        private static Excel.ApplicationClass excelApplication;

        /// <summary>
        /// office转换方法
        /// </summary>
        /// <param name="sourcePath">待转换文件物理路径</param>
        /// <param name="targetPath">转换后文件物理路径</param>
        /// <returns>是否转换成功</returns>
        public bool Convert(string sourcePath, string targetPath, Excel.XlFixedFormatType targetType)
        {
            object missing = Type.Missing;
            Excel.Workbook excelWorkbook = null;
            try
            {
                object target = targetPath;
                // All optional open arguments are left to Excel's defaults.
                excelWorkbook = ExcelApplication.Workbooks.Open(sourcePath, missing, missing, missing, missing, missing,
                    missing, missing, missing, missing, missing, missing, missing, missing, missing);

                // The arguments after the path give standard quality, include document properties,
                // honour print areas and leave the page range open so all pages are exported.
                excelWorkbook.ExportAsFixedFormat(targetType, target, Excel.XlFixedFormatQuality.xlQualityStandard, true, false, missing, missing, missing, missing);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (excelWorkbook != null)
                {
                    excelWorkbook.Close(false, missing, missing);
                    excelWorkbook = null;
                }
            }
            return true;
        }

        #region PrintExcelClass中的方法

        public override bool ConvertFile(string sourceFileName, string exportFileName)
        {
            Excel.Workbook ExcelWorkBook = null;
            object Nothing = Type.Missing;
            object _updatelink = true;
            try
            {
                // The second and third arguments of Workbooks.Open are UpdateLinks and ReadOnly,
                // so links are never refreshed and the workbook opens read-only.
                ExcelWorkBook = ExcelApplication.Workbooks.Open(sourceFileName, Excel.XlUpdateLinks.xlUpdateLinksNever, _updatelink, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing); ;
                if (ExcelWorkBook != null)
                {
                    // This always exports PDF, unlike Convert, which takes the target format from
                    // its caller.
                    ExcelWorkBook.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypePDF, exportFileName, Excel.XlFixedFormatQuality.xlQualityStandard, true, false, Nothing, Nothing, Nothing, Nothing);
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (ExcelWorkBook != null)
                {
                    ExcelWorkBook.Close(false, Nothing, Nothing);
                    ExcelWorkBook = null;
                }
            }

            return true;
        }
        #endregion
    }
}
