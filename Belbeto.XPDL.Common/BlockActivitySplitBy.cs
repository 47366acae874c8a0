using System;

namespace Belbeto.XPDL.Common
{
    /// <summary>
    /// 块活动按参与者分支的方式，取自块活动的扩展属性 SplitBy。
    /// </summary>
    public enum BlockActivitySplitBy
    {
        /// <summary>
        /// 不分支：所有参与者在同一个层次码下。
        /// </summary>
        None,

        /// <summary>
        /// 每个参与者一个分支。
        /// </summary>
        User,

        /// <summary>
        /// 同一所属组织的参与者共用一个分支。
        /// </summary>
        OwnerOrgId,

        /// <summary>
        /// 同一组(GroupCode)的参与者共用一个分支。
        /// </summary>
        Group,
    }
}
