/*
 * XML serialization model for a report's item collection: each Tablix, Rectangle or Textbox child
 * becomes one Items entry in document order, typed by its element name.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 报表项集合：Tablix（表、矩阵、列表）、矩形（可再包含报表项）与文本框；其他报表项忽略。
    /// </summary>
    [Serializable]
    public partial class ReportItemsType
    {
        [XmlElement("Tablix", typeof(TablixType))]
        [XmlElement("Rectangle", typeof(RectangleType))]
        [XmlElement("Textbox", typeof(TextboxType))]
        public object[] Items;
    }
}
