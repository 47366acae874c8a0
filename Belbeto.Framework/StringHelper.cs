using System;
using System.Collections.Generic;
using System.Linq;

namespace Belbeto.Framework
{
    /// <summary>
    /// 字符串与数据值的转换。
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Reads a flag from a data value: a bool as it is, a number as true when not 0, text
        /// "true"/"yes"/"y"/"on" (any case) or a non-zero number as true; null, DBNull and
        /// anything else give false.
        /// </summary>
        public static bool ParseBool(this object value)
        {
            if (value == null || value == DBNull.Value)
                return false;
            if (value is bool)
                return (bool)value;
            if (value is IConvertible && !(value is string) && !(value is char) && !(value is DateTime))
                return Convert.ToDecimal(value) != 0m;

            string text = Convert.ToString(value).Trim();
            decimal number;
            if (decimal.TryParse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out number))
                return number != 0m;
            switch (text.ToLowerInvariant())
            {
                case "true":
                case "yes":
                case "y":
                case "on":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 数据值的显示文本：null、DBNull 为空串，日期为 yyyy-MM-dd，其余为 Convert.ToString 的结果。
        /// </summary>
        public static string Format(this object value)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd");
            return Convert.ToString(value);
        }

        /// <summary>
        /// 比较两个列表的元素是否相同（不计顺序、计重复）；两个都为 null 视为相同。
        /// </summary>
        public static bool CompareList<T>(List<T> first, List<T> second)
        {
            return CompareList<T>(first, second, false);
        }

        /// <summary>
        /// 比较两个列表的元素是否相同；isOrdered 为 true 时还要求顺序一致（如外键的列对应关系）。
        /// 两个都为 null 视为相同，仅一个为 null 视为不同。
        /// </summary>
        public static bool CompareList<T>(List<T> first, List<T> second, bool isOrdered)
        {
            if (first == null || second == null)
                return first == null && second == null;
            if (first.Count != second.Count)
                return false;
            if (isOrdered)
                return first.SequenceEqual(second);
            return first.OrderBy(s => s).SequenceEqual(second.OrderBy(s => s));
        }
    }
}
