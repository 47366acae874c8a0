using System;
using System.Xml.Serialization;

namespace Belbeto.GanttLib.DataConfig
{
    //配置文件-自定义字段
    [Serializable()]
    [XmlType(TypeName = "custom_field")]
    public class CustomField
    {
        /// <summary>
        /// 字段显示名称
        /// </summary>
        [XmlAttribute("fieldName")]
        public string FieldName { get; set; }

        /// <summary>
        /// 字段类型
        /// </summary>
        [XmlAttribute("dataType")]
        public CustomDataType DataType { get; set; }

        /// <summary>
        /// 是否只读属性是 true 或 false 
        /// </summary>
        [XmlAttribute("isReadOnly")]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// 表达式是 在线编辑 radioButton checkBox
        /// </summary>
        [XmlAttribute("editMode")]
        public string EditMode { get; set; }

        /// <summary>
        /// 查询模版
        /// </summary>
        [XmlAttribute("query_template")]
        public string QueryTemplate { get; set; }

        /// <summary>
        /// 查询模板
        /// </summary>
        [XmlAttribute("tlvalue")]
        public string TLValue { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        [XmlAttribute("width")]
        public int Width { get; set; }
        /// <summary>
        /// Missing attributes deserialize as 0 for these integers.
        /// </summary>
        [XmlAttribute("precision")]
        public int Precision { get; set; }
        /// <summary>
        /// A value of 0 here means the attribute was absent or set to zero.
        /// </summary>
        [XmlAttribute("maxlen")]
        public int MaxLen { get; set; }
    }

    /// <summary>
    /// 用户配置-自定义字段
    /// </summary>
    [Serializable()]
    [XmlType(TypeName = "custom_usp")]
    public class CustomUSPInfo
    {
        //自定义字段的usp命令
        [XmlAttribute("command")]
        public string Command { get; set; }

        //自定义字段上的父容器
        [XmlAttribute("parent")]
        public string Parent { get; set; }
    }
}
