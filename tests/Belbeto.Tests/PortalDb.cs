using System;
using System.Data;
using System.Net.Http;
using System.Text;
using Xunit;

// The tests share one database and the runtime's configuration reader: run them one at a time.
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

        public static string Get(string path)
        {
            using (var client = new HttpClient())
            {
                var bytes = client.GetByteArrayAsync(BaseUrl + path).Result;
                return Encoding.UTF8.GetString(bytes);
            }
        }
    }
}
