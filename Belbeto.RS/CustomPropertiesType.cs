/*
 * XmlSerializer reads each CustomProperty child element into one entry of the array, in document
 * order.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 自定义属性集合
    /// </summary>
    [Serializable]
    public partial class CustomPropertiesType
    {
        [XmlElement("CustomProperty")]
        public CustomPropertyType[] CustomProperty;
    }
}
