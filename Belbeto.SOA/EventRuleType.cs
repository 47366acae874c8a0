#region 导入命名空间
using System.ComponentModel;
#endregion


namespace Belbeto.SOA
{
    /// <summary>
    /// 事件类型
    /// </summary>
    public enum EventRuleType
    {
        /// <summary>
        /// 流程事件规则
        /// </summary>
        [Description("流程事件规则")]
        WorkflowEvent = 0,
        /// <summary>
        /// 步骤事件规则
        /// </summary>
        [Description("步骤事件规则")]
        ActivityEvent = 1,
        /// <summary>
        /// 迁移判断规则
        /// </summary>
        [Description("迁移判断规则")]
        TransitionEvent = 2,
        /// <summary>
        /// 处理人解析规则
        /// </summary>
        [Description("处理人解析规则")]
        ParticipantEvent = 3,
        /// <summary>
        /// 业务实体事件规则
        /// </summary>
        [Description("业务实体事件规则")]
        BussinessEntityEvent = 4,
        /// <summary>
        /// 消息发送规则
        /// </summary>
        [Description("消息发送规则")]
        MessageEvent = 5,
        /// <summary>
        /// 自定义规则
        /// </summary>
        [Description("自定义规则")]
        CustomEvent=6,
        /// <summary>
        /// 条件表达式规则(流程迁移的条件判断，按迁移判断规则处理)
        /// </summary>
        [Description("条件表达式规则")]
        ConditionExpr = 7
    }
}
