using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// The tests share one database and the runtime's configuration reader: run them one at a time. (Under Mono,
// System.Web's HttpUtility switches the process to the web configuration: the tests use WebUtility.)
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belbeto.Tests
{
    /// <summary>Reaches the rows and pages of the portal that test.sh started.</summary>
    internal static class PortalDb
    {
        public const string BaseUrl = "http://127.0.0.1:8080/";

        public static object Scalar(string sql, params object[] values)
        {
            var db = AppConfig.PortalDataBase;
            var cmd = db.GetSqlStringCommand(sql);
            for (int i = 0; i < values.Length; i++)
                db.AddInParameter(cmd, "p" + i, DbType.String, values[i]);
            return db.ExecuteScalar(cmd);
        }

        /// <summary>A client signed in through the login page (it keeps the forms cookie), sending a browser's Accept-Language.</summary>
        public static HttpClient SignIn(string login, string password, string language = "zh-CN")
        {
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(BaseUrl) };
            client.DefaultRequestHeaders.Add("Accept-Language", language);
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "loginId", login }, { "password", password } });
            client.PostAsync("Login.aspx", form).Result.Dispose();
            return client;
        }

        private static HttpClient admin;

        /// <summary>A page as the administrator sees it.</summary>
        public static string Get(string path)
        {
            return Get(admin ?? (admin = SignIn("admin", "admin")), path);
        }

        public static string Get(HttpClient client, string path)
        {
            return Encoding.UTF8.GetString(client.GetByteArrayAsync(path).Result);
        }

        /// <summary>A postback of a WebForms page: its hidden inputs (view state, event target) plus the given name/value pairs.</summary>
        public static HttpResponseMessage PostBack(HttpClient client, string path, string page, params string[] fields)
        {
            var form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page, "<input[^>]*type=\"hidden\"[^>]*>"))
                form[Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value] = WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            string body = string.Join("&", form.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
            var response = client.PostAsync(path, new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response;
        }

        /// <summary>A plain form POST of the given name/value pairs: the page it answers with.</summary>
        public static string Post(HttpClient client, string path, params string[] fields)
        {
            return PostBackHtml(client, path, "", fields);
        }

        /// <summary>The page a postback answers with.</summary>
        public static string PostBackHtml(HttpClient client, string path, string page, params string[] fields)
        {
            using (var response = PostBack(client, path, page, fields))
                return Encoding.UTF8.GetString(response.Content.ReadAsByteArrayAsync().Result);
        }
    }
}
