/*
 * Turns an event into a result according to the rule's EventRuleType, and stores the rule as one
 * row of the PortalRule table keyed by RuleId. Resolve sends workflow and activity events to a
 * plugin, transition and condition rules to a boolean from an SQL expression or a transition
 * provider, and participant rules to a merged participant list. Read fills every other property
 * from the row whose RuleId matches, so the id passed to the constructor must be set before
 * loading. Create and Update serialize the expression and make sure no other rule has the same
 * RuleCode before they write.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml.Serialization;
using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;
using Belbeto.SqlDialect;
namespace Belbeto.SOA {
    /// <summary>
    /// 规则
    /// </summary>
    public class BusinessRule : IEventRule {
        /// <summary>
        /// 事件前缀
        /// </summary>
        public const string EventPrefix = "EVENT";

        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        public BusinessRule(Guid ruleId) {
            // Only the identifier is set here; every other property stays at its default until
            // Read loads the row or the caller assigns it.
            this.RuleId = ruleId;
        }

        /// <summary>
        /// 获取或设置模块标识
        /// </summary>
        public Guid ModuleId { get; set; }

        /// <summary>
        /// 获取或设置规则标识
        /// </summary>
        public Guid RuleId { get; set; }

        /// <summary>
        /// 获取或设置规则编号
        /// </summary>
        public string RuleCode { get; set; }

        /// <summary>
        /// 获取或设置规则名称
        /// </summary>
        public string RuleName { get; set; }
        
        /// <summary>
        /// 获取或设置规则备注
        /// </summary>
        public string RuleMemo { get; set; }

        /// <summary>
        /// 获取或设置规则类型
        /// </summary>
        public EventRuleType EventRuleType { get; set; }

        /// <summary>
        /// 获取或设置规则表达式
        /// </summary>
        public EventRuleExp EventRuleExp { get; set; }

        /// <see cref="IEventRule.Resolve"/>
        /// <param name="sender">发送方</param>
        /// <param name="args">事件参数</param>
        public object Resolve(object sender, BaseEventContext args) {
            // The result depends on the branch: null for workflow, activity and every remaining
            // type, a bool for transition and condition rules, and a Participants collection for
            // participant rules, so callers must cast according to the rule type.
            switch (EventRuleType) {
                //工作流事件
                case EventRuleType.WorkflowEvent:
                //活动事件
                case EventRuleType.ActivityEvent:
                    // The plugin is looked up through EventRuleExp.PluginInfoId, so a workflow or
                    // activity rule needs EventRuleExp set; the handler's outcome is not passed
                    // back to the caller.
                    PluginFactory.HandleWorkflowEvent(EventRuleExp.PluginInfoId, sender, args);
                    return null;
                //转移事件
                case EventRuleType.TransitionEvent:
                // ConditionExpr shares the transition path, so a condition rule is evaluated
                // exactly like a transition rule.
                case EventRuleType.ConditionExpr:
                    return this.HandleTransitionEvent(sender, args);
                //参与者事件
                case EventRuleType.ParticipantEvent:
                    return this.HandleParticipantEvent(sender, args);
                //业务实体事件 
                case EventRuleType.BussinessEntityEvent:
                    return null;
                //消息事件
                case EventRuleType.MessageEvent:
                    return null;
                //自定义事件
                case EventRuleType.CustomEvent:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 处理转移事件
        /// </summary>
        private object HandleTransitionEvent(object sender, BaseEventContext args) {
            // With no expression object the transition evaluates to false rather than null.
            if (EventRuleExp == null)
                return false;

            // An SQL expression takes precedence: when Expression is set, the plugin id is never
            // consulted, even if it is also filled in.
            if (EventRuleExp.Expression != null) {
                //Sql表达式
                return this.ResolveSqlExp(args);
            }
            else if (EventRuleExp.PluginInfoId != Guid.Empty) {
                //回调表达式
                ITransitionProvider provider = (ITransitionProvider)PluginFactory.GetInstance(EventRuleExp.PluginInfoId);
                // The casts require sender to be an ITransition and args a TransitionEventContext;
                // any other type throws InvalidCastException.
                return provider.ResolveTransition((ITransition)sender, (TransitionEventContext)args);
            }
            return false;
        }

        /// <summary>
        /// 解析转移规则SQL表达式结果
        /// </summary>
        public bool ResolveSqlExp(BaseEventContext args) {
            // Requires EventRuleExp.Expression to be a non-null TransitionRuleExp and args a
            // TransitionEventContext, because both are cast before use.
            TransitionRuleExp transitionRule = (TransitionRuleExp)EventRuleExp.Expression;
            return transitionRule.Resolve((TransitionEventContext)args);
        }

        /// <summary>
        /// 处理参与者事件
        /// </summary>
        /// <remarks>获取参与者规则处理结果</remarks>
        private object HandleParticipantEvent(object sender, BaseEventContext args) {
            // Unlike transitions, both sources are combined here: participants from the SQL
            // expression are added first, then those from the plugin; with neither configured an
            // empty collection is returned, not null.
            Participants parts = new Participants();

            if (EventRuleExp != null) {
                //Sql表达式处理结果
                if (EventRuleExp.Expression != null) {
                    ParticipantRuleExp expression = (ParticipantRuleExp)EventRuleExp.Expression;
                    parts.AddRange(expression.Resolve((ParticipantEventContext)args));
                }

                //组件处理结果
                if (EventRuleExp.PluginInfoId != Guid.Empty) {
                    IParticipantProvider provider = (IParticipantProvider)PluginFactory.GetInstance(EventRuleExp.PluginInfoId);
                    // sender must be a Participant and args a ParticipantEventContext for these
                    // casts to succeed.
                    parts.AddRange(provider.ResolveParticipant((Participant)sender, (ParticipantEventContext)args));
                }
            }
            return parts;
        }

        #region 数据存储

        /// <summary>
        /// 检查编号
        /// </summary>
        private void CheckCode() { 
            // Counts rules that have this RuleCode but a different RuleId, so an update that keeps
            // the rule's own code does not count itself; any match throws an exception that names
            // the duplicate code. Names are listed in placeholder order, p_ruleId for {0} and
            // p_roleCode for {1}.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(
                "SELECT COUNT(*) FROM PortalRule WHERE RuleId<>{0} AND RuleCode={1}",
                "p_ruleId","p_roleCode");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(
               cmd, "p_ruleId", DbType.String, SqlDialectFactory.ConvertGuidToId(RuleId));
            AppConfig.PortalDataBase.AddInParameter(
                cmd, "p_roleCode", DbType.String, RuleCode);
            int count = Convert.ToInt32(AppConfig.PortalDataBase.ExecuteScopeScalar(cmd));
            if (count > 0) {
                throw new Exception(String.Format("已存在规则编号为“{0}”的规则。", RuleCode));
            }            
        }

        /// <summary>
        /// 创建
        /// </summary>
        public void Create() {
            // The expression is serialized before the duplicate check, so a null EventRuleExp or a
            // serialization failure stops Create before any query is sent.
            string expJson = this.EventRuleExp.Serialize();
            this.CheckCode();
            // The parameter names follow placeholders {0} to {6} in order; EventRuleType is stored
            // as the enum member name, which Read parses back with Enum.Parse.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(
            @"INSERT INTO PortalRule (RuleId,RuleCode,RuleName,EventRuleType,EventRuleExp,Memo,ModuleId)
               VALUES({0},{1},{2},{3},{4},{5},{6})",
                "p_ruleId", "p_roleCode", "p_ruleName", "p_type", "p_expression", "p_memo", "p_moduleId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(
                cmd, "p_ruleId", DbType.String, SqlDialectFactory.ConvertGuidToId(RuleId));
            AppConfig.PortalDataBase.AddInParameter(
                cmd, "p_roleCode", DbType.String, RuleCode);
            AppConfig.PortalDataBase.AddInParameter(
                cmd, "p_ruleName", DbType.String, RuleName);
            AppConfig.PortalDataBase.AddInParameter(
                cmd, "p_type", DbType.String, EventRuleType.ToString());
            // Only the expression parameter's DbType depends on the dialect; every other column is
            // bound as DbType.String on all dialects.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                AppConfig.PortalDataBase.AddInParameter(
                  cmd, "p_expression", DbType.AnsiStringFixedLength, expJson);
            }
            else 
            {
                AppConfig.PortalDataBase.AddInParameter(
                    cmd, "p_expression", DbType.String, expJson);
            }
            AppConfig.PortalDataBase.AddInParameter(
                cmd, "p_memo", DbType.String, RuleMemo);
            AppConfig.PortalDataBase.AddInParameter(
               cmd, "p_moduleId", DbType.String, SqlDialectFactory.ConvertGuidToId(ModuleId));

            // The duplicate check and this insert run as two separate commands.
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update() {
            // Follows the same order as Create (serialize, check the code, then write); the row is
            // found by RuleId, so RuleId itself cannot be changed by this method.
            string expJson = this.EventRuleExp.Serialize();
            this.CheckCode();
            // Placeholder {0} appears last in the SQL text, but p_ruleId is still the first name,
            // so the numbering stays aligned with the name list.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(
            @"UPDATE PortalRule SET RuleCode={1},RuleName={2},EventRuleType={3},EventRuleExp={4},
              Memo={5},ModuleId={6} WHERE RuleId={0}",
                "p_ruleId", "p_roleCode", "p_ruleName", "p_type", "p_expression", "p_memo", "p_moduleId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            AppConfig.PortalDataBase.AddInParameter(
               cmd, "p_ruleId", DbType.String, SqlDialectFactory.ConvertGuidToId(RuleId));
            AppConfig.PortalDataBase.AddInParameter(
                cmd, "p_roleCode", DbType.String, RuleCode);
            AppConfig.PortalDataBase.AddInParameter(
                cmd, "p_ruleName", DbType.String, RuleName);
            AppConfig.PortalDataBase.AddInParameter(
                cmd, "p_type", DbType.String, EventRuleType.ToString());
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                AppConfig.PortalDataBase.AddInParameter(
                    cmd, "p_expression", DbType.AnsiStringFixedLength, expJson);
            }
            else 
            {
                AppConfig.PortalDataBase.AddInParameter(
                cmd, "p_expression", DbType.String, expJson);
            }
            AppConfig.PortalDataBase.AddInParameter(
               cmd, "p_memo", DbType.String, RuleMemo);
           

            AppConfig.PortalDataBase.AddInParameter(
                cmd, "p_moduleId", DbType.String, SqlDialectFactory.ConvertGuidToId(ModuleId));
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);

        }

        /// <summary>
        /// 读取
        /// </summary>
        /// <returns>读取成功返回True,否则返回False</returns>
        public bool Read() {
            // The dialect's ParameterIdFlag is used both as the placeholder in the SQL and as the
            // parameter name, which keeps the two in step on every dialect.
            string sql = string.Format("SELECT * FROM PortalRule WHERE RuleId={0}",
            SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(
                cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag,
                DbType.String, SqlDialectFactory.ConvertGuidToId(RuleId));
            using (System.Data.DataTable dt = AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0])
            {
                // Only the first row is used; when there is no row, the properties keep their
                // current values and false is returned.
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    RuleName = Convert.ToString(row["RuleName"]);
                    RuleCode = Convert.ToString(row["RuleCode"]);
                    // A NULL ModuleId leaves the property unchanged (Guid.Empty on a freshly
                    // constructed rule); otherwise the stored text must be a valid Guid string, or
                    // the Guid constructor throws FormatException.
                    if (row["ModuleId"] != DBNull.Value)
                    {
                        ModuleId = new Guid(Convert.ToString(row["ModuleId"]));
                    }

                    // Enum.Parse accepts the member name written by Create; a stored value that
                    // names no member throws ArgumentException.
                    EventRuleType = (EventRuleType)Enum.Parse(typeof(EventRuleType),
                        Convert.ToString(row["EventRuleType"]));
                    RuleName = Convert.ToString(row["RuleName"]);
                    RuleMemo = Convert.ToString(row["Memo"]);

                    EventRuleExp erp = new EventRuleExp();
                    // Deserialize is called on a throwaway instance, and its return value replaces
                    // EventRuleExp entirely.
                    EventRuleExp = erp.Deserialize<EventRuleExp>(Convert.ToString(row["EventRuleExp"]));

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete() {
            // Runs the delete outside any transaction.
            this.Delete(null);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="trans">事务</param>
        public void Delete(DbTransaction trans) {
            string sql = String.Format("DELETE PortalRule WHERE RuleId={0}",
                SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            // MySql requires FROM in DELETE.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql) {
                sql = String.Format("DELETE FROM PortalRule WHERE RuleId={0}",
                    SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            }
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(
                cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag,
                DbType.String, SqlDialectFactory.ConvertGuidToId(RuleId));
            // With a transaction the command runs inside the caller's transaction; without one it
            // runs on its own. Unlike Create and Update, both paths use ExecuteNonQuery.
            if (trans != null) {
                AppConfig.PortalDataBase.ExecuteNonQuery(cmd, trans);
            }
            else {
                AppConfig.PortalDataBase.ExecuteNonQuery(cmd);
            }
        }
        #endregion
        #region 辅助方法

        /// <summary>
        /// 获取规则编码的标识
        /// </summary>
        public string RuleCodePrefix {
            get {
                // Every non-empty prefix starts with "EVENT-WF-", which itself begins with
                // EventPrefix; ConditionExpr and any unlisted type fall through to an empty
                // string. For example, an ActivityEvent rule gets "EVENT-WF-ACT-".
                string strFlag = string.Empty;
                switch (EventRuleType) {
                    //工作流事件
                    case EventRuleType.WorkflowEvent:
                        strFlag = "EVENT-WF-";
                        break;
                    //活动事件
                    case EventRuleType.ActivityEvent:
                        strFlag = "EVENT-WF-ACT-";
                        break;
                    //转移事件
                    case EventRuleType.TransitionEvent:
                        strFlag = "EVENT-WF-TRANS-";
                        break;
                    //参与者事件
                    case EventRuleType.ParticipantEvent:
                        strFlag = "EVENT-WF-PART-";
                        break;
                    //业务实体事件
                    case EventRuleType.BussinessEntityEvent:
                        strFlag = "EVENT-WF-ENTITY-";
                        break;
                    //消息事件
                    case EventRuleType.MessageEvent:
                        strFlag = "EVENT-WF-MSG-";
                        break;
                    //自定义事件
                    case EventRuleType.CustomEvent:
                        strFlag = "EVENT-WF-CUSTOM-";
                        break;
                }
                return strFlag;
            }
        }
        #endregion
    }
}
