/*
 * One filter: Items holds the expression string, a FilterTypeOperator and a FilterValuesType.
 * ReportAnalysis finds each by type and defaults the operator to Equal when it is absent.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 筛选器：Items 依次为筛选表达式（FilterExpression）、运算符（Operator）与筛选值（FilterValues）
    /// </summary>
    [Serializable]
    public partial class FilterType
    {
        [XmlElement("FilterExpression", typeof(string))]
        [XmlElement("Operator", typeof(FilterTypeOperator))]
        [XmlElement("FilterValues", typeof(FilterValuesType))]
        public object[] Items;
    }
}
