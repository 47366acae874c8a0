/*
 * Drives the running portal over HTTP. An admin session uploads a text file, then a separate
 * client with no sign-in reads, overwrites and inspects it through the WebDAV address scraped from
 * the upload page. The WebDAV steps depend on their order: the PUT must land before the second
 * GET, and the temp-address PROPFIND expects a length of six bytes, the two CJK characters written
 * by the PUT at three UTF-8 bytes each. The second test loads a project's Gantt plan as JSON,
 * saves one renamed task and then writes the old name back.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J34 file storage, J35 WebDAV on a stored file, J36 Gantt plan: through the running host.</summary>
    public class StorageJobTests
    {
        [Fact]
        public void J34_J35_StoredFileIsEditedOverWebDav()
        {
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                // A fresh Guid as the source keeps each run's upload under its own value.
                string source = Guid.NewGuid().ToString();
                var upload = new MultipartFormDataContent
                {
                    { new StringContent("upload"), "action" },
                    { new ByteArrayContent(Encoding.UTF8.GetBytes("初稿")), "file", "R&D plan.txt" },
                };
                string page = admin.PostAsync("Files.aspx?source=" + source, upload).Result.Content.ReadAsStringAsync().Result;
                Assert.Contains("已保存", page);
                // The href is HTML-encoded in the page, so it is decoded before it is used as a
                // request address.
                string dav = WebUtility.HtmlDecode(Regex.Match(page, "href=\"(/exedav/[^\"]+)\"").Groups[1].Value);

                // This client is new and carries none of the admin session's state, so the WebDAV
                // address alone has to reach the file.
                using (var client = new HttpClient { BaseAddress = new Uri(PortalDb.BaseUrl) })
                {
                    Assert.Equal("初稿", client.GetStringAsync(dav).Result);
                    var put = client.PutAsync(dav, new ByteArrayContent(Encoding.UTF8.GetBytes("定稿"))).Result;
                    Assert.True(put.IsSuccessStatusCode);
                    Assert.Equal("定稿", client.GetStringAsync(dav).Result);
                    var options = client.SendAsync(new HttpRequestMessage(HttpMethod.Options, dav)).Result;
                    // OPTIONS must advertise DAV class 1, with exactly one value in the DAV
                    // header.
                    Assert.Equal("1", options.Headers.GetValues("DAV").Single());
                    var patch = new HttpRequestMessage(new HttpMethod("PROPPATCH"), dav) { Content = new StringContent(
                        "<D:propertyupdate xmlns:D=\"DAV:\"><D:remove><D:prop><D:author /></D:prop></D:remove></D:propertyupdate>", Encoding.UTF8, "text/xml") };
                    // 207 is the WebDAV multi-status reply to the property removal.
                    Assert.Equal(207, (int)client.SendAsync(patch).Result.StatusCode);
                    var find = new HttpRequestMessage(new HttpMethod("PROPFIND"), dav) { Content = new StringContent(
                        "<D:propfind xmlns:D=\"DAV:\" xmlns:c=\"urn:schemas-microsoft-com:office:office\"><D:prop><c:displayname /></D:prop></D:propfind>", Encoding.UTF8, "text/xml") };
                    Assert.Contains("<D:displayname>R&amp;D plan.txt</D:displayname>", client.SendAsync(find).Result.Content.ReadAsStringAsync().Result);
                    // With no temporary file left, a temp address reads the stored file, as GET does.
                    Assert.Contains("<D:getcontentlength>6</D:getcontentlength>", client.SendAsync(new HttpRequestMessage(new HttpMethod("PROPFIND"), dav.Replace("$/", "_Temp$/"))).Result.Content.ReadAsStringAsync().Result);
                    // Deleting the stored file over WebDAV has to be refused.
                    Assert.False(client.DeleteAsync(dav).Result.IsSuccessStatusCode);
                }
            }
        }

        [Fact]
        public void J36_GanttPlanLoadsAndSavesAChangedTask()
        {
            const string plan = "Gantt.ashx?project=A5000000-0000-4000-8000-000000000001";
            using (var wangwu = PortalDb.SignIn("wangwu", "wangwu"))
            {
                JObject loaded = JObject.Parse(PortalDb.Get(wangwu, plan));
                // Single both finds task 1.2 and asserts that it occurs once. The token stays a
                // live node of loaded, so editing it changes what loaded.ToString() posts.
                JToken task = loaded["Tasks"].Single(t => (string)t["WBSCode"] == "1.2");
                Assert.Equal(new[] { "1", "1.1", "1.2", "1.3" }, loaded["Tasks"].Select(t => (string)t["WBSCode"]));
                string name = (string)task["Name"];

                task["Name"] = "方案设计（修订）";
                // The Updated mark stays on the task for the restoring post as well.
                task["Status"] = "Updated";
                var saved = wangwu.PostAsync(plan, new StringContent(loaded.ToString(), Encoding.UTF8, "application/json")).Result;
                Assert.True(saved.IsSuccessStatusCode);
                Assert.Contains("方案设计（修订）", PortalDb.Get(wangwu, plan));

                // The original name is posted back so that the seeded plan is unchanged for later
                // runs; that response is only disposed, not checked.
                task["Name"] = name;
                wangwu.PostAsync(plan, new StringContent(loaded.ToString(), Encoding.UTF8, "application/json")).Result.Dispose();
            }
        }
    }
}
