/*
 * Fixed values; an element marked xsi:nil becomes a null entry rather than an empty string.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 固定值列表
    /// </summary>
    [Serializable]
    public partial class ValuesType
    {
        [XmlElement("Value", IsNullable = true)]
        public string[] Value;
    }
}
