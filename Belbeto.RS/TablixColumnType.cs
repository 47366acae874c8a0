/*
 * Column definition whose Width text is kept as an unparsed string inside Items.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 主体的列：Items[0] 为列宽（Width）
    /// </summary>
    [Serializable]
    public partial class TablixColumnType
    {
        [XmlElement("Width", typeof(string))]
        public object[] Items;
    }
}
