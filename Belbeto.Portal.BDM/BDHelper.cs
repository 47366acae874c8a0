/*
 * Helpers that read business data for workflow forms. One pulls the main-table data source out of
 * a form's serialized definition. The other loads a record by key from a dictionary table in the
 * portal database, quoting the table and key names with a SqlBuilder chosen for the current
 * database.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Linq;
using System.Data.SqlClient;
using Belbeto.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Belbeto.SOA;

namespace Belbeto.Portal.BDM
{
    public class BDHelper
    {
        /// <summary>
        /// 通过流程表单获取主数据源。
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        public static DataSource GetMainDataSource(WorkflowForm form)
        {
            if (form != null && !string.IsNullOrEmpty(form.BDDataSource))
            {
                var dataSource = (BDDataSource)SerializeObjectWrapper.DesializeFromXml(form.BDDataSource, typeof(BDDataSource));
                // Returns the first data source whose type string equals MainTable. Returns null
                // when none does, or when the form is null or has no definition.
                return dataSource.DataSources.FirstOrDefault(s => s.DataSourceType == DataSourceType.MainTable.ToString());
            }
            return null;
        }

        /// <summary>
        /// 根据数据字典编码及主键，获取数据记录
        /// </summary>
        /// <param name="dictCode">数据字典编码</param>
        /// <param name="pkCode">数据表主键编码</param>
        /// <param name="bizId">数据记录ID</param>
        /// <returns></returns>
        public static DataTable BuildBizInfo(string dictCode, string pkCode, string bizId) //数据处理
        {
            DataTable dt = new DataTable();
            SqlBuilder sqlBuilder = GetSqlBuilder();
            // Table and key names are quoted by the builder. Only the record id is bound as a
            // parameter, and it is upper-cased first.
            string sql = string.Format("SELECT * FROM {0} WHERE {1}={2}", sqlBuilder.GetSqlCode(dictCode), sqlBuilder.GetSqlCode(pkCode), SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, bizId.ToUpper());

            dt = DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, cmd).Tables[0];
            return dt;
        }

        private static SqlBuilder GetSqlBuilder()
        {
            // Chooses Oracle when the provider factory is the Oracle client and SQL Server
            // otherwise. A MySQL dialect overrides both.
            SqlType sqlType = AppConfig.PortalDataBase.DbProviderFactory is OracleClientFactory ? SqlType.Oracle : SqlType.SqlSever;
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                sqlType = SqlType.MySql;
            return SqlBuilderFactory.CreateSqlBuilder(sqlType);
        }
    }
}
