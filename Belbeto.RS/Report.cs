using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 报表定义（RDL 的根元素 Report）。只映射报表浏览控件读取的元素，其余元素读取时忽略。
    /// RDL 2008 的 Body 直接在 Report 下，RDL 2010/2016 的 Body 在 ReportSections/ReportSection 下。
    /// </summary>
    [Serializable]
    [XmlRoot("Report")]
    public partial class Report
    {
        /// <summary>
        /// 报表说明
        /// </summary>
        public string Description;
        /// <summary>
        /// 数据集
        /// </summary>
        public DataSetsType DataSets;
        /// <summary>
        /// 报表参数
        /// </summary>
        public ReportParametersType ReportParameters;
        /// <summary>
        /// 报表主体（RDL 2008）
        /// </summary>
        public BodyType Body;
        /// <summary>
        /// 报表节（RDL 2010 起）
        /// </summary>
        [XmlArrayItem("ReportSection", IsNullable = false)]
        public ReportSectionType[] ReportSections;
        /// <summary>
        /// 自定义属性（冻结表头 FrozenParam、表头行数 HeaderRowNum 在此定义）
        /// </summary>
        public CustomPropertiesType CustomProperties;
    }
}
