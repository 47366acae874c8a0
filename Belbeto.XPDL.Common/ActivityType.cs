using System;

namespace Belbeto.XPDL.Common
{
    /// <summary>
    /// 活动类型。以名称写入活动实例的 ActivityType 列，也是活动扩展属性 ActivityType 的取值。
    /// </summary>
    public enum ActivityType
    {
        /// <summary>
        /// 原子活动：流程启动时的起始活动实例。
        /// </summary>
        Atomic,

        /// <summary>
        /// 实现活动(Implementation No/SubFlow)的活动实例。
        /// </summary>
        Implementation,

        /// <summary>
        /// 块活动本身的活动实例(由系统参与者处理)。
        /// </summary>
        BlockActivity,

        /// <summary>
        /// 响应活动：不直接执行。
        /// </summary>
        Response,

        /// <summary>
        /// 人工活动(发送面板中的类型)。
        /// </summary>
        Manual,

        /// <summary>
        /// 块活动(发送面板中的类型)。
        /// </summary>
        Block,

        /// <summary>
        /// 结束活动(发送面板中的类型)。
        /// </summary>
        End,
    }
}
