using System;

namespace Belbeto.SOA
{
    /// <summary>
    /// 工作流关注类
    /// </summary>
    public class WorkflowAttention
    {
        #region Constructor
        /// <summary>
        /// Properties are filled by the caller; CreateDate stays DateTime.MinValue when the source
        /// has no date.
        /// </summary>
        public WorkflowAttention()
        {
        }
        #endregion

        #region Public properties
        /// <summary>
        /// 流程实例ID
        /// </summary>
        public string ProcessInstanceId { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        #endregion
    }
}
