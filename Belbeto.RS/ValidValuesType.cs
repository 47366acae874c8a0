/*
 * Source of a parameter's valid values; Items holds a DataSetReferenceType or a
 * ParameterValuesType, told apart by runtime type.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 参数可用值：来自数据集（DataSetReference）或固定列表（ParameterValues）
    /// </summary>
    [Serializable]
    public partial class ValidValuesType
    {
        [XmlElement("DataSetReference", typeof(DataSetReferenceType))]
        [XmlElement("ParameterValues", typeof(ParameterValuesType))]
        public object[] Items;
    }
}
