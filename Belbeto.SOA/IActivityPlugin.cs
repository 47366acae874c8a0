using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;
using Belbeto.Framework;
using Belbeto.Organization;
using Belbeto.Organization.Standard;
using Belbeto.XPDL;

namespace Belbeto.SOA
{
    /// <summary>
    /// 节点插件接口
    /// </summary>
    public interface IActivityPlugin
    {
        /// <summary>
        /// 执行节点方法
        /// </summary>
        /// <param name="exeActivity">节点</param>
        /// <param name="e">线程</param>
        void ExecuteActivity(Activity exeActivity, ActivityEventContext e);
        /// <summary>
        /// 启动活动
        /// </summary>
        /// <param name="startActivity">启动活动</param>
        /// <param name="e">线程</param>
        void StartActivity(Activity startActivity, ActivityEventContext e);
        /// <summary>
        /// 实例化节点
        /// </summary>
        /// <param name="startActivityInstance">节点</param>
        /// <param name="e">线程</param>
        void StartActivityInstance(Activity startActivityInstance, ActivityEventContext e);
        /// <summary>
        /// 结束节点
        /// </summary>
        /// <param name="endActivity">节点</param>
        /// <param name="e">线程</param>
        void EndActivity(Activity endActivity, ActivityEventContext e);
        /// <summary>
        /// 回退方式
        /// </summary>
        /// <param name="rollbackActivity">节点</param>
        /// <param name="e">线程</param>
        void RollbackActivity(Activity rollbackActivity, ActivityEventContext e);
        /// <summary>
        /// 处理发送操作 deliverInstId是待办
        /// </summary>
        void DeliverActivity(string prcInstId, string deliverInstId);
        /// <summary>
        /// 处理转交操作 forwardInstId是待办
        /// </summary>
        void ForwardActivity(string prcInstId, string forwardInstId);
        /// <summary>
        /// 删除流程操作
        /// </summary>
        void DeleteProcess(WorkflowProcess process, ProcessEventContext e);
        /// <summary>
        /// 接收节点事件
        /// </summary>
        void ReceiveActivity(Activity activity, ActivityEventContext e);
        /// <summary>
        /// 流程启动
        /// </summary>
        void WorkflowStart(WorkflowProcess process, ProcessEventContext e);
        /// <summary>
        /// 当流程被关闭时执行该方法
        /// </summary>
        void WorkflowEnd(WorkflowProcess process, ProcessEventContext e);
    }
}
