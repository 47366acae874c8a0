namespace Belbeto.SOA
{
    /// <summary>
    /// 迁移线触发的上下文对象
    /// </summary>
    public class TransitionEventContext : BaseEventContext
    {
    }
}
