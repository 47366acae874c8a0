namespace Belbeto.Framework
{
    /// <summary>
    /// 文本框输入的校验类型。
    /// </summary>
    public enum RegexType
    {
        /// <summary>
        /// 不校验。
        /// </summary>
        None,

        /// <summary>
        /// 数字。
        /// </summary>
        Number,
    }
}
