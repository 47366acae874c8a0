/*
 * Collection of Filter elements, used both by datasets and by Tablix regions.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 筛选器集合
    /// </summary>
    [Serializable]
    public partial class FiltersType
    {
        [XmlElement("Filter")]
        public FilterType[] Filter;
    }
}
