/*
 * Reads the PanGu dictionary path and the default Lucene index directory from appSettings; a
 * missing key yields null, which is then passed on to PanGu initialisation or FSDirectory.Open.
 */
using System.Configuration;

namespace Belbeto.FullTextSearch
{
    public class PathSetting
    {
        /// <summary>
        /// 获取盘古分词字库文件xml路径
        /// </summary>
        public static string PanGuXmlPath
        {
            get
            {
                return ConfigurationManager.AppSettings["PanGuXmlPath"];
            }
        }

        /// <summary>
        /// 获取Lucene索引存储目录路径
        /// </summary>
        public static string LuceneIndexPath
        {
            get
            {
                return ConfigurationManager.AppSettings["LuceneIndexPath"];
            }
        }
    }
}
