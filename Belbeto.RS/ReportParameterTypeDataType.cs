/*
 * Values of a parameter's DataType element; the element text must match a member name exactly,
 * including case.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 报表参数的数据类型
    /// </summary>
    [Serializable]
    public enum ReportParameterTypeDataType
    {
        Boolean,
        DateTime,
        Integer,
        Float,
        String
    }
}
