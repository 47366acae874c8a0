/*
 * One valid value of a report parameter: Items holds the Value string and an optional localizable
 * Label.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 参数可用值：Items 依次为值（Value）与标签（Label）
    /// </summary>
    [Serializable]
    public partial class ParameterValueType
    {
        [XmlElement("Value", typeof(string))]
        [XmlElement("Label", typeof(StringLocIDType))]
        public object[] Items;
    }
}
