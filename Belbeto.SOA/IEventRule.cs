using System;
using Belbeto.Portal;

namespace Belbeto.SOA
{
    /// <summary>
    /// 工作流事件规则
    /// </summary>
    public interface IEventRule
    {
        /// <summary>
        /// 模块标识
        /// </summary>
        Guid ModuleId
        {
            // Every rule member is read-write, so implementers must allow the host to assign all
            // of them after construction.
            get;
            set;
        }

        /// <summary>
        /// 规则标识
        /// </summary>
        Guid RuleId
        {
            // Kept separate from RuleCode; both are settable, and nothing here makes either one
            // unique.
            get;
            set;
        }

        /// <summary>
        /// 规则编码
        /// </summary>
        string RuleCode
        {
            get;
            set;
        }

        /// <summary>
        /// 规则名称
        /// </summary>
        string RuleName
        {
            get;
            set;
        }

        /// <summary>
        /// 规则摘要
        /// </summary>
        string RuleMemo
        {
            get;
            set;
        }

        /// <summary>
        /// 事件类型
        /// </summary>
        EventRuleType EventRuleType
        {
            // Should match the hook the rule is registered under, such as a transition rule for
            // ITransitionProvider.
            get;
            set;
        }

        /// <summary>
        /// 事件表达式
        /// </summary>
        EventRuleExp EventRuleExp
        {
            get;
            set;
        }

        /// <summary>
        /// 执行业务
        /// </summary>
        /// <param name="sender">触发节点</param>
        /// <param name="args">执行参数</param>
        object Resolve(object sender, BaseEventContext args);

    }
}
