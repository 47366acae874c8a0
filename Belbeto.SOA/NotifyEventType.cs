/*
 * Six notification event kinds, WF_LOAD through WF_FORWARD, numbered 0 to 5 in order.
 */
#region 导入命名空间
#endregion


namespace Belbeto.SOA
{
    public enum NotifyEventType
    {
        WF_LOAD = 0,
        WF_SAVE = 1,
        WF_RESPONSE = 2,
        WF_ACT_DONE = 3,
        WF_TODO = 4,
        WF_FORWARD = 5
    }
}
