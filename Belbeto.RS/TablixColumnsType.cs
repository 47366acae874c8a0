/*
 * Body column definitions in document order; every entry in Items is a TablixColumnType.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 主体的列集合
    /// </summary>
    [Serializable]
    public partial class TablixColumnsType
    {
        [XmlElement("TablixColumn", typeof(TablixColumnType))]
        public object[] Items;
    }
}
