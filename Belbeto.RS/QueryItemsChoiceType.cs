/*
 * Names paired index by index with QueryType.Items, which separate its three string elements from
 * QueryParameters.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// QueryType.Items 中各项的元素名
    /// </summary>
    [Serializable]
    [XmlType(IncludeInSchema = false)]
    public enum QueryItemsChoiceType
    {
        DataSourceName,
        CommandType,
        CommandText,
        QueryParameters
    }
}
