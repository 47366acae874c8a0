namespace Belbeto.Configuration
{
    /// <summary>
    /// 流程表单提醒开关。
    /// </summary>
    public enum WfFormNotifySwitch
    {
        /// <summary>
        /// 关闭提醒功能。
        /// </summary>
        NotifyNone=0,

        /// <summary>
        /// 仅提醒主动订阅消息的用户。
        /// </summary>
        SubscribedOnly=1,

        /// <summary>
        /// 提醒所有用户。
        /// </summary>
        NotifyAll=2,
    }
}
