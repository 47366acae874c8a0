/*
 * Maps one ReportParameter element. Its children land in Items in document order, and the parallel
 * ItemsElementName array records which element each entry came from, index for index.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 报表参数：数据类型、默认值、提示、可用值、是否隐藏、是否多值
    /// </summary>
    [Serializable]
    public partial class ReportParameterType
    {
        /// <summary>
        /// Nullable, AllowBlank, Hidden and MultiValue all deserialize as string. Read the
        /// ItemsElementName entry at the same index to know which one a given value is.
        /// </summary>
        [XmlElement("DataType", typeof(ReportParameterTypeDataType))]
        [XmlElement("Nullable", typeof(string))]
        [XmlElement("DefaultValue", typeof(DefaultValueType))]
        [XmlElement("AllowBlank", typeof(string))]
        [XmlElement("Prompt", typeof(StringLocIDType))]
        [XmlElement("ValidValues", typeof(ValidValuesType))]
        [XmlElement("Hidden", typeof(string))]
        [XmlElement("MultiValue", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;

        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ReportParameterItemsChoiceType[] ItemsElementName;

        [XmlAttribute(DataType = "normalizedString")]
        public string Name;
    }
}
