namespace Belbeto.GanttLib
{
    /// <summary>
    /// None is last, so the four link kinds keep the values 0 to 3.
    /// </summary>
    public enum ContractDependencyType
    {
        /// <summary>
        /// finish to start
        /// </summary>
        FinishToStart,
        /// <summary>
        /// start to start
        /// </summary>
        StartToStart,
        /// <summary>
        /// finish to finish
        /// </summary>
        FinishToFinish,
        /// <summary>
        /// start to finish
        /// </summary>
        StartToFinish,
        /// <summary>
        /// 不建立前置关系
        /// </summary>
        None
    }
}
