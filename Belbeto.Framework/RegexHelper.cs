/*
 * Maps a RegexType to the pattern and the message that a client-side validator reads from the
 * control. Both switches need a case for each new type, or that type validates nothing.
 */
using System;

namespace Belbeto.Framework
{
    /// <summary>
    /// 输入校验的正则表达式与提示：控件把它们写在 regex、errmsg 属性中，由客户端表单校验使用。
    /// </summary>
    public static class RegexHelper
    {
        /// <summary>
        /// 校验类型对应的正则表达式；不校验时为空串
        /// </summary>
        public static string BuildRegexExp(RegexType regexType)
        {
            switch (regexType)
            {
                case RegexType.Number:
                    // Optional minus, then an integer without leading zeros, then an optional
                    // fraction: "-0.5" and "12" pass, while "01" and "1." fail.
                    return @"^-?([1-9]\d*|0)(\.\d+)?$";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 校验类型对应的错误提示；不校验时为空串
        /// </summary>
        public static string BuildRegexMsg(RegexType regexType)
        {
            switch (regexType)
            {
                case RegexType.Number:
                    return "只能填写数字";
                default:
                    return string.Empty;
            }
        }
    }
}
