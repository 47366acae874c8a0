/*
 * Message plugin that sends each message by email, SMS or both, adding up the count each path
 * reports. SendMessage loops over the requested types. Email builds a UTF-8 plain-text MailMessage
 * from the SMTP configuration and the receiver's address. SMS hands the receiver's mobile number
 * to SmsGatewayClient. Both paths cast Receiver to User and share the sender-name and body
 * helpers.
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
    /// 短信交给短信网关(SmsGateway)。
    /// </summary>
    public class DefaultMessagePlugin : IMessagePlugin
    {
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
            // A null type list sends nothing and returns 0. A type other than Email or SMS is
            // skipped, and Email listed twice sends two mails.
            if (msgType == null) return 0;
            int count = 0;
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
            // The cast throws if Receiver is not a User, for example a plain id string.
            User receiver = (User)msg.Receiver;
            // The section is read on every send. Its From address becomes the mail's sender, while
            // the display name comes from the message's sender.
            SmtpSection smtp = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;

            using (MailMessage mail = new MailMessage())
            using (SmtpClient client = new SmtpClient())
            {
                mail.From = new MailAddress(smtp.From, GetSenderName(msg.Sender), Encoding.UTF8);
                mail.To.Add(new MailAddress(receiver.Email, receiver.UserName, Encoding.UTF8));
                mail.Subject = msg.Title;
                mail.SubjectEncoding = Encoding.UTF8;
                mail.Body = GetText(msg);
                mail.BodyEncoding = Encoding.UTF8;
                mail.IsBodyHtml = false;

                // Only a pickup-directory setting is copied onto the client; other delivery
                // methods rely on the client's own defaults.
                if (smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                {
                    // Mono 的 SmtpClient 不从配置读取投递方式和拾取目录，这里按配置设置
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    client.PickupDirectoryLocation = ResolveAppPath(smtp.SpecifiedPickupDirectory.PickupDirectoryLocation);
                }
                // Send exceptions propagate to the caller, so 1 is returned only after the mail
                // was handed off.
                client.Send(mail);
            }
            return 1;
        }
        #endregion

        #region 短信
        private int SendSms(Message msg)
        {
            User receiver = (User)msg.Receiver;
            // The gateway's return value is used directly as the count of messages sent.
            return new SmsGatewayClient().Send(receiver.MobilePhone, GetSenderName(msg.Sender), GetText(msg));
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// 发送者名称：发送者可能是用户或流程参与者
        /// </summary>
        private static string GetSenderName(object sender)
        {
            // Users give UserName and participants give Name. Any other sender gives its string
            // form, for example a Guid's text, and null gives an empty name.
            if (sender is User) return ((User)sender).UserName;
            if (sender is IParticipant) return ((IParticipant)sender).Name;
            return sender == null ? string.Empty : Convert.ToString(sender);
        }

        /// <summary>
        /// 消息正文：内容为空时用标题
        /// </summary>
        private static string GetText(Message msg)
        {
            // Convert.ToString turns null content into an empty string, so null and empty content
            // both fall back to the title.
            string text = Convert.ToString(msg.Content);
            return string.IsNullOrEmpty(text) ? msg.Title : text;
        }

        /// <summary>
        /// 相对路径(可带 ~/)按网站根目录解析
        /// </summary>
        private static string ResolveAppPath(string path)
        {
            // Rooted paths and empty values pass through unchanged. Otherwise, with base directory
            // /site/, the path ~/Mail loses its leading ~ and slash and becomes /site/Mail.
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path))
            {
                return path;
            }
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('~', '/', '\\')));
        }
        #endregion
    }
}
