/*
 * Loads plugin rows from the portal database once, keeps one instance per plugin, and routes
 * workflow events to those instances. EnsurePlugins fills the full and global lists under
 * pluginLock. GetInstance builds instances through PluginInfo.CreateInstance and caches them in a
 * dictionary that is locked on itself. ExecutePlugin resolves a rule mapping and a business rule
 * for a key path, then runs the rule either inline or on the thread pool. ExecuteGlobalPlugin
 * passes each global plugin to HandleWorkflowEvent, which maps the context's XPDLAction to one
 * IActivityPlugin method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;

namespace Belbeto.SOA
{
    /// <summary>
    /// 插件工厂：从插件表(PortalPlugin、PortalAssembly)载入插件，按规则映射执行插件，
    /// 并把流程动作(XPDLAction)分派到节点插件(IActivityPlugin)的方法。
    /// </summary>
    public static class PluginFactory
    {
        #region 插件列表
        /// <summary>
        /// A null value means the lists are not loaded yet. It is assigned last in EnsurePlugins,
        /// so a non-null value implies that globalPlugins is set too.
        /// </summary>
        private static List<PluginInfo> allPlugins;
        private static List<PluginInfo> globalPlugins;
        private static readonly object pluginLock = new object();

        /// <summary>
        /// 插件实例缓存(按插件标识)，每个插件只创建一个实例
        /// </summary>
        private static readonly Dictionary<Guid, object> instances = new Dictionary<Guid, object>();

        /// <summary>
        /// 所有插件(首次使用时从插件表载入)
        /// </summary>
        public static List<PluginInfo> AllPlugins
        {
            get
            {
                EnsurePlugins();
                return allPlugins;
            }
        }

        /// <summary>
        /// 全局插件：每个流程、环节事件都执行
        /// </summary>
        public static List<PluginInfo> GlobalPlugins
        {
            get
            {
                EnsurePlugins();
                return globalPlugins;
            }
        }

        /// <summary>
        /// 载入插件表中未失效的插件；载入失败时异常抛给调用者，下次使用时重新载入。
        /// </summary>
        private static void EnsurePlugins()
        {
            // This first check skips the lock once loading is done. The second check inside the
            // lock stops a thread that waited from loading the table again.
            if (allPlugins != null) return;
            lock (pluginLock)
            {
                if (allPlugins != null) return;

                // The {0} placeholder becomes the dialect's parameter marker for p_flag, and rows
                // whose Flag equals Failure are left out. Through the LEFT JOIN, a plugin without
                // an assembly row gets null names, which PluginInfo reads as empty.
                string sql = SqlDialectFactory.DBDialectInstance.FormatSql(
                    @"SELECT P.PluginId,P.PluginName,P.PluginType,P.AssemblyId,P.ClassName,P.IsGlobal,P.Memo,P.Flag,
                             A.Name AS AssemblyName,A.FullName AS AssemblyFullName
                        FROM PortalPlugin P LEFT JOIN PortalAssembly A ON P.AssemblyId=A.AssemblyId
                       WHERE P.Flag<>{0}", "p_flag");
                DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(cmd, "p_flag", DbType.Int32, (int)PortalDataFlag.Failure);

                // Rows are gathered in a local list, so a row that throws leaves both fields null
                // and the next call retries the whole load.
                List<PluginInfo> all = new List<PluginInfo>();
                using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        all.Add(PluginInfo.FromDataRow(row));
                    }
                }
                // The global list is built before allPlugins is published, so the unlocked check
                // at the top never sees a half-set pair.
                globalPlugins = all.Where(p => p.IsGlobal).ToList();
                allPlugins = all;
            }
        }

        /// <summary>
        /// 按标识查找插件信息
        /// </summary>
        private static PluginInfo FindPlugin(Guid pluginInfoId)
        {
            // The lock can be taken again inside AllPlugins because Monitor locks are reentrant.
            // GetInstance already holds the instances lock when it calls here, so the order is
            // always instances first, then pluginLock.
            lock (pluginLock)
            {
                return AllPlugins.FirstOrDefault(p => p.Id == pluginInfoId);
            }
        }
        #endregion

        #region 插件实例
        /// <summary>
        /// 取插件实例(同一插件只创建一次)
        /// </summary>
        /// <param name="pluginInfoId">插件标识</param>
        /// <returns>插件实例</returns>
        public static object GetInstance(Guid pluginInfoId)
        {
            // Lookup and creation share one lock, so two threads can never create two instances of
            // one plugin. A constructor that throws caches nothing, so the next call tries again.
            lock (instances)
            {
                object instance;
                if (instances.TryGetValue(pluginInfoId, out instance))
                {
                    return instance;
                }
                PluginInfo info = FindPlugin(pluginInfoId);
                if (info == null)
                {
                    throw new Exception(string.Format("插件“{0}”未注册。", pluginInfoId));
                }
                instance = info.CreateInstance();
                instances.Add(pluginInfoId, instance);
                return instance;
            }
        }
        #endregion

        #region 执行插件
        /// <summary>
        /// 按对象标识(如 流程ID、流程ID.环节ID、流程ID.迁移ID、流程ID.参与者ID)找到映射的规则并执行。
        /// </summary>
        /// <param name="keys">对象标识的各部分</param>
        /// <param name="ruleType">调用方期望的规则类型</param>
        /// <param name="sender">事件源(流程、环节、迁移或参与者)</param>
        /// <param name="context">事件上下文</param>
        /// <returns>规则结果：迁移/条件规则为 bool，参与者规则为 Participants，其他为 null；没有映射的规则时为 null</returns>
        public static object ExecutePlugin(string[] keys, EventRuleType ruleType, object sender, BaseEventContext context)
        {
            // Example: an activity event passes { processId, activityId }. A missing mapping, or
            // one flagged Failure, yields null, with no rule run.
            RuleMapping mapping = RuleMappingFactory.GetRuleMapping(keys);
            if (mapping == null || mapping.Flag == PortalDataFlag.Failure)
            {
                return null;
            }
            BusinessRule rule = RuleFactory.GetBusinessRule(mapping.RuleId);
            // A rule whose type is in a different family from the caller's type is skipped. For
            // instance, a participant rule found under a transition key returns null.
            if (rule == null || !IsRuleOfType(rule.EventRuleType, ruleType))
            {
                return null;
            }

            // These values are set before either branch, so an asynchronous rule also sees the
            // mapping's match flag and async setting.
            context.MatchFlag = mapping.MatchFlag;
            context.IsAsync = mapping.IsASync;

            // 流程、环节事件的结果不被使用，映射要求异步时在线程池中执行，异常只记日志
            if (mapping.IsASync && (ruleType == EventRuleType.WorkflowEvent || ruleType == EventRuleType.ActivityEvent))
            {
                // The caller gets null at once. The worker reads sender and context through the
                // closure, so changes the caller makes afterwards are visible to it.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        rule.Resolve(sender, context);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.HandleException(ex);
                    }
                });
                return null;
            }
            // On the synchronous path, rule exceptions reach the caller.
            return rule.Resolve(sender, context);
        }

        /// <summary>
        /// 执行全局插件(流程事件、环节事件)
        /// </summary>
        /// <param name="ruleType">规则类型</param>
        /// <param name="sender">事件源</param>
        /// <param name="context">事件上下文</param>
        public static void ExecuteGlobalPlugin(EventRuleType ruleType, object sender, BaseEventContext context)
        {
            // Only workflow and activity events have global plugins. Any other rule type returns
            // without effect.
            if (ruleType != EventRuleType.WorkflowEvent && ruleType != EventRuleType.ActivityEvent)
            {
                return;
            }
            PluginInfo[] plugins;
            lock (pluginLock)
            {
                // A snapshot is taken under the lock, so the plugins run outside pluginLock. This
                // keeps the lock order of GetInstance intact.
                plugins = GlobalPlugins.ToArray();
            }
            foreach (PluginInfo plugin in plugins)
            {
                // Plugins run in table order. An exception from one stops the rest.
                HandleWorkflowEvent(plugin.Id, sender, context);
            }
        }

        /// <summary>
        /// 把流程动作分派到插件的节点插件方法；插件不是节点插件(如消息插件)时不执行。
        /// </summary>
        /// <param name="pluginInfoId">插件标识</param>
        /// <param name="sender">事件源(流程或环节)</param>
        /// <param name="context">事件上下文，须为 ProcessEventContext 或 ActivityEventContext</param>
        public static void HandleWorkflowEvent(Guid pluginInfoId, object sender, BaseEventContext context)
        {
            // GetInstance throws for an unregistered id before the cast. A plugin that is not an
            // IActivityPlugin, or a context that is not a ProcessEventContext, makes this call do
            // nothing.
            IActivityPlugin plugin = GetInstance(pluginInfoId) as IActivityPlugin;
            ProcessEventContext prcContext = context as ProcessEventContext;
            if (plugin == null || prcContext == null)
            {
                return;
            }
            ActivityEventContext actContext = context as ActivityEventContext;
            Activity activity = sender as Activity;
            WorkflowProcess process = sender as WorkflowProcess;
            // Process events pass the process as sender. Activity events pass the activity, so the
            // process is taken from the activity context.
            if (process == null && actContext != null)
            {
                process = actContext.Process;
            }

            // Actions with no case here run no plugin method.
            switch (prcContext.XPDLAction)
            {
                case XPDLAction.OnWorkFlowStart:
                    plugin.WorkflowStart(process, prcContext);
                    break;
                case XPDLAction.OnWorkFlowEnd:
                // A forced finish reaches the same method as a normal end.
                case XPDLAction.OnWorkFlowForceFinish:
                    plugin.WorkflowEnd(process, prcContext);
                    break;
                case XPDLAction.OnWorkFlowDeleted:
                    plugin.DeleteProcess(process, prcContext);
                    break;
                case XPDLAction.OnActivityTransition:
                    plugin.StartActivity(activity, actContext);
                    break;
                case XPDLAction.OnActivityStart:
                    plugin.StartActivityInstance(activity, actContext);
                    break;
                case XPDLAction.OnActivityExecute:
                    plugin.ExecuteActivity(activity, actContext);
                    break;
                case XPDLAction.OnActivityComplete:
                    plugin.EndActivity(activity, actContext);
                    break;
                case XPDLAction.OnReceive:
                    plugin.ReceiveActivity(activity, actContext);
                    break;
                case XPDLAction.Rollback:
                    plugin.RollbackActivity(activity, actContext);
                    break;
                case XPDLAction.Deliver:
                    // Deliver and Forward get only the instance ids, with null in place of a
                    // missing process or activity.
                    plugin.DeliverActivity(process == null ? null : process.ProcessInstanceId,
                        activity == null ? null : activity.ActivityInstanceId);
                    break;
                case XPDLAction.Forward:
                    plugin.ForwardActivity(process == null ? null : process.ProcessInstanceId,
                        activity == null ? null : activity.ActivityInstanceId);
                    break;
            }
        }

        /// <summary>
        /// 规则类型是否符合调用方期望：流程事件与环节事件都分派到节点插件，按流程动作区分；
        /// 条件表达式按迁移判断规则处理。
        /// </summary>
        private static bool IsRuleOfType(EventRuleType ruleType, EventRuleType expected)
        {
            // Example: a rule stored as ActivityEvent, requested as WorkflowEvent, maps to
            // WorkflowEvent on both sides and matches. ConditionExpr against TransitionEvent
            // matches the same way.
            return ruleType == expected || RuleFamily(ruleType) == RuleFamily(expected);
        }

        /// <summary>
        /// Types that are not mapped form a family of their own, so they match only themselves.
        /// </summary>
        private static EventRuleType RuleFamily(EventRuleType ruleType)
        {
            switch (ruleType)
            {
                case EventRuleType.ActivityEvent:
                    return EventRuleType.WorkflowEvent;
                case EventRuleType.ConditionExpr:
                    return EventRuleType.TransitionEvent;
                default:
                    return ruleType;
            }
        }
        #endregion
    }
}
