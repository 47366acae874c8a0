/*
 * Finds the users who hold given roles in given organizations, optionally narrowed by specialty
 * and by whether departed staff are included. The dictionary overload normalises its loosely typed
 * parameters and splits the role names into project roles and specialty roles. It then calls the
 * list overload once per group. The list overload builds one SQL query over role memberships,
 * collects the matching user IDs and hands them to UserFactory.CreateUsers to load full user
 * records. AppendInParameters keeps each generated placeholder and the value it binds to in step,
 * in one parameter list per query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Belbeto.XPDL.Common;
using Belbeto.SqlDialect;
using Belbeto.Framework;

namespace Belbeto.Organization.Standard
{
    /// <summary>
    /// 参与者模块（人员+岗位+职务）专用工厂类
    /// </summary> 
    public class ProjectUserFactory
    {
        /// <summary>
        /// 通过人员工作岗位角色及指定参数获取处理人
        /// </summary>
        /// <param name="roleNames">角色名列表</param>
        /// <param name="projectParams">项目参数列表
        /// <para>OrganizationId:部门Id</para>
        /// <para>IsContainLeave:是否包含离职人员</para>
        /// <para>SpecialtyId:专业类型Id，当专业角色不为空时必填</para>
        /// </param>
        /// <returns></returns>
        public Users GetProjectRoleUsers(List<string> roleNames, Dictionary<string, object> projectParams)
        {
            List<string> orgIds = new List<string>();
            #region 取得必备参数
            if (projectParams.ContainsKey("OrganizationId"))
            {
                // OrganizationId may hold a List<string> or any single value. A single value
                // becomes a one-item list, for example a Guid becomes its string form, and a null
                // or empty value leaves the list empty.
                orgIds = projectParams["OrganizationId"] as List<string>;
                if (orgIds==null)
                {
                    orgIds = new List<string>();
                    if (!string.IsNullOrEmpty(Convert.ToString(projectParams["OrganizationId"])))
                    {
                        orgIds.Add(Convert.ToString(projectParams["OrganizationId"]));
                    }
                }
            }
            // With no organization there is nothing to search, so an empty collection is returned
            // rather than null.
            if (orgIds.Count == 0)
            {
                return new Users();
            }
            #endregion
            #region 判断角色名列表是否为空
            // An empty or null role list also yields an empty collection, before any database work
            // is done.
            if (roleNames == null || roleNames.Count == 0)
            {
                return new Users();
            }
            #endregion
            #region 判断是否包含离职人员
            bool isContainLeave = false;
            if (projectParams.ContainsKey("IsContainLeave"))
            {
                isContainLeave = StringHelper.ParseBool(projectParams["IsContainLeave"]);
            }
            #endregion
            List<int> speIds = new List<int>();
            if (projectParams.ContainsKey("SpecialtyId"))
            {
                // This uses the same normalisation as OrganizationId, but a single value goes
                // through Convert.ToInt32, so non-numeric text throws a FormatException here.
                speIds = projectParams["SpecialtyId"] as List<int>;
                if (speIds == null)
                {
                    speIds = new List<int>();
                    if (!string.IsNullOrEmpty(Convert.ToString(projectParams["SpecialtyId"])))
                    {
                        speIds.Add(Convert.ToInt32(projectParams["SpecialtyId"]));
                    }
                }
            }
            // Without specialties, all role names are queried in one call with no specialty filter
            // and no project/specialty split.
            if (speIds.Count == 0)
            {
                return GetProjectRoleUsers(roleNames, orgIds, null, isContainLeave);
            }
            #region 根据角色分组
            #region 取得角色范围
            DataTable roleData = Role.GetRoles(new RoleScope[] { RoleScope.ProjectRole }, string.Empty);
            DataTable speRoleData = Role.GetRoles(new RoleScope[] { RoleScope.SpecialtyRole }, string.Empty);
            #endregion
            #region 取得相应的角色名
            // A name is kept in a list only if the matching role table has a row with that
            // RoleName. A name found in neither table is dropped, and one found in both lands in
            // both lists. Example: roleNames ["A","B"], with A a project role and B a specialty
            // role, gives roleList ["A"] and speRoleList ["B"].
            List<string> roleList = new List<string>();//项目角色名
            List<string> speRoleList = new List<string>();//专业角色名
            DataRow[] rows = null;
            foreach (var roleName in roleNames)
            {
                rows = null;
                if (!string.IsNullOrEmpty(roleName)) rows = roleData.Select(string.Format("RoleName='{0}'", roleName));
                if (rows != null && rows.Length > 0)  roleList.Add(roleName);
            }
            foreach (var roleName in roleNames)
            {
                rows = null;
                if (!string.IsNullOrEmpty(roleName)) rows = speRoleData.Select(string.Format("RoleName='{0}'", roleName));
                if (rows != null && rows.Length > 0) speRoleList.Add(roleName);
            }
            #endregion
            #endregion
            // Project roles are searched without the specialty filter and specialty roles with it.
            // Results are appended, not merged, so a user matching both groups appears twice.
            Users tmpUsers = new Users();
            if (roleList.Count != 0)
            {
                tmpUsers.AddRange(GetProjectRoleUsers(roleList, orgIds, null, isContainLeave));
            }
            if (speRoleList.Count != 0)
            {
                tmpUsers.AddRange(GetProjectRoleUsers(speRoleList, orgIds, speIds, isContainLeave));
            }
            return tmpUsers;
        }
        /// <summary>
        /// 通过人员工作岗位角色及指定参数获取处理人
        /// </summary>
        /// <param name="roleNames">角色名列表 为空取所有</param>
        /// <param name="orgIds">部门Id</param>
        /// <param name="speIds">专业类型Id</param>
        /// <param name="isContainLeave">是否包含离职人员</param>
        /// <returns></returns>
        public Users GetProjectRoleUsers(List<string> roleNames, List<string> orgIds, List<int> speIds, bool isContainLeave)
        {
            // WHERE 1=1 lets every optional condition below start with AND. With no filters at
            // all, the query returns every membership row.
            StringBuilder strSql = new StringBuilder("SELECT A.*,B.ROLENAME,B.ROLELEVEL,A.ABSIGN POSTABSIGN FROM ORGANIZATIONUSERSINROLES A JOIN ORGANIZATIONROLES B ON A.ROLEID=B.ROLEID WHERE 1=1");
            List<KeyValuePair<string, string>> sqlParams = new List<KeyValuePair<string, string>>();
            if (roleNames != null && roleNames.Count > 0)
            {
                // Role names become bound parameters named roleName0, roleName1 and so on, rather
                // than literal text.
                strSql.Append(string.Format(" AND B.ROLENAME IN({0})", AppendInParameters(sqlParams, "roleName", roleNames)));
            }
            if (orgIds != null && orgIds.Count > 0)
            {
                strSql.Append(string.Format(" AND A.ORGANIZATIONID IN({0})", AppendInParameters(sqlParams, "orgId", orgIds)));
            }
            if (speIds != null && speIds.Count > 0)
            {
                // Specialty IDs are ints, so they are joined straight into the SQL text; for
                // example [3,7] gives IN(3,7).
                string spiStr = string.Join(",", speIds.ToArray());
                // The subquery keeps only memberships whose post is flagged 1 and belongs to one
                // of the specialties. FLAG is filled from the second format argument.
                strSql.Append(string.Format(" AND A.ORGANIZATIONPOSTID IN(SELECT ORGANIZATIONPOSTID FROM ORGANIZATIONPOSTS WHERE FLAG={1} AND PARAMSPECIALTYID IN({0}) ", spiStr, 1));
                if (orgIds != null && orgIds.Count > 0)
                {
                    // The post's own organization is limited to the same org IDs. The postOrgId
                    // names stay distinct from the orgId ones already added, because both sets go
                    // into the same command.
                    strSql.Append(string.Format(" AND ORGANIZATIONID IN({0})", AppendInParameters(sqlParams, "postOrgId", orgIds)));
                }
                // This closes the subquery opened above, so it must come after the optional
                // organization clause.
                strSql.Append(")");
            }
            if (!isContainLeave)
            {
                // When departed staff are excluded, only memberships with FLAG 1 are kept.
                strSql.Append(string.Format(" AND A.FLAG={0}", 1));
            }

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql.ToString());
            foreach (var param in sqlParams)
            {
                // Every parameter is bound as a string under its bare name; the dialect prefix
                // appears only in the SQL text.
                AppConfig.PortalDataBase.AddInParameter(cmd, param.Key, DbType.String, param.Value);
            }
            DataTable dataTable = AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
            try
            {
                // Each row's UserId must parse as a Guid, or the Guid constructor throws. A user
                // holding several matching roles adds the same ID more than once, which only
                // repeats a value in the later IN list.
                List<Guid> userIds = new List<Guid>();
                foreach (DataRow item in dataTable.Rows)
                {
                    userIds.Add(new Guid(item["UserId"].ToString()));
                }
                if (userIds.Count > 0)
                {
                    UserFactory userFactory = new UserFactory();
                    Users users = userFactory.CreateUsers<Guid>(userIds);
                    // CreateUsers returns null only for an empty ID list, which the check above
                    // rules out. If no ID matches a user record, control falls through to the
                    // empty result below.
                    if (users.Count > 0)
                    {
                        return users;
                    }
                }
            }
            finally
            {
                // The table is disposed whether or not loading the users throws.
                if (dataTable != null)
                    dataTable.Dispose();
            }
            return new Users();
        }

        /// <summary>
        /// 为值列表生成参数占位符，并记录参数名与值
        /// </summary>
        private static string AppendInParameters(List<KeyValuePair<string, string>> sqlParams, string name, List<string> values)
        {
            // For each value, the bare name plus its index is recorded with the value, and the
            // prefixed placeholders are returned joined by commas. Example: name "orgId", values
            // ["X","Y"] and prefix p add orgId0→X and orgId1→Y and return "porgId0,porgId1".
            // Indexes restart at 0 on each call, so a second call for the same query needs a
            // different name.
            List<string> paramNames = new List<string>(values.Count);
            for (int i = 0; i < values.Count; i++)
            {
                string paramName = name + i;
                sqlParams.Add(new KeyValuePair<string, string>(paramName, values[i]));
                paramNames.Add(string.Concat(SqlDialectFactory.DBDialectInstance.ParameterPrefix, paramName));
            }
            return string.Join(",", paramNames.ToArray());
        }
    }
}
