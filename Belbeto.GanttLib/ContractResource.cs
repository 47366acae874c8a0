using System.Runtime.Serialization;

namespace Belbeto.GanttLib
{
    /// <summary>
    /// Data contract for one resource assigned to a task. Only [DataMember] properties travel over
    /// the wire. TaskId is a string here, while ContractTask.ID is a Guid, so matching the two
    /// needs a conversion.
    /// </summary>
    [DataContract]
    public class ContractResource : IEditable
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public string ID { get; set; }
        /// <summary>
        /// 资源姓名
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 资源编号
        /// </summary>
        [DataMember]
        public string Code { get; set; }
        /// <summary>
        /// 资源所属单位
        /// </summary>
        [DataMember]
        public string Unit { get; set; }
        /// <summary>
        /// 任务Id
        /// </summary>
        [DataMember]
        public string TaskId { get; set; }
        /// <summary>
        /// 资源角色
        /// </summary>
        [DataMember]
        public string Role { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public ContractModifyStatus Status { get; set; }
    }
}
