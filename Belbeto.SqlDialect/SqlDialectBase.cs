/*
 * Wraps an Enterprise Library Database with per-dialect details: the parameter marker, the
 * current-time function and the SqlType. Command creation and parameters pass straight to the
 * Database. The three Execute methods go through the Scope extensions, so they join the thread's
 * DBTransScope transaction when one is open. SqlDialectFactory chooses among the three subclasses.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.SqlDialect
{
    /// <summary>
    /// 数据库方言：参数标记、当前时间函数，以及在 DBTransScope 事务中执行的命令。
    /// </summary>
    public abstract class SqlDialectBase
    {
        protected SqlDialectBase(Database database)
        {
            this.Database = database;
        }

        /// <summary>方言所在的数据库</summary>
        public Database Database { get; private set; }

        public abstract SqlType SqlDialectType { get; }

        /// <summary>参数标记，如 "@"</summary>
        public abstract string ParameterPrefix { get; }

        /// <summary>当前时间的 SQL 函数</summary>
        public abstract string NowDateFunction { get; }

        /// <summary>主键参数：既作 SQL 中的占位符，也作参数名</summary>
        public string ParameterIdFlag
        {
            get { return GetParameterFlag("Id"); }
        }

        /// <summary>参数名加上参数标记（已有标记的不再加）</summary>
        public string GetParameterFlag(string name)
        {
            // A name that already carries the marker is returned unchanged. "Id" and "@Id" both
            // give "@Id" on SQL Server, and ":Id" stays ":Id" on Oracle.
            return name.StartsWith(ParameterPrefix) ? name : ParameterPrefix + name;
        }

        /// <summary>把 SQL 中的每个 {i} 换成第 i 个参数名的参数标记</summary>
        public string FormatSql(string sql, params object[] paramNames)
        {
            // Example: FormatSql("DELETE FROM T WHERE ID = {0}", "Id") gives ID = @Id on SQL
            // Server and ID = :Id on Oracle. Literal braces in sql must be doubled, and a
            // placeholder beyond the supplied names throws FormatException.
            return string.Format(sql, paramNames.Select(name => (object)GetParameterFlag(Convert.ToString(name))).ToArray());
        }

        public DbCommand GetSqlStringCommand(string sql)
        {
            return Database.GetSqlStringCommand(sql);
        }

        public DbCommand GetStoredProcCommand(string name)
        {
            return Database.GetStoredProcCommand(name);
        }

        public void AddInParameter(DbCommand cmd, string name, DbType type, object value)
        {
            Database.AddInParameter(cmd, name, type, value);
        }

        public object ExecuteScalar(DbCommand cmd)
        {
            // Routed through the Scope extension rather than Database.ExecuteScalar so the call
            // joins the ambient transaction.
            return Database.ExecuteScopeScalar(cmd);
        }

        public DataSet ExecuteDataSet(DbCommand cmd)
        {
            return Database.ExecuteScopeDataSet(cmd);
        }

        public int ExecuteNonQuery(DbCommand cmd)
        {
            return Database.ExecuteScopeNonQuery(cmd);
        }
    }

    public class SqlServerDialect : SqlDialectBase
    {
        public SqlServerDialect(Database database) : base(database) { }

        public override SqlType SqlDialectType { get { return SqlType.SqlServer; } }

        public override string ParameterPrefix { get { return "@"; } }

        public override string NowDateFunction { get { return "GETDATE()"; } }
    }

    public class OracleDialect : SqlDialectBase
    {
        public OracleDialect(Database database) : base(database) { }

        public override SqlType SqlDialectType { get { return SqlType.Oracle; } }

        /// <summary>
        /// Oracle alone uses a colon; SQL Server and MySQL share the @ marker.
        /// </summary>
        public override string ParameterPrefix { get { return ":"; } }

        public override string NowDateFunction { get { return "SYSDATE"; } }
    }

    public class MySqlDialect : SqlDialectBase
    {
        public MySqlDialect(Database database) : base(database) { }

        public override SqlType SqlDialectType { get { return SqlType.MySql; } }

        public override string ParameterPrefix { get { return "@"; } }

        public override string NowDateFunction { get { return "NOW()"; } }
    }
}
