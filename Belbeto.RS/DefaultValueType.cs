/*
 * Default value of a report parameter: Items holds either a DataSetReference or a Values element,
 * told apart by runtime type.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 参数默认值：来自数据集（DataSetReference）或固定值（Values）
    /// </summary>
    [Serializable]
    public partial class DefaultValueType
    {
        [XmlElement("DataSetReference", typeof(DataSetReferenceType))]
        [XmlElement("Values", typeof(ValuesType))]
        public object[] Items;
    }
}
