// Part of the Office interop stand-in (not served by any registry): an opened document is a file that
// LibreOffice (soffice --headless) exports to PDF, whole or by pages; there is no printer, so printing to
// a file writes the printed pages as PDF.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// A document opened by one of the stand-in applications.
    /// </summary>
    internal class OfficeFile
    {
        private static readonly object sofficeLock = new object();
        private readonly string pdfFilter;
        private readonly string inputFilter;

        /// <param name="pdfFilter">LibreOffice's PDF export filter of the application: writer_pdf_Export, calc_pdf_Export, impress_pdf_Export, draw_pdf_Export</param>
        /// <param name="inputFilter">an import filter that overrides LibreOffice's own detection, or null</param>
        internal OfficeFile(string fileName, string pdfFilter, string inputFilter)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("The document does not exist.", fileName);
            }
            FileName = Path.GetFullPath(fileName);
            this.pdfFilter = pdfFilter;
            this.inputFilter = inputFilter;
        }

        internal string FileName { get; private set; }

        /// <summary>
        /// Writes pages fromPage..toPage (all pages when fromPage is 0) as PDF to target.
        /// </summary>
        internal void ExportPdf(string target, int fromPage, int toPage)
        {
            string options = fromPage > 0
                ? ":{\"PageRange\":{\"type\":\"string\",\"value\":\"" + fromPage + "-" + toPage + "\"}}"
                : string.Empty;
            Convert("pdf:" + pdfFilter + options, "pdf", target);
        }

        /// <summary>
        /// The number of pages (slides, sheets' printed pages) of the document as LibreOffice lays it out.
        /// </summary>
        internal short PageCount()
        {
            string pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                ExportPdf(pdf, 0, 0);
                string text = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(pdf));
                return (short)Regex.Matches(text, @"/Type\s*/Page[^s]").Count;
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        /// <summary>
        /// soffice --convert-to into a folder of its own, then the result is copied to target. One conversion
        /// runs at a time, as LibreOffice's user profile allows one process.
        /// </summary>
        private void Convert(string convertTo, string extension, string target)
        {
            string outDir = Path.Combine(Path.GetTempPath(), "belbeto-soffice-" + Guid.NewGuid().ToString("N"));
            string profile = new Uri(Path.Combine(Path.GetTempPath(), "belbeto-soffice-profile")).AbsoluteUri;
            StringBuilder arguments = new StringBuilder("--headless --norestore --nologo");
            arguments.Append(" \"-env:UserInstallation=").Append(profile).Append('"');
            if (inputFilter != null)
            {
                arguments.Append(" \"--infilter=").Append(inputFilter).Append('"');
            }
            arguments.Append(" --convert-to \"").Append(convertTo.Replace("\"", "\\\"")).Append('"');
            arguments.Append(" --outdir \"").Append(outDir).Append("\" \"").Append(FileName).Append('"');
            ProcessStartInfo startInfo = new ProcessStartInfo("soffice", arguments.ToString());
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HOME")))
            {
                startInfo.EnvironmentVariables["HOME"] = Path.GetTempPath();
            }
            try
            {
                string output;
                lock (sofficeLock)
                {
                    using (Process process = Process.Start(startInfo))
                    {
                        System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
                        output = process.StandardOutput.ReadToEnd() + error.Result;
                        if (!process.WaitForExit(120000))
                        {
                            process.Kill();
                            throw new TimeoutException("LibreOffice did not convert " + FileName + " within 2 minutes.");
                        }
                    }
                }
                string result = Path.Combine(outDir, Path.GetFileNameWithoutExtension(FileName) + "." + extension);
                if (!File.Exists(result))
                {
                    throw new IOException("LibreOffice could not convert " + FileName + ": " + output.Trim());
                }
                File.Copy(result, Path.GetFullPath(target), true);
            }
            finally
            {
                if (Directory.Exists(outDir))
                {
                    Directory.Delete(outDir, true);
                }
            }
        }
    }
}
