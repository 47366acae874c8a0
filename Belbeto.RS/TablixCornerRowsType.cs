/*
 * Corner rows in document order; every entry in Items is a TablixCornerRowType.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 角的行集合
    /// </summary>
    [Serializable]
    public partial class TablixCornerRowsType
    {
        [XmlElement("TablixCornerRow", typeof(TablixCornerRowType))]
        public object[] Items;
    }
}
