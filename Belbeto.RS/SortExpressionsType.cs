/*
 * Collects the SortExpression children of a SortExpressions element as an array in document order.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 排序表达式集合
    /// </summary>
    [Serializable]
    public partial class SortExpressionsType
    {
        [XmlElement("SortExpression")]
        public SortExpressionType[] SortExpression;
    }
}
