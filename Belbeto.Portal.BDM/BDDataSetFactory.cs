/*
 * Loads data set definitions stored as XML in BD_List and caches them by id in a process-wide
 * synchronized Hashtable, which BDDataSet.Save empties after writing. It also holds the naming
 * rules shared with BDDataSet. These cover bracketed display codes such as "[T1].[Amount]",
 * aggregate function prefixes, and the reverse mapping from a display code back to a column code
 * or a data field.
 */
using System;
using Belbeto.Framework;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using System.Collections;
using Belbeto.SqlDialect;
using System.Xml.Serialization;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 数据集类型定义工厂
    /// </summary>
    public class BDDataSetFactory
    {
        /// <summary>
        /// 字典
        /// </summary>
        private static Hashtable BDDataSetHash = Hashtable.Synchronized(new Hashtable());

        #region 方法
        /// <summary>
        /// 通过数据集编号获取数据集实例
        /// </summary>
        public static BDDataSet GetBDDataSetById(Guid id)
        {
            // Double-checked lookup: the unlocked test skips the lock for cached ids, and the test
            // inside the lock stops two threads from both loading and adding the same id. A
            // missing definition is returned as null and not cached, so each later call queries
            // the database again.
            if (!BDDataSetHash.ContainsKey(id))
            {
                lock (BDDataSetHash.SyncRoot)
                {
                    if (!BDDataSetHash.ContainsKey(id))
                    {
                        var realObj = GetEntityById(id);
                        if (realObj != null)
                        {
                            BDDataSetHash.Add(id, realObj);
                        }
                        else
                        {
                            return realObj;
                        }
                    }
                }
            }
            return BDDataSetHash[id] as BDDataSet;
        }

        /// <summary>
        /// 获取实体
        /// </summary>
        private static BDDataSet GetEntityById(Guid id)
        {
            // ParameterIdFlag serves as both the placeholder in the SQL text and the parameter
            // name bound below.
            string sql = string.Format("SELECT BDDataSet FROM BD_List WHERE ListId={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand sqlStrComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(sqlStrComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(id));
            // No row, or a NULL value, converts to an empty string, and the method then returns
            // null.
            string objExpr = Convert.ToString(AppConfig.PortalDataBase.ExecuteScalar(sqlStrComm));
            if (!string.IsNullOrEmpty(objExpr))
            {
                return SerializeObjectWrapper.DesializeFromXml(objExpr, typeof(BDDataSet), null) as BDDataSet;
            }
            return null;
        }

        /// <summary>
        /// 清除本地缓存
        /// </summary>
        public static void ClearDict()
        {
            BDDataSetHash.Clear();
        }

        /// <summary>
        /// 返回带聚合函数的显示名称
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public static string GetDispCode(Column col)
        {
            // Wraps the bracketed code in the aggregate function: "T1.Amount" with Sum gives
            // "SUM([T1].[Amount])". Without a prefix the bracketed code is returned alone.
            string aggregate = GetAggregatePrefix(col.AggregateType);
            string dispCode = GetDispCode(col.Code);
            if (string.IsNullOrEmpty(aggregate))
            {
                return dispCode;
            }
            else
            {
                return string.Format("{0}({1})", aggregate, dispCode);
            }
        }

        /// <summary>
        /// 返回原生的显示名称
        /// </summary>
        /// <param name="colcode"></param>
        /// <returns></returns>
        public static string GetDispCode(string colcode)
        {
            // Brackets each dot-separated part, so "dbo.T1.Amount" becomes "[dbo].[T1].[Amount]".
            return string.Format("[{0}]", colcode.Replace(".", "].["));
        }

        /// <summary>
        /// 根据聚合类型返回SQL 函数前缀，sqlserver和oracle格式一致。由于acess和其它数据库存在差异，需要构建相应的SqlBuilder。
        /// </summary>
        /// <param name="type">聚合类型</param>
        /// <returns></returns>
        public static string GetAggregatePrefix(AggregateType type)
        {
            // None, GroupedBy and any other unlisted value map to an empty string, which callers
            // read as "no aggregate". The distinct variants return a single word such as
            // "COUNTDISTINCT".
            string ret = string.Empty;
            //获取数据代码表达式
            switch (type)
            {
                case AggregateType.Sum:
                    ret = "SUM";
                    break;
                case AggregateType.Count:
                    ret = "COUNT";
                    break;
                case AggregateType.Avg:
                    ret = "AVG";
                    break;
                case AggregateType.Max:
                    ret = "MAX";
                    break;
                case AggregateType.Min:
                    ret = "MIN";
                    break;
                case AggregateType.SumDistinct:
                    ret = "SUMDISTINCT";
                    break;
                case AggregateType.CountDistinct:
                    ret = "COUNTDISTINCT";
                    break;
                case AggregateType.AvgDistinct:
                    ret = "AVGDISTINCT";
                    break;
                case AggregateType.MaxDistinct:
                    ret = "MAXDISTINCT";
                    break;
                case AggregateType.MinDistinct:
                    ret = "MINDISTINCT";
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 通过显示字段返回代码
        /// </summary>
        /// <param name="aggregateType"></param>
        /// <param name="dispCode"></param>
        /// <returns></returns>
        public static string GetCodeByDispCode(int aggregateType, string dispCode)
        {
            AggregateType t = AggregateType.None;
            try
            {
                // Enum.Parse accepts any numeric string, so an integer outside the defined values
                // still parses. Only a failed parse leaves the type as None.
                t = (AggregateType)Enum.Parse(typeof(AggregateType), aggregateType.ToString());
            }
            catch
            {
            }
            if (t == AggregateType.None)
            {
                return dispCode;
            }
            else
            {
                // Reverses GetDispCode. For Sum, "SUM([T1].[Amount])" first loses "SUM" to give
                // "([T1].[Amount])", then the outer parentheses are cut to give "[T1].[Amount]".
                // GroupedBy has no prefix, so the input comes back unchanged.
                string pre = GetAggregatePrefix(t);
                if (!string.IsNullOrEmpty(pre))
                {
                    dispCode = dispCode.Substring(pre.Length);
                    dispCode = dispCode.Substring(1, dispCode.Length - 2);
                }
                return dispCode;
            }
        }

        /// <summary>
        /// 通过显示字段获取数据字段（使用与代码无关）
        /// </summary>
        /// <param name="dispCode"></param>
        /// <returns></returns>
        public static string GetDataFieldByDispCode(string dispCode)
        {
            // Strips the brackets and turns dots into underscores, so "[T1].[Amount]" gives
            // "T1_Amount". This matches GetDataField for a column without an aggregate.
            return dispCode.Replace("[", string.Empty).Replace("]", string.Empty).Replace(".", "_");
        }
        #endregion

    }
}
