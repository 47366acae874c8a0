using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 字典类型
    /// </summary>
    public enum DictType
    {
        /// <summary>
        /// Description text is what the UI lists for each kind of dictionary.
        /// </summary>
        [Description("系统表")]
        Table,
        [Description("系统视图")]
        View,
        [Description("自定义表")]
        XTable
    }

    /// <summary>
    /// 自定义表模版类型
    /// </summary>
    public enum XTableTemplate
    {
        /// <summary>
        /// 无模版类型
        /// </summary>
        [Description("无模版")]
        None,
        /// <summary>
        /// 实体表模版类型
        /// </summary>
        [Description("实体表")]
        Entity,
        /// <summary>
        /// 流程表模版类型
        /// </summary>
        [Description("流程表")]
        Form
    }

    /// <summary>
    /// 字典来源类型,BDDataSourceType
    /// </summary>
    public enum BDDataSourceFlag
    {
        /// <summary>
        /// Order fixes the numeric values, so reordering changes stored data that holds these as
        /// numbers.
        /// </summary>
        Dict, Parameter, Enum
    }

}
