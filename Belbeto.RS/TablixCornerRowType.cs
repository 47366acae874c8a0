/*
 * One corner row; each TablixCornerCell child becomes a TablixCornerCellType entry in Items.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 角的行
    /// </summary>
    [Serializable]
    public partial class TablixCornerRowType
    {
        [XmlElement("TablixCornerCell", typeof(TablixCornerCellType))]
        public object[] Items;
    }
}
