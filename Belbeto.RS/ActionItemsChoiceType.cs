/*
 * Member names match the element names on ActionType.Items, since XmlSerializer pairs them by
 * name.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// ActionType.Items 中各项的元素名
    /// </summary>
    [Serializable]
    [XmlType(IncludeInSchema = false)]
    public enum ActionItemsChoiceType
    {
        Hyperlink,
        Drillthrough,
        BookmarkLink
    }
}
