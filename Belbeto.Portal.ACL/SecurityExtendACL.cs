/*
 * Holds the optional settings that extend a rule's access, an inherited access-control level and
 * an expiry time, both null until set and kept in plain backing fields.
 */
using System;

namespace Belbeto.Portal.ACL
{
    /// <summary>
    /// 安全扩展权限
    /// </summary>
    public class SecurityExtendACL : IExtendACL
    {
        private int? extendACLLevel;
        /// <summary>
        /// 继承访问控制等级
        /// </summary>
        public int? ExtendACLLevel
        {
            get { return extendACLLevel; }
            set { extendACLLevel = value; }
        }

        private DateTime? expireTime;
        /// <summary>
        /// 访问控制截至日期
        /// </summary>
        public  DateTime? ExpireTime
        {
            get { return expireTime; }
            set { expireTime = value; }
        }		
    }
}
