/*
 * Reads RDL report definitions from App_Data/Reports under the application base directory and
 * caches them by name, ignoring case. The lock guards only the dictionary. On a miss the lock is
 * released, the file is read and deserialized, and the lock is taken again only to store the
 * result. Two concurrent first calls can therefore both parse the same file, and the later store
 * wins. ClearCache empties the dictionary, so the next call rereads the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 报表定义的读取：按名称从网站的 App_Data/Reports 读取 RDL 文件（名称.rdl）并反序列化为 Report，结果按名称缓存。
    /// 支持 RDL 2008、2010、2016 的命名空间。
    /// </summary>
    public static class ReportBuilder
    {
        private static readonly object syncRoot = new object();
        private static readonly Dictionary<string, Report> reports = new Dictionary<string, Report>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 按名称取报表定义
        /// </summary>
        /// <param name="name">报表名称</param>
        /// <returns>报表定义</returns>
        public static Report GetReportByName(string name)
        {
            lock (syncRoot)
            {
                Report report;
                if (reports.TryGetValue(name, out report))
                    return report;
            }

            Report loaded;
            // A missing file makes XmlReader.Create throw, so the exception reaches the caller and
            // nothing is cached for that name.
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Reports", name + ".rdl");
            using (XmlReader reader = XmlReader.Create(fileName, new XmlReaderSettings { IgnoreComments = true }))
            {
                reader.MoveToContent();
                // The namespace comes from the file's own root element, so the one Report type
                // deserializes whichever RDL namespace the document declares.
                XmlRootAttribute root = new XmlRootAttribute("Report") { Namespace = reader.NamespaceURI };
                loaded = (Report)new XmlSerializer(typeof(Report), null, new Type[0], root, reader.NamespaceURI).Deserialize(reader);
            }
            lock (syncRoot)
            {
                reports[name] = loaded;
            }
            return loaded;
        }

        /// <summary>
        /// 清除报表缓存（报表文件修改后调用）
        /// </summary>
        public static void ClearCache()
        {
            lock (syncRoot)
            {
                reports.Clear();
            }
        }
    }
}
