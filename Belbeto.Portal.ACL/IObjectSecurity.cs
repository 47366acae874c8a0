using System;

namespace Belbeto.Portal.ACL
{
    /// <summary>
    /// 操作对象安全接口
    /// </summary>
    public interface IObjectSecurity
    {

        /// <summary>
        /// 验证权力
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        object CheckPermission(IRule rule);

        /// <summary>
        /// 操作对象编号
        /// </summary>
        Guid ObjectId { get;}        
        /// <summary>
        /// 操作对象类型
        /// </summary>
        ObjectSecurityType SecurityType { get;}

        /// <summary>
        /// 需要验证权限
        /// </summary>
        bool RequirePermission { get; }

        /// <summary>
        /// 扩展权限
        /// </summary>
        string[] ExtendedAccessFlag { get ;}
    }
}
