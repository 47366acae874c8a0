/*
 * Chooses a dialect by searching the full type name of the Database's provider factory. The
 * dialect of the default database is cached in a static field shared by all threads.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.SqlDialect
{
    /// <summary>
    /// 根据连接的数据提供程序选择数据库方言。
    /// </summary>
    public static class SqlDialectFactory
    {
        private static SqlDialectBase dbDialectInstance;

        /// <summary>默认数据库的方言</summary>
        public static SqlDialectBase DBDialectInstance
        {
            get
            {
                if (dbDialectInstance == null)
                {
                    dbDialectInstance = CreateDialect(DatabaseFactory.CreateDatabase());
                }
                return dbDialectInstance;
            }
        }

        /// <summary>指定连接名的数据库的方言</summary>
        public static SqlDialectBase CreateDatabase(string connectionName)
        {
            // Unlike DBDialectInstance, each call builds a new dialect and nothing is cached.
            return CreateDialect(DatabaseFactory.CreateDatabase(connectionName));
        }

        public static SqlDialectBase CreateDialect(Database database)
        {
            string provider = database.DbProviderFactory.GetType().FullName;
            // Oracle is tested before MySql, and both tests ignore case. A name containing
            // neither, such as System.Data.SqlClient.SqlClientFactory, falls through to SQL
            // Server.
            if (provider.IndexOf("Oracle", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return new OracleDialect(database);
            }
            if (provider.IndexOf("MySql", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return new MySqlDialect(database);
            }
            return new SqlServerDialect(database);
        }

        /// <summary>主键的存储形式：大写的 Guid 文本</summary>
        public static string ConvertGuidToId(Guid id)
        {
            // The default Guid format is 36 characters with hyphens, and ToUpper makes its hex
            // letters upper case.
            return id.ToString().ToUpper();
        }
    }
}
