using System;

namespace Belbeto.Portal.ACL
{
    /// <summary>
    /// 扩展ACL接口
    /// </summary>
    public interface IExtendACL
    {
        /// <summary>
        /// 继承权限等级
        /// </summary>
        int? ExtendACLLevel { get; set; }
        /// <summary>
        /// 权限截至日期
        /// </summary>
        DateTime? ExpireTime { get; set; }
    }
}
