/*
 * Exercises the portal's document features end to end. An xlsx export and a filled Word template
 * are downloaded through a signed-in client and opened with the Open XML SDK, and a template is
 * filled with pictures directly through WordHelper. An uploaded text file is posted for PDF
 * conversion, and search entries are indexed, queried and deleted through Search.aspx. Each page
 * test signs in afresh with PortalDb.SignIn, so the forms cookie lives only inside its using
 * block.
 */
using System;
using System.Collections;
using System.Linq;
using System.IO;
using System.Net.Http;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Belbeto.OpenXmlHelper;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J32 export, J33 Word templates, J37 conversion to PDF, J38 full-text search: through the pages.</summary>
    public class DocumentJobTests
    {
        private static byte[] Bytes(HttpClient client, string path)
        {
            // Blocks on the async call, and the relative path resolves against the BaseAddress
            // that PortalDb.SignIn sets; a non-success status makes the call throw and so fails
            // the test.
            return client.GetByteArrayAsync(path).Result;
        }

        [Fact]
        public void J32_J33_ExportAndTemplateCarryTheSeededClaim()
        {
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                using (var sheet = SpreadsheetDocument.Open(new MemoryStream(Bytes(admin, "Export.aspx?format=xlsx")), false))
                {
                    Assert.Equal(2, sheet.WorkbookPart.WorksheetParts.Count());
                    // When the workbook has no shared-string part, the text is looked for in the
                    // first worksheet's own XML instead, so inline strings pass too.
                    Assert.Contains("上海出差", sheet.WorkbookPart.SharedStringTablePart?.SharedStringTable.InnerText
                        ?? sheet.WorkbookPart.WorksheetParts.First().Worksheet.InnerText);
                }
                Assert.Contains("Title, Category, Amount", PortalDb.Get(admin, "WordTemplate.aspx"));
                // The id selects the seeded claim whose title and item the body must show.
                using (var word = WordprocessingDocument.Open(new MemoryStream(Bytes(admin, "WordTemplate.aspx?id=6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0001")), false))
                {
                    string text = word.MainDocumentPart.Document.Body.InnerText;
                    Assert.Contains("上海出差", text);
                    Assert.Contains("机票", text);
                }
            }
        }

        [Fact]
        public void J33_PictureSizesGoWithTheBookmarksInKeyOrder()
        {
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../web/App_Data/Templates/Expense.docx");
            string stamp = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var bmp = new System.Drawing.Bitmap(8, 8)) bmp.Save(stamp, System.Drawing.Imaging.ImageFormat.Png);
            var marks = new[] { "Amount", "Category", "ExpenseDate", "ItemText", "Title" };
            var pictures = new Hashtable();
            foreach (string mark in marks) pictures[mark] = stamp;
            // Sizes grow by one pixel per key position: Amount gets 10, Category 11, and so on up
            // to Title at 14.
            var sizes = marks.Select((m, i) => new System.Drawing.Size(10 + i, 10 + i)).ToList();
            // For each bookmark, the picture run just before its start must have an extent of 10
            // plus the key's index. Extent.Cx is in EMU, 9525 per pixel at 96 dpi, so Category's
            // 11 px reads 104775 / 9525 = 11. The test passes only if the helper pairs the sizes
            // with the bookmarks in this sorted key order.
            using (var word = WordprocessingDocument.Open(WordHelper.SetWordBookMarkPicture(template, pictures, sizes, true), false))
                foreach (var start in word.MainDocumentPart.Document.Descendants<BookmarkStart>().Where(b => marks.Contains(b.Name.Value)))
                    Assert.Equal(10 + Array.IndexOf(marks, start.Name.Value), start.PreviousSibling<Run>().Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent>().Single().Cx / 9525);
            File.Delete(stamp);
        }

        [Fact]
        public void J37_TextDocumentIsConvertedToPdf()
        {
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                // Sends UTF-8 text as a multipart file part named document with the file name
                // note.txt.
                var upload = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes("转换为PDF")), "document", "note.txt" } };
                var response = admin.PostAsync("Convert.aspx", upload).Result;
                Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
                // Checks the first four bytes for the PDF header rather than parsing the file.
                Assert.StartsWith("%PDF", Encoding.ASCII.GetString(response.Content.ReadAsByteArrayAsync().Result, 0, 4));
            }
        }

        [Fact]
        public void J38_IndexedTextIsFoundHighlightedReplacedAndDeleted()
        {
            // A random upper-case id keeps runs from finding each other's entries.
            string id = "DOC-" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                PortalDb.Post(admin, "Search.aspx", "action", "index", "id", id, "name", "差旅制度", "content", "出差报销需要总监审批");
                // Indexing the same id a second time replaces the first content, which is why 总监,
                // present only in the first text, must no longer find the id.
                PortalDb.Post(admin, "Search.aspx", "action", "index", "id", id, "name", "差旅制度", "content", "出差补助按天计算");
                string found = PortalDb.Get(admin, "Search.aspx?q=" + Uri.EscapeDataString("补助"));
                // A hit comes back with the query term wrapped in a red font tag.
                Assert.Contains("<font color=\"red\">补助</font>", found);
                Assert.DoesNotContain(id, PortalDb.Get(admin, "Search.aspx?q=" + Uri.EscapeDataString("总监")));

                // After the delete, the same query that found the entry must no longer list the
                // id.
                PortalDb.Post(admin, "Search.aspx", "action", "delete", "id", id);
                Assert.DoesNotContain(id, PortalDb.Get(admin, "Search.aspx?q=" + Uri.EscapeDataString("补助")));
            }
        }
    }
}
