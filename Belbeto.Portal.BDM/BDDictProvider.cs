/*
 * Base class for database-specific data dictionary readers. Subclasses supply schema queries as a
 * DataSet, and GetColumnsByCode turns that DataSet into Column objects with name, code,
 * nullability, primary-key flag, type and size. The DataSet must hold the column rows in its first
 * table. For Table and XTable dictionaries it must also hold the primary-key column names in its
 * second table. GetDictTime reads a dictionary's last modify date from BD_Dict in the portal
 * database, not from DictDataBase.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.SqlClient;
using Belbeto.Configuration;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using System.Data.OracleClient;
using System.Data.Common;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 数据字典Provider
    /// </summary>
    public abstract class BDDictProvider
    {
        /// <summary>
        /// 数据库
        /// </summary>
        private Database dataBase;

        /// <summary>
        /// 数据字典数据库
        /// </summary>
        public Database DictDataBase
        {
            get { return dataBase; }
            set { dataBase = value; }
        }

        /// <summary>
        /// 通过表名获取其数据列.专门供XTable生成数据字典用。
        /// </summary>
        /// <param name="tableCode"></param>
        /// <returns></returns>
        public virtual List<Column> GetColumnsByCode(string tableCode, DictType dictType)
        {
            List<Column> cols = new List<Column>();

            // Each row in Tables[0] must have Name, Code, is_nullable, DataType, max_length,
            // Precision and Scale columns.
            DataSet schemaInfo = GetDataColumnsByCode(tableCode, dictType);
            foreach (DataRow row in schemaInfo.Tables[0].Rows)
            {
                Column col = new Column();

                //名称
                if (row["Name"] != DBNull.Value)
                {
                    col.Name = Convert.ToString(row["Name"]);
                }
                else
                {
                    // A column with no Name value shows its Code instead.
                    col.Name = Convert.ToString(row["Code"]);
                }

                //编码
                col.Code = Convert.ToString(row["Code"]);

                //是否允许空
                col.CanNull = StringHelper.ParseBool(row["is_nullable"]);

                //判断是否是PK
                if (dictType == DictType.Table || dictType == DictType.XTable)
                {
                    // Tables[1] is read only for these two dictionary types. The column code is
                    // matched against the key's name column ignoring case, and the loop stops at
                    // the first match.
                    foreach (DataRow row_pk in schemaInfo.Tables[1].Rows)
                    {
                        if (string.Compare(Convert.ToString(row["Code"]), Convert.ToString(row_pk["name"]), true) == 0)
                        {
                            col.IsPK = true;
                            break;
                        }
                    }
                }

                //类型和长度
                string datatype = Convert.ToString(row["DataType"]).ToLower();
                // Missing sizes, precisions and scales all default to 0.
                int maxLength = 0;
                if (row["max_length"] != DBNull.Value)
                {
                    maxLength = Convert.ToInt32(row["max_length"]);
                    // max_length is treated as bytes here. For the two-byte character types it is
                    // halved, so an nvarchar with max_length 100 gets a Length of 50.
                    if (datatype == "nvarchar" || datatype == "nvarchar2" )
                    {
                        maxLength = maxLength / 2;
                    }
                    else if (datatype == "xml" || datatype == "nclob" || datatype == "text" || datatype == "clob")
                    {
                        // Large text and XML types get length 0, so GetColumnType writes no size
                        // for them.
                        maxLength = 0;
                    }
                }
                int precision = 0;
                if (row["Precision"] != DBNull.Value)
                {
                    precision = Convert.ToInt32(row["Precision"]);
                }
                int scale = 0;
                if (row["Scale"] != DBNull.Value)
                {
                    scale = Convert.ToInt32(row["Scale"]);
                }

                col.Type = datatype;
                // String types keep the character length. Numeric types take precision as Length
                // and scale as DecimalLength, so Precision 18 and Scale 2 give Length 18 and
                // DecimalLength 2. Other types leave Length and DecimalLength unset.
                if (SqlTypeHelper.IsSqlTypeString(datatype))
                {
                    col.Length = maxLength;
                }
                else if (SqlTypeHelper.IsSqlTypeFigure(datatype))
                {
                    col.Length = precision;
                    col.DecimalLength = scale;
                }

                col.Visible = true;

                cols.Add(col);
            }

            return cols;
        }

        /// <summary>
        /// 按数据字典格式，取得数据列集合
        /// </summary>
        /// <param name="dictCode"></param>
        /// <param name="dictType"></param>
        /// <returns></returns>
        public abstract DataSet GetDataColumnsByCode(string dictCode, DictType dictType);

        /// <summary>
        /// 取得指定名称的所有约束列表
        /// </summary>
        /// <param name="dictCode"></param>
        /// <returns></returns>
        public abstract Dictionary<string, List<string>> GetDataUniquesByCode(string dictCode);

        /// <summary>
        /// 取得指定名称的所有关系列表
        /// </summary>
        /// <param name="dictCode"></param>
        /// <returns></returns>
        public abstract Dictionary<string, List<KeyValues>> GetFkRelationsByCode(string dictCode);

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public System.DateTime GetDictTime(string dictId)
        {
            string query_sql = string.Format("SELECT LastModifyDate FROM BD_Dict WHERE DictId={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand selectCmd = AppConfig.PortalDataBase.GetSqlStringCommand(query_sql);
            AppConfig.PortalDataBase.AddInParameter(selectCmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, dictId.ToUpper());
            // ExecuteScalar yields null when no row matches, and Convert.ToDateTime turns that
            // null into DateTime.MinValue. The id is upper-cased before it is bound.
            return Convert.ToDateTime(AppConfig.PortalDataBase.ExecuteScalar(selectCmd));
        }

        /// <summary>
        /// 取得是否过时
        /// </summary>
        /// <param name="dictId"></param>
        /// <param name="dictCode"></param>
        /// <param name="dictType"></param>
        /// <returns></returns>
        public abstract bool GetDictIsUpdate(string dictId, string dictCode, DictType dictType);

        /// <summary>
        /// 取得数据表名称
        /// </summary>
        /// <param name="dictType"></param>
        /// <returns></returns>
        public abstract DataTable GetTableNames(DictType dictType);
    }
}
