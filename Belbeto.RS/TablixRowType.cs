/*
 * Body row: Height arrives as a string and TablixCells as TablixCellsType, both in Items, so test
 * each entry's type.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 主体的行：行高（Height）与单元格（TablixCells）
    /// </summary>
    [Serializable]
    public partial class TablixRowType
    {
        [XmlElement("Height", typeof(string))]
        [XmlElement("TablixCells", typeof(TablixCellsType))]
        public object[] Items;
    }
}
