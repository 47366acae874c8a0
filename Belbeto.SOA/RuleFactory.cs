using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Belbeto.SOA
{
    /// <summary>
    /// 规则工厂类
    /// </summary>
    public class RuleFactory {
        #region 业务规则
        /// <summary>
        /// Process-wide cache keyed by RuleId; entries stay until ClearDict is called, so database
        /// edits are not seen until then.
        /// </summary>
        private static Dictionary<Guid, BusinessRule> BusinessRuleDict = new Dictionary<Guid, BusinessRule>();

        /// <summary>
        /// 获取规则
        /// </summary>
        public static BusinessRule GetBusinessRule(Guid ruleId) {
            // Every dictionary access happens under the lock; the check stops two threads
            // loading the same rule.
            lock (RuleObject)
            {
                if (!BusinessRuleDict.ContainsKey(ruleId))
                {
                    BusinessRule rule = new BusinessRule(ruleId);
                    // Rules not found are not cached, so every lookup of a missing id queries
                    // the database again.
                    if (rule.Read())
                        BusinessRuleDict.Add(ruleId, rule);
                    else return null;
                }
                return BusinessRuleDict[ruleId];
            }
        }

        /// <summary>
        /// 清除字典
        /// </summary>
        public static void ClearDict()
        {
            lock (RuleObject)
            {
                BusinessRuleDict.Clear();
            }
        }

        private static object RuleObject = new object();
        #endregion


    }

}
