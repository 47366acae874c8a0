/*
 * Drillthrough parameter: Value and Omit are both strings, so the parallel ItemsElementName array
 * records which element each Items entry came from. GetParamterExpression reads that array to find
 * the Value.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 钻取参数：名称与值表达式
    /// </summary>
    [Serializable]
    public partial class ParameterType
    {
        [XmlElement("Value", typeof(string))]
        [XmlElement("Omit", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;

        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ParameterItemsChoiceType[] ItemsElementName;

        [XmlAttribute(DataType = "normalizedString")]
        public string Name;
    }
}
