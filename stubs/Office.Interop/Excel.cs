// Stand-in for Microsoft.Office.Interop.Excel (Excel's primary interop assembly, not served by any registry):
// the application, its workbooks and the enumerations that 012 uses, handing the PDF export on to LibreOffice
// Calc. One file holds the namespace's few types.
using System;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlWindowState { xlNormal = -4143 }

    public enum XlUpdateLinks { xlUpdateLinksNever = 2 }

    public enum XlFixedFormatType { xlTypePDF = 0, xlTypeXPS = 1 }

    public enum XlFixedFormatQuality { xlQualityStandard = 0 }

    /// <summary>
    /// Excel. Without a window, Visible, WindowState and DisplayAlerts are only kept.
    /// </summary>
    public class ApplicationClass
    {
        public ApplicationClass()
        {
            Workbooks = new Workbooks();
        }

        public Workbooks Workbooks { get; private set; }

        public bool DisplayAlerts { get; set; }

        public XlWindowState WindowState { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Closes every open workbook.
        /// </summary>
        public void Quit()
        {
            foreach (Workbook workbook in Workbooks.ToArray())
            {
                workbook.Close(false, Type.Missing, Type.Missing);
            }
        }
    }

    /// <summary>
    /// The open workbooks. LibreOffice never updates links when it only exports.
    /// </summary>
    public class Workbooks : List<Workbook>
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad)
        {
            Workbook workbook = new Workbook(this, new OfficeFile(Filename, "calc_pdf_Export", null));
            Add(workbook);
            return workbook;
        }
    }

    /// <summary>
    /// An open workbook. It is never changed, so closing saves nothing.
    /// </summary>
    public class Workbook
    {
        private readonly Workbooks workbooks;
        private readonly OfficeFile file;

        internal Workbook(Workbooks workbooks, OfficeFile file)
        {
            this.workbooks = workbooks;
            this.file = file;
        }

        /// <summary>
        /// Writes the workbook as PDF to Filename with LibreOffice's export settings; XPS is not written.
        /// </summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties, object IgnorePrintAreas,
            object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr)
        {
            if (Type != XlFixedFormatType.xlTypePDF)
            {
                throw new NotSupportedException("LibreOffice writes no " + Type + ".");
            }
            file.ExportPdf((string)Filename, 0, 0);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            workbooks.Remove(this);
        }
    }
}
