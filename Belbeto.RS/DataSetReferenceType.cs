/*
 * All three elements hold strings, so ItemsElementName, kept the same length as Items, is the only
 * record of which element each value came from or goes to.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 数据集引用：Items 依次为 DataSetName、ValueField、LabelField
    /// </summary>
    [Serializable]
    public partial class DataSetReferenceType
    {
        [XmlElement("DataSetName", typeof(string))]
        [XmlElement("ValueField", typeof(string))]
        [XmlElement("LabelField", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;

        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public DataSetReferenceItemsChoiceType[] ItemsElementName;
    }
}
