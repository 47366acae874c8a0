/*
 * Bundles the three parts of an access rule as settable IRule properties with no logic of their
 * own: the operator it targets, the access level granted and the optional extended settings.
 */
namespace Belbeto.Portal.ACL
{
    /// <summary>
    /// 安全规则
    /// </summary>
    public class SecurityRule : IRule
    {

        IOperator securityOperator;
        /// <summary>
        /// 操作者
        /// </summary>
        public IOperator Operator
        {
            get { return securityOperator; }
            set { securityOperator = value; }
        }

        /// <summary>
        /// Defaults to AccessLevel.None until set.
        /// </summary>
        AccessLevel access;
        /// <summary>
        /// 访问权限
        /// </summary>
        public AccessLevel Access
        {
            get { return access; }
            set { access = value; }
        }

        IExtendACL extendACL;
        /// <summary>
        /// 扩展访问控制
        /// </summary>
        public IExtendACL ExtendACL
        {
            get { return extendACL; }
            set { extendACL = value; }
        }
    }
}
