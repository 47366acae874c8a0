using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Belbeto.GanttLib.DataConfig
{
    /// <summary>
    /// 配置文件-UI配置
    /// </summary>
    [Serializable()]
    [XmlType(TypeName = "setting")]
    public class UISetting
    {
        /// <summary>
        /// 当前版本
        /// </summary>
        [XmlAttribute("versionCode")]
        public string VersionCode { get; set; }
        /// <summary>
        /// 版本类型规则：Contr版本、规划版本
        /// </summary>
        [XmlAttribute("versionType")]
        public VersionType VersionType { get; set; }
        /// <summary>
        /// 是否显示滚动条
        /// </summary>
        [XmlAttribute("showScrollBars")]
        public bool ShowScrollBars{ get; set; }
        /// <summary>
        /// 是否显示手气不错按钮
        /// </summary>
        [XmlAttribute("showFrology")]
        public bool ShowFrology { get; set; }
        /// <summary>
        /// 显示的字段
        /// v:挣值管理
        /// o:任务序列号
        /// n:序号
        /// c:工期
        /// i:标识
        /// r:相对时标
        /// d:日期
        /// m:金额
        /// e:基准任务
        /// t:前置关系
        /// w:人工费
        /// h:日历小时数
        /// A,B,C,D:自定义字段项,现扩展到10个自定义字段
        /// </summary>
        [XmlAttribute("columns")]
        public string Columns { get; set; }

        /// <summary>
        /// 不需要注入的USP
        /// </summary>
        [XmlAttribute("noInvokeUSPs")]
        public string NoInvokeUsps { get; set; }

        /// <summary>
        /// 完整调用页面时应该注入的USP
        /// </summary>
        [XmlAttribute("allPageInvokeUSPs")]
        public string AllPageInvokeUsps { get; set; }

        /// <summary>
        /// 字段显示名称和指标列表
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        /// <summary>
        /// 自定义字段类型
        /// </summary>
        [XmlArray("custom_fields")]
        public List<CustomField> CustomFieldList { get; set; }

        /// <summary>
        /// 标准字段类型
        /// </summary>
        [XmlArray("standard_fields")]
        public List<StandardField> StandardFiledList { get; set; }

        /// <summary>
        /// 自定义USP命令模版
        /// </summary>
        [XmlArray("custom_usps")]
        public List<CustomUSPInfo> CustomUSPInfoList { get; set; }
    }
}
