/*
 * Member names match the element names on CellContentsType.Items, which XmlSerializer pairs with
 * them by name.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// CellContentsType.Items 中各项的元素名
    /// </summary>
    [Serializable]
    [XmlType(IncludeInSchema = false)]
    public enum CellContentsItemsChoiceType
    {
        Textbox,
        Rectangle,
        ColSpan,
        RowSpan
    }
}
