/*
 * Name and Value are public fields, so XmlSerializer maps them to child elements.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 自定义属性：名称与值
    /// </summary>
    [Serializable]
    public partial class CustomPropertyType
    {
        public string Name;
        public string Value;
    }
}
