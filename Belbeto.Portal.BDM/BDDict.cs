/*
 * Models a data-dictionary table definition: its columns, foreign keys and unique indexes, plus
 * counters used to build constraint and column names. SaveToDict and UpdateBdExpression serialize
 * the whole object into the Expression column of BD_Dict. Both then replace any copy cached in
 * BDDictFactory.BDDictHash under its Id or its DictCode. DeleteDict removes definitions and their
 * dependent rows in one transaction and purges matching cache entries. The lookup helpers search
 * Columns in list order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Belbeto.Framework;
using Belbeto.SqlDialect;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 数据字典定义对象类
    /// </summary>
    [Serializable]
    public class BDDict : SerializeObject
    {
        /// <summary>
        /// Every new definition gets a fresh Guid and empty child lists, so lookups over Columns
        /// work before any column is added.
        /// </summary>
        public BDDict()
        {
            this.Id = Guid.NewGuid();
            this.Columns = new List<Column>();
            this.FKRelations = new List<FKRelation>();
            this.Uniques = new List<Unique>();
        }

        /// <summary>
        /// 连接名称
        /// </summary>
        public string DataConName{ get; set; }

        /// <summary>
        /// 对象类型
        /// </summary>
        public DictType DictType{ get; set; }

        /// <summary>
        /// 数据字典定义ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 数据字典定义名称
        /// </summary>
        public string DictName { get; set; }

        /// <summary>
        /// 数据字典定义编码
        /// </summary>
        public string DictCode { get; set; }

        /// <summary>
        /// 列序标
        /// </summary>
        public int ColIndex { get; set; }

        /// <summary>
        /// 唯一索引序标
        /// </summary>
        public int UNIndex { get; set; }

        /// <summary>
        /// 检查索引序标
        /// </summary>
        public int CKIndex { get; set; }

        /// <summary>
        /// 外键序标
        /// </summary>
        public int FKIndex { get; set; }

        /// <summary>
        /// 模块ID
        /// </summary>
        public Guid ModuleId { get; set; }

        /// <summary>
        /// 列集
        /// </summary>
        public List<Column> Columns { get; set; }

        /// <summary>
        /// 外键关系集
        /// </summary>
        public List<FKRelation> FKRelations { get; set; }

        /// <summary>
        /// 唯一索引集
        /// </summary>
        public List<Unique> Uniques { get; set; }

        public XTableTemplate Template { get; set; }

        /// <summary>
        /// 获取数据字典中指定ID的列编码
        /// </summary>
        /// <param name="id">列ID</param>
        /// <returns>列编码</returns>
        public string GetColumnCodeById(Guid id)
        {
            // Yields an empty string, not null, when no column has this id.
            Column col = GetColumnById(id);
            if (col != null)
            {
                return col.Code;
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取数据字典中指定ID的列名称
        /// </summary>
        /// <param name="id">列ID</param>
        /// <returns>列名称</returns>
        public string GetColumnNameById(Guid id)
        {
            Column col = GetColumnById(id);
            if (col != null)
            {
                return col.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// 据指定ID获取数据字典中的相应列信息
        /// </summary>
        /// <param name="id">列ID</param>
        /// <returns>列定义</returns>
        public Column GetColumnById(Guid id)
        {
            // Returns the first column in list order with this id, or null when none matches.
            return this.Columns.FirstOrDefault(s => s.Id == id);
        }

        /// <summary>
        /// 根据列编码获取数据字典中的相应列信息
        /// </summary>
        /// <param name="code">列编码</param>
        /// <returns>列定义</returns>
        public Column GetColumnByCode(string code)
        {
            // Code comparison is ordinal and case-sensitive, so "Name" does not match "NAME".
            return this.Columns.FirstOrDefault(s => s.Code == code);
        }

        /// <summary>
        /// 获取所有主键列的ID
        /// </summary>
        /// <returns></returns>
        public List<Guid> GetPKColumnIds()
        {
            List<Guid> idList = new List<Guid>();

            // Ids come back in column order; an empty list means no column is marked as primary
            // key.
            foreach (Column col in this.Columns)
            {
                if (col.IsPK)
                {
                    idList.Add(col.Id);
                }
            }

            return idList;
        }

        /// <summary>
        /// 获取主键约束名称
        /// </summary>
        /// <returns></returns>
        public string GetPKName()
        {
            // For DictCode "ORDERS" this gives "PK_ORDERS".
            return "PK_" + this.DictCode;
        }

        /// <summary>
        /// 获取新列编码
        /// </summary>
        public string NewColumnCode(string tablecode)
        {
            // Uses the given table code, not DictCode: "T1" with ColIndex 5 gives "T1_COL5". None
            // of the New... methods advance their counter, so repeated calls with no change in
            // between return the same name.
            return  tablecode + "_COL" + ColIndex;
        }

        /// <summary>
        /// 获取新的FK名称
        /// </summary>
        /// <returns>新外键名</returns>
        public string NewFKName()
        {
            // DictCode "ORDERS" with FKIndex 3 gives "FK_ORDERS_3"; NewUNName and NewCKName follow
            // the same pattern with their own counters.
            return "FK_" + this.DictCode + "_" + this.FKIndex;
        }

        ///<summary>
        /// 获取新的Un名称
        /// </summary>
        /// <returns>新唯一索引名称</returns>
        public string NewUNName()
        {
            return "UN_" + this.DictCode + "_" + this.UNIndex;
        }

        /// <summary>
        /// 获取新的Ck名称
        /// </summary>
        /// <returns></returns>
        public string NewCKName()
        {
            return "CK_" + this.DictCode + "_" + this.CKIndex;
        }

        /// <summary>
        /// 保存到数据库	
        /// </summary>
        /// <param name="userId">操作人</param>
        /// <param name="userName">操作人</param>
        /// <param name="isCreate">新增还是保存</param>
        public void SaveToDict(string userId, string userName, bool isCreate)
        {
            string cmdText = string.Empty;

            // isCreate picks INSERT, which stamps the creator and both dates, or UPDATE keyed on
            // DictId, which stamps the modifier and the modify date; the update changes nothing
            // unless the row already exists.
            if (isCreate)
            {
                // The quoted names after the SQL text are the parameter names bound below, in the
                // order of the {0}..{8} slots. The date columns take the dialect's current-time
                // function instead of a parameter.
                cmdText = SqlDialectFactory.DBDialectInstance.FormatSql(@"INSERT INTO BD_Dict (DictId,DataConName,DictCode,DictName,ModuleId,
                                    Expression,DictType,CreateUserId,CreateUserName,CreateDate,LastModifyDate) 
                                    VALUES({0},{1},{2},{3},{4},{5},{6},{7},{8}," + SqlDialectFactory.DBDialectInstance.NowDateFunction + "," + SqlDialectFactory.DBDialectInstance.NowDateFunction + ")",
                                        "dictId", "dataConName", "tableCode", "tableName", "moduleId", "exp", "dictType","userId","userName");
            }
            else
            {
                cmdText = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE BD_Dict SET DataConName={0},DictCode={1},DictName={2},
                                      ModuleId={3},Expression={4},DictType={5},LastModifyUserID={6},
                                      LastModifyUserName={7},LastModifyDate=" + SqlDialectFactory.DBDialectInstance.NowDateFunction + " WHERE DictId={8}",
                                        "dataConName", "tableCode", "tableName", "moduleId", "exp", "dictType", "userId", "userName","dictId");
            }

            System.Data.Common.DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(cmdText.ToString());
            // The id and the module id are both stored as strings: the id in the dialect's id
            // format, the module id upper-cased.
            AppConfig.PortalDataBase.AddInParameter(cmd, "dictId", DbType.String, SqlDialectFactory.ConvertGuidToId(this.Id));
            AppConfig.PortalDataBase.AddInParameter(cmd, "dataConName", DbType.String, this.DataConName);
            AppConfig.PortalDataBase.AddInParameter(cmd, "tableCode", DbType.String, this.DictCode);
            AppConfig.PortalDataBase.AddInParameter(cmd, "tableName", DbType.String, this.DictName);
            AppConfig.PortalDataBase.AddInParameter(cmd, "moduleId", DbType.String, this.ModuleId.ToString().ToUpper());
            // Expression holds the whole serialized definition; on Oracle it is bound as
            // StringFixedLength, on other dialects as String.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                AppConfig.PortalDataBase.AddInParameter(cmd, "exp", DbType.StringFixedLength, this.Serialize());
            }
            else
            {
                AppConfig.PortalDataBase.AddInParameter(cmd, "exp", DbType.String, this.Serialize());
            }

            // DictType is bound as Int16 from its enum value.
            AppConfig.PortalDataBase.AddInParameter(cmd, "dictType", DbType.Int16, (int)this.DictType);

            // userId must be a Guid string, or new Guid throws FormatException before anything is
            // executed.
            AppConfig.PortalDataBase.AddInParameter(cmd, "userId", DbType.Guid, new Guid(userId));
            AppConfig.PortalDataBase.AddInParameter(cmd, "userName", DbType.String, userName);
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, cmd);

            // 刷新数据字典缓存
            if (BDDictFactory.BDDictHash.ContainsKey(this.Id))
                BDDictFactory.BDDictHash[this.Id] = this;
            // Cached entries under either the Id or the DictCode are replaced with this instance.
            // Nothing is added when the key is absent, and an entry under a previous code stays as
            // it was.
            if (BDDictFactory.BDDictHash.ContainsKey(this.DictCode))
                BDDictFactory.BDDictHash[this.DictCode] = this;
        }

        /// <summary>
        /// 更新BD_Dict的Expression字段
        /// </summary>
        public void UpdateBdExpression()
        {
            // Rewrites only the serialized Expression and leaves names, type and audit columns
            // untouched; unlike SaveToDict, it binds String on every dialect.
            string xml = this.Serialize();
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("UPDATE BD_Dict SET Expression={0} WHERE DictId={1}", "exp", "tableId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            AppConfig.PortalDataBase.AddInParameter(cmd, "exp", DbType.String, xml);
            AppConfig.PortalDataBase.AddInParameter(cmd, "tableId", DbType.String, SqlDialectFactory.ConvertGuidToId(Id));

            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, cmd);

            // 刷新数据字典缓存
            if (BDDictFactory.BDDictHash.ContainsKey(this.Id))
                BDDictFactory.BDDictHash[this.Id] = this;
            // Same cache refresh as in SaveToDict.
            if (BDDictFactory.BDDictHash.ContainsKey(this.DictCode))
                BDDictFactory.BDDictHash[this.DictCode] = this;
        }


        public static DataTable GetDictProperties(string filter)
        {
            return null;
        }
        public static int DeleteDict(List<string> dictIds)
        {
            // All five deletes share one IN-list placeholder; the rows keyed on these ids in the
            // other tables go before the BD_DICT rows themselves.
            string strSql = @"BEGIN Delete From BD_DictAction Where DictId In {0};
                           Delete From BD_DictFeature Where DictId In {0};
                           Delete FROM BD_Relation WHERE ObjectId IN {0};
                           Delete FROM PortalTrigger WHERE FeatureObjectId IN {0};
                           Delete From BD_DICT Where DictId In {0};END";
            // MySQL runs no BEGIN...END block outside a stored program: the same statements go as
            // one multi-statement batch.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                strSql = @"Delete From BD_DictAction Where DictId In {0};
                           Delete From BD_DictFeature Where DictId In {0};
                           Delete FROM BD_Relation WHERE ObjectId IN {0};
                           Delete FROM PortalTrigger WHERE FeatureObjectId IN {0};
                           Delete From BD_DICT Where DictId In {0};";
            }

            Database db = DatabaseFactory.CreateDatabase();
            // The deletes run inside one transaction scope, so a failure in any of them rolls back
            // all of them.
            using (DBTransScope scope = new DBTransScope())
            {
                scope.BeginTrans();
                try
                {
                    // The prefixed name Ids is written into each IN clause and bound from the
                    // anonymous object's Ids list; the returned count is whatever
                    // DataBaseExtend.Execute reports.
                    int i = DataBaseExtend.Execute(AppConfig.PortalDataBase, string.Format(strSql, SqlDialectFactory.DBDialectInstance.ParameterPrefix + "Ids"), new { Ids = dictIds });
                    scope.Commit();
                    // Deleted definitions leave the cache too, else reads by id or code still return them.
                    foreach (var key in BDDictFactory.BDDictHash.Keys.Cast<object>().ToList())
                    {
                        // Keys are copied first because removing from a Hashtable while
                        // enumerating its Keys throws. Each cached value's Id is converted to the
                        // same id format as the input and matched case-insensitively, so a
                        // definition cached under both Id and DictCode is removed under both keys.
                        if (dictIds.Contains(SqlDialectFactory.ConvertGuidToId(((BDDict)BDDictFactory.BDDictHash[key]).Id), StringComparer.OrdinalIgnoreCase))
                        {
                            BDDictFactory.BDDictHash.Remove(key);
                        }
                    }
                    return i;
                }
                catch (Exception ex)
                {
                    // The cache is touched only after a successful commit; on failure the scope is
                    // rolled back and the exception is passed on.
                    scope.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 获取主键编码
        /// </summary>
        /// <returns></returns>
        public string GetPKCode()
        {
            string pkCode = string.Empty;
            // With a composite key only the first PK column in list order is returned; the result
            // is an empty string when there is none.
            Column pkColumn = Columns.FirstOrDefault(s=>s.IsPK);
            if(pkColumn!=null) pkCode = pkColumn.Code;

            return pkCode;
        }

        /// <summary>
        /// 获取所有主键的编码集
        /// </summary>
        /// <returns></returns>
        public List<string> GetPKCodes()
        {
            List<string> codes = new List<string>();
            // Codes follow column order; the list is empty when no column is a PK.
            List<Column> pkColumns = Columns.FindAll(s=>s.IsPK);

            foreach (Column column in pkColumns)
            {
                codes.Add(column.Code);
            }

            return codes;
        }

        /// <summary>
        /// 获取表编码
        /// </summary>
        /// <returns></returns>
        public string GetTableCode()
        {
            // Keeps the part after the last dot: "dbo.ORDERS" gives "ORDERS", and a code with no
            // dot comes back whole.
            string[] code = this.DictCode.Split(".".ToCharArray());
            return code[code.Length-1];
        }
    }
}
