using Belbeto.XPDL.Common;

namespace Belbeto.SOA
{
    /// <summary>
    /// 流程活动环节触发的上下文对象
    /// </summary>
    public class ProcessEventContext : BaseEventContext
    {
        /// <summary>
        /// 触发流程的业务记录ID
        /// </summary>
        public string TriggerBizId
        {
            get;
            set;
        }
        /// <summary>
        /// XPDL动作类型
        /// </summary>
        public XPDLAction XPDLAction
        {
            get;
            set;
        }
    }
}
