/*
 * Loads trigger definitions from the PortalTrigger table into an in-memory list, keeps that list
 * in step with edits, and runs the triggers that match an object and parameter. BuildTrigger turns
 * a table row into a TriggerFeature, choosing the XML type of its feature from the FeatureType
 * column. InitTriggers fills the cache through BuildTrigger, and the Add, Remove and Edit methods
 * patch the cache without touching the database. ExecuteTriggers filters the cache through
 * GetTriggers and calls each trigger's Execute. The remaining methods check trigger codes and
 * activity use, and maintain the rule mappings that link a trigger to its condition and
 * participant rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Belbeto.SqlDialect;
using System.Data.Common;
using Belbeto.Framework;
using System.Xml;
using System.Text.RegularExpressions;
using Belbeto.Configuration;

namespace Belbeto.SOA
{
    /// <summary>
    /// Static cache of every row in PortalTrigger, shared by all callers. Writers and GetTriggers take
    /// lockObj, but GetExistActsId and CheckActsUnique read the list without the lock.
    /// </summary>
    public class TriggerFactory
    {
        /// <summary>
        /// Guards allTriggers for InitTriggers, the three cache editors and GetTriggers.
        /// </summary>
        static object lockObj = new object();
        /// <summary>
        /// Starts empty, so every lookup finds nothing until InitTriggers or AddTriggerCache has
        /// run.
        /// </summary>
        static List<TriggerFeature> allTriggers = new List<TriggerFeature>();
        public static void InitTriggers()
        {
            // Clears and refills inside one lock, so GetTriggers never sees a half-loaded list. If
            // the query or parsing a row throws, the lock is released with the list empty or only
            // partly filled.
            lock (lockObj)
            {
                allTriggers.Clear();
                string strSql = "SELECT * FROM PortalTrigger";
                using (DataSet ds = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql))
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        TriggerFeature trigger = BuildTrigger(dr);
                        AllTriggers.Add(trigger);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the shared list itself rather than a copy.
        /// </summary>
        public static List<TriggerFeature> AllTriggers
        {
            get { return allTriggers; }
            private set { allTriggers = value; }
        }

        /// <summary>
        /// 添加触发器缓存
        /// </summary>
        /// <param name="trigger"></param>
        public static void AddTriggerCache(TriggerFeature trigger)
        {
            lock (lockObj)
            {
                // Triggers are matched by Id only. A trigger whose Id is already cached is ignored
                // rather than replaced; changed definitions go through EditTriggerCache instead.
                if (!AllTriggers.Any(a => a.Id.CompareTo(trigger.Id) == 0)) //去重处理
                {
                    AllTriggers.Add(trigger);
                }
            }
        }
        /// <summary>
        /// 删除触发器缓存
        /// </summary>
        /// <param name="triggerId"></param>
        public static void RemoveTriggerCache(Guid triggerId)
        {
            lock (lockObj)
            {
                TriggerFeature entity = AllTriggers.FirstOrDefault(a => a.Id.CompareTo(triggerId) == 0);
                // Does nothing when the Id is not cached.
                if (entity != null)
                {
                    AllTriggers.Remove(entity);
                }
            }
        }

        /// <summary>
        /// 编辑触发器缓存
        /// </summary>
        /// <param name="trigger"></param>
        public static void EditTriggerCache(TriggerFeature trigger)
        {
            lock (lockObj)
            {
                TriggerFeature entity = AllTriggers.FirstOrDefault(a => a.Id.CompareTo(trigger.Id) == 0);
                // Copies the fields onto the cached instance in place, so lists already returned
                // by GetTriggers, which hold the same objects, see the new values. Id is the
                // lookup key and is not copied, and an unknown Id changes nothing.
                if (entity != null)
                {
                    entity.Feature = trigger.Feature;
                    entity.FeatureObjectId = trigger.FeatureObjectId;
                    entity.FeatureObjectType = trigger.FeatureObjectType;
                    entity.FeatureType = trigger.FeatureType;
                    entity.Flag = trigger.Flag;
                    entity.TriggerParam = trigger.TriggerParam;
                    entity.Flag = trigger.Flag;
                    entity.TriggerCode = trigger.TriggerCode;
                    entity.TriggerName = trigger.TriggerName;
                }
            }
        }

        /// <summary>
        /// 检查编码的有效性
        /// </summary>
        /// <param name="triggerId"></param>
        /// <param name="triggerCode"></param>
        /// <returns></returns>
        public static bool CheckCode(string triggerId, string triggerCode)
        {
            // Counts rows that use the code under a different trigger id, so a trigger keeps its
            // own code when it is saved again. The id is upper-cased before the comparison.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT COUNT(*) FROM PortalTrigger WHERE TriggerFeatureId<>{0} AND TriggerCode={1}", "p_id", "p_code");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_id", DbType.String, triggerId.ToUpper());
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_code", DbType.String, triggerCode);
            int result = Convert.ToInt32(AppConfig.PortalDataBase.ExecuteScopeScalar(cmd));
            // Returns true only when the count is 0, meaning the code is free; for example, code
            // "T1" held only by this trigger counts 0 and gives true.
            if (result > 0)
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// 执行触发器列表通过对象Id选择需要执行的触发器
        /// </summary>
        /// <param name="triggerObjectId">触发对象ID</param>
        /// <param name="param">触发对象参数</param>
        /// <param name="context">业务环境数据</param>
        public static List<string> ExecuteTriggers(string triggerObjectId, string param, FeatureContext context)
        {
            // Returns the non-empty results of the matched triggers, produced by the list
            // overload.
            List<TriggerFeature> triggers = GetTriggers(triggerObjectId, param);
            return ExecuteTriggers(triggers, context);
        }

        /// <summary>
        /// 获取需要执行的触发器
        /// </summary>
        /// <param name="featureObjectId"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static List<TriggerFeature> GetTriggers(string featureObjectId, string param)
        {
            lock (lockObj)
            {
                // The object id is compared ignoring case, TriggerParam exactly (null matches
                // null), and only Flag 1 counts as enabled. ToList copies the matches so the
                // caller can iterate them after the lock is released.
                return AllTriggers.Where(t => string.Compare(t.FeatureObjectId, featureObjectId, true) == 0 && t.TriggerParam == param && t.Flag == 1).ToList<TriggerFeature>();
            }
        }

        private static TriggerFeature BuildTrigger(DataRow dr)
        {
            // The column is parsed by name or by number, ignoring case. Create stores the enum as
            // Int16, so a stored "2" parses back to Message. A value outside the three cases
            // leaves feature null.
            TriggerFeature.SOAFeatureType featureType = (TriggerFeature.SOAFeatureType)Enum.Parse(typeof(TriggerFeature.SOAFeatureType), Convert.ToString(dr["FeatureType"]), true);
            Feature feature=null;
            string expression = Convert.ToString(dr["Expression"]);
            switch (featureType)
            {
                case TriggerFeature.SOAFeatureType.CreateWorkflow:                   
                    // Create-workflow XML goes through DesializeWFFeature, which also reads three
                    // fields straight from the XML.
                    CreateWorkflowFeature tmp= DesializeWFFeature(expression);
                    feature = tmp;
                    break;
                case TriggerFeature.SOAFeatureType.ForwardForm:
                    // The extra types passed with the target type are the known types the
                    // deserializer may meet inside the XML.
                    feature = (ForwardFormFeature)SerializeObjectWrapper.DesializeFromXml(expression, typeof(ForwardFormFeature), new Type[] { typeof(Belbeto.Framework.CommonObjectCollection), typeof(Belbeto.Framework.CommonObject), typeof(ParticipantRuleExp) });
                    break;
                case TriggerFeature.SOAFeatureType.Message:
                    feature = (MessageFeature)SerializeObjectWrapper.DesializeFromXml(expression, typeof(MessageFeature), new Type[] { typeof(Belbeto.Framework.CommonObjectCollection), typeof(Belbeto.Framework.CommonObject), typeof(ParticipantRuleExp) });
                    break;
            }
            // TriggerCode, TriggerName and TriggerParam become null for database nulls.
            // TriggerFeatureId must hold a Guid string, or the Guid constructor throws.
            TriggerFeature trigger = new TriggerFeature()
            {                
                Flag = Convert.ToInt16(dr["Flag"]),
                TriggerCode = dr["TriggerCode"] == DBNull.Value ? null : Convert.ToString(dr["TriggerCode"]),
                TriggerName = dr["TriggerName"] == DBNull.Value ? null : Convert.ToString(dr["TriggerName"]),
                FeatureObjectId = Convert.ToString(dr["FeatureObjectId"]),
                FeatureObjectType = (FeatureObjectType)Enum.Parse(typeof(FeatureObjectType), Convert.ToString(dr["FeatureObjectType"]), true),
                FeatureType = featureType,
                TriggerParam = dr["TriggerParam"]==DBNull.Value ? null : Convert.ToString(dr["TriggerParam"]),
                Id = new Guid(Convert.ToString(dr["TriggerFeatureId"]))
                
            };
            trigger.Feature = feature;
            return trigger;
        }

        /// <summary>
        /// Reads one trigger straight from the database and returns null when no row has that id;
        /// the cache is neither consulted nor updated.
        /// </summary>
        public static TriggerFeature BuildTrigger(Guid triggerFeatureId)
        {
            string sql = string.Format("SELECT * FROM PortalTrigger WHERE TriggerFeatureId='{0}'",SqlDialectFactory.ConvertGuidToId(triggerFeatureId));
            using (DataSet ds = AppConfig.PortalDataBase.ExecuteScopeDataSet(CommandType.Text, sql))
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return BuildTrigger(ds.Tables[0].Rows[0]);
                }
            }
            return null;
        }

        public static CreateWorkflowFeature DesializeWFFeature(string exp)
        {
            // The serializer result is kept for the other fields, and then FormId, PackageName and
            // XpdlId are overwritten with text read directly from the XML.
            CreateWorkflowFeature feature = (CreateWorkflowFeature)SerializeObjectWrapper.DesializeFromXml(exp, typeof(CreateWorkflowFeature));           
            // Removes one leading character when it is not '<', so LoadXml starts at the root
            // element; for example, "x<CreateWorkflowFeature>..." becomes
            // "<CreateWorkflowFeature>...".
            string _exp = Regex.Replace(exp, @"^[^<]", "");          
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(_exp.Trim());
            // Each of the three elements must exist under the CreateWorkflowFeature root, because
            // InnerText is read without a null check.
            XmlNode xn = xdoc.SelectSingleNode("/CreateWorkflowFeature/FormId");
            XmlNode xn2 = xdoc.SelectSingleNode("/CreateWorkflowFeature/PackageName");
            XmlNode xn3 = xdoc.SelectSingleNode("/CreateWorkflowFeature/XpdlId");
            feature.FormId = xn.InnerText;
            feature.PackageName = xn2.InnerText;
            feature.XpdlId = xn3.InnerText;
            return feature;
        }

        /// <summary>
        /// Returns true only when it writes something: a new mapping for a key that has none, or an
        /// update when the stored rule differs. An existing mapping with the same rule returns
        /// false. inputRuleId must be a Guid string.
        /// </summary>
        public static bool SaveRuleMapping(string inputRuleId,string[] mapObjId)
        {
            bool save = false;
            RuleMapping mapping = RuleMappingFactory.GetRuleMapping(mapObjId);
            if (mapping == null)
            {
                RuleMapping newMapping = new RuleMapping(mapObjId);
                newMapping.RuleId = new Guid(inputRuleId);
                newMapping.MappingId = Guid.NewGuid();
                newMapping.Create();
                save = true;
            }
            else
            {
                Guid tmp = new Guid(inputRuleId);
                if (mapping.RuleId.CompareTo(tmp) != 0)
                {
                    mapping.RuleId = tmp;
                    mapping.Update();
                    save = true;
                }
            }
            return save;
        }

        public static void DeleteRuleMapping(string triggerId, string mark)
        {
            // The key is {triggerId, mark}, with a mark such as TriggerFeature.COND_RULE_MARK or
            // PART_RULE_MARK. A missing mapping is ignored.
            RuleMapping mapping = RuleMappingFactory.GetRuleMapping(new[] { triggerId, mark });
            if (mapping != null)
            {
                mapping.Delete();
            }
        }

        /// <summary>
        /// Runs the triggers in list order and keeps only non-empty results. Only create-workflow
        /// triggers return text, in the form "instanceId|formId", with several pairs joined by ';'.
        /// </summary>
        public static List<string> ExecuteTriggers(List<TriggerFeature> triggers, FeatureContext context)
        {
            List<string> forms = new List<string>();
            foreach (TriggerFeature trigger in triggers)
            {
                string r = trigger.Execute(context);
                if (!string.IsNullOrEmpty(r))
                {
                    forms.Add(r);
                }
            }
            return forms;
        }
        /// <summary>
        /// 获取触发器所有使用的活动环节
        /// </summary>
        /// <param name="objectId"></param>
        /// <param name="tiggerType"></param>
        /// <param name="targetFormId"></param>
        /// <returns></returns>
        public static List<string> GetExistActsId(string objectId,TriggerFeature.SOAFeatureType tiggerType,string targetFormId)
        {
           
            // Collects the TriggerParam of every cached trigger with the same feature class and
            // object id (object id ignoring case). For create-workflow triggers, the FormId must
            // also equal targetFormId. The list can contain repeats.
            Type type = GetFeatureType(tiggerType);
            return AllTriggers.Where(t =>
                {
                    if (type != typeof(CreateWorkflowFeature))
                    {
                        return t.Feature.GetType() == type && string.Compare(t.FeatureObjectId, objectId, true) == 0;
                    }
                    else//创建流程对特定表单的流程有效，不同表单使用的同一个环节不算重复
                    {
                        CreateWorkflowFeature f = t.Feature as CreateWorkflowFeature;
                        return t.Feature.GetType() == type && string.Compare(t.FeatureObjectId, objectId, true) == 0 && string.Compare(f.FormId, targetFormId, true) == 0;
                    }
                }).Select(t => t.TriggerParam).ToList<string>();
        }

        /// <summary>
        /// Maps the enum to its feature class; any other value yields the base Feature type.
        /// </summary>
        private static Type GetFeatureType(TriggerFeature.SOAFeatureType tiggerType)
        {
            Type type = typeof(Feature);
            switch (tiggerType)
            {
                case TriggerFeature.SOAFeatureType.CreateWorkflow:
                    type = typeof(CreateWorkflowFeature);
                    break;
                case TriggerFeature.SOAFeatureType.ForwardForm:
                    type = typeof(ForwardFormFeature);
                    break;
                case TriggerFeature.SOAFeatureType.Message:
                    type = typeof(MessageFeature);
                    break;
            }

            return type;
        }
        /// <summary>
        /// 检查环节是否已被同一对象的同类触发器使用，创建流程只在同一表单下算重复。
        /// </summary>
        /// <param name="objectId"></param>
        /// <param name="acts"></param>
        /// <param name="tiggerType"></param>
        /// <param name="targetFormId"></param>
        /// <returns>已被使用的环节</returns>
        public static Dictionary<string, string> CheckActsUnique(string objectId, Dictionary<string, string> acts, TriggerFeature.SOAFeatureType tiggerType, string targetFormId)
        {
            // Keeps each entry of acts whose key equals, ignoring case, the TriggerParam of a
            // cached trigger of the same class on the same object. For example, a create-workflow
            // trigger with param "a1" and FormId "F2" flags key "A1" when targetFormId is "F2",
            // but not when it is "F1".
            Type type = GetFeatureType(tiggerType);
            Dictionary<string, string> result = acts.Where<KeyValuePair<string, string>>(a =>
            {
                if (type != typeof(CreateWorkflowFeature))
                {
                    return AllTriggers.Any(t => t.Feature.GetType() == type && string.Compare(t.FeatureObjectId, objectId, true) == 0 && string.Compare(a.Key, t.TriggerParam, true) == 0);
                }
                else //创建流程对特定表单的流程有效，不同表单使用的同一个环节不算重复
                {
                    return AllTriggers.Any(t => {
                        // The type check guards the cast, so triggers of other kinds are skipped.
                        if (!(t.Feature is CreateWorkflowFeature))
                        {
                            return false;
                        }
                        CreateWorkflowFeature f = t.Feature as CreateWorkflowFeature;
                        return t.Feature.GetType() == type && string.Compare(t.FeatureObjectId, objectId, true) == 0 && string.Compare(a.Key, t.TriggerParam, true) == 0 && string.Compare(f.FormId, targetFormId, true) == 0;
                    });
                }
            }).ToDictionary(a => a.Key, a => a.Value);
            return result;
        }
    }
}
