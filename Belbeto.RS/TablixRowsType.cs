/*
 * Body rows in document order; every entry in Items is a TablixRowType.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 主体的行集合
    /// </summary>
    [Serializable]
    public partial class TablixRowsType
    {
        [XmlElement("TablixRow", typeof(TablixRowType))]
        public object[] Items;
    }
}
