/*
 * Pairs one organization unit with a set of roles; ParticipantRuleExp uses these pairs to look up
 * the users holding those roles in that unit. The constructor fills both with empty objects, so
 * neither starts null.
 */
using Belbeto.Framework;

namespace Belbeto.SOA
{
    /// <summary>
    /// 机构角色对象
    /// </summary>
    public class DeptRole
    {
        public DeptRole()
        {
            Dept = new CommonObject();
            Roles = new CommonObjectCollection();
        }
        /// <summary>
        /// 机构
        /// </summary>
        public CommonObject Dept
        {
            get;
            set;
        }
        /// <summary>
        /// 角色集合
        /// </summary>
        public CommonObjectCollection Roles
        {
            get;
            set;
        }
    }
}
