using System;

namespace Belbeto.Portal.BDM.Model
{
    /// <summary>
    /// 业务表与审批流程的映射：一个流程实例对应的一条业务数据
    /// </summary>
    [Serializable]
    public class ProcessBusinessMapping
    {
        /// <summary>
        /// 流程实例ID
        /// </summary>
        public Guid ProcessInstanceId { get; set; }

        /// <summary>
        /// 业务表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 业务数据ID（业务表主键值）
        /// </summary>
        public string BusinessId { get; set; }
    }
}
