namespace Belbeto.SOA
{
    /// <summary>
    /// 业务编辑页面保存时触发的上下文信息
    /// </summary>
    public class EditorEventContext : EventContext
    {   
        /// <summary>
        /// 业务记录的ID
        /// </summary>
        public string BusinessId
        {
            get;
            set;
        }
    }
}
