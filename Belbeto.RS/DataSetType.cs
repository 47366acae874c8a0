/*
 * XML-serialized dataset element whose Items array holds its Query and Filters children in
 * document order, next to a Name attribute.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 数据集：查询（Query）与筛选（Filters）
    /// </summary>
    [Serializable]
    public partial class DataSetType
    {
        [XmlElement("Query", typeof(QueryType))]
        [XmlElement("Filters", typeof(FiltersType))]
        public object[] Items;

        [XmlAttribute(DataType = "normalizedString")]
        public string Name;
    }
}
