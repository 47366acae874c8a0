/*
 * Items and ItemsElementName are parallel arrays of equal length; ColSpan and RowSpan both hold
 * strings, so the entry at the same index in ItemsElementName decides which element each one
 * becomes.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 单元格内容：报表项（文本框等）与合并的列数、行数
    /// </summary>
    [Serializable]
    public partial class CellContentsType
    {
        [XmlElement("Textbox", typeof(TextboxType))]
        [XmlElement("Rectangle", typeof(RectangleType))]
        [XmlElement("ColSpan", typeof(string))]
        [XmlElement("RowSpan", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;

        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public CellContentsItemsChoiceType[] ItemsElementName;
    }
}
