/*
 * Builds arrays of role names for a department from Role's shared role cache: every public role
 * comes first, then the department roles whose unit is the given id or is unset. GetGenericRole
 * passes an empty id, which skips the department step and returns only public roles.
 */
using System.Collections.Generic;
using System.Data;

namespace Belbeto.Organization.Standard
{
    /// <summary>
    /// Represents a collection of roles.
    /// </summary>
    public class Roles : List<Role>
    {
        public static string[] GetGenericRole()
        {
            return GetRole(string.Empty);
        }

        public static string[] GetRole(string deptID)
        {
            List<string> roles = new List<string>();

            DataTable rolestb = new DataTable();
            rolestb = Role.GetAllRoles(RoleScope.PublicRole);
            foreach (DataRow dr in rolestb.Rows)
            {
                roles.Add(dr["RoleName"].ToString());
            }

            if (!string.IsNullOrEmpty(deptID))
            {
                rolestb = Role.GetRoles(RoleScope.DepartmentRole, deptID);
                foreach (DataRow dr in rolestb.Rows)
                {
                    roles.Add(dr["RoleName"].ToString());
                }
            }

            return roles.ToArray();
        }
    }
}
