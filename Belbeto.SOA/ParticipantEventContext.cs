/*
 * Event data for participant selection that adds the current and target activity names to the base
 * business context. ParticipantRuleExp.Resolve takes it, and RuleExpHelper.ParseCommand reads its
 * BusinessId and Params to bind SQL parameters.
 */
using System.ComponentModel;

namespace Belbeto.SOA
{   
    /// <summary>
    /// 流程参与者事件触发的上下文对象
    /// </summary>
    public class ParticipantEventContext : BaseEventContext, IMatchFlagContext
    {   
        /// <summary>
        /// 当前环节名称
        /// </summary>
        [Browsable(true)]
        public string CurActName
        {
            get;
            set;
        }
        /// <summary>
        /// 目的环节名称
        /// </summary>
        [Browsable(true)]
        public string TarActName
        {
            get;
            set;
        }
    }
}
