/*
 * Group of a Tablix member: Items carries the optional GroupExpressions element, and Name holds
 * the group's normalized-string name attribute.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 分组：分组表达式为空时（如详细信息组 Details）Items 为 null
    /// </summary>
    [Serializable]
    public partial class GroupType
    {
        [XmlElement("GroupExpressions", typeof(GroupExpressionsType))]
        public object[] Items;

        [XmlAttribute(DataType = "normalizedString")]
        public string Name;
    }
}
