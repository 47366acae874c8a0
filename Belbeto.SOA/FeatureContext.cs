/*
 * Holds the runtime data handed to a trigger when it runs. It has one sub-context per action kind,
 * plus the business table used to resolve name, title and content expressions, on top of the base
 * event data such as business id, user and transaction.
 */
using Belbeto.Organization.Standard;
using Belbeto.XPDL.Common;
using System.Data.Common;
using System.Data;

namespace Belbeto.SOA
{
    public class FeatureContext:BaseEventContext
    {
        public CreateWorkflowContext CreateWorkflowContext;
        public ForwardFormContext ForwardFormContext;
        public MessageContext MessageContext;
        public DataTable BizTable { get; set;}
    }

    public class CreateWorkflowContext
        : BaseEventContext
    {
        /// <summary>
        /// 流程模板标识
        /// </summary>
        public string DictId;
    }

    public class ForwardFormContext
    {
        public Users ForwardUsers;
        public WorkflowProcessManager ProcessManager;
    }
}
