using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 角的单元格；被合并的单元格没有内容，Items 为 null
    /// </summary>
    [Serializable]
    public partial class TablixCornerCellType
    {
        [XmlElement("CellContents", typeof(CellContentsType))]
        public object[] Items;
    }
}
