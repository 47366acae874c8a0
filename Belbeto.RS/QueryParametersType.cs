/*
 * Collection of QueryParameter elements belonging to one dataset query.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 查询参数集合
    /// </summary>
    [Serializable]
    public partial class QueryParametersType
    {
        [XmlElement("QueryParameter")]
        public QueryParameterType[] QueryParameter;
    }
}
