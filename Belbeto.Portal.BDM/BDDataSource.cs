/*
 * Loads and caches the list of data sources stored as serialized text for a workflow form or a
 * list editor. Both static lookups share one process-wide Hashtable and one lock. On a miss, a
 * lookup reads a single text column by id, deserializes it into a BDDataSource and stores it under
 * the id as given. ClearHash empties the cache, so later lookups read the database again.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Belbeto.Framework;
using Belbeto.SqlDialect;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 数据来源集合
    /// </summary>
    public class BDDataSource : SerializeObject
    {
        #region 构造函数
        /// <summary>
        /// A new instance starts with an empty list rather than null.
        /// </summary>
        public BDDataSource()
        {
            this.DataSources = new List<DataSource>();
        }
        #endregion

        #region 属性定义
        /// <summary>
        /// 数据来源列表
        /// </summary>
        public List<DataSource> DataSources { get; set; }
        #endregion
        #region 方法
        /// <summary>
        /// Hash表格
        /// </summary>
        public static Hashtable BDDataSourceHash = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// Both lookups lock on this object, which keeps the check-query-add sequence atomic: two
        /// threads missing on the same id cannot both call Add, which on a Hashtable throws for a
        /// duplicate key.
        /// </summary>
        private static object InsObject = new object();

        public static void ClearHash()
        {
            BDDataSourceHash.Clear();
        }


        /// <summary>
        /// 根据表单ID获取数据来源集
        /// </summary>
        /// <param name="formId">表单ID</param>
        /// <returns>数据来源集</returns>
        public static BDDataSource GetObjectByFormId(string formId)
        {
            lock (InsObject)
            {
                // Form ids and editor ids are keys in the same table.
                if (!BDDataSourceHash.ContainsKey(formId))
                {
                    // The dialect's parameter flag serves both as the placeholder text in the SQL
                    // and, below, as the parameter name, so the two always match.
                    string SqlStr = string.Format("SELECT BDDATASOURCE FROM WORKFLOWFORMDEFINITION WHERE FORMID={0} ", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);//柔性化参数


                    System.Data.Common.DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(SqlStr);
                    AppConfig.PortalDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, System.Data.DbType.String, formId);
                    string bdDataSource = Convert.ToString(AppConfig.PortalDataBase.ExecuteScalar(cmd));
                    BDDataSource bdDS = new BDDataSource();
                    // An empty or NULL column returns null without caching anything, so the next
                    // call for that id queries again.
                    if (!string.IsNullOrEmpty(bdDataSource))
                        BDDataSourceHash.Add(formId, bdDS.Deserialize<BDDataSource>(bdDataSource));
                    else
                    {
                        return null;
                    }

                }
                return BDDataSourceHash[formId] as BDDataSource;
            }
        }
        /// <summary>
        /// 获取数据来源集
        /// </summary>
        /// <param name="editorId">编辑器ID</param>
        /// <returns>数据来源集</returns>
        public static BDDataSource GetObjectByEditorId(string editorId)
        {
            lock (InsObject)
            {
                if (!BDDataSourceHash.ContainsKey(editorId))
                {
                    string SqlStr = string.Format("SELECT BDDATASET FROM BD_LIST WHERE LISTID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);//柔性化参数


                    System.Data.Common.DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(SqlStr);
                    // The query uses the upper-cased id, but the cache key is the id as passed, so
                    // "ab" and "AB" load the same row into two entries.
                    AppConfig.PortalDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, System.Data.DbType.String, editorId.ToUpper());
                    string bdDataSource = Convert.ToString(AppConfig.PortalDataBase.ExecuteScalar(cmd));
                    BDDataSource bdDS = new BDDataSource();
                    if (!string.IsNullOrEmpty(bdDataSource))
                        BDDataSourceHash.Add(editorId, bdDS.Deserialize<BDDataSource>(bdDataSource));
                    else
                    {
                        return null;
                    }

                }
                return BDDataSourceHash[editorId] as BDDataSource;
            }
        }

        #endregion
    }
}
