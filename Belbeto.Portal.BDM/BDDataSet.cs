/*
 * Describes a user-defined query over one or more tables, holding their columns and join
 * relations, and turns that description into SQL fragments. GetTables builds the FROM clause,
 * GetFields builds the select list with aliases, and the Get...Fields methods pick columns by
 * their grouping, filter, sort or sum flags. Aliases come from GetDataField and display names from
 * BDDataSetFactory.GetDispCode, so both files must agree on naming. The target database and the
 * dialect-specific SqlBuilder are chosen from DataConName, created on first use and then kept per
 * instance. Save writes the serialized definition back to BD_List and empties the factory cache so
 * the next lookup reloads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using System.Xml.Serialization;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 自定义数据集
    /// </summary>
    public class BDDataSet : SerializeObject
    {
        /// <summary>
        /// Cache behind EnabledColumnCodes. It is filled on first read and not cleared by this
        /// class, so columns enabled after that read are not picked up unless the list was still
        /// empty.
        /// </summary>
        private List<string> columnCodes = new List<string>();
        /// <summary>
        /// 数据集编号
        /// </summary>
        private Guid id;
        /// <summary>
        /// 数据库连接名称
        /// </summary>
        private string dataConName;
        /// <summary>
        /// 表集合
        /// </summary>
        private List<BDTable> tables;
        /// <summary>
        /// 关联集合 
        /// </summary>
        private List<JoinRelation> joinRelations;

        /// <summary>
        /// Both fields are filled on first access by AppDataBase and SqlBuilder and then kept for
        /// the life of the instance, so changing DataConName afterwards does not switch the
        /// database or the dialect.
        /// </summary>
        private Database appDataBase = null;
        private SqlBuilder sqlBuilder = null;

        public BDDataSet()
        {
            // Both lists start empty, so the loops in GetTables, GetFields and the column getters
            // never meet a null list on a newly built instance.
            Tables = new List<BDTable>();
            JoinRelations = new List<JoinRelation>();
        }

        /// <summary>
        /// 数据集编号
        /// </summary>
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 数据库连接编码，为空则是Portal默认数据库
        /// </summary>
        public string DataConName
        {
            get { return dataConName; }
            set { dataConName = value; }
        }

        /// <summary>
        /// 表集合 
        /// </summary>
        public List<BDTable> Tables
        {
            get { return tables; }
            set { tables = value; }
        }

        /// <summary>
        /// 关联集合 
        /// </summary>
        public List<JoinRelation> JoinRelations
        {
            get { return joinRelations; }
            set { joinRelations = value; }
        }

        /// <summary>
        /// 使能属性的字段
        /// </summary>
        [XmlIgnore]
        public List<string> EnabledColumnCodes
        {
            get
            {
                // An empty cache triggers a rebuild. When no column is enabled the list stays
                // empty and is rebuilt on every read. Codes are gathered table by table in Tables
                // order.
                if (columnCodes.Count == 0)
                {
                    foreach (var tab in Tables)
                    {
                        columnCodes.AddRange(
                            (from c in tab.Columns
                             where c.Enabled
                             select c.Code).ToList());
                    }
                }
                return columnCodes;
            }
        }

        #region 方法


        /// <summary>
        /// 保存数据集
        /// </summary>
        public void Save()
        {
            // The dialect formats the statement with p_id in place of {0} and p_exp in place of
            // {1}, so the parameter names added below must match these two names.
            string sqlCode = SqlDialectFactory.DBDialectInstance.FormatSql("UPDATE BD_List SET BDDataSet={1} WHERE ListId={0}", "p_id", "p_exp");
            DbCommand sqlStrComm = AppConfig.PortalDataBase.GetSqlStringCommand(sqlCode);
            AppConfig.PortalDataBase.AddInParameter(sqlStrComm, "p_id", DbType.String, SqlDialectFactory.ConvertGuidToId(this.Id));
            // On Oracle the serialized XML is bound as AnsiStringFixedLength. Every other dialect
            // binds it as String.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                AppConfig.PortalDataBase.AddInParameter(sqlStrComm, "p_exp", DbType.AnsiStringFixedLength, Serialize());
            }
            else
            {
                AppConfig.PortalDataBase.AddInParameter(sqlStrComm, "p_exp", DbType.String, Serialize());
            }
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(sqlStrComm);
            // Clears every cached data set in the factory, not only this one, so the next
            // GetBDDataSetById reads the saved XML again.
            BDDataSetFactory.ClearDict();
        }

        /// <summary>
        /// 获取查询表FROM部分
        /// </summary>
        /// <returns></returns>
        public string GetTables()
        {
            string ret = string.Empty;
            // Without join relations the tables are simply listed with commas between them, e.g.
            // "A,B", and the trailing comma is trimmed.
            if (JoinRelations.Count == 0)
            {
                foreach (var tab in Tables)
                {
                    ret += SqlBuilder.GetSqlCode(tab.GetTableCode()) + ",";
                }
                ret = ret.TrimEnd(',');
            }
            else
            {
                for (int i = 0; i < JoinRelations.Count; i++)
                {
                    JoinRelation relation = JoinRelations[i];
                    string leftCode = relation.GetLeftTableCode();
                    string rightCode = relation.GetRightTableCode();
                    //左表
                    if (i == 0)
                    {
                        // Only the first relation writes its left table. Each later relation
                        // appends just "JOIN right ON ...", so its left table must already appear
                        // earlier in the chain. For example, A→B inner and B→C left give "A INNER
                        // JOIN B ON A.x=B.y LEFT JOIN C ON B.p=C.q", with each name passed through
                        // GetSqlCode.
                        ret += SqlBuilder.GetSqlCode(leftCode) + " ";
                    }
                    //是否连接
                    switch (relation.JoinType)
                    {
                        case JoinType.InnerJoin:
                            ret += "INNER JOIN";
                            break;
                        case JoinType.LeftJoin:
                            ret += "LEFT JOIN";
                            break;
                        case JoinType.RightJoin:
                            ret += "RIGHT JOIN";
                            break;
                        // A join type not listed above adds no join keyword at all.
                        default:
                            break;
                    }
                    //右表
                    ret += " " + SqlBuilder.GetSqlCode(rightCode) + " ";
                    // The first field pair starts with ON and each further pair with AND. A
                    // relation with no JoinFields produces no ON clause.
                    for (int j = 0; j < relation.JoinFields.Count; j++)
                    {
                        JoinField field = relation.JoinFields[j];
                        if (j == 0)
                        {
                            ret += "ON";
                        }
                        else
                        {
                            ret += "AND";
                        }
                        // Each field reference joins the table code after its last dot (from
                        // GetLeftTableCode or GetRightTableCode) with the field code.
                        ret += " " + SqlBuilder.GetSqlCode(leftCode + "." + field.LeftCode) + "="
                                 + SqlBuilder.GetSqlCode(rightCode + "." + field.RightCode) + " ";
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 查询字段与别名
        /// </summary>
        public string GetFields()
        {
            string ret = string.Empty;
            foreach (var tab in Tables)
            {
                foreach (var col in tab.Columns)
                {
                    // Only enabled columns are selected. Each one pairs the display expression
                    // from GetDispCode with the alias from GetDataField. For example, a Sum column
                    // "T1.Amount" pairs "SUM([T1].[Amount])" with "SUM_T1_Amount", and the pairs
                    // are joined by commas.
                    if (col.Enabled)
                    {
                        var colDisplayCode = BDDataSetFactory.GetDispCode(col);
                        var colDataField = GetDataField(col);
                        ret += SqlBuilder.GetFieldSql(colDisplayCode, colDataField) + ",";
                    }
                }
            }
            return ret.TrimEnd(',');
        }

        /// <summary>
        /// 分组聚合字段
        /// </summary>
        public List<string> GetGroupByFields()
        {
            // Collects the display codes of GroupedBy columns, in the bracketed form GetDispCode
            // produces. GetGroupFields below selects the same columns but returns the Column
            // objects instead.
            List<string> fields = new List<string>();
            foreach (var tab in Tables)
            {
                foreach (var col in tab.Columns)
                {
                    if (col.AggregateType == AggregateType.GroupedBy)
                    {
                        fields.Add(BDDataSetFactory.GetDispCode(col));
                    }
                }
            }
            return fields;
        }

        /// <summary>
        /// 分组聚合字段
        /// </summary>
        public List<Column> GetGroupFields()
        {
            List<Column> fields = new List<Column>();
            foreach (var tab in Tables)
            {
                foreach (var col in tab.Columns)
                {
                    if (col.AggregateType == AggregateType.GroupedBy)
                    {
                        fields.Add(col);
                    }
                }
            }
            return fields;
        }

        /// <summary>
        /// 用作过滤的字段
        /// </summary>
        public List<Column> GetFilterFields()
        {
            // The filter, sort and sum getters each walk all tables in order and collect columns
            // whose matching flag is set. A column can appear in several of these lists.
            List<Column> ret = new List<Column>();
            foreach (var tab in Tables)
            {
                foreach (var col in tab.Columns)
                {
                    if (col.AsFilter)
                    {
                        ret.Add(col);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 用作排序的字段
        /// </summary>
        public List<Column> GetSortFields()
        {
            List<Column> ret = new List<Column>();
            foreach (var tab in Tables)
            {
                foreach (var col in tab.Columns)
                {
                    if (col.AsSort)
                    {
                        ret.Add(col);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 用作合计的字段
        /// </summary>
        public List<Column> GetSumFields()
        {
            List<Column> ret = new List<Column>();
            foreach (var tab in Tables)
            {
                foreach (var col in tab.Columns)
                {
                    if (col.AsSum)
                    {
                        ret.Add(col);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 通过列代码获取Column实例
        /// </summary>
        /// <param name="colcode"></param>
        /// <returns></returns>
        public Column GetColumnByCode(string colcode)
        {
            foreach (var tab in Tables)
            {
                foreach (var col in tab.Columns)
                {
                    // Codes match with case ignored, and the first match in Tables order wins.
                    // Null is returned when no table has the code.
                    if (string.Compare(col.Code, colcode, true) == 0)
                    {
                        return col;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 通过列代码获取字段别名
        /// </summary>
        public string GetDataFieldByCode(string colcode)
        {
            // Stays empty when no column matches. Otherwise it takes the alias GetDataField gives
            // for the first match, so any aggregate prefix is included.
            string dataField = string.Empty;
            foreach (var tab in Tables)
            {
                var col = tab.Columns.FirstOrDefault(c => string.Compare(c.Code, colcode, true) == 0);
                if (col != null)
                {
                    dataField = GetDataField(col);
                    break;
                }
            }
            return dataField;
        }

        /// <summary>
        /// 获取SQL方言类型，如果设置了dataConName，以此DBCon配置类型为准，
        /// 否则，以Portal配置类型为准。
        /// </summary>
        /// <returns></returns>
        public SqlType GetSqlType()
        {
            SqlType sqType;
            // A named connection decides the dialect through its BDDataCon. An empty or null name
            // falls back to the Portal's default dialect.
            if (!string.IsNullOrEmpty(DataConName))
            {
                BDDataCon dbcon = BDDataConFactory.GetDataCon(DataConName);
                sqType = dbcon.SqlType;
            }
            else
            {
                sqType = SqlDialectFactory.DBDialectInstance.SqlDialectType;
            }
            return sqType;
        }

        #endregion

        #region Exp需要使用的方法或属性

        /// <summary>
        /// 获取相关数据库
        /// </summary>
        [XmlIgnore]
        public Database AppDataBase
        {
            get
            {
                // The database is resolved once. A named connection creates its own Database;
                // otherwise the shared Portal database is used.
                if (appDataBase == null)
                {
                    if (!string.IsNullOrEmpty(DataConName))
                    {
                        BDDataCon dbcon = BDDataConFactory.GetDataCon(DataConName);
                        appDataBase = dbcon.CreateDatabase();
                    }
                    else
                    {
                        appDataBase = AppConfig.PortalDataBase;
                    }
                }
                return appDataBase;
            }
        }

        /// <summary>
        /// 获取SQL构建器
        /// </summary>
        [XmlIgnore]
        public SqlBuilder SqlBuilder
        {
            get
            {
                if (sqlBuilder == null)
                {
                    // Built from GetSqlType, so the dialect follows the DataConName set at the
                    // time of first access.
                    sqlBuilder = SqlBuilderFactory.CreateSqlBuilder(this.GetSqlType());
                }
                return sqlBuilder;
            }
        }

        /// <summary>
        /// 返回列对应字段（不包括别名），对应数据集代码。
        /// 如果包含聚合类型，返回：函数+代码
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public string GetDataField(Column col)
        {
            // The alias is the column code with dots turned into underscores, prefixed by the
            // aggregate name and an underscore when there is one. "T1.Amount" gives "T1_Amount",
            // or "SUM_T1_Amount" for Sum. None and GroupedBy have no prefix.
            var aggregate = BDDataSetFactory.GetAggregatePrefix(col.AggregateType);
            string dataField = string.Empty;
            if (string.IsNullOrEmpty(aggregate))
            {
                dataField = col.Code.Replace(".", "_");
            }
            else
            {
                dataField = string.Format("{0}_{1}", aggregate, col.Code.Replace(".", "_"));
            }
            // Aliases longer than FIELD_ALIAS_LENGTH keep only their last FIELD_ALIAS_LENGTH
            // characters, so the start of the alias, including any aggregate prefix, is the part
            // dropped.
            if (dataField.Length > SqlBuilder.FIELD_ALIAS_LENGTH)
            {
                dataField = dataField.Substring(dataField.Length - SqlBuilder.FIELD_ALIAS_LENGTH);
            }
            return dataField;
        }
        #endregion

    }

    

}
