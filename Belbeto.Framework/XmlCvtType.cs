namespace Belbeto.Framework
{
    /// <summary>
    /// Xml转换类型。
    /// </summary>
    public enum XmlCvtType
    {
        /// <summary>
        /// 节点：使用XPath取节点的值。
        /// </summary>
        Node,

        /// <summary>
        /// 递归：使用XSLT转换。
        /// </summary>
        Recursion,
    }
}
