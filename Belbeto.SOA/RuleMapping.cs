/*
 * Links an object, identified by a dot-joined id, to a business rule, and decides through named
 * conditions whether the link applies. MatchFlag holds named MatchRule entries; MatchRule.Eval
 * renders its condition as SQL Server filter text and tests it against a one-row DataTable filled
 * from the event context. RuleMapping reads and writes one row of PortalRuleMapping, with the
 * MatchFlag stored serialized, and looks rows up by MappingId first, then by ObjectId.
 * RuleMappingFactory caches mappings keyed by the joined object id under a single lock; entries
 * leave the cache only through ClearDict.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Belbeto.SqlDialect;
using Belbeto.Framework;
using System.Xml.Serialization;
namespace Belbeto.SOA
{
    /// <summary>
    /// 语义配置
    /// </summary>
    [Serializable]
    public class MatchFlag : SerializeObject
    {
        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        public MatchFlag()
        {
            // Starts with an empty list, so Eval and serialization on a fresh instance do not meet
            // a null collection.
            MatchRules = new List<MatchRule>();
        }

        /// <summary>
        /// 获取或设置标记
        /// </summary>
        public string Flag { get; set; }


        /// <summary>
        /// 获取或设置匹配规则
        /// </summary>
        public List<MatchRule> MatchRules { get; set; }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="ruleName"></param>
        public bool Eval(string ruleName, Object context)
        {
            // Rule names match case-insensitively and the first match wins; an unknown name
            // returns false rather than raising an error.
            MatchRule matchRule = MatchRules.Find(s => string.Compare(s.Name, ruleName, true) == 0);
            if (matchRule != null)
                return matchRule.Eval(context);
            else return false;
        }
    }

    /// <summary>
    /// One named condition; the constructor creates its ConditionExp already typed as MatchFlag, so
    /// a new rule only needs its name and condition filled in.
    /// </summary>
    public class MatchRule
    {
        public MatchRule()
        {
            Exp = new ConditionExp();
            this.Exp.Type = ConditionExpType.MatchFlag;
        }

        /// <summary>
        /// 语义规则名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 条件表达式
        /// </summary>
        public ConditionExp Exp { get; set; }


        #region 方法
        /// <summary>
        /// 条件执行
        /// </summary>
        /// <returns>返回满足条件返回True,否则返回False</returns>
        public bool Eval(Object context)
        {
            ConditionExp exp = this.Exp;
            // A rule whose Exp has been set to null never matches.
            if (exp == null)
            {
                return false;
            }

            // The expression is rendered in SQL Server syntax whatever database is configured,
            // because it is only evaluated in memory by DataTable.Select and never sent to a
            // database.
            string sqlExp = exp.BuildSqlStr(SqlType.SqlServer);

            List<string> modelParam = new List<string>();

            DataTable dt = new DataTable();
            // Only participant and activity contexts supply column names; for any other context
            // modelParam stays empty and the table has no columns.
            if (context is ParticipantEventContext)
            {
                modelParam = InherentParamFactory.GetModelParams(typeof(ParticipantEventContext));
            }
            else if (context is ActivityEventContext)
            {
                modelParam = InherentParamFactory.GetModelParams(typeof(ActivityEventContext));
            }

            // Each model parameter becomes a string column, and its "@" marker is removed from the
            // filter so the name refers to that column; for a parameter named UserId, "@UserId =
            // 'a'" becomes "UserId = 'a'".
            foreach (string col in modelParam)
            {
                dt.Columns.Add(col);
                sqlExp = sqlExp.Replace("@" + col, col);
            }

            DataRow row = dt.NewRow();
            // The single row is filled and added only when the context also implements
            // IMatchFlagContext; otherwise the table stays empty, Select finds nothing and the
            // rule evaluates to false.
            if (context is IMatchFlagContext)
            {
                foreach (string col in modelParam)
                {
                    row[col] = InherentParamFactory.ResolveWorkflowParam(col, ((IMatchFlagContext)context));
                }
                dt.Rows.Add(row);
            }
            // Select applies the filter to at most one row, so the result is true exactly when the
            // context's values meet the condition.
            DataRow[] results = dt.Select(sqlExp);

            return (results.Length > 0);
        }
        #endregion
    }

    /// <summary>
    /// 映射规则
    /// </summary>
    public class RuleMapping
    {
        /// <summary>
        /// Defaults give a freshly built mapping an empty, serializable MatchFlag and the Normal
        /// flag until Read or the caller sets them.
        /// </summary>
        private MatchFlag matchFlag = new MatchFlag();
        private PortalDataFlag flag = PortalDataFlag.Normal;

        /// <summary>
        /// 获取或设置映射标识
        /// </summary>
        public Guid MappingId { get; set; }

        /// <summary>
        /// 获取或设置规则标识
        /// </summary>
        public Guid RuleId { get; set; }

        /// <summary>
        /// 获取或设置对象标识
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// 获取或设置语义规则
        /// </summary>
        public MatchFlag MatchFlag
        {
            get { return matchFlag; }
            set { matchFlag = value; }
        }

        /// <summary>
        /// 获取或设置是否是异步方式
        /// </summary>
        public bool IsASync { get; set; }

        /// <summary>
        /// 获取或设置标志
        /// </summary>
        public PortalDataFlag Flag
        {
            get { return flag; }
            set { flag = value; }
        }

        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        public RuleMapping(Guid mappingId)
        {
            // Sets only the id, which Read and Delete then use as their lookup key.
            MappingId = mappingId;
        }

        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        public RuleMapping(string[] objectId)
        {
            // Joins the parts into the dotted ObjectId and leaves MappingId as Guid.Empty, so Read
            // and Delete fall back to looking the row up by ObjectId.
            this.ObjectId = BuildObjectId(objectId);
        }

        /// <summary>
        /// 创建
        /// </summary>
        public void Create()
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(
          @"INSERT INTO PortalRuleMapping (MappingId, ObjectId,RuleId,MatchFlag,IsASync,Flag)
                         VALUES ({0},{1},{2},{3},{4},{5})",
                  "p_mappingId", "p_objectId", "p_ruleId", "p_matchFlag", "p_isAsync", "p_flag");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            // A missing id is generated here and kept on the instance, so after Create the caller
            // can read back the key that was inserted.
            if (MappingId == Guid.Empty)
            {
                MappingId = Guid.NewGuid();
            }
            AppConfig.PortalDataBase.AddInParameter(cmd,
                "p_mappingId", DbType.String, SqlDialectFactory.ConvertGuidToId(MappingId));
            AppConfig.PortalDataBase.AddInParameter(cmd,
                "p_objectId", DbType.String, ObjectId);
            AppConfig.PortalDataBase.AddInParameter(cmd,
                "p_ruleId", DbType.String, SqlDialectFactory.ConvertGuidToId(RuleId));
            // The whole MatchFlag, including its rules, is stored as one serialized string.
            AppConfig.PortalDataBase.AddInParameter(cmd,
               "p_matchFlag", DbType.String, MatchFlag.Serialize());
            AppConfig.PortalDataBase.AddInParameter(cmd,
                "p_isAsync", DbType.Boolean, IsASync);
            // Flag is stored as its integer value; Read parses it back with Enum.Parse, which
            // accepts numeric text.
            AppConfig.PortalDataBase.AddInParameter(cmd,
                "p_flag", DbType.Int32, (int)Flag);

            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }

        /// <summary>
        /// 读取
        /// </summary>
        /// <returns>读取成功返回True,否则返回False</returns>
        public bool Read()
        {
            DbCommand cmd = null;
            // MappingId takes precedence, and ObjectId is used only when the id is empty; with
            // neither set, the method returns false without querying.
            if (MappingId != Guid.Empty)
            {
                string sql = SqlDialectFactory.DBDialectInstance.FormatSql(
              "SELECT * FROM PortalRuleMapping WHERE MappingId={0}", "p_id");
                cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(cmd, "p_id",
                    DbType.String, SqlDialectFactory.ConvertGuidToId(MappingId));
            }
            else if (!string.IsNullOrEmpty(ObjectId))
            {
                string sql = SqlDialectFactory.DBDialectInstance.FormatSql(
             "SELECT * FROM PortalRuleMapping WHERE ObjectId={0}", "p_id");
                cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(cmd, "p_id",
                    DbType.String, ObjectId);
            }
            else {
                return false;
            }

            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    ObjectId = Convert.ToString(row["ObjectId"]);
                    // The RuleId and MappingId columns must hold valid Guid text; a NULL becomes
                    // an empty string, which the Guid constructor rejects with FormatException.
                    RuleId = new Guid(Convert.ToString(row["RuleId"]));
                    MappingId = new Guid(Convert.ToString(row["MappingId"]));

                    // Nullable columns are checked one by one, and each NULL leaves its property
                    // at the current value, for example IsASync false and Flag Normal on a new
                    // instance.
                    if (row["MatchFlag"] != DBNull.Value)
                    {
                        MatchFlag match = new MatchFlag();
                        MatchFlag = match.Deserialize<MatchFlag>(Convert.ToString(row["MatchFlag"]));
                    }
                    if (row["IsASync"] != DBNull.Value)
                    {
                        IsASync = Convert.ToBoolean(row["IsASync"]);
                    }
                    if (row["Flag"] != DBNull.Value)
                    {
                        Flag = (PortalDataFlag)Enum.Parse(typeof(PortalDataFlag),
                            Convert.ToString(row["Flag"]));
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            // Placeholders {0} to {5} follow the name list, so p_mappingId, named last, lands in
            // the WHERE clause; MappingId must already be set, because the row is found by it
            // alone.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(
            @"UPDATE PortalRuleMapping SET ObjectId={0},RuleId={1},MatchFlag={2},IsASync={3},Flag={4}
                       WHERE MappingId={5}", "p_objectId", "p_ruleId", "p_matchFlag",
            "p_isAsync", "p_flag", "p_mappingId");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            AppConfig.PortalDataBase.AddInParameter(cmd,
                    "p_objectId", DbType.String, ObjectId);
            AppConfig.PortalDataBase.AddInParameter(cmd,
                "p_ruleId", DbType.String, SqlDialectFactory.ConvertGuidToId(RuleId));
            AppConfig.PortalDataBase.AddInParameter(cmd,
               "p_matchFlag", DbType.String, MatchFlag.Serialize());
            AppConfig.PortalDataBase.AddInParameter(cmd,
                "p_isAsync", DbType.Boolean, IsASync);
            AppConfig.PortalDataBase.AddInParameter(cmd,
                "p_flag", DbType.Int32, (int)Flag);

            AppConfig.PortalDataBase.AddInParameter(cmd, "p_mappingId",
                DbType.String, SqlDialectFactory.ConvertGuidToId(MappingId));

            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            // Uses the same precedence as Read: delete by MappingId when it is set, otherwise by
            // ObjectId, which removes every row with that ObjectId; with neither set, nothing is
            // deleted and no error is raised.
            if (MappingId != Guid.Empty)
            {
                string sql = string.Format("DELETE PortalRuleMapping WHERE MappingId={0}",
               SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                // MySql requires FROM in DELETE.
                if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                {
                    sql = string.Format("DELETE FROM PortalRuleMapping WHERE MappingId={0}",
                        SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                }
                DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(
                    cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag,
                    DbType.String, SqlDialectFactory.ConvertGuidToId(MappingId));
                AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
            }
            else if (!String.IsNullOrEmpty(ObjectId))
            {
                string sql = string.Format("DELETE PortalRuleMapping WHERE ObjectId={0}",
                SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                // MySql requires FROM in DELETE.
                if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                {
                    sql = string.Format("DELETE FROM PortalRuleMapping WHERE ObjectId={0}",
                        SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                }
                DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(
                    cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag,
                    DbType.String, ObjectId);
                AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
            }
        }

        /// <summary>
        /// 构建对象标识
        /// </summary>
        public static string BuildObjectId(string[] objectId)
        {
            string result = null;
            // Null or empty parts are skipped and each kept part gets a trailing dot, which
            // TrimEnd removes; {"A", "", "B"} builds "A.B." and returns "A.B".
            foreach (string id in objectId)
            {
                if (String.IsNullOrEmpty(id))
                {
                    continue;
                }
                result += id + "."; //每个。隔开
            }
            // TrimEnd strips every trailing dot, including any that ended the last kept part
            // itself: {"A."} builds "A.." and returns "A".
            return result.TrimEnd(new char[] { '.' });
        }

        /// <summary>
        /// 分割对象id
        /// </summary>
        public static string[] SplitObjectId(string objectId)
        {
            // Reverses BuildObjectId only when no part contains a dot, and skipped empty parts are
            // not restored, so {"A", "", "B"} comes back as {"A", "B"}.
            return objectId.Split(new char[] { '.' });
        }

    }

    /// <summary>
    /// 映射规则工厂类
    /// </summary>
    public class RuleMappingFactory
    {
        #region 映射规则
        /// <summary>
        /// Keys are the joined object ids, so arrays that differ only by empty parts share one
        /// entry.
        /// </summary>
        private static Dictionary<string, RuleMapping> RuleMappingDict = new Dictionary<string, RuleMapping>();

        /// <summary>
        /// 获取规则
        /// </summary>
        public static RuleMapping GetRuleMapping(string[] objectId)
        {
            string objId = RuleMapping.BuildObjectId(objectId);

            // The check, the database read and the insert all happen inside one lock, so
            // concurrent callers never load the same mapping twice; the cost is that every lookup
            // waits on this lock.
            lock (RuleMappingObject)
            {
                if (!RuleMappingDict.ContainsKey(objId))
                {
                    RuleMapping rule = new RuleMapping(objectId);
                    // Read's return value is ignored; success is judged by MappingId instead,
                    // which the ObjectId constructor leaves empty and Read sets only when a row is
                    // found.
                    rule.Read();
                    if (rule.MappingId != Guid.Empty)
                    {
                        RuleMappingDict.Add(objId, rule);
                    }
                    else
                    {
                        // Misses are not cached, so each request for an unmapped object queries
                        // the database again.
                        return null;
                    }
                }
                return RuleMappingDict[objId];
            }
        }

        /// <summary>
        /// 清除字典
        /// </summary>
        public static void ClearDict()
        {
            lock (RuleMappingObject)
            {
                // After a clear, later lookups reload from the database; until then, each cached
                // instance is returned as it stands.
                RuleMappingDict.Clear();
            }
        }

        private static object RuleMappingObject = new object();
        #endregion
    }
}
