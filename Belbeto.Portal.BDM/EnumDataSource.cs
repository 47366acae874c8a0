using System.ComponentModel;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 聚合类型。一般情况下，在IWebGrid上无效。
    /// </summary>
    public enum AggregateType
    {
        /// <summary>
        /// 无 
        /// </summary>
        None,
        /// <summary>
        /// 普通分组
        /// </summary>
        GroupedBy,
        /// <summary>
        /// GetAggregatePrefix maps each of these to its SQL function name; GetCodeByDispCode parses
        /// the numeric value, so the order must not change.
        /// </summary>
        Sum,
        Count,
        Avg,
        Min,
        Max,
        SumDistinct,
        CountDistinct,
        AvgDistinct,
        MinDistinct,
        MaxDistinct
    }

    /// <summary>
    /// 数据来源类型：普通数据、扩展数据（用于子表字段）
    /// </summary>
    public enum DataSourceType
    {
        /// <summary>
        /// 普通数据
        /// </summary>
        [Description(" 主表")]
        MainTable,

        /// <summary>
        /// 扩展数据，用于取子表数据作为主表的列（从左到右的方向）
        /// </summary>
        [Description(" 扩展表")]
        ExTable
    }

    /// <summary>
    /// 连接类型
    /// </summary>
    public enum JoinType
    {
        /// <summary>
        /// 内连接
        /// </summary>
        [Description("内部")]
        InnerJoin,

        /// <summary>
        /// 左连接
        /// </summary>
        [Description("左外部")]
        LeftJoin,

        /// <summary>
        /// 右连接
        /// </summary>
        [Description("右外部")]
        RightJoin
    }
}
