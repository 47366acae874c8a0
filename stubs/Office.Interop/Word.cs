// Stand-in for Microsoft.Office.Interop.Word (Word's primary interop assembly, not served by any registry):
// the application, its documents and the enumerations that 012 uses, handing the PDF export, the save as PDF
// and the printing to a file on to LibreOffice Writer. One file holds the namespace's few types.
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel { wdAlertsNone = 0 }

    public enum WdWindowState { wdWindowStateNormal = 0 }

    public enum WdExportFormat { wdExportFormatPDF = 17, wdExportFormatXPS = 18 }

    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0 }

    public enum WdExportRange { wdExportAllDocument = 0 }

    public enum WdExportItem { wdExportDocumentContent = 0 }

    public enum WdExportCreateBookmarks { wdExportCreateWordBookmarks = 2 }

    public enum WdSaveFormat { wdFormatPDF = 17 }

    public enum WdOpenFormat { wdOpenFormatText = 4 }

    /// <summary>
    /// Word. Without a window, Visible, WindowState and DisplayAlerts are only kept.
    /// </summary>
    public class ApplicationClass
    {
        public ApplicationClass()
        {
            Documents = new Documents();
        }

        public Documents Documents { get; private set; }

        public WdAlertLevel DisplayAlerts { get; set; }

        public bool Visible { get; set; }

        public WdWindowState WindowState { get; set; }

        /// <summary>
        /// Closes every open document.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (Document document in Documents.ToArray())
            {
                document.Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
            }
        }
    }

    /// <summary>
    /// The open documents.
    /// </summary>
    public class Documents : List<Document>
    {
        /// <summary>
        /// Opens FileName; Format wdOpenFormatText reads it as plain text whatever its extension.
        /// </summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            bool text = Format is WdOpenFormat && (WdOpenFormat)Format == WdOpenFormat.wdOpenFormatText;
            Document document = new Document(this, new OfficeFile((string)FileName, "writer_pdf_Export", text ? "Text (encoded):UTF8,LF,,," : null));
            Add(document);
            return document;
        }

        /// <summary>
        /// Opens FileName; LibreOffice shows no repair dialog in any case.
        /// </summary>
        public Document OpenNoRepairDialog(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            return Open(ref FileName, ref ConfirmConversions, ref ReadOnly, ref AddToRecentFiles, ref PasswordDocument, ref PasswordTemplate,
                ref Revert, ref WritePasswordDocument, ref WritePasswordTemplate, ref Format, ref Encoding, ref Visible, ref OpenAndRepair,
                ref DocumentDirection, ref NoEncodingDialog, ref XMLTransform);
        }
    }

    /// <summary>
    /// An open document. It is never changed, so closing saves nothing.
    /// </summary>
    public class Document
    {
        private readonly Documents documents;
        private readonly OfficeFile file;

        internal Document(Documents documents, OfficeFile file)
        {
            this.documents = documents;
            this.file = file;
        }

        /// <summary>
        /// Writes the whole document as PDF with LibreOffice's export settings; XPS is not written.
        /// </summary>
        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor,
            WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM,
            WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr)
        {
            if (ExportFormat != WdExportFormat.wdExportFormatPDF)
            {
                throw new NotSupportedException("LibreOffice writes no " + ExportFormat + ".");
            }
            file.ExportPdf(OutputFileName, 0, 0);
        }

        /// <summary>
        /// Saves a copy in FileFormat (wdFormatPDF) as FileName.
        /// </summary>
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles,
            ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat,
            ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions,
            ref object LineEnding, ref object AddBiDiMarks)
        {
            if (!(FileFormat is WdSaveFormat) || (WdSaveFormat)FileFormat != WdSaveFormat.wdFormatPDF)
            {
                throw new NotSupportedException("Only wdFormatPDF is saved.");
            }
            file.ExportPdf((string)FileName, 0, 0);
        }

        /// <summary>
        /// Prints pages From..To (all when missing) to the file OutputFileName, as PDF; there is no printer,
        /// so printing without an OutputFileName fails.
        /// </summary>
        public void PrintOut(ref object Background, ref object Append, ref object Range, ref object OutputFileName, ref object From, ref object To,
            ref object Item, ref object Copies, ref object Pages, ref object PageType, ref object PrintToFile, ref object Collate,
            ref object ActivePrinterMacGX, ref object ManualDuplexPrint, ref object PrintZoomColumn, ref object PrintZoomRow,
            ref object PrintZoomPaperWidth, ref object PrintZoomPaperHeight)
        {
            string output = OutputFileName as string;
            if (string.IsNullOrEmpty(output))
            {
                throw new InvalidOperationException("No printer is installed: give OutputFileName to print to a file.");
            }
            int from = From == null || From == Missing.Value ? 0 : Convert.ToInt32(From);
            int to = To == null || To == Missing.Value ? from : Convert.ToInt32(To);
            file.ExportPdf(output, from, to);
        }

        /// <summary>
        /// There is no print preview without a window.
        /// </summary>
        public void ClosePrintPreview()
        {
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            documents.Remove(this);
        }
    }
}
