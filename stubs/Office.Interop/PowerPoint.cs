// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint's primary interop assembly, not served by any
// registry): the application, its presentations and the enumeration that 012 uses, handing the save as PDF and
// the printing to a file on to LibreOffice Impress. One file holds the namespace's few types.
using System;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType { ppSaveAsPDF = 32 }

    /// <summary>
    /// PowerPoint.
    /// </summary>
    public class ApplicationClass
    {
        public ApplicationClass()
        {
            Presentations = new Presentations();
        }

        public Presentations Presentations { get; private set; }

        /// <summary>
        /// Closes every open presentation.
        /// </summary>
        public void Quit()
        {
            foreach (Presentation presentation in Presentations.ToArray())
            {
                presentation.Close();
            }
        }
    }

    /// <summary>
    /// The open presentations; there is never a window.
    /// </summary>
    public class Presentations : List<Presentation>
    {
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            Presentation presentation = new Presentation(this, new OfficeFile(FileName, "impress_pdf_Export", null));
            Add(presentation);
            return presentation;
        }
    }

    /// <summary>
    /// An open presentation. It is never changed, so closing saves nothing.
    /// </summary>
    public class Presentation
    {
        private readonly Presentations presentations;
        private readonly OfficeFile file;

        internal Presentation(Presentations presentations, OfficeFile file)
        {
            this.presentations = presentations;
            this.file = file;
            Slides = new Slides(file);
        }

        public Slides Slides { get; private set; }

        /// <summary>
        /// Saves a copy in FileFormat (ppSaveAsPDF) as FileName.
        /// </summary>
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            if (FileFormat != PpSaveAsFileType.ppSaveAsPDF)
            {
                throw new NotSupportedException("Only ppSaveAsPDF is saved.");
            }
            file.ExportPdf(FileName, 0, 0);
        }

        /// <summary>
        /// Prints slides From..To to the file PrintToFile, as PDF; there is no printer, so printing without a
        /// file fails.
        /// </summary>
        public void PrintOut(int From, int To, string PrintToFile, int Copies, MsoTriState Collate)
        {
            if (string.IsNullOrEmpty(PrintToFile))
            {
                throw new InvalidOperationException("No printer is installed: give PrintToFile to print to a file.");
            }
            file.ExportPdf(PrintToFile, From, To);
        }

        public void Close()
        {
            presentations.Remove(this);
        }
    }

    /// <summary>
    /// The slides of a presentation.
    /// </summary>
    public class Slides
    {
        private readonly OfficeFile file;

        internal Slides(OfficeFile file)
        {
            this.file = file;
        }

        /// <summary>
        /// The number of slides, counted on the pages LibreOffice lays out.
        /// </summary>
        public int Count
        {
            get { return file.PageCount(); }
        }
    }
}
