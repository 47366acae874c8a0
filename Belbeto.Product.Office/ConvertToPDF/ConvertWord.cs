/*
 * Converts Word documents to PDF or another export format through one Word instance held in a
 * static field and shared by every ConvertWord object. The instance is created on first use with
 * alerts suppressed and the window hidden. It survives across conversions until Dispose quits it,
 * after which the next call starts a new one. Each conversion opens the document, writes the
 * output, and closes the document without saving in a finally block; any exception becomes a false
 * return.
 */
using System;
using Word = Microsoft.Office.Interop.Word;

namespace Belbeto.Product.Office.ConvertToPDF
{
    /// <summary>
    /// Word转换类
    /// </summary>
    public class ConvertWord : ConvertBase
    {
        public override FileType FileType
        {
            get { return FileType.Word; }
        }

        /// <summary>
        /// Every conversion reaches Word through this getter, so the application is started lazily,
        /// and again after Dispose.
        /// </summary>
        private static Word.ApplicationClass WordApplication
        {
            get
            {
                if (wordApplication == null)
                {
                    wordApplication = new Word.ApplicationClass();
                    wordApplication.DisplayAlerts = Word.WdAlertLevel.wdAlertsNone;
                    wordApplication.Visible = false;
                    wordApplication.WindowState = Word.WdWindowState.wdWindowStateNormal;
                }
                return wordApplication;
            }
        }

        /// <summary>
        /// 手工回收内存
        /// </summary>
        public override void Dispose()
        {
            object missing = Type.Missing;
            // Because the field is static, disposing any ConvertWord object quits Word for all of
            // them.
            if (wordApplication != null)
            {
                wordApplication.Quit(ref missing, ref missing, ref missing);
                wordApplication = null;

                GC.Collect();// 垃圾回收 
            }
        }

        private static Word.ApplicationClass wordApplication;

        /// <summary>
        /// office转换方法
        /// </summary>
        /// <param name="sourcePath">待转换文件物理路径</param>
        /// <param name="targetPath">转换后文件物理路径</param>
        /// <returns>是否转换成功</returns>
        public bool Convert(string sourcePath, string targetPath, Word.WdExportFormat exportFormat)
        {
            object missing = Type.Missing;
            // This is passed as the first argument of Close, which is SaveChanges, so the document
            // is closed without saving.
            object isVisible = false;
            Word.Document wordDocument = null;
            try
            {
                object source = sourcePath;
                string targetFile = targetPath;
                Word.WdExportFormat targetFormat = exportFormat;
                bool openAfterExport = false;
                Word.WdExportOptimizeFor optionmizeFor = Word.WdExportOptimizeFor.wdExportOptimizeForPrint;
                Word.WdExportRange exportRange = Word.WdExportRange.wdExportAllDocument;
                int startpage = 0;
                int endpage = 0;
                Word.WdExportItem exportItem = Word.WdExportItem.wdExportDocumentContent;

                bool includeDocProps = true;
                bool keepIRM = true;
                Word.WdExportCreateBookmarks createBookmarks = Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks;
                bool docStructureTags = true;
                bool bitmapMissingFonts = true;
                bool useISO19005_1 = false;
                
                // OpenNoRepairDialog opens the file without showing Word's repair dialog for
                // damaged documents.
                wordDocument = WordApplication.Documents.OpenNoRepairDialog(ref source, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing,
                    ref missing);
                if (wordDocument != null)
                {
                    // Exports the whole document optimised for print, keeping properties, IRM,
                    // Word bookmarks and structure tags, and drawing missing fonts as bitmaps.
                    wordDocument.ExportAsFixedFormat(targetFile, targetFormat, openAfterExport, optionmizeFor, exportRange, startpage, endpage, exportItem,
                        includeDocProps, keepIRM, createBookmarks, docStructureTags, bitmapMissingFonts, useISO19005_1, ref missing);
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (wordDocument != null)
                {
                    // Print preview is left before the document is closed.
                    wordDocument.ClosePrintPreview();
                    wordDocument.Close(ref isVisible, ref missing, ref missing);
                    wordDocument = null;
                }
            }
            return true;
        }

        #region 重写convert
        public override bool ConvertFile(string sourceFileName, string exportFileName)
        {
            Word.Document wordDoc = null; ;
            object missing = Type.Missing;
            object filename = sourceFileName;
            object visible = false;
            object target = exportFileName;
            try
            {
                // The result is used without a null check; a null document makes SaveAs throw, and
                // the catch turns that into false.
                wordDoc = WordApplication.Documents.Open(
                   ref filename,
                   ref missing, ref missing, ref missing,
                   ref missing, ref missing, ref missing,
                   ref missing, ref missing, ref missing,
                   ref missing, ref missing, ref missing,
                   ref missing, ref missing, ref missing);
                // SaveAs with wdFormatPDF writes a PDF to the target path, unlike Convert, whose
                // format is chosen by the caller.
                object saveFormat = Word.WdSaveFormat.wdFormatPDF;
                wordDoc.SaveAs(ref target, ref saveFormat, ref missing, ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (wordDoc != null)
                {
                    // visible is passed as SaveChanges, so the opened document is closed unsaved
                    // while the shared application stays running.
                    wordDoc.Close(ref visible, ref missing, ref missing);
                    wordDoc = null;
                }
            }
            return true;
        }
        #endregion
    }
}
