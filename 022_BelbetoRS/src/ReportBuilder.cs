/*
 * Loads RDL report definitions from disk and keeps them in a cache keyed by name, ignoring case.
 * GetReportByName cuts the requested name down to a bare file name and returns the cached Report
 * if there is one. Otherwise it finds the file under ReportDirectory, deserializes it through
 * LoadReport and stores the result. LoadReport picks one XmlSerializer per root namespace through
 * GetSerializer, so definitions in each RDL schema version share the same Report classes. Both
 * dictionaries are guarded by the one syncRoot lock, and ClearCache empties only the report cache.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Web.Hosting;
using System.Xml;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 报表定义的读取：按名称从报表目录读取 RDL 文件（名称.rdl）并反序列化为 Report，结果按名称缓存。
    /// 报表目录取 appSettings 的 ReportPath（可为 ~/ 开头的虚拟路径），未配置时为 ~/App_Data/Reports。
    /// 支持 RDL 2008、2010、2016 的命名空间。
    /// </summary>
    public static class ReportBuilder
    {
        /// <summary>
        /// 未配置 ReportPath 时的报表目录
        /// </summary>
        public const string DefaultReportPath = "~/App_Data/Reports";

        private static readonly object syncRoot = new object();
        /// <summary>
        /// Keys compare case-insensitively, so "Sales" and "SALES" share one entry.
        /// </summary>
        private static readonly Dictionary<string, Report> reports = new Dictionary<string, Report>(StringComparer.OrdinalIgnoreCase);
        // XmlSerializer 以自定义根构造时每次生成新程序集，故按命名空间缓存
        private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        /// <summary>
        /// 报表目录的物理路径
        /// </summary>
        public static string ReportDirectory
        {
            get
            {
                string path = ConfigurationManager.AppSettings["ReportPath"];
                if (string.IsNullOrEmpty(path))
                    path = DefaultReportPath;
                // Paths starting with ~ or / are treated as virtual. Outside ASP.NET hosting
                // MapPath returns null, so a ~ path falls back to the application base directory:
                // ~/App_Data/Reports becomes the base directory combined with App_Data/Reports. A
                // / path that cannot be mapped is returned unchanged.
                if (path.StartsWith("~") || path.StartsWith("/"))
                {
                    string mapped = HostingEnvironment.MapPath(path);
                    if (mapped != null)
                        return mapped;
                    if (path.StartsWith("~"))
                        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('~', '/'));
                }
                return path;
            }
        }

        /// <summary>
        /// 按名称取报表定义；名称可带目录（/文件夹/报表）与扩展名 .rdl，只取最后的文件名。
        /// </summary>
        /// <param name="reportName">报表名称</param>
        /// <returns>报表定义</returns>
        public static Report GetReportByName(string reportName)
        {
            if (string.IsNullOrEmpty(reportName))
                throw new ArgumentNullException("reportName", "报表名称不能为空");
            // Example: "\Sales\Monthly.RDL" becomes "/Sales/Monthly.RDL", then "Monthly.RDL", then
            // "Monthly". An empty name is also rejected with ArgumentNullException.
            string name = reportName.Replace('\\', '/');
            name = name.Substring(name.LastIndexOf('/') + 1);
            if (name.EndsWith(".rdl", StringComparison.OrdinalIgnoreCase))
                name = name.Substring(0, name.Length - 4);

            lock (syncRoot)
            {
                Report report;
                if (reports.TryGetValue(name, out report))
                    return report;
            }

            // The file is read outside the lock. If two lookups for the same uncached name run at
            // once, both load the file, and the later assignment is the one left in the cache.
            string fileName = Path.Combine(ReportDirectory, name + ".rdl");
            if (!File.Exists(fileName))
                throw new FileNotFoundException("报表“" + name + "”不存在", fileName);

            Report loaded;
            using (FileStream stream = File.OpenRead(fileName))
            {
                loaded = LoadReport(stream);
            }
            lock (syncRoot)
            {
                reports[name] = loaded;
            }
            return loaded;
        }

        /// <summary>
        /// 从流中读取报表定义（RDL）
        /// </summary>
        public static Report LoadReport(Stream stream)
        {
            XmlReaderSettings settings = new XmlReaderSettings { IgnoreComments = true, DtdProcessing = DtdProcessing.Prohibit };
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                // MoveToContent skips the declaration, whitespace and comments to reach the root
                // element; a DOCTYPE raises XmlException because DTD processing is prohibited.
                reader.MoveToContent();
                if (reader.LocalName != "Report")
                    throw new InvalidDataException("不是有效的报表定义：根元素为 " + reader.LocalName);
                // The root's namespace URI alone picks the serializer, so a Report root in any
                // namespace is accepted here.
                XmlSerializer serializer = GetSerializer(reader.NamespaceURI);
                return (Report)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// 清除报表缓存（报表文件修改后调用）
        /// </summary>
        public static void ClearCache()
        {
            lock (syncRoot)
            {
                // Serializers held in the separate namespace cache are kept.
                reports.Clear();
            }
        }

        private static XmlSerializer GetSerializer(string ns)
        {
            lock (syncRoot)
            {
                XmlSerializer serializer;
                if (!serializers.TryGetValue(ns, out serializer))
                {
                    XmlRootAttribute root = new XmlRootAttribute("Report") { Namespace = ns };
                    serializer = new XmlSerializer(typeof(Report), null, new Type[0], root, ns);
                    serializers.Add(ns, serializer);
                }
                return serializer;
            }
        }
    }
}
