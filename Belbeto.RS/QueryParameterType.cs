/*
 * Query parameter with a Name attribute; Items holds its Value, a string carrying a data-type
 * attribute.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 查询参数：名称（如 @p）与取值表达式（如 =Parameters!p.Value）
    /// </summary>
    [Serializable]
    public partial class QueryParameterType
    {
        [XmlElement("Value", typeof(StringWithDataTypeAttribute))]
        public object[] Items;

        [XmlAttribute]
        public string Name;
    }
}
