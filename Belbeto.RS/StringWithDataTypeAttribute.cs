/*
 * Maps an element whose text is the value and whose optional DataType attribute names its type;
 * both stay plain strings.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 带数据类型属性的字符串值
    /// </summary>
    [Serializable]
    public partial class StringWithDataTypeAttribute
    {
        [XmlAttribute]
        public string DataType;

        [XmlText]
        public string Value;
    }
}
