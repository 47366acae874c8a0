/*
 * Top-left corner of a Tablix. Items holds the TablixCornerRows wrapper, not the rows themselves.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 左上角
    /// </summary>
    [Serializable]
    public partial class TablixCornerType
    {
        [XmlElement("TablixCornerRows", typeof(TablixCornerRowsType))]
        public object[] Items;
    }
}
