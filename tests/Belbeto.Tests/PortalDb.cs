using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Text;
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

        /// <summary>A client signed in through the login page (it keeps the forms cookie).</summary>
        public static HttpClient SignIn(string login, string password)
        {
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(BaseUrl) };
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
    }
}
