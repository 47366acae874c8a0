/*
 * Event data for list-page events, carrying a list of business record IDs; RowIds is not
 * initialized and stays null until set.
 */
using System.Collections.Generic;

namespace Belbeto.SOA
{
    /// <summary>
    /// 列表页面事件触发时的上下文信息
    /// </summary>
    public class ListEventContext : EventContext
    {   
        /// <summary>
        /// 业务数据记录的ID集合
        /// </summary>
        public List<string> RowIds
        {
            get;
            set;
        }
    }
}
