/*
 * Rectangle report item with a Name attribute and nested ReportItems, which CollectTablixs
 * searches recursively for Tablix regions.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 矩形报表项，可包含其他报表项
    /// </summary>
    [Serializable]
    public partial class RectangleType
    {
        [XmlAttribute(DataType = "normalizedString")]
        public string Name;
        /// <summary>
        /// 矩形内的报表项
        /// </summary>
        public ReportItemsType ReportItems;
    }
}
