/*
 * Lets an exception be logged as ex.HandleException(), which passes it unchanged to
 * LogHelper.HandleException.
 */
using System;

namespace Belbeto.Framework
{
    /// <summary>
    /// 异常的扩展方法。
    /// </summary>
    public static class ExceptionExtension
    {
        /// <summary>
        /// 记录异常（同 LogHelper.HandleException：写入异常日志，记下当前登录用户）。
        /// </summary>
        public static void HandleException(this Exception ex)
        {
            LogHelper.HandleException(ex);
        }
    }
}
