/*
 * Prints Visio drawings to a file using a Visio instance that is created and quit within the call,
 * so Dispose has nothing to release. ConvertFile lets exceptions reach the caller after cleanup
 * and reports success by whether the output file exists.
 */
using System;
using System.IO;
using Visio = Microsoft.Office.Interop.Visio;

namespace Belbeto.Product.Office.ConvertToPDF
{
    /// <summary>
    /// Visio转换类
    /// </summary>
    public class ConvertVisio :ConvertBase
    {
        public override FileType FileType
        {
            get { return FileType.Visio; }
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// office转换方法
        /// </summary>
        /// <param name="sourcePath">待转换文件物理路径</param>
        /// <param name="targetPath">转换后文件物理路径</param>
        /// <returns>是否转换成功</returns>
        public static bool Convert(string sourcePath, string targetPath)
        {
            return false;
        }


        #region printVisioClass中的方法
        public override bool ConvertFile(string SourceFileName, string ExportFileName)
        {
            Visio.ApplicationClass visioApplication = new Visio.ApplicationClass();
            Visio.IVDocument visioDocument = null;
            // Despite its name, sourceFile holds the export path, which serves both as the print
            // target and for the existence check.
            string sourceFile = ExportFileName;
            try
            {
                visioDocument = visioApplication.Documents.Open(SourceFileName);
                visioApplication.Visible = false;
                if (visioDocument != null)
                {
                    int vpage = visioDocument.Pages.Count;

                    // Prints pages 1 to the page count to the file ExportFileName.
                    visioDocument.PrintOut(Visio.VisPrintOutRange.visPrintFromTo, 1, vpage, true, "", true, sourceFile, 0, false, false);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Cleanup runs on both success and failure, before the existence check.
                if (visioDocument != null)
                {
                    visioDocument.Close();
                    visioDocument = null;
                }
                if (visioApplication != null)
                {
                    visioApplication.Quit();
                    visioApplication = null;
                }
            }
            // Success is judged only by the printed file existing.
            return File.Exists(sourceFile);
        }
        #endregion
    }
}
