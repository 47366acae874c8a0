/*
 * Defines one trigger: the object and parameter it is attached to, the action it carries, and how
 * that action runs and is stored. Execute dispatches on the feature's class to create workflow
 * processes, forward a form or send messages, each taking its users from a participant rule mapped
 * to the trigger. A create-workflow trigger can also be gated by a condition rule. Create and
 * Delete write the PortalTrigger row, optionally inside a caller's transaction, and leave the
 * in-memory cache to TriggerFactory.
 */
using System;
using System.Collections.Generic;
using Belbeto.Framework;
using System.ComponentModel;
using Belbeto.XPDL.Standard;
using System.Data;
using System.Data.Common;
using Belbeto.Organization.Standard;
using Belbeto.SqlDialect;
using Belbeto.Configuration;

namespace Belbeto.SOA
{
    /// <summary>
    /// 触发功能定义
    /// </summary>
    public class TriggerFeature
    {
        public System.Guid Id { get; set; }
        public string TriggerCode { get; set; }
        public string TriggerName { get; set; }
        public SOAFeatureType FeatureType { get; set; }
        public FeatureObjectType FeatureObjectType { get; set; }
        public string FeatureObjectId { get; set; }
        /// <summary>
        /// GetTriggers matches this value exactly, while the activity checks in TriggerFactory
        /// compare it to activity keys ignoring case.
        /// </summary>
        public string TriggerParam { get; set; }        
        /// <summary>
        /// Serialized from Feature on every read, using the feature's runtime type, so Feature must
        /// be set before Create reads this property.
        /// </summary>
        public string Expression
        {
            get { return SerializeObjectWrapper.SerializeToXml(this.Feature, this.Feature.GetType()); }
        }

        public Feature Feature { get; set; }
        /// <summary>
        /// 1 means enabled: Create always stores 1, and GetTriggers selects only triggers with Flag
        /// 1.
        /// </summary>
        public int Flag { get; set; }
        /// <summary>
        /// Second part of the rule-mapping key, next to the trigger id. Condition gates workflow
        /// creation, and Participant supplies the receiving users.
        /// </summary>
        public const string COND_RULE_MARK = "Condition";
        public const string PART_RULE_MARK = "Participant";
        public const string PREFIX_WF = "WF-CREATE-";
        public const string PREFIX_FORWARD = "WF-FORWARD-";
        public const string PREFIX_MSG = "WF-MSG-";

        /// <summary>
        /// Returns "instanceId|formId" pairs for created workflows. It returns an empty string for
        /// forward and message features and when nothing was created.
        /// </summary>
        public string Execute(FeatureContext context)
        {
            string result = string.Empty;
            if (this.Feature is CreateWorkflowFeature)
            {
                CreateWorkflowFeature f = this.Feature as CreateWorkflowFeature;
                if (f.IgnoreConditionRule)
                {
                    result=ExecuteCreateWF(context, result, f);
                }
                else
                {
                    // Without IgnoreConditionRule, a mapped condition rule decides whether to
                    // create; with no mapping, the workflow is always created.
                    RuleMapping rm = RuleMappingFactory.GetRuleMapping(new string[] { SqlDialectFactory.ConvertGuidToId(this.Id), COND_RULE_MARK });
                    if (rm != null)
                    {
                        BusinessRule wfr = RuleFactory.GetBusinessRule(rm.RuleId);
                        // The rule sees only the business id, transaction and user copied here.
                        // Its result must be a boolean, or the cast throws.
                        TransitionEventContext ec = new TransitionEventContext();
                        ec.BusinessId = context.BusinessId;
                        ec.EventTransaction = context.EventTransaction;
                        ec.User = context.User;
                        bool b = (bool)wfr.Resolve(null, ec);
                        if (b)
                        {
                            result = ExecuteCreateWF(context, result, f);
                        }
                    }
                    else
                    {
                        result = ExecuteCreateWF(context, result, f);
                    }
                }
            }
            else if (this.Feature is ForwardFormFeature)
            {
                // Requires ForwardFormContext and its ProcessManager to be set. The resolved users
                // are stored back on the context before the form is forwarded in the caller's
                // transaction.
                context.ForwardFormContext.ForwardUsers = ReceiveUsersResolve(context.BusinessId);
                ForwardFormFeature f = this.Feature as ForwardFormFeature;
                WorkflowTaskManager mgr = new WorkflowTaskManager();
                mgr.GeneralTransaction = context.EventTransaction as DbTransaction;
                mgr.ForwardForm(context.ForwardFormContext.ForwardUsers, context.ForwardFormContext.ProcessManager.ProcessInstanceId, context.ForwardFormContext.ProcessManager.ActivityInstanceId, context.ForwardFormContext.ProcessManager.FormId, context.ForwardFormContext.ProcessManager.WorkflowProcessInstanceName, context.ForwardFormContext.ProcessManager.CurrentParticipant.Id, context.ForwardFormContext.ProcessManager.CurrentParticipant.Name, context.ForwardFormContext.ProcessManager.WorkflowProcessId, null);
            }
            else if (this.Feature is MessageFeature)
            {
                NotificationMgr mgr = new NotificationMgr();
                // Requires MessageContext, and also CreateWorkflowContext, whose user the
                // expressions are resolved with.
                context.MessageContext.ReceiveUsers = ReceiveUsersResolve(context.BusinessId);
                MessageFeature f = this.Feature as MessageFeature;
                CommonExp exp1 = new CommonExp();
                exp1.Expression = f.Title;
                CommonExp exp2 = new CommonExp();
                exp2.Expression = f.Content;
                CommonExpContext ctx = new CommonExpContext();
                ctx.User = context.CreateWorkflowContext.User;
                ctx.Table = context.BizTable;
                // Sends one message per entry in Types. Title and content are resolved again for
                // each type against the same user and business table.
                foreach (XPDL.Common.MessageType type in f.Types)
                {
                    mgr.SendMessage(context.MessageContext.SendUser, exp1.Resolve(ctx).ToString(), exp2.Resolve(ctx).ToString(), context.MessageContext.ReceiveUsers, type);
                }
            }
            return result;
        }

        /// <summary>
        /// Starts one process per participant, appends "instanceId|formId;" for each, and then
        /// drops the trailing ';'; for example, two users give "g1|F1;g2|F1". With no participants,
        /// the incoming result is returned unchanged.
        /// </summary>
        private string ExecuteCreateWF(FeatureContext context, string result, CreateWorkflowFeature feature)
        {
            Participants parts = new Participants();
            // Uses either only the current user or everyone returned by the participant rule.
            if (feature.CreateForCurrUser)
            {
                parts.Add(context.CreateWorkflowContext.User);
            }
            else
            {
                parts.AddRange(ReceiveUsersResolve(context.BusinessId));
            }

            if (parts.Count > 0)
            {
                foreach (Participant part in parts)
                {
                    // Each process uses the triggering business id, upper-cased, unless
                    // NewBussiness asks for a fresh Guid per participant. TriggerBizId always
                    // records the triggering id.
                    string bizId = context.BusinessId.ToUpper();
                    if (feature.NewBussiness)
                    {
                        bizId = Guid.NewGuid().ToString().ToUpper();
                    }
                    WorkflowProcessManager mgr = new WorkflowProcessManager(feature.PackageName, feature.XpdlId, bizId);
                    mgr.TriggerBizId = context.BusinessId.ToUpper();
                    mgr.GeneralTransaction = context.EventTransaction as DbTransaction;
                    // The business name expression is resolved separately for each participant,
                    // against the current user and the business table.
                    CommonExp exp = new CommonExp();
                    exp.Expression = (this.Feature as CreateWorkflowFeature).BusinessName;
                    CommonExpContext ctx = new CommonExpContext();
                    ctx.User = context.CreateWorkflowContext.User;
                    ctx.Table = context.BizTable;
                    Guid instId = mgr.CreateWorkflowProcess(exp.Resolve(ctx).ToString(), feature.FormId, part);
                    result += string.Format("{0}|{1};", instId, feature.FormId);
                }
            }
            result = result.TrimEnd(new char[] { ';' });
            return result;
        }

        private void ContentResolve(FeatureContext ctx)
        {
            
        }

        /// <summary>
        /// Returns an empty list when no participant mapping or rule exists; otherwise each
        /// resolved participant is added as a User.
        /// </summary>
        private Users ReceiveUsersResolve(string bizId)
        {
            Users u = new Users();
            RuleMapping rm = RuleMappingFactory.GetRuleMapping(new string[] { SqlDialectFactory.ConvertGuidToId(this.Id), PART_RULE_MARK });
            if (rm != null)
            {
                BusinessRule wfr = RuleFactory.GetBusinessRule(rm.RuleId);
                if (wfr != null)
                {
                    Participants l1 = wfr.Resolve(new Participant(), new ParticipantEventContext() { BusinessId = bizId }) as Participants;
                    foreach (Participant p in l1)
                    {
                        u.Add(p as User);
                    }
                }
            }
            if (this.Feature.QuoteActivities.Count > 0)
            {
                foreach (string actId in this.Feature.QuoteActivities)
                {
                }
            }
            return u;
        }

        /// <summary>
        /// 删除触发器
        /// </summary>        
        public void Delete()
        {
            // Passing null runs the delete without a transaction.
            Delete(null);
        }

        //开放带事务的删除功能，使得与其它操作可以集成在同一次事务中
        public void Delete(DbTransaction trans)
        {
            // Removes only the database row; the cache entry is dropped separately through
            // TriggerFactory.RemoveTriggerCache.
            string sql = string.Format("DELETE FROM PortalTrigger WHERE TriggerFeatureId='{0}'", SqlDialectFactory.ConvertGuidToId(this.Id));
            if (trans != null)
            {
                AppConfig.PortalDataBase.ExecuteNonQuery(trans, CommandType.Text, sql);
            }
            else
            {
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, sql);
            }
        }
        /// <summary>
        /// 创建触发器
        /// </summary>        
        public void Create()
        {
            Create(null);
        }

        //开放带事务的创建功能，使得与其它操作可以集成在同一次事务中
        public void Create(DbTransaction trans)
        {
            // All values are bound as parameters, and this method does not touch TriggerFactory's
            // cache.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"INSERT INTO PortalTrigger
                                                       (TriggerFeatureId
                                                       ,FeatureType
                                                       ,FeatureObjectType
                                                       ,FeatureObjectId
                                                       ,TriggerParam
                                                       ,Expression
                                                       ,Flag
                                                       ,TriggerCode
                                                       ,TriggerName)
                                                 VALUES
                                                       ({0}
                                                       ,{1}
                                                       ,{2}
                                                       ,{3}
                                                       ,{4}
                                                       ,{5}
                                                       ,{6}
                                                       ,{7}
                                                       ,{8})", "p_id", "p_type", "p_objType", "p_objId", "p_param", "p_exp","p_flag","p_code","p_name");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_id", DbType.String, SqlDialectFactory.ConvertGuidToId(Id));
            // Enums are stored as numbers, which BuildTrigger reads back with Enum.Parse.
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_type", DbType.Int16, this.FeatureType);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_objType", DbType.Int16, this.FeatureObjectType);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_objId", DbType.String, this.FeatureObjectId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_param", DbType.String, this.TriggerParam);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_exp", DbType.String, this.Expression);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_code", DbType.String, this.TriggerCode);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_name", DbType.String, this.TriggerName);
            // New triggers are always stored as enabled, whatever Flag holds.
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_flag", DbType.Int32, 1);
            if (trans != null)
            {
                AppConfig.PortalDataBase.ExecuteNonQuery(cmd, trans);
            }
            else
            {
                AppConfig.PortalDataBase.ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Stored as its number in the FeatureType column. The descriptions label the kinds as
        /// create workflow, form forwarding and message reminder.
        /// </summary>
        public enum SOAFeatureType
        {
            [Description("创建流程")]
            CreateWorkflow = 0,
            [Description("表单传阅")]
            ForwardForm = 1,
            [Description("消息提醒")]
            Message = 2,
        }
    }
}
