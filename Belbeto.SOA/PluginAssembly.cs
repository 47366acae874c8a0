/*
 * Models one portal assembly record (key, names, memo and load flag) and deletes its row from the
 * PortalAssembly table. Deletion builds a parameterized DELETE keyed on Id, then runs it on the
 * portal database either inside a transaction supplied by the caller or on its own.
 */
using System;
using Belbeto.XPDL.Common;
using Belbeto.Framework;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace Belbeto.SOA
{
    /// <summary>
    /// 程序集
    /// </summary>
    public class PluginAssembly
    {
        /// <summary>
        /// 主键
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 全名
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }
        /// <summary>
        /// 载入标志
        /// </summary>
        public PortalDataFlag Flag { get; set; }

        public bool IsLoaded { get; set; }

        public void Delete()
        {
            // Passing null makes the overload execute the command outside any transaction.
            Delete(null);
        }
        public void Delete(DbTransaction trans)
        {
            // The dialect's parameter marker names the placeholder, and the same marker must be
            // used when the value is bound below.
            string sqlCode = "DELETE FROM PortalAssembly WHERE AssemblyId=" + SqlDialectFactory.DBDialectInstance.ParameterIdFlag;
            DbCommand command = AppConfig.PortalDataBase.GetSqlStringCommand(sqlCode);
            // The Guid is converted by the dialect into its stored id form and bound as a string.
            AppConfig.PortalDataBase.AddInParameter(command, SqlDialectFactory.DBDialectInstance.ParameterIdFlag,
                DbType.String, SqlDialectFactory.ConvertGuidToId(Id));
            // With a transaction, the delete commits or rolls back together with the caller's
            // other work.
            if (trans != null)
            {
                AppConfig.PortalDataBase.ExecuteNonQuery(command, trans);
            }
            else
            {
                AppConfig.PortalDataBase.ExecuteNonQuery(command);
            }
        }
    }
}
