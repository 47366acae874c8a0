/*
 * Keeps only the element's text content; any attributes on the element are not mapped.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 可本地化的字符串（如参数提示、标签）
    /// </summary>
    [Serializable]
    public partial class StringLocIDType
    {
        [XmlText]
        public string Value;
    }
}
