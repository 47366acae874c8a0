using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 单元格；被合并的单元格没有内容，Items 为 null
    /// </summary>
    [Serializable]
    public partial class TablixCellType
    {
        [XmlElement("CellContents", typeof(CellContentsType))]
        public object[] Items;
    }
}
