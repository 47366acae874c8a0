/*
 * Holds one open connection and transaction per thread, which the DataBaseExtend Scope calls and
 * the dialect Execute calls pick up. Only the first scope begun on a thread owns it. Nested scopes
 * find it already set, stay non-owners and leave Commit and Rollback to the owner. Dispose rolls
 * back, so an owner that never commits undoes its work.
 */
using System;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.SqlDialect
{
    /// <summary>
    /// 环境事务：BeginTrans 之后，本线程上的 ExecuteScope* 调用和方言的 Execute* 调用都在 DBTrans 中执行。
    /// 外层事务已开启时，内层范围加入外层事务，由外层提交或回滚。
    /// </summary>
    public sealed class DBTransScope : IDisposable
    {
        [ThreadStatic]
        private static DbTransaction dbTrans;

        private bool owner;

        /// <summary>当前线程的环境事务，无事务时为 null</summary>
        public static DbTransaction DBTrans
        {
            get { return dbTrans; }
        }

        /// <summary>在默认数据库上开启事务</summary>
        public void BeginTrans()
        {
            BeginTrans(DatabaseFactory.CreateDatabase());
        }

        /// <summary>在方言所在的数据库上开启事务</summary>
        public void BeginDiaTrans()
        {
            BeginTrans(SqlDialectFactory.DBDialectInstance.Database);
        }

        public void BeginTrans(Database db)
        {
            // In the nested case an inner scope returns here with owner still false. Its Commit,
            // Rollback and Dispose then do nothing, and the outer scope alone decides the outcome.
            if (dbTrans != null)
            {
                return;
            }
            DbConnection connection = db.CreateConnection();
            connection.Open();
            dbTrans = connection.BeginTransaction();
            owner = true;
        }

        public void Commit()
        {
            if (owner)
            {
                dbTrans.Commit();
                End();
            }
        }

        public void Rollback()
        {
            if (owner)
            {
                dbTrans.Rollback();
                End();
            }
        }

        public void Dispose()
        {
            Rollback();
        }

        /// <summary>
        /// Runs only for the owner. The connection is taken before the transaction is disposed,
        /// then both are released and the thread's field is cleared so a later BeginTrans opens a
        /// new one.
        /// </summary>
        private void End()
        {
            DbConnection connection = dbTrans.Connection;
            dbTrans.Dispose();
            if (connection != null)
            {
                connection.Dispose();
            }
            dbTrans = null;
            owner = false;
        }
    }
}
