/*
 * Carries the data passed to handlers when a workflow activity event fires. It adds the process
 * instance, the participants, the current and target activity names, the activities rolled back
 * during an upgrade and extra parameters to the process event context. The business record,
 * transaction and match-flag evaluation come from the base classes. No property here is
 * initialized, so the lists and dictionary stay null until a caller assigns them.
 */
using System.Collections.Generic;
using Belbeto.XPDL.Standard;
using System.ComponentModel;

namespace Belbeto.SOA
{   
    /// <summary>
    /// 流程活动环节触发上下文对象
    /// </summary>
    public class ActivityEventContext : ProcessEventContext, IMatchFlagContext
    {
        /// <summary>
        /// 流程实例对象
        /// </summary>
        public WorkflowProcess Process
        {
            get;
            set;
        }
        /// <summary>
        /// 环节参与者
        /// </summary>
        public Participants Participants
        {
            get;
            set;
        }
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
        /// 环节升级时退回了哪些环节
        /// </summary>
        public List<Activity> RollbackActivities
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
        /// <summary>
        /// 附带参数
        /// </summary>
        public Dictionary<string, object> ExtendedProperties
        {
            get;
            set;
        }
    }
}
