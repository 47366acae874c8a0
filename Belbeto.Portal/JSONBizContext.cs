namespace Belbeto.Portal
{
    /// <summary>
    /// 业务页面脚本中的业务上下文（var $bizCtx），属性名即脚本中的字段名
    /// </summary>
    public class JSONBizContext
    {
        /// <summary>
        /// 操作类型（AccessLevel 的数值）
        /// </summary>
        public int action { get; set; }

        /// <summary>
        /// 业务对象ID
        /// </summary>
        public string bizId { get; set; }
    }
}
