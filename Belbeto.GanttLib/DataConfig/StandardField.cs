using System;
using Belbeto.GanttLib.DataConfig;
using System.Xml.Serialization;

namespace Belbeto.GanttLib.DataConfig
{
    /// <summary>
    /// 配置文件-标准字段
    /// </summary>
    [Serializable()]
    [XmlType(TypeName = "standard_field")]
    public class StandardField
    {
        /// <summary>
        /// 字段显示名称
        /// </summary>
        [XmlAttribute("fieldName")]
        public string FieldName { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        [XmlAttribute("width")]
        public int Width { get; set; }

        /// <summary>
        /// 字段类型
        /// </summary>
        [XmlAttribute("dataType")]
        public string DataType { get; set; }

        /// <summary>
        /// 是否可编辑属性是 true 或 false 
        /// </summary>
        [XmlAttribute("editable")]
        public bool Editable { get; set; }

        /// <summary>
        /// 编辑模式(在线编辑 radioButton checkBox)
        /// </summary>
        [XmlAttribute("editMode")]
        public string EditMode { get; set; }

        /// <summary>
        /// 查询模版
        /// </summary>
        [XmlAttribute("query_template")]
        public string QueryTemplate { get; set; }
    }
}
