/*
 * One sort key. DirectionSpecified reports whether Direction appeared in the XML, because
 * Direction alone would read as Ascending either way.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 排序表达式：值表达式与方向
    /// </summary>
    [Serializable]
    public partial class SortExpressionType
    {
        public string Value;

        public SortExpressionTypeDirection Direction;

        [XmlIgnore]
        public bool DirectionSpecified;
    }
}
