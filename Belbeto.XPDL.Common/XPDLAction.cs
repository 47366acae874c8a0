using System;

namespace Belbeto.XPDL.Common
{
    /// <summary>
    /// 流程动作：插件按这些名称响应流程和活动事件。
    /// 活动扩展属性 ExePlugin 按名称(不区分大小写)列出要执行插件的动作，名称不能改。
    /// </summary>
    public enum XPDLAction
    {
        /// <summary>
        /// 流程启动。
        /// </summary>
        OnWorkFlowStart,

        /// <summary>
        /// 流程结束。
        /// </summary>
        OnWorkFlowEnd,

        /// <summary>
        /// 流程被删除。
        /// </summary>
        OnWorkFlowDeleted,

        /// <summary>
        /// 流程被强制结束。
        /// </summary>
        OnWorkFlowForceFinish,

        /// <summary>
        /// 流转进入活动。
        /// </summary>
        OnActivityTransition,

        /// <summary>
        /// 活动实例启动(参与者收到任务)。
        /// </summary>
        OnActivityStart,

        /// <summary>
        /// 活动执行。
        /// </summary>
        OnActivityExecute,

        /// <summary>
        /// 活动完成。
        /// </summary>
        OnActivityComplete,

        /// <summary>
        /// 参与者接收活动。
        /// </summary>
        OnReceive,

        /// <summary>
        /// 转交。
        /// </summary>
        Deliver,

        /// <summary>
        /// 转发(传阅)。
        /// </summary>
        Forward,

        /// <summary>
        /// 回退(撤回)。
        /// </summary>
        Rollback,
    }
}
