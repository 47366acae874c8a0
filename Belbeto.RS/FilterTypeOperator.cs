/*
 * Filter operators as written in RDL; XmlSerializer maps each member by its name, except between,
 * which maps to the XML text Between.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 筛选运算符
    /// </summary>
    [Serializable]
    public enum FilterTypeOperator
    {
        Equal,
        Like,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        TopN,
        BottomN,
        TopPercent,
        BottomPercent,
        In,
        /// <summary>
        /// 介于两值之间（RDL 中写作 Between）
        /// </summary>
        [XmlEnum("Between")]
        between
    }
}
