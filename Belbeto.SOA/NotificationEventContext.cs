/*
 * Carries the data of a workflow notification event. It holds the source and responding activity
 * instance rows, the process instance name, the form id and the event type, on top of the base
 * event fields.
 */
using System;
using Belbeto.XPDL.Common;
using Belbeto.Organization.Standard;
using System.Data;

namespace Belbeto.SOA
{
    public class NotificationEventContext : BaseEventContext
    {
        /// <summary>
        /// 来源环节实例
        /// </summary>
        public DataRow FromActInst { get; set; }
        /// <summary>
        /// 响应环节实例
        /// </summary>
        public DataRow ResponseActInst { get; set; }
        /// <summary>
        /// 流程实例名称
        /// </summary>
        public string PrcInstName { get; set; }

        public string FormId { get; set; }
        /// <summary>
        /// 事件类型
        /// </summary>
        public NotifyEventType Type { get; set; }

    }

}
