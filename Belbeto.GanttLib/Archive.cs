/*
 * Loads Config/GanttMapping.xml from the application base directory once, in the static
 * constructor, and keeps it in XmlMapping. LoadConfig deserializes that document into DataConfigs
 * through an XmlNodeReader and XmlSerializer. The DataConfigs property calls LoadConfig on every
 * get.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Belbeto.GanttLib.DataConfig;
using Belbeto.Framework;

namespace Belbeto.GanttLib
{
    public class Archive
    {
        static Archive()
        {
            dataConfigs = null;
            const string GanttMappingPath = @"Config/GanttMapping.xml";    //XML映射文件地址

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external resources that the file references are not fetched during
            // Load.
            xmlDoc.XmlResolver = null;
            // A missing or malformed file throws here, and that surfaces as a
            // TypeInitializationException on the first use of Archive.
            xmlDoc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GanttMappingPath));
            XmlMapping = xmlDoc;
        }

        #region 序列化字段配置模版缓存类

        private static XmlDocument XmlDoc;
        /// <summary>
        /// 获取XmlMapping对象
        /// </summary>
        public static XmlDocument XmlMapping
        {
            get { return Archive.XmlDoc; }
            set { Archive.XmlDoc = value; }
        }

        //加载XML文件
        public static DataConfig.DataConfigs LoadConfig()
        {
            SerializeObjectWrapper osw = new SerializeObjectWrapper();    //实例化序列化对象
            XmlSerializer XmlSer = new XmlSerializer(typeof(DataConfigs));
            DataConfigs configs = new DataConfigs();

            //反序列化xml文件,生成GanttDataConfigs结果集
            using (XmlReader reader = new XmlNodeReader(XmlMapping))
            {
                try
                {
                    configs = (DataConfigs)XmlSer.Deserialize(reader);
                }
                catch (Exception)
                {
                    throw new Exception("序列化XML文件失败，请检查GanttMapping.xml格式是否正确");
                }
            }
            return configs;
        }

        public static DataConfig.DataConfigs dataConfigs;

        public static DataConfig.DataConfigs DataConfigs
        {
            get 
            {
                // Each read deserializes XmlMapping again and overwrites dataConfigs, so a value
                // assigned through the setter is replaced on the next get.
                dataConfigs = LoadConfig();
                return dataConfigs; 
            }
            set 
            {
                dataConfigs = value; 
            }
        }
        #endregion
    }
}
