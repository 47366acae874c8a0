/*
 * GroupExpression strings of one group; GetGroupExpressions replaces a null array with an empty
 * one.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 分组表达式列表
    /// </summary>
    [Serializable]
    public partial class GroupExpressionsType
    {
        [XmlElement("GroupExpression")]
        public string[] GroupExpression;
    }
}
