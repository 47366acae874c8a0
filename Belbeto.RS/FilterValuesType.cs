/*
 * List of FilterValue elements for one filter, each a string carrying a data-type attribute.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 筛选值列表
    /// </summary>
    [Serializable]
    public partial class FilterValuesType
    {
        [XmlElement("FilterValue")]
        public StringWithDataTypeAttribute[] FilterValue;
    }
}
