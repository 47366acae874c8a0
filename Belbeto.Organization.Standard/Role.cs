/*
 * Reads, filters, creates and deletes role records in the ORGANIZATIONROLES table, and checks user
 * membership through ORGANIZATIONUSERSINROLES; the class is also a mapped entity whose properties
 * carry column attributes. All role reads go through one static DataTable that GetAllRoles loads
 * on demand. The scope and unit filters copy rows out of that table, and the name-based membership
 * checks look up the role id there before querying assignments. CreateRole and DeleteRoleType
 * write to the database directly and then call ClearAllRoles, so the next read reloads the table.
 * SQL text, parameter names and id formats come from SqlDialectFactory, so they follow the active
 * database dialect.
 */
using System;
using System.Data;
using System.Data.Linq.Mapping;
using System.Linq;
using Belbeto.SqlDialect;

namespace Belbeto.Organization.Standard
{
    public class Role : XPDL.Standard.Participant, IRole
    {
        private string _DisplayName;
        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

        private int _RoleLevel;
        [Column(Name = "ROLELEVEL")]
        public int RoleLevel
        {
            get { return _RoleLevel; }
            set { _RoleLevel = value; }
        }

        private string _RoleId;
        [Column(Name = "ROLEID")]
        public string RoleId
        {
            get { return _RoleId; }
            set { _RoleId = value; }
        }

        private RoleScope _RoleScope;
        [Column(Name = "ROLESCOPE")]
        public RoleScope RoleScope
        {
            get { return _RoleScope; }
            set { _RoleScope = value; }
        }

        public Role(string roleName)
        {
            this.Name = roleName;
        }

        #region 角色

        /// <summary>
        /// Process-wide cache of the roles query, shared by every static method and every instance;
        /// GetAllRoles fills it and ClearAllRoles empties it.
        /// </summary>
        static DataTable rolesList = null;

        /// <summary>
        /// Empties the cached rows but keeps the table object; GetAllRoles treats a zero-row table
        /// like a missing one, so the next read queries again.
        /// </summary>
        public static void ClearAllRoles()
        {
            if (rolesList != null && rolesList.Rows.Count != 0)
            {
                rolesList.Clear();
            }
        }

        /// <summary>
        /// 获角色类型列表
        /// </summary>
        /// <returns></returns>
        public static DataTable GetAllRoles()
        {
            return GetAllRoles(RoleScope.All);
        }

        public static DataTable GetAllRoles(RoleScope type)
        {
            // Reloads when nothing is cached or the cache has no rows, so a roles table that is
            // truly empty is queried again on every call.
            if (rolesList == null || rolesList.Rows.Count == 0)
            {
                // Rows come sorted by ROLELEVEL from highest to lowest, then by name, and the
                // filtered copies below keep that order.
                string strSql = "SELECT ROLEID,ROLENAME,'',UNITID,ROLELEVEL,ROLESCOPE FROM ORGANIZATIONROLES ORDER BY ROLELEVEL Desc,RoleName";
                System.Data.Common.DbCommand command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
                rolesList = AppConfig.PortalDataBase.ExecuteDataSet(command).Tables[0];
            }
            // For All the shared cached table itself is returned, not a copy, so changes a caller
            // makes to it are seen by every later reader until the cache is cleared.
            if (type == RoleScope.All)
                return rolesList;

            // Clone copies only the columns; ImportRow then copies each row whose ROLESCOPE value,
            // read as an unsigned 16-bit number, equals the requested scope.
            DataTable dt = rolesList.Clone();
            foreach (DataRow row in rolesList.Rows)
            {
                if (Convert.ToUInt16(row["ROLESCOPE"]) != (ushort)type)
                    continue;
                DataRow dr = dt.NewRow();
                dr.ItemArray = row.ItemArray;
                dt.ImportRow(row);
            }
            return dt;
        }

        public static DataTable GetRoles(RoleScope scope, string unitId)
        {
            DataTable table = GetAllRoles(scope);
            DataTable list = table.Clone();
            foreach (DataRow row in table.Rows)
            {
                // A row is kept when its UNITID is null or its text equals unitId exactly
                // (case-sensitive); e.g. with unitId "A1", rows with UNITID null or "A1" stay and
                // "B2" is dropped.
                if (row["UNITID"] != System.DBNull.Value
                    && !string.Equals(Convert.ToString(row["UNITID"]), unitId))
                    continue;
                DataRow dr = list.NewRow();
                dr.ItemArray = row.ItemArray;
                list.ImportRow(row);
            }

            return list;
        }

        /// <summary>
        /// Concatenates the per-scope results in the order of scopes: the first scope's table
        /// becomes the result and each later scope's rows are imported into it, so a scope listed
        /// twice contributes its rows twice. An empty array returns a new table with no columns.
        /// </summary>
        public static DataTable GetRoles(RoleScope[] scopes, string unitId)
        {
            DataTable table = new DataTable();
            if (scopes.Length > 0)
            {
                int i = 0;
                table = GetRoles(scopes[i], unitId);
                // The index trails by one: with scopes {A, B, C} the loop runs for i = 0 and 1 and
                // fetches scopes[1] and scopes[2].
                for (; i < scopes.Length - 1; i++)
                {
                    DataTable dt = GetRoles(scopes[i + 1], unitId);
                    foreach (DataRow row in dt.Rows)
                    {
                        table.ImportRow(row);
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// A null unitId is stored as the converted Guid.Empty; each role gets a new id.
        /// </summary>
        public static void CreateRole(string roleName, int level, RoleScope type, Guid? unitId, string memo)
        {
            string strSql = @"INSERT INTO ORGANIZATIONROLES (ROLEID,UNITID,ROLENAME,ROLELEVEL,ROLEMEMO,ROLESCOPE)
                           VALUES ({0},{1},{2},{3},{4},{5})";
            // FormatSql pairs the six placeholders in order with these parameter names, which must
            // match the names given to AddInParameter below.
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "id", "unitid", "name", "level", "memo", "scope");
            System.Data.Common.DbCommand command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            // Ids are passed through ConvertGuidToId, as in the lookup queries in this class.
            AppConfig.PortalDataBase.AddInParameter(command, "id", DbType.String, SqlDialectFactory.ConvertGuidToId(Guid.NewGuid()));
            AppConfig.PortalDataBase.AddInParameter(command, "unitid", DbType.String, SqlDialectFactory.ConvertGuidToId(unitId.GetValueOrDefault()));
            AppConfig.PortalDataBase.AddInParameter(command, "name", DbType.String, roleName);
            AppConfig.PortalDataBase.AddInParameter(command, "level", DbType.Int16, level);
            AppConfig.PortalDataBase.AddInParameter(command, "memo", DbType.String, memo);
            AppConfig.PortalDataBase.AddInParameter(command, "scope", DbType.Int16, (int)type);
            AppConfig.PortalDataBase.ExecuteNonQuery(command);
            // Drops the cached rows so the new role appears in the next GetAllRoles call.
            ClearAllRoles();
        }

        /// <summary>
        /// Returns one row per assignment of the user, with the role's columns and the unit's name,
        /// so a role held in two units appears twice.
        /// </summary>
        public static DataTable GetRolesForUser(Guid userId)
        {
            string strSql = string.Format(@"SELECT R.*,O.OrganizationName FROM ORGANIZATIONUSERSINROLES OU INNER JOIN ORGANIZATIONROLES R 
                            ON OU.RoleId=R.RoleId INNER JOIN OrganizationUnit O ON OU.OrganizationId=O.OrganizationId WHERE OU.USERID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            System.Data.Common.DbCommand command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            // The same ParameterIdFlag text serves as the placeholder in the SQL and as the
            // parameter name.
            AppConfig.PortalDataBase.AddInParameter(command, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            return AppConfig.PortalDataBase.ExecuteDataSet(command).Tables[0];
        }

        public static bool IsUserInRole(Guid userId, Guid roleId)
        {
            // True when the user holds the role in at least one unit; which units they are is not
            // checked.
            var orgIds = GetOwnerUnitForRole(userId, roleId);
            if (orgIds == null || orgIds.Count == 0)
                return false;
            return true;
        }

        public static bool IsUserInRole(Guid userId, string roleName)
        {
            // Role names go into a DataTable.Select expression, so single quotes are doubled and
            // null becomes an empty name; if several roles share the name, only the first row in
            // level-then-name order is used.
            var rows = GetAllRoles().Select("RoleName='" + (roleName ?? string.Empty).Replace("'", "''") + "'");
            if (rows == null || rows.Length == 0)
            {
                return false;
            }

            // new Guid throws if the stored ROLEID text is not in a Guid format.
            Guid roleId = new Guid(rows[0]["roleId"].ToString());
            return IsUserInRole(userId, roleId);
        }

        public static bool IsUserInRole(Guid userId, string roleName, RoleScope scope)
        {
            // Adds the scope to the filter, so a name that exists under several scopes resolves to
            // the role of the requested scope.
            var rows = GetAllRoles().Select(
                string.Format("RoleName='{0}' AND RoleScope='{1}'", (roleName ?? string.Empty).Replace("'", "''"), scope.GetHashCode()));
            if (rows == null || rows.Length == 0)
            {
                return false;
            }

            Guid roleId = new Guid(rows[0]["roleId"].ToString());
            return IsUserInRole(userId, roleId);
        }

        public static System.Collections.Generic.List<Guid> GetOwnerUnitForRole(Guid userId, string roleName)
        {
            // An unknown name yields an empty list, the same result the id overload gives when the
            // user has no assignment.
            var rows = GetAllRoles().Select("RoleName='" + (roleName ?? string.Empty).Replace("'", "''") + "'");
            if (rows == null || rows.Length == 0)
            {
                return new System.Collections.Generic.List<Guid>();
            }

            Guid roleId = new Guid(rows[0]["roleId"].ToString());
            return GetOwnerUnitForRole(userId, roleId);
        }

        public static System.Collections.Generic.List<Guid> GetOwnerUnitForRole(Guid userId, Guid roleId)
        {
            // Parameter names are built from the dialect's ParameterPrefix and must be identical
            // in the SQL text and in AddInParameter.
            string strSql = string.Format(@"SELECT ORGANIZATIONID FROM ORGANIZATIONUSERSINROLES WHERE USERID={0} AND ROLEID={1}",
                SqlDialectFactory.DBDialectInstance.ParameterPrefix + "userId", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "roleId");
            System.Data.Common.DbCommand command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(command, SqlDialectFactory.DBDialectInstance.ParameterPrefix + "userId", DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            AppConfig.PortalDataBase.AddInParameter(command, SqlDialectFactory.DBDialectInstance.ParameterPrefix + "roleId", DbType.String, SqlDialectFactory.ConvertGuidToId(roleId));

            System.Collections.Generic.List<Guid> lockOrgId = null;
            using (DataTable tab = AppConfig.PortalDataBase.ExecuteDataSet(command).Tables[0])
            {
                // The list is sized to the row count and holds one organisation id per assignment
                // row, in query order; it is empty, not null, when there are none.
                lockOrgId = new System.Collections.Generic.List<Guid>(tab.Rows.Count);
                foreach (DataRow row in tab.Rows)
                {
                    Guid orgId = new Guid(Convert.ToString(row["ORGANIZATIONID"]));
                    lockOrgId.Add(orgId);
                }
            }

            return lockOrgId;
        }

        public static void DeleteRoleType(string roleId)
        {
            #region SQL
            // Memberships are deleted before the role, so no assignment row is left pointing at a
            // removed role; the single parameter serves both statements.
            string strSql = string.Format(@"BEGIN DELETE FROM ORGANIZATIONUSERSINROLES WHERE ROLEID={0};
                                     DELETE FROM ORGANIZATIONROLES WHERE ROLEID={0}; END;", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            // MySql: the two deletes as one batch, as it takes no BEGIN...END block outside a procedure.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                strSql = strSql.Replace("BEGIN DELETE", "DELETE").Replace("END;", "");
            #endregion

            System.Data.Common.DbCommand command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            // roleId is bound as given, without ConvertGuidToId, so the caller must pass the id
            // text in the stored format.
            AppConfig.PortalDataBase.AddInParameter(command, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, roleId);
            AppConfig.PortalDataBase.ExecuteNonQuery(command);
            ClearAllRoles();
        }

        /// <summary>
        /// These overrides only attach column mappings; the values are kept in the base
        /// Participant.
        /// </summary>
        [Column(Name = "ROLENAME")]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        [Column(Name = "ROLEID")]
        public override string Id
        {
            get
            {
                return base.Id;
            }
            set
            {
                base.Id = value;
            }
        }

        /// <summary>
        /// Explicit IRole implementation that forwards to the base Owner, reachable only through an
        /// IRole reference.
        /// </summary>
        object IRole.Owner
        {
            get
            {
                return base.Owner;
            }
            set
            {
                base.Owner = value;
            }
        }

        private Users members = null;

        /// <summary>
        /// Active users holding this role (looked up by role name), loaded on first access and
        /// then kept for this instance.
        /// </summary>
        public Users Members
        {
            get
            {
                if (members == null)
                {
                    // The lookup uses Name as it is on first access; changing Name later does not
                    // reload the members.
                    members = new UserFactory().GetUsersForRoles(new System.Collections.Generic.List<string> { Name });
                }
                return members;
            }
        }

        #endregion
    }
}
