/*
 * A row's cells as objects in column order; every entry is a TablixCellType, the only mapped
 * element.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 行的单元格集合
    /// </summary>
    [Serializable]
    public partial class TablixCellsType
    {
        [XmlElement("TablixCell", typeof(TablixCellType))]
        public object[] Items;
    }
}
