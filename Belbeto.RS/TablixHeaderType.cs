/*
 * Member header: Size arrives as a string and CellContents as CellContentsType, so check each
 * entry's type rather than relying on its position.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 成员的表头：Items 依次为尺寸（Size）与内容（CellContents）
    /// </summary>
    [Serializable]
    public partial class TablixHeaderType
    {
        [XmlElement("Size", typeof(string))]
        [XmlElement("CellContents", typeof(CellContentsType))]
        public object[] Items;
    }
}
