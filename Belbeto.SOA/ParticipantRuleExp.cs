/*
 * Works out the participants of a workflow step from five sources: a SQL query returning user IDs,
 * explicit users, the users of chosen departments, the users in chosen roles, and department-role
 * pairs. Resolve applies every source that is non-empty and appends their users to one
 * Participants list in that order, so the sources add to each other rather than override. The SQL
 * goes through RuleExpHelper.ParseCommand, so it may use @BizId and names from the context's
 * Params.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Belbeto.SOA;
using Belbeto.Organization.Standard;
using Belbeto.Framework;
using System.Data.Common;
using Belbeto.SqlDialect;
using Belbeto.XPDL.Standard;

namespace Belbeto.SOA
{   
    /// <summary>
    /// 流程参与者选择规则表达式对象
    /// </summary>
    [Serializable]
    public class ParticipantRuleExp
    {   
        /// <summary>
        /// Every collection starts empty, so Resolve can test Count without null checks.
        /// </summary>
        public ParticipantRuleExp()
        {
            Users = new CommonObjectCollection();
            Depts = new CommonObjectCollection();
            Roles = new CommonObjectCollection();
            DeptRoles = new List<DeptRole>();
        }
        /// <summary>
        /// SQL语句
        /// </summary>
        public string Sql
        {
            get;
            set;
        }
        /// <summary>
        /// 人员ID数据集
        /// </summary>
        public CommonObjectCollection Users
        {
            get;
            set;
        }
        /// <summary>
        /// 机构ID数据集
        /// </summary>
        public CommonObjectCollection Depts
        {
            get;
            set;
        }
        /// <summary>
        /// 角色ID数据集
        /// </summary>
        public CommonObjectCollection Roles
        {
            get;
            set;
        }
        /// <summary>
        /// 机构角色ID数据集
        /// </summary>
        public List<DeptRole> DeptRoles
        {
            get;
            set;
        }
        /// <summary>
        /// 解析运行返回参与者信息
        /// </summary>
        /// <param name="args">服务触发时的上下文参数</param>
        public Participants Resolve(ParticipantEventContext args)
        {
            Participants participants = new Participants();
            if (!string.IsNullOrEmpty(Sql))
            {
                // The SQL is checked for data-changing keywords and bound to the context's BizId
                // and Params before it runs.
                DbCommand sqlCommand = RuleExpHelper.ParseCommand(Sql, args);
                // Only the first result table is read.
                using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(sqlCommand).Tables[0])
                {
                    if (dt.Rows.Count > 0)
                    {
                        List<Guid> ids = new List<Guid>();
                        foreach (DataRow row in dt.Rows)
                        {
                            // Only the first column is used, and it must hold a GUID string or the
                            // Guid constructor throws.
                            ids.Add(new Guid(Convert.ToString(row[0])));
                        }
                        UserFactory userFactory = new UserFactory();
                        participants.AddRange(userFactory.CreateUsers(ids));
                    }
                }
            }
            #region 人员、机构或角色


                if (this.Users.Count > 0)
                {
                    List<Guid> ids = new List<Guid>();
                    foreach (CommonObject user in this.Users)
                    {
                        // Each stored Id must be in GUID format, as for the departments and roles
                        // below.
                        ids.Add(new Guid(user.Id));
                    }
                    UserFactory userFactory = new UserFactory();
                    participants.AddRange(userFactory.CreateUsers(ids));
                }
                if (this.Depts.Count > 0)
                {
                    List<Guid> ids = new List<Guid>();
                    foreach (CommonObject dept in this.Depts)
                    {
                        ids.Add(new Guid(dept.Id));
                    }
                    UserFactory userFactory = new UserFactory();
                    // Departments add every user that GetUsersForOrgUnits returns for those units,
                    // not a single person per department.
                    participants.AddRange(userFactory.GetUsersForOrgUnits(ids));
                }
                if (this.Roles.Count > 0)
                {
                    List<Guid> ids = new List<Guid>();
                    foreach (CommonObject role in this.Roles)
                    {
                        ids.Add(new Guid(role.Id));
                    }
                    UserFactory userFactory = new UserFactory();
                    participants.AddRange(userFactory.GetUsersForRoles(ids));
                }
                if (DeptRoles.Count > 0)
                {
                    // Keys are department Ids and values are role names, not role Ids, unlike the
                    // Roles source above.
                    Dictionary<string, List<string>> unitRoles = new Dictionary<string, List<string>>();
                    foreach (DeptRole deptRole in DeptRoles)
                    {
                        List<string> roles = new List<string>();
                        foreach (CommonObject role in deptRole.Roles)
                        {
                            roles.Add(role.Name);
                        }
                        // Dictionary.Add throws ArgumentException if two DeptRoles share a
                        // department Id, so each department may appear only once.
                        unitRoles.Add(deptRole.Dept.Id, roles);
                    }
                    participants.AddRange(OrganizationUnit.GetUnitRoles(unitRoles));
                }
            #endregion
            return participants;
        }
    }
}
