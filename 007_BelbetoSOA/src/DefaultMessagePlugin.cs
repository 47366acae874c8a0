/*
 * Sends a workflow Message to a single User receiver as e-mail, SMS or both, and returns how many
 * were sent. SendMessage walks the requested types and calls SendEmail or SendSms once for each
 * entry. Both first get the receiver through GetReceiver and build the body and sender name with
 * GetText and GetSenderName. E-mail settings come from the smtp configuration section, and SMS
 * goes through a gateway that writes to an outbox file; ResolveAppPath turns relative pickup and
 * outbox paths into paths under the application base directory. A missing receiver, address or
 * phone number throws instead of returning zero.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Text;
using Belbeto.Organization.Standard;
using Belbeto.XPDL.Common;
using SmsGateway;

namespace Belbeto.SOA
{
    /// <summary>
    /// 默认消息插件(未配置 MsgPluginAssembly/MsgPluginClassName 时载入)：
    /// 邮件通过 System.Net.Mail.SmtpClient 按 Web.config 的 system.net/mailSettings 发送
    /// (投递方式为拾取目录时，相对路径按网站根目录解析)；
    /// 短信交给短信网关(SmsGateway)，发件箱文件由 appSettings 的 SmsOutboxFile 指定。
    /// </summary>
    public class DefaultMessagePlugin : IMessagePlugin
    {
        /// <summary>
        /// 短信发件箱文件的配置项
        /// </summary>
        public const string SmsOutboxSetting = "SmsOutboxFile";

        /// <summary>
        /// 未配置时的短信发件箱文件(相对网站根目录)
        /// </summary>
        public const string DefaultSmsOutbox = "App_Data/Sms/outbox.txt";

        /// <see cref="ISOAPlugin.PluginName"/>
        public string PluginName
        {
            get { return "默认消息插件"; }
        }

        /// <summary>
        /// 处理的应用标记：默认插件不限应用，处理所有表单的消息，故为空
        /// </summary>
        public string[] HandleAppFlag
        {
            get { return new string[0]; }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="msg">消息对象，接收者须为用户</param>
        /// <param name="msgType">消息类型，可同时发邮件和短信</param>
        /// <returns>发出的消息条数</returns>
        public int SendMessage(Message msg, params MessageType[] msgType)
        {
            // A null array sends nothing and returns 0. Entries are not de-duplicated, so { Email,
            // Email } sends two mails and returns 2, and types other than Email and SMS add
            // nothing.
            if (msgType == null) return 0;
            int count = 0;
            // An exception from one channel leaves the loop, so the count for channels already
            // sent is not returned.
            foreach (MessageType type in msgType)
            {
                switch (type)
                {
                    case MessageType.Email:
                        count += SendEmail(msg);
                        break;
                    case MessageType.SMS:
                        count += SendSms(msg);
                        break;
                }
            }
            return count;
        }

        #region 邮件
        private int SendEmail(Message msg)
        {
            User receiver = GetReceiver(msg);
            if (string.IsNullOrEmpty(receiver.Email))
            {
                throw new Exception(string.Format("用户“{0}”没有电子邮件地址。", receiver.UserName));
            }

            User senderUser = msg.Sender as User;
            string senderName = GetSenderName(msg.Sender);
            SmtpSection smtp = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
            // The From address is the configured smtp from if there is one, then the sending
            // user's own e-mail; if neither exists, an exception is thrown before any mail is
            // built.
            string from = smtp == null ? null : smtp.From;
            if (string.IsNullOrEmpty(from) && senderUser != null)
            {
                from = senderUser.Email;
            }
            if (string.IsNullOrEmpty(from))
            {
                throw new Exception("未配置发件人地址(system.net/mailSettings/smtp 的 from)。");
            }

            using (MailMessage mail = new MailMessage())
            using (SmtpClient client = new SmtpClient())
            {
                mail.From = new MailAddress(from, senderName, Encoding.UTF8);
                // Reply-To is added only when the sender's address differs from From, compared
                // without case, so a mail whose From already is the sender's address gets no
                // second copy as Reply-To.
                if (senderUser != null && !string.IsNullOrEmpty(senderUser.Email)
                    && string.Compare(senderUser.Email, from, true) != 0)
                {
                    mail.ReplyToList.Add(new MailAddress(senderUser.Email, senderUser.UserName, Encoding.UTF8));
                }
                mail.To.Add(new MailAddress(receiver.Email, receiver.UserName, Encoding.UTF8));
                mail.Subject = msg.Title;
                mail.SubjectEncoding = Encoding.UTF8;
                mail.Body = GetText(msg);
                mail.BodyEncoding = Encoding.UTF8;
                mail.IsBodyHtml = false;

                if (smtp != null && smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                {
                    // Mono 的 SmtpClient 不从配置读取投递方式和拾取目录，这里按配置设置
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    client.PickupDirectoryLocation = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
                }
                // This checks the client rather than the section, so a pickup directory set either
                // way gets its relative path resolved and its folder created before Send writes
                // into it.
                if (client.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                {
                    client.PickupDirectoryLocation = ResolveAppPath(client.PickupDirectoryLocation);
                    if (!Directory.Exists(client.PickupDirectoryLocation))
                    {
                        Directory.CreateDirectory(client.PickupDirectoryLocation);
                    }
                }
                client.Send(mail);
            }
            return 1;
        }
        #endregion

        #region 短信
        private int SendSms(Message msg)
        {
            User receiver = GetReceiver(msg);
            if (string.IsNullOrEmpty(receiver.MobilePhone))
            {
                throw new Exception(string.Format("用户“{0}”没有手机号码。", receiver.UserName));
            }
            // The configured outbox file is used first; an empty or missing setting falls back to
            // DefaultSmsOutbox, and either one is resolved against the application base directory.
            string outbox = ConfigurationManager.AppSettings[SmsOutboxSetting];
            if (string.IsNullOrEmpty(outbox))
            {
                outbox = DefaultSmsOutbox;
            }
            SmsGatewayClient gateway = new SmsGatewayClient(ResolveAppPath(outbox));
            string text = GetText(msg);
            // The title is added in 【】 only when it differs from the body. For example, Title A
            // with empty content gives body A and no prefix, while content B gives 【A】B.
            if (!string.IsNullOrEmpty(msg.Title) && string.Compare(msg.Title, text) != 0)
            {
                text = "【" + msg.Title + "】" + text;
            }
            // The count is whatever the gateway reports for this send, not a fixed 1.
            return gateway.Send(receiver.MobilePhone, GetSenderName(msg.Sender), text);
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// 接收者：NotificationMgr 按用户逐个发送，接收者为 User
        /// </summary>
        private static User GetReceiver(Message msg)
        {
            User receiver = msg.Receiver as User;
            if (receiver == null)
            {
                throw new Exception("消息没有接收用户。");
            }
            return receiver;
        }

        /// <summary>
        /// 发送者名称：发送者可能是用户或流程参与者
        /// </summary>
        private static string GetSenderName(object sender)
        {
            // User is tested before IParticipant, so an object that is both gives its UserName; a
            // null sender gives an empty name.
            if (sender is User) return ((User)sender).UserName;
            if (sender is IParticipant) return ((IParticipant)sender).Name;
            return sender == null ? string.Empty : Convert.ToString(sender);
        }

        /// <summary>
        /// 消息正文：内容为空时用标题
        /// </summary>
        private static string GetText(Message msg)
        {
            string text = Convert.ToString(msg.Content);
            return string.IsNullOrEmpty(text) ? msg.Title : text;
        }

        /// <summary>
        /// 相对路径(可带 ~/)按网站根目录解析
        /// </summary>
        private static string ResolveAppPath(string path)
        {
            // Null, empty and rooted paths are returned unchanged.
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path))
            {
                return path;
            }
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('~', '/', '\\')));
        }
        #endregion
    }
}
