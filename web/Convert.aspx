<%@ Page Language="C#" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="Belbeto.Product.Office" %>
<%@ Import Namespace="Belbeto.Product.Office.ConvertToPDF" %>
<script runat="server">
    // Office documents to PDF (012): upload a document, or name one in App_Data/Convert (?file=), and get the PDF
    // back. mode=print prints it to a file instead (ConvertFile), after PrintFactory looks for the Adobe PDF printer.
    // The Office stand-in hands the work on to LibreOffice.
    protected string message;

    protected void Page_Load(object sender, EventArgs e)
    {
        string folder = Server.MapPath("~/App_Data/Convert");
        Directory.CreateDirectory(folder);
        string source;
        if (Request.Files.Count > 0 && Request.Files[0].ContentLength > 0)
        {
            source = Path.Combine(folder, Path.GetFileName(Request.Files[0].FileName));
            Request.Files[0].SaveAs(source);
        }
        else if (!string.IsNullOrEmpty(Request["file"]))
        {
            source = Path.Combine(folder, Path.GetFileName(Request["file"]));
        }
        else
        {
            return;
        }
        ConvertBase converter;
        switch (Path.GetExtension(source).ToLowerInvariant())
        {
            case ".txt": converter = new ConvertText(); break;
            case ".doc": case ".docx": case ".rtf": case ".odt": converter = new ConvertWord(); break;
            case ".xls": case ".xlsx": case ".ods": case ".csv": converter = new ConvertExcel(); break;
            case ".ppt": case ".pptx": case ".odp": converter = new ConvertPowerPoint(); break;
            case ".vsd": case ".vsdx": converter = new ConvertVisio(); break;
            default: message = "unsupported file type: " + Path.GetFileName(source); return;
        }
        string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
        bool done;
        using (converter)
        {
            if (Request["mode"] == "print")
            {
                new PrintFactory().ListPrinter();
                done = converter.ConvertFile(source, target);
            }
            else if (converter.FileType == FileType.Text)
            {
                done = ConvertText.Convert(source, target, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF);
            }
            else if (converter.FileType == FileType.Word)
            {
                done = ((ConvertWord)converter).Convert(source, target, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF);
            }
            else if (converter.FileType == FileType.Excel)
            {
                done = ((ConvertExcel)converter).Convert(source, target, Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF);
            }
            else if (converter.FileType == FileType.PowerPoint)
            {
                done = ConvertPowerPoint.Convert(source, target, Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsPDF);
            }
            else
            {
                done = ConvertVisio.Convert(source, target);
            }
        }
        if (!done || !File.Exists(target))
        {
            message = converter.FileType + ": " + Path.GetFileName(source) + " was not converted" + (converter.FileType == FileType.Visio ? " (Visio converts only with mode=print)" : "");
            return;
        }
        byte[] pdf = File.ReadAllBytes(target);
        File.Delete(target);
        Response.Clear();
        Response.ContentType = "application/pdf";
        Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlPathEncode(Path.GetFileNameWithoutExtension(source)) + ".pdf");
        Response.BinaryWrite(pdf);
        Response.End();
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>转换为PDF</title></head>
<body>
    <form method="post" enctype="multipart/form-data">
        <input type="file" name="document" />
        <select name="mode"><option value="convert">转换</option><option value="print">打印到文件</option></select>
        <button>转换为PDF</button>
    </form>
    <p id="message"><%= HttpUtility.HtmlEncode(message) %></p>
</body>
</html>
