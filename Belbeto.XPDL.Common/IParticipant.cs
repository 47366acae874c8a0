using System;

namespace Belbeto.XPDL.Common
{
    /// <summary>
    /// 流程参与者：人员、组织或角色。
    /// </summary>
    public interface IParticipant
    {
        /// <summary>
        /// 参与者标识。
        /// </summary>
        string Id { get; }

        /// <summary>
        /// 参与者名称。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 所属组织标识。
        /// </summary>
        string OwnerOrgId { get; }

        /// <summary>
        /// 所属组织名称。
        /// </summary>
        string OwnerOrgName { get; }
    }
}
