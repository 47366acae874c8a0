namespace Belbeto.SOA
{
    /// <summary>
    /// 步骤匹配标记上下文
    /// </summary>
    public interface IMatchFlagContext
    {
        /// <summary>
        /// 当前步骤环节
        /// </summary>
        string CurActName { get; set; }
        /// <summary>
        /// 目标步骤环节
        /// </summary>
        string TarActName { get; set; }

    }
}
