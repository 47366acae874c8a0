/*
 * Produces fixed-layout or printed output from documents through Word. Each call starts and quits
 * its own Word instance, so nothing is held between calls and Dispose is empty. Convert opens the
 * file with default options and exports it in the caller's format. ConvertFile opens the file as
 * plain text, prints it to the export path, and reports success by whether that file exists.
 * Neither method turns an exception into a false result: errors reach the caller after the
 * document is closed and Word is quit.
 */
using System;
using System.IO;
using Word = Microsoft.Office.Interop.Word;

namespace Belbeto.Product.Office.ConvertToPDF
{
    /// <summary>
    /// Text(Word)转换类
    /// </summary>
    public class ConvertText:ConvertBase
    {
        public override FileType FileType
        {
            get { return FileType.Text; }
        }

        /// <summary>
        /// office转换方法
        /// </summary>
        /// <param name="sourcePath">待转换文件物理路径</param>
        /// <param name="targetPath">转换后文件物理路径</param>
        /// <returns>是否转换成功</returns>
        public static bool Convert(string sourcePath, string targetPath, Word.WdExportFormat exportFormat)
        {
            // This is set only at the end of the try, and there is no catch block. Reaching the
            // return therefore means the open finished without an exception, even if it returned
            // null and nothing was exported.
            bool result;
            object missing = Type.Missing;
            // This is created outside the try, so if Word fails to start there is nothing to clean
            // up and the exception propagates directly.
            Word.ApplicationClass wordApplication = new Word.ApplicationClass();
            Word.Document wordDocument = null;
            try
            {
                object source = sourcePath;
                string targetFile = targetPath;
                Word.WdExportFormat targetFormat = exportFormat;
                bool openAfterExport = false;
                Word.WdExportOptimizeFor optionmizeFor = Word.WdExportOptimizeFor.wdExportOptimizeForPrint;
                // The whole document is exported, so the zero start and end pages do not select a
                // page range.
                Word.WdExportRange exportRange = Word.WdExportRange.wdExportAllDocument;
                int startpage = 0;
                int endpage = 0;
                Word.WdExportItem exportItem = Word.WdExportItem.wdExportDocumentContent;

                bool includeDocProps = true;
                bool keepIRM = true;
                Word.WdExportCreateBookmarks createBookmarks = Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks;
                bool docStructureTags = true;
                // Fonts that cannot be embedded are drawn as bitmaps, and useISO19005_1 set to
                // false means the output is not restricted to PDF/A.
                bool bitmapMissingFonts = true;
                bool useISO19005_1 = false;

                wordDocument = wordApplication.Documents.Open(ref source, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing);
                if (wordDocument != null)
                {
                    wordDocument.ExportAsFixedFormat(targetFile, targetFormat, openAfterExport, optionmizeFor, exportRange, startpage, endpage, exportItem,
                        includeDocProps, keepIRM, createBookmarks, docStructureTags, bitmapMissingFonts, useISO19005_1, ref missing);
                }
                result = true;
            }
            finally
            {
                if (wordDocument != null)
                {
                    wordDocument.Close(ref missing, ref missing, ref missing);
                    wordDocument = null;
                }
                if (wordApplication != null)
                {
                    wordApplication.Quit(ref missing, ref missing, ref missing);
                    wordApplication = null;
                }
                // Two collect-and-wait rounds let the COM wrappers freed in the first pass be
                // finalized, which releases the references to Word.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return result;
        }

        #region 重写convert
        public override bool ConvertFile(string SourceFileName, string ExportFileName)
        {
            Word.ApplicationClass wordApp = new Word.ApplicationClass();
            Word.Document wordDoc = null; ;
            object missing = Type.Missing;
            object filename = SourceFileName;
            // The print target is ExportFileName.
            object target = ExportFileName;
            // This is passed as the Format argument of Documents.Open, so the source is read as
            // plain text whatever its extension.
            object open_format = Word.WdOpenFormat.wdOpenFormatText;
            try
            {
                wordDoc = wordApp.Documents.Open(
                   ref filename,
                   ref missing, ref missing, ref missing,
                   ref missing, ref missing, ref missing,
                   ref missing, ref missing, ref open_format,
                   ref missing, ref missing, ref missing,
                   ref missing, ref missing, ref missing);
                if (wordDoc != null)
                {
                    // Prints with Word's default range and printer settings; only the output file
                    // argument is set.
                    wordDoc.PrintOut(ref missing, ref missing, ref missing, ref target,
                     ref missing, ref missing, ref missing, ref missing, ref missing,
                     ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                     ref missing, ref missing, ref missing);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (wordDoc != null)
                {
                    wordDoc.Close(ref missing, ref missing, ref missing);
                    wordDoc = null;
                }
                if (wordApp != null)
                {
                    wordApp.Quit(ref missing, ref missing, ref missing);
                    wordApp = null;
                }
            }
            // The result only checks that the target path exists.
            string ExportTxt = target.ToString();
            return File.Exists(ExportTxt);
        }
        #endregion


        public override void Dispose()
        {
        }
    }
}
