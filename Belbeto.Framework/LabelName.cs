namespace Belbeto.Framework
{
    /// <summary>
    /// 业务标签名称。
    /// </summary>
    public enum LabelName
    {
        /// <summary>
        /// 业务主键。
        /// </summary>
        BizId,

        /// <summary>
        /// 业务标题。
        /// </summary>
        Label,
    }
}
