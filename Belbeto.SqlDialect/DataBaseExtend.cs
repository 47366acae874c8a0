/*
 * Extension methods that run Enterprise Library and Dapper commands inside the calling thread's
 * DBTransScope transaction when one is open, and on their own connection otherwise. The overloads
 * that take a CommandType and SQL text build a command and hand it to the command overload. That
 * overload reads DBTransScope.DBTrans and picks either the transactional or the plain library
 * overload. The Dapper methods go through Run, which supplies the connection and the transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Dapper;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.SqlDialect
{
    /// <summary>
    /// Database 的扩展：在 DBTransScope 的环境事务中执行（无事务时各自打开连接）。
    /// </summary>
    public static class DataBaseExtend
    {
        public static int ExecuteScopeNonQuery(this Database db, DbCommand cmd)
        {
            DbTransaction trans = DBTransScope.DBTrans;
            // With no ambient transaction the plain library overload manages its own connection.
            // With one, the command runs on the transaction's connection.
            return trans == null ? db.ExecuteNonQuery(cmd) : db.ExecuteNonQuery(cmd, trans);
        }

        public static int ExecuteScopeNonQuery(this Database db, CommandType type, string sql)
        {
            return db.ExecuteScopeNonQuery(db.CreateCommand(type, sql));
        }

        public static int ExecuteScopeNonQuery(this DbCommand cmd, Database db)
        {
            return db.ExecuteScopeNonQuery(cmd);
        }

        public static DataSet ExecuteScopeDataSet(this Database db, DbCommand cmd)
        {
            DbTransaction trans = DBTransScope.DBTrans;
            return trans == null ? db.ExecuteDataSet(cmd) : db.ExecuteDataSet(cmd, trans);
        }

        public static DataSet ExecuteScopeDataSet(this Database db, CommandType type, string sql)
        {
            return db.ExecuteScopeDataSet(db.CreateCommand(type, sql));
        }

        public static object ExecuteScopeScalar(this Database db, DbCommand cmd)
        {
            DbTransaction trans = DBTransScope.DBTrans;
            return trans == null ? db.ExecuteScalar(cmd) : db.ExecuteScalar(cmd, trans);
        }

        public static object ExecuteScopeScalar(this Database db, CommandType type, string sql)
        {
            return db.ExecuteScopeScalar(db.CreateCommand(type, sql));
        }

        public static void LoadScopeDataSet(this Database db, DbCommand cmd, DataSet ds, string[] tableNames)
        {
            // DBTrans is passed even when it is null, leaving that case to the library's
            // transaction overload.
            db.LoadDataSet(cmd, ds, tableNames, DBTransScope.DBTrans);
        }

        public static void LoadScopeDataSet(this Database db, CommandType type, string sql, DataSet ds, string[] tableNames)
        {
            db.LoadScopeDataSet(db.CreateCommand(type, sql), ds, tableNames);
        }

        public static int UpdateScopeDataSet(this Database db, DataSet ds, string dbTableName, string dataTableName)
        {
            return db.UpdateDataSet(ds, dbTableName, dataTableName, DBTransScope.DBTrans);
        }

        /// <summary>Dapper 执行：参数为匿名对象或实体，IN 列表可传数组</summary>
        public static int Execute(this Database db, string sql, object param)
        {
            return Run(db, (conn, trans) => conn.Execute(sql, param, trans));
        }

        public static IEnumerable<T> Query<T>(this Database db, string sql, object param, CommandType? commandType = null)
        {
            // Buffered is true, so all rows are read into memory before Run disposes its
            // connection. A lazy reader would outlive that connection.
            return Run(db, (conn, trans) => conn.Query<T>(sql, param, trans, true, null, commandType));
        }

        private static DbCommand CreateCommand(this Database db, CommandType type, string sql)
        {
            // Any type other than StoredProcedure, including TableDirect, becomes a SQL text
            // command.
            return type == CommandType.StoredProcedure ? db.GetStoredProcCommand(sql) : db.GetSqlStringCommand(sql);
        }

        private static T Run<T>(Database db, Func<DbConnection, DbTransaction, T> work)
        {
            DbTransaction trans = DBTransScope.DBTrans;
            // Inside a transaction db is ignored. The work runs on the connection the scope
            // opened, which may belong to a different database than db.
            if (trans != null)
            {
                return work(trans.Connection, trans);
            }
            // Without a transaction a fresh connection is opened for this call alone and disposed
            // after work returns or throws.
            using (DbConnection conn = db.CreateConnection())
            {
                conn.Open();
                return work(conn, null);
            }
        }
    }
}
