/*
 * Converts presentations with a PowerPoint instance that is started and quit inside each call, so
 * no state outlives a method and Dispose has nothing to release. Convert saves the presentation in
 * a format the caller chooses and reports failure as false. ConvertFile prints all slides to a
 * file, lets exceptions reach the caller, and judges success by whether that file exists.
 */
using System;
using System.Linq;
using System.IO;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace Belbeto.Product.Office.ConvertToPDF
{
    public class ConvertPowerPoint : ConvertBase
    {
        public override FileType FileType
        {
            get { return FileType.PowerPoint; }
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
        public static bool Convert(string sourcePath, string targetPath, PowerPoint.PpSaveAsFileType targetFileType)
        {
            object missing = Type.Missing;
            bool result;
            PowerPoint.ApplicationClass powerPointApplication = null;
            PowerPoint.Presentation persentation = null;
            try
            {
                powerPointApplication = new PowerPoint.ApplicationClass();
                // The presentation is opened read-only, not as untitled, and without a window.
                persentation = powerPointApplication.Presentations.Open(sourcePath, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoTriState.msoFalse,
                    Microsoft.Office.Core.MsoTriState.msoFalse);
                // The third argument embeds TrueType fonts in the saved file.
                persentation.SaveAs(targetPath, targetFileType, Microsoft.Office.Core.MsoTriState.msoTrue);
                result = true;
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (persentation != null)
                {
                    persentation.Close();
                    persentation = null;
                }
                if (powerPointApplication != null)
                {
                    powerPointApplication.Quit();
                    powerPointApplication = null;
                }
                // Collecting twice with a finalizer wait between lets the COM wrappers freed in
                // the first pass be finalized, so the references to PowerPoint are released.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return result;
        }

        #region PrintPPTClass中的方法
        /// <summary>
        /// Prints every slide to the file ExportFileName.
        /// </summary>
        public override bool ConvertFile(string SourceFileName, string ExportFileName)
        {
            // This is created before the try, so a failure to start PowerPoint throws straight to
            // the caller with nothing to clean up.
            PowerPoint.ApplicationClass powerpoint = new PowerPoint.ApplicationClass();
            PowerPoint.Presentation ppPresentation = null;
            object missing = Type.Missing;
            string str = ExportFileName;
            try
            {
                // Unlike Convert, this opens the presentation read-write, without a window.
                ppPresentation = powerpoint.Presentations.Open(SourceFileName, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
                if (ppPresentation != null)
                {
                    // Prints slides 1 through the slide count to the file at str, with copies
                    // passed as 0 and collation off.
                    ppPresentation.PrintOut(1, ppPresentation.Slides.Count, str, 0, Microsoft.Office.Core.MsoTriState.msoFalse);
                }
            }
            catch (Exception ex)
            {
                // The finally cleanup still runs before the exception leaves the method.
                throw ex;
            }
            finally
            {
                if (ppPresentation != null)
                {
                    ppPresentation.Close();
                    ppPresentation = null;
                }
                if (powerpoint != null)
                {
                    powerpoint.Quit();
                    powerpoint = null;
                }
            }
            // Success is judged only by the printed file existing.
            return File.Exists(str);
        }
        #endregion
    }
}
