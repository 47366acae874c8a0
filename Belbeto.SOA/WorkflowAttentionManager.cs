/*
 * Turns the attention rows that WorkflowTaskManager returns for one process instance into a list
 * of WorkflowAttention objects, one per row, in row order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Belbeto.SqlDialect;

namespace Belbeto.SOA
{
    /// <summary>
    /// 工作流关注管理类
    /// </summary>
    public class WorkflowAttentionManager
    {
        #region Public methods
        /// <summary>
        /// 根据流程实例获取当前关注列表。
        /// </summary>
        /// <param name="prcInstId">流程实例标识</param>
        /// <returns>关注列表</returns>
        public static List<WorkflowAttention> GetWorkflowAttentions(Guid prcInstId)
        {
            List<WorkflowAttention> attentions = new List<WorkflowAttention>();

            WorkflowTaskManager mgr = new WorkflowTaskManager();

            // The id is converted once and set on every item, rather than read from each row.
            string prcIdStr = SqlDialectFactory.ConvertGuidToId(prcInstId);
            // string.Empty is passed as the second argument. An empty table gives an empty list.
            DataTable table = mgr.GetWorkflowAttentionList(prcInstId, string.Empty);
            foreach (DataRow row in table.Rows)
            {
                WorkflowAttention wfAttention = new WorkflowAttention()
                {
                    ProcessInstanceId = prcIdStr,
                    UserId = Convert.ToString(row["UserId"])
                };
                // A null CreateDate leaves the property at default(DateTime), which is
                // DateTime.MinValue.
                if (row["CreateDate"] != DBNull.Value)
                {
                    wfAttention.CreateDate = Convert.ToDateTime(row["CreateDate"]);
                }
                attentions.Add(wfAttention);
            }
            return attentions;
        }
        #endregion
    }
}
