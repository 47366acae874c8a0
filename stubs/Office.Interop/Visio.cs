// Stand-in for Microsoft.Office.Interop.Visio (Visio's primary interop assembly, not served by any registry):
// the application, its documents and the enumeration that 012 uses, handing the printing to a file on to
// LibreOffice Draw, which reads .vsd and .vsdx. One file holds the namespace's few types.
using System;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Visio
{
    public enum VisPrintOutRange { visPrintAll = 0, visPrintFromTo = 1 }

    /// <summary>
    /// Visio. Without a window, Visible is only kept.
    /// </summary>
    public class ApplicationClass
    {
        public ApplicationClass()
        {
            Documents = new Documents();
        }

        public Documents Documents { get; private set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Closes every open document.
        /// </summary>
        public void Quit()
        {
            foreach (IVDocument document in Documents.ToArray())
            {
                document.Close();
            }
        }
    }

    /// <summary>
    /// The open documents.
    /// </summary>
    public class Documents : List<IVDocument>
    {
        public IVDocument Open(string FileName)
        {
            IVDocument document = new Document(this, new OfficeFile(FileName, "draw_pdf_Export", null));
            Add(document);
            return document;
        }
    }

    /// <summary>
    /// An open drawing.
    /// </summary>
    public interface IVDocument
    {
        Pages Pages { get; }

        void PrintOut(VisPrintOutRange PrintRange, int FromPage, int ToPage, bool ScaleCurrentViewToPaper, string PrinterName,
            bool PrintToFile, string OutputFilename, int Copies, bool Collate, bool ColorAsBlack);

        void Close();
    }

    /// <summary>
    /// An open drawing. It is never changed, so closing saves nothing.
    /// </summary>
    public class Document : IVDocument
    {
        private readonly Documents documents;
        private readonly OfficeFile file;

        internal Document(Documents documents, OfficeFile file)
        {
            this.documents = documents;
            this.file = file;
            Pages = new Pages(file);
        }

        public Pages Pages { get; private set; }

        /// <summary>
        /// Prints the pages (FromPage..ToPage with visPrintFromTo) to the file OutputFilename, as PDF; there is
        /// no printer, so PrintToFile must be true.
        /// </summary>
        public void PrintOut(VisPrintOutRange PrintRange, int FromPage, int ToPage, bool ScaleCurrentViewToPaper, string PrinterName,
            bool PrintToFile, string OutputFilename, int Copies, bool Collate, bool ColorAsBlack)
        {
            if (!PrintToFile || string.IsNullOrEmpty(OutputFilename))
            {
                throw new InvalidOperationException("No printer is installed: print to a file with PrintToFile and OutputFilename.");
            }
            if (PrintRange == VisPrintOutRange.visPrintFromTo)
            {
                file.ExportPdf(OutputFilename, FromPage, ToPage);
            }
            else
            {
                file.ExportPdf(OutputFilename, 0, 0);
            }
        }

        public void Close()
        {
            documents.Remove(this);
        }
    }

    /// <summary>
    /// The pages of a drawing.
    /// </summary>
    public class Pages
    {
        private readonly OfficeFile file;

        internal Pages(OfficeFile file)
        {
            this.file = file;
        }

        /// <summary>
        /// The number of pages, as LibreOffice lays them out.
        /// </summary>
        public short Count
        {
            get { return file.PageCount(); }
        }
    }
}
