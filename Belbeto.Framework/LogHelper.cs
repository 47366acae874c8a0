/*
 * Writes application log records through log4net to one of three named loggers, whose appenders
 * come from the XML configuration loaded once in the static constructor. The exception and message
 * methods wrap their input in a PortalLog built by CreatePortalLog. That record gets a new id, the
 * current time and a client address from GetClientIPv4. The file methods pass plain text instead.
 * Exception text is flattened across the whole inner-exception chain by ParseMessage, and
 * overloads without user parameters read the current web user name, falling back to an empty
 * string.
 */
using log4net;
using log4net.Core;
using System;
using System.Net;
using System.Web;

namespace Belbeto.Framework
{

    public class LogHelper
    {
        private const string AUTHSESSIONFLAG = ".AUTHKPMS";

        /// <summary>
        /// These names are passed to LogManager.GetLogger, so they must match logger names in the
        /// log4net configuration for records to reach the intended appenders.
        /// </summary>
        private const string DBERRORLOGER = "DBErrorLogger";
        private const string EMAILLOGER = "EmailLogger";
        private const string FILELOGER = "FileLogger";

        /// <summary>
        /// Static, so it is shared by every request for the life of the process: once one reverse
        /// DNS lookup is measured as slower than three seconds, GetClientIPv4 stops doing that
        /// lookup and records only the IPv4 address.
        /// </summary>
        private static bool GetHostTimeOut;

        static LogHelper()
        {
            GetHostTimeOut = false;
            try
            {
                // Reads the log4net section of the application configuration once, before any
                // member is first used; the exception is swallowed so a bad configuration never
                // stops the type from loading.
                log4net.Config.XmlConfigurator.Configure();

            }
            catch { }
        }

        /// <summary>
        /// 异常
        /// </summary>
        /// <param name="ex"></param>
        public static void HandleException(Exception ex)
        {
            string userName = string.Empty;
            string userId = string.Empty;

            // Outside a web request the HttpContext property chain throws; the catch keeps the
            // name empty so the record is still written.
            try
            {
                userName = HttpContext.Current.User.Identity.Name;
            }
            catch { }

            ILog log = LogManager.GetLogger(LogHelper.DBERRORLOGER);

            // The category name doubles as the title, and ParseMessage supplies the message with
            // every inner exception appended.
            PortalLog portallog = CreatePortalLog(LogCategory.PortalException, LogCategory.PortalException.ToString(), ParseMessage(ex), string.Empty, userName, userId);

            // The PortalLog object itself is the logged message, so a layout such as MyLayout can
            // read its properties into columns.
            log.Error(portallog);
        }

        /// <summary>
        /// 异常
        /// </summary>
        /// <param name="ex"></param>
        public static void HandleException(string tiltle,Exception ex)
        {
            string userName = string.Empty;
            string userId = string.Empty;

            try
            {
                userName = HttpContext.Current.User.Identity.Name;
            }
            catch { }

            ILog log = LogManager.GetLogger(LogHelper.DBERRORLOGER);

            // Same as the overload above except that the caller's title replaces the category
            // name.
            PortalLog portallog = CreatePortalLog(LogCategory.PortalException, tiltle, ParseMessage(ex), string.Empty, userName, userId);

            log.Error(portallog);
        }

        /// <summary>
        /// 写入普通日志
        /// </summary>
        /// <param name="message"></param>
        public static void WriteLog(string title, string message)
        {
            string userName = string.Empty;
            string userId = string.Empty;

            try
            {
                userName = HttpContext.Current.User.Identity.Name;
            }
            catch { }

            ILog log = LogManager.GetLogger(LogHelper.DBERRORLOGER);

            // Ordinary messages share the database logger and Error level with exceptions; they
            // are told apart by the category and Flag that CreatePortalLog sets.
            PortalLog portallog = CreatePortalLog(LogCategory.PortalLog, title, message, string.Empty, userName, userId);

            log.Error(portallog);
        }

        /// <summary>
        /// A null or empty bizId ends up as an empty string in the record.
        /// </summary>
        public static void WriteLog(string title, string message, string userId, string userName, string bizId = null)
        {
            ILog log = LogManager.GetLogger(LogHelper.DBERRORLOGER);

            PortalLog portallog = CreatePortalLog(LogCategory.PortalLog, title, message, bizId, userId, userName);

            log.Error(portallog);
        }

        /// <summary>
        /// 写入数据库一场日志
        /// </summary>
        /// <param name="ex"></param>
        public static void WriteError(Exception ex)
        {
            string userName = string.Empty;
            string userId = string.Empty;

            try
            {
                userName = HttpContext.Current.User.Identity.Name;
            }
            catch { }

            ILog log = LogManager.GetLogger(LogHelper.DBERRORLOGER);

            PortalLog portallog = CreatePortalLog(LogCategory.PortalException, LogCategory.PortalException.ToString(), ParseMessage(ex), string.Empty, userName, userId);

            log.Error(portallog);
        }

        public static void WriteError(Exception ex, string userId, string userName, string bizId = null)
        {
            ILog log = LogManager.GetLogger(LogHelper.DBERRORLOGER);

            PortalLog portallog = CreatePortalLog(LogCategory.PortalException, LogCategory.PortalException.ToString(), ParseMessage(ex), bizId, userId, userName);

            log.Error(portallog);
        }

        /// <summary>
        ///  发送邮件
        /// </summary>
        /// <param name="ex"></param>
        public static void SendEmail(Exception ex)
        {
            // Fatal level on the email logger; what is actually sent depends on the appender
            // configured for that logger name, and the user fields stay empty.
            ILog log = LogManager.GetLogger(LogHelper.EMAILLOGER);
            PortalLog portallog = CreatePortalLog(LogCategory.PortalException, LogCategory.PortalException.ToString(), ParseMessage(ex), string.Empty, string.Empty, string.Empty);

            log.Fatal(portallog);
        }

        public static void SendEmail(Exception ex, string userId, string userName, string bizId = null)
        {
            ILog log = LogManager.GetLogger(LogHelper.EMAILLOGER);
            PortalLog portallog = CreatePortalLog(LogCategory.PortalException, LogCategory.PortalException.ToString(), ParseMessage(ex), bizId, userId, userName);

            log.Fatal(portallog);
        }

        /// <summary>
        /// 写入文本日志
        /// </summary>
        /// <param name="message"></param>
        public static void WriteFileLog(string message)
        {
            // The file logger receives the raw string, not a PortalLog, so its layout sees plain
            // text.
            ILog log = LogManager.GetLogger(LogHelper.FILELOGER);

            log.Info(message);
        }

        public static void WriteFileLog(string message, Exception ex)
        {
            ILog log = LogManager.GetLogger(LogHelper.FILELOGER);

            // log4net keeps the exception beside the message, so no ParseMessage flattening is
            // done here.
            log.Error(message, ex);
        }

        /// <summary>
        /// 创建日志对象
        /// </summary>
        /// <param name="category"></param>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="bizId"></param>
        /// <returns></returns>
        private static PortalLog CreatePortalLog(LogCategory category,string title, string message, string bizId,string userId,string userName)
        {
            PortalLog log = new PortalLog();

            // A fresh upper-case GUID string, giving each record a distinct key.
            log.LogId = Guid.NewGuid().ToString().ToUpper();
            log.LogCategory = category.ToString();
            log.Title = title;
            log.LogMessage = message;
            // May be an empty string when no request is available or address resolution fails.
            log.MachineName = GetClientIPv4();
            log.BizId = string.IsNullOrEmpty(bizId) ? string.Empty : bizId;
            log.CreateUserId = userId;
            log.CreateUserName = userName;
            log.CreateDate = DateTime.Now;

            // PortalLog's Flag uses 0 for unhandled and 1 for handled, so ordinary entries start
            // as handled and exceptions as unhandled.
            if (category == LogCategory.PortalLog)
            {
                log.Flag = 1;
            }
            else
            {
                log.Flag = 0;
            }

            return log;
        }

        /// <summary>
        /// 格式化错误信息
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private static String ParseMessage(Exception ex)
        {
            // Starts as null, so a null exception returns null; on the first append C#
            // concatenation treats the null as empty. An exception with one inner exception yields
            // its message, the separator and its stack trace, then the same three parts for the
            // inner one, with no delimiter between the blocks.
            string message = null;

            while (ex != null)
            {
                message += ex.Message + "Source：" + ex.StackTrace;
                ex = ex.InnerException;

            }

            return message;
        }


        private static string GetClientIPv4()
        {
            string IP = string.Empty;
            string hostName = string.Empty;

            try
            {
                // With a Via header present, the first entry of the comma-separated
                // X-Forwarded-For list is taken as the client, otherwise REMOTE_ADDR. If Via is
                // set without X-Forwarded-For, Split throws and the catch returns an empty string.
                if (HttpContext.Current.Request.ServerVariables["HTTP_VIA"] != null)
                {

                    IP = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].Split(',')[0];
                }
                else
                {
                    IP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                // A literal address is returned by GetHostAddresses without a DNS query, and only
                // the first IPv4 (InterNetwork) entry is used.
                foreach (IPAddress iPAddress in Dns.GetHostAddresses(IP))
                {
                    if (iPAddress.AddressFamily.ToString() == "InterNetwork")
                    {
                        if (!GetHostTimeOut)
                        {
                            TimeSpan start = new TimeSpan(DateTime.Now.Ticks);
                            hostName = iPAddress.ToString() + "," + Dns.GetHostEntry(IP).HostName;
                            TimeSpan end = new TimeSpan(DateTime.Now.Ticks);
                            // Seconds is the whole-second part of the difference: a 4.5-second
                            // lookup gives 4 and sets the flag, while 3.9 seconds gives 3 and does
                            // not.
                            TimeSpan sp = start.Subtract(end).Duration();
                            int sec = sp.Seconds;
                            if (sec > 3)
                            {
                                GetHostTimeOut = true;
                            }
                        }
                        else
                        {
                            hostName = iPAddress.ToString();
                        }
                        break;
                    }
                }

                if (hostName != string.Empty)
                {
                    return hostName;
                }

                // Reached when the forward step found no IPv4 address, for example an IPv6
                // REMOTE_ADDR; the reverse entry's list is searched instead, and this path ignores
                // the timeout flag.
                foreach (IPAddress ipa in Dns.GetHostEntry(IP).AddressList)
                {
                    if (ipa.AddressFamily.ToString() == "InterNetwork")
                    {
                        hostName = ipa.ToString() + "," + Dns.GetHostEntry(IP).HostName;
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return hostName;
        }

        /// <summary>
        /// Member names are stored as text in PortalLog.LogCategory and used as the default title,
        /// so renaming one changes what is written.
        /// </summary>
        public enum LogCategory
        {
            /// <summary>
            /// 系统异常
            /// </summary>
            PortalException,

            /// <summary>
            /// 系统日志
            /// </summary>
            PortalLog


        }
    }
}
