/*
 * Sort order parsed from the Direction element text; Ascending is the enum's default value.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 排序方向
    /// </summary>
    [Serializable]
    public enum SortExpressionTypeDirection
    {
        Ascending,
        Descending
    }
}
