using System;
using System.Xml.Serialization;

namespace Belbeto.GanttLib.DataConfig
{
    /// <summary>
    /// 配置文件的USP单项
    /// </summary>
    [Serializable()]
    [XmlType(TypeName = "usp_config")]
    public class USP
    {
        /// <summary>
        /// USP类型
        /// </summary>
        [XmlAttribute("category")]
        public USPCategory Category { get; set; }

        /// <summary>
        /// Sql类型
        /// </summary>
        [XmlAttribute("sqlType")]
        public SqlType SQLType { get; set; }

        /// <summary>
        /// USP文件名称
        /// </summary>
        [XmlAttribute("fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// Lib名称
        /// </summary>
        [XmlAttribute("lib")]
        public string Lib { get; set; }

        /// <summary>
        /// USP名称
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// 命令
        /// </summary>
        [XmlAttribute("command")]
        public string Command { get; set; }
    }
}
