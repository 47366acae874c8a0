/*
 * Names the element behind each entry of ReportParameterType.Items. Several entries are plain
 * strings, so this tag is the only way to tell Nullable from Hidden or MultiValue.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// ReportParameterType.Items 中各项的元素名
    /// </summary>
    [Serializable]
    [XmlType(IncludeInSchema = false)]
    public enum ReportParameterItemsChoiceType
    {
        DataType,
        Nullable,
        DefaultValue,
        AllowBlank,
        Prompt,
        ValidValues,
        Hidden,
        MultiValue
    }
}
