namespace Belbeto.Organization.Standard
{
    /// <summary>
    /// 部门类型
    /// </summary>
    public enum DepartmentType
    {
        /// <summary>
        /// 生产部门
        /// </summary>
        Produce = 1,
        /// <summary>
        /// 管理部门
        /// </summary>
        Manage = 2,
        /// <summary>
        /// 其他部门
        /// </summary>
        Other = 10
    }
}
