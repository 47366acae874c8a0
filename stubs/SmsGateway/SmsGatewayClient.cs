// Stand-in for an SMS gateway (no real gateway is reachable here): the portal's message plugin
// (Belbeto.SOA.DefaultMessagePlugin) hands each short message to this client, which appends it as
// one tab-separated line "time, mobile number, sender, text" to its outbox file, App_Data/Sms/outbox.txt
// under the web site.
using System;
using System.IO;
using System.Text;

namespace SmsGateway
{
    public class SmsGatewayClient
    {
        private static readonly object fileLock = new object();

        private readonly string outboxFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Sms", "outbox.txt");

        /// <summary>
        /// "Sends" one short message by appending it to the outbox file; returns the number of messages accepted (1).
        /// </summary>
        public int Send(string mobile, string sender, string text)
        {
            string line = string.Join("\t", new string[]
            {
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                OneLine(mobile),
                OneLine(sender),
                OneLine(text)
            });
            lock (fileLock)
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(outboxFile));
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);
                File.AppendAllText(outboxFile, line + Environment.NewLine, new UTF8Encoding(false));
            }
            return 1;
        }

        private static string OneLine(string value)
        {
            if (value == null) return string.Empty;
            return value.Replace("\r", " ").Replace("\n", " ").Replace("\t", " ");
        }
    }
}
