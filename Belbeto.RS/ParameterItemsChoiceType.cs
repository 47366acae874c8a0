/*
 * Parallel names for ParameterType.Items that tell Value entries from Omit entries, since both are
 * strings.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// ParameterType.Items 中各项的元素名
    /// </summary>
    [Serializable]
    [XmlType(IncludeInSchema = false)]
    public enum ParameterItemsChoiceType
    {
        Value,
        Omit
    }
}
