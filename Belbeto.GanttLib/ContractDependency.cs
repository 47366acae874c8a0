/*
 * Describes one dependency link between two tasks of a project as a data-contract object. It
 * records the dependent task, the predecessor task (StartTaskId), the link type, a delay in days
 * and an edit status.
 */
using System;
using System.Runtime.Serialization;

namespace Belbeto.GanttLib
{
    [DataContract]
    public class ContractDependency : IEditable
    {
        /// <summary>
        /// Backing field for Status; an instance built with new starts as Unchanged and keeps that
        /// value until a caller assigns another.
        /// </summary>
        ContractModifyStatus status = ContractModifyStatus.Unchanged;

        /// <summary>
        /// 依赖关系类型
        /// </summary>
        [DataMember]
        public ContractDependencyType Type { get; set; }
        /// <summary>
        /// 任务Id
        /// </summary>
        [DataMember]
        public Guid TaskId { get; set; }
        /// <summary>
        /// 工程Id
        /// </summary>
        [DataMember]
        public Guid ProjectId { get; set; }
        /// <summary>
        /// 前置任务Id
        /// </summary>
        [DataMember]
        public Guid StartTaskId { get; set; }
        /// <summary>
        /// 延迟时间
        /// </summary>
        [DataMember]
        public double DelayDays { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public ContractModifyStatus Status
        {
            get { return status; }
            set { status = value; }
        }
    }
}
