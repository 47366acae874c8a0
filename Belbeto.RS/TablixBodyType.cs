/*
 * Tablix body model: TablixColumns and TablixRows children both land in Items and are told apart
 * by their runtime type.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 主体：列宽与行
    /// </summary>
    [Serializable]
    public partial class TablixBodyType
    {
        [XmlElement("TablixColumns", typeof(TablixColumnsType))]
        [XmlElement("TablixRows", typeof(TablixRowsType))]
        public object[] Items;
    }
}
