/*
 * Keeps an in-memory list of the BD_DataCon rows and serves name lookups from it. The static
 * constructor loads the list from the portal database in CreateDate order, and ResetDataCons
 * reloads it under a lock. DeleteDataCon and CheckName work directly on the table, so a delete
 * leaves the cached list as it is until ResetDataCons runs. Ids and names are upper-cased before
 * they are bound, so matching does not depend on the caller's casing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belbeto.Configuration;
using System.Data.Common;
using System.Data;
using Belbeto.SqlDialect;
using Belbeto.Framework;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 连接数据工厂
    /// </summary>
    public class BDDataConFactory
    {
        /// <summary>
        /// Lock object for ResetDataCons only. InitDataCons is called only from the static
        /// constructor, which the runtime runs once.
        /// </summary>
        private static object SyncRoot = new object();

        private static List<BDDataCon> allDataCons = null;

        static BDDataConFactory()
        {
            InitDataCons();
        }

        /// <summary>
        /// 返回字典中的全部连接
        /// </summary>
        public static List<BDDataCon> AllDataCons
        {
            get { return BDDataConFactory.allDataCons; }
        }

        /// <summary>
        /// 初始化全部连接
        /// </summary>
        private static void InitDataCons()
        {
            // An empty list also triggers a reload.
            if (allDataCons == null || allDataCons.Count == 0)
            {
                allDataCons = new List<BDDataCon>();
                string queryStr = string.Format(@"SELECT * FROM BD_DataCon ORDER BY CreateDate");
                allDataCons = AppConfig.PortalDataBase.Query<BDDataCon>(queryStr, null).ToList();
            }
        }

        /// <summary>
        /// 重置所有连接
        /// </summary>
        public static void ResetDataCons()
        {
            // A fresh list is loaded and then swapped in whole; readers of AllDataCons and
            // GetDataCon keep the list they already hold, which is never modified.
            lock (SyncRoot)
            {
                string queryStr = string.Format(@"SELECT * FROM BD_DataCon ORDER BY CreateDate");
                allDataCons = AppConfig.PortalDataBase.Query<BDDataCon>(queryStr, null).ToList();
            }
        }

        /// <summary>
        /// 按名称查找数据连接
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static BDDataCon GetDataCon(string name)
        {
            // Matches names ignoring case, so "main" finds a connection named "Main", and returns
            // null when nothing matches. It reads whichever list is current at the time of the
            // call.
            return allDataCons.FirstOrDefault(s => string.Compare(s.Name, name, true) == 0);
        }

        /// <summary>
        /// 删除数据连接
        /// </summary>
        /// <param name="id"></param>
        public static void DeleteDataCon(string id)
        {
            // The dialect's parameter flag is used both as the placeholder in the SQL and as the
            // name of the parameter bound below.
            string deleteDataConSql = string.Format("DELETE FROM BD_DataCon WHERE ID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(deleteDataConSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, id.ToUpper());
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, cmd);
        }

        /// <summary>
        /// 判断连接名字是否重复
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool CheckName(string id, string name)
        {
            // Counts rows that have the same upper-cased name but a different ID, so a connection
            // being edited does not clash with itself. For example, the name "Sales" against a
            // stored "SALES" of another ID gives a count of 1 and returns false.
            var queryStr = SqlDialectFactory.DBDialectInstance.FormatSql(
                "SELECT COUNT(*) FROM BD_DataCon WHERE ID<>{0} AND upper(NAME)={1}",
                new object[] { "p_id", "p_name" });
            
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(queryStr);
            AppConfig.PortalDataBase.AddInParameter(cmd,"p_id",DbType.String,id.ToUpper());
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_name", DbType.String, name.ToUpper());
            int count = Convert.ToInt32(DataBaseExtend.ExecuteScopeScalar(AppConfig.PortalDataBase, cmd));
            return count == 0;
        }
    }
}
