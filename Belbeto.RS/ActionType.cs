/*
 * ItemsElementName runs parallel to Items, naming each entry's element; Hyperlink and BookmarkLink
 * are both strings, so only that array tells XmlSerializer which to write.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 操作：超链接、钻取到报表或书签
    /// </summary>
    [Serializable]
    public partial class ActionType
    {
        [XmlElement("Hyperlink", typeof(string))]
        [XmlElement("Drillthrough", typeof(DrillthroughType))]
        [XmlElement("BookmarkLink", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;

        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ActionItemsChoiceType[] ItemsElementName;
    }
}
