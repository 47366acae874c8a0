/*
 * Static forwarders that run Dapper SQL against a dialect's Database through the extensions, so
 * they join the thread's DBTransScope transaction when one is open.
 */
using System;
using System.Collections.Generic;

namespace Belbeto.SqlDialect
{
    /// <summary>
    /// 在方言所在的数据库上用 Dapper 执行 SQL。
    /// </summary>
    public static class SqlDialectDapper
    {
        public static int Execute(SqlDialectBase dialect, string sql, object param)
        {
            return dialect.Database.Execute(sql, param);
        }

        public static IEnumerable<T> Query<T>(SqlDialectBase dialect, string sql, object param)
        {
            return dialect.Database.Query<T>(sql, param);
        }
    }
}
