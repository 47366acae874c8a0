/*
 * Dataset query: three string children share one type, so ItemsElementName runs parallel to Items
 * and names each entry. GetQuerySql looks up CommandText by that name rather than by type.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 数据集的查询：数据源名称、命令文本与查询参数
    /// </summary>
    [Serializable]
    public partial class QueryType
    {
        [XmlElement("DataSourceName", typeof(string))]
        [XmlElement("CommandType", typeof(string))]
        [XmlElement("CommandText", typeof(string))]
        [XmlElement("QueryParameters", typeof(QueryParametersType))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;

        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public QueryItemsChoiceType[] ItemsElementName;
    }
}
