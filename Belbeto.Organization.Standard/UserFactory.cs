/*
 * Reads user records from the organization tables and views, filtered by role, organization unit,
 * login credentials, ID or keyword, and bulk-inserts new users. Most query methods open a fresh
 * connection from DatabaseFactory and pass a list to Dapper, which expands one named parameter
 * into one placeholder per element of an IN clause. They then wrap the mapped rows in a Users
 * collection. The selector and search methods instead return a DataTable from
 * AppConfig.PortalDataBase. Most of the queries keep only rows with Flag 1. Login IDs and GUID
 * strings are upper-cased before comparison in most methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Belbeto.XPDL.Common;
using System.Data.Common;
using Dapper;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.SqlDialect;

namespace Belbeto.Organization.Standard
{
    /// <summary>
    /// 参与者模块（人员+岗位+职务）专用工厂类
    /// </summary> 
    public class UserFactory
    {
        /// <summary>
        /// Returns active users holding any of the given role IDs, or null when the list is empty.
        /// IDs are sent as upper-case strings: the lower-case hex from Guid.ToString() goes out in
        /// capitals, so a match needs ROLEID stored in that form.
        /// </summary>
        public Users GetUsersForRoles(List<Guid> roleIds)
        {
            if (roleIds.Count == 0) return null;

            string cmdText = "Select * From V_OU_SELECTORGUSERS v Where v.Flag=1 AND v.userId In (SELECT USERID FROM ORGANIZATIONUSERSINROLES WHERE ROLEID IN {0})";
            Users users = null;
            User[] dataUsers = null;
            List<string> rIds = new List<string>(roleIds.Count);
            foreach (var item in roleIds)
            {
                rIds.Add(item.ToString().ToUpper());
            }
            Database database = DatabaseFactory.CreateDatabase();
            using (DbConnection conn = database.CreateConnection())
            {
                conn.Open();
                // Only the prefixed parameter name is formatted in after IN. Dapper expands it for
                // the list in Ids, so the SQL text needs no parentheses of its own.
                dataUsers = conn.Query<User>(string.Format(cmdText, string.Concat(SqlDialectFactory.DBDialectInstance.ParameterPrefix, "Ids")), new { Ids = rIds }).ToArray();
            }
            users = new Users(dataUsers);
            return users;
        }

        /// <summary>
        /// 根据角色名称获取人员列表
        /// </summary>
        /// <param name="roleNames">角色名称</param>
        /// <returns></returns>
        public Users GetUsersForRoles(List<string> roleNames)
        {
            // Role names are matched through a subquery on OrganizationRoles. They are passed
            // unchanged, not upper-cased, and there is no empty-list check here.
            string cmdText = "Select * From V_OU_SELECTORGUSERS v Where v.Flag=1 AND v.userId In (SELECT USERID FROM ORGANIZATIONUSERSINROLES WHERE ROLEID IN \r\n                         (select RoleId from OrganizationRoles where RoleName IN {0}))";
            Users users = null;
            User[] dataUsers = null;

            Database database = DatabaseFactory.CreateDatabase();
            using (DbConnection conn = database.CreateConnection())
            {
                conn.Open();
                dataUsers = conn.Query<User>(string.Format(cmdText, string.Concat(SqlDialectFactory.DBDialectInstance.ParameterPrefix, "Names")), new { Names = roleNames }).ToArray();
            }
            users = new Users(dataUsers);
            return users;
        }
        /// <summary>
        /// 根据角色和单位获取人员列表
        /// </summary>
        /// <typeparam name="T">角色类型</typeparam>
        /// <param name="roles">角色集合</param>
        /// <returns></returns>
        public Users GetUsersUnitForRoles<T>(List<T> roles)
        {
            string cmdText = string.Empty;
            Type roleType = typeof(T);
            if (roleType == typeof(string))
            {
                // For role names, the join through OrganizationRoles matches on RoleName. Each row
                // carries the unit of that role membership in GroupCode, PosUnitId and OwnerOrgId,
                // so a user with matching roles in two units comes back as two User objects.
                cmdText = " Select v.*,OUR.OrganizationId as GroupCode,OUR.OrganizationId as PosUnitId,\r\n OUR.OrganizationId as OwnerOrgId,OU.OrganizationName as OwnerOrgName \r\n From V_OU_SELECTORGUSERS v INNER JOIN ORGANIZATIONUSERSINROLES OUR\r\n on v.UserId=OUR.UserId INNER JOIN OrganizationRoles  ORS  on OUR.RoleId=ORS.RoleId\r\n LEFT JOIN OrganizationUnit OU ON OUR.OrganizationId=OU.OrganizationId\r\n where v.Flag=1 AND ORS.RoleName IN {0}";
            }
            else if (roleType == typeof(Guid))
            {
                // For role IDs, OUR.RoleId is compared directly, so the OrganizationRoles join is
                // not needed. The Guid values are passed as they are, without upper-casing.
                cmdText = "Select v.*,OUR.OrganizationId as GroupCode,OUR.OrganizationId as PosUnitId,\r\n OUR.OrganizationId as OwnerOrgId,OU.OrganizationName as OwnerOrgName \r\n From V_OU_SELECTORGUSERS v INNER JOIN ORGANIZATIONUSERSINROLES OUR\r\n on v.UserId=OUR.UserId  LEFT JOIN OrganizationUnit OU ON OUR.OrganizationId=OU.OrganizationId\r\n where v.Flag=1 AND OUR.RoleId IN {0}";
            }
            else
            {
                // Any other T fails here, before a connection is opened.
                throw new ArgumentException("T 必须是string或guid类型。");
            }        
            Users users = null;
            User[] dataUsers = null;

            Database database = DatabaseFactory.CreateDatabase();
            using (DbConnection conn = database.CreateConnection())
            {
                conn.Open();
                dataUsers = conn.Query<User>(string.Format(cmdText, string.Concat(SqlDialectFactory.DBDialectInstance.ParameterPrefix, "Roles")), new { Roles = roles }).ToArray();
            }
            users = new Users(dataUsers);
            return users;
        }

        /// <summary>
        /// Returns active users whose unit is one of the given units or a direct child of one, or
        /// null when the list is empty.
        /// </summary>
        public Users GetUsersForOrgUnits(List<Guid> orgUnitIds)
        {
            if (orgUnitIds.Count == 0) return null;
            // {0} appears twice, and string.Format fills both with the same parameter name, so one
            // expanded list serves both IN clauses. Only one level below each given unit is
            // reached, through PARENTID.
            string cmdText = "SELECT A.FLAG,A.USERID,A.LOGINID,A.USERNAME,A.USERCODE,A.ORGANIZATIONID,A.MOBILEPHONE,A.PHONE,A.ABBRNAME,A.EMAIL,B.ORGUNITNAME AS ORGANIZATIONNAME,B.ORGUNITCODE AS ORGANIZATIONCODE,B.ORGUNITLEVEL\r\n                                 FROM ORGANIZATIONUSERS A,ORGANIZATIONOFFICIAL B WHERE A.ORGANIZATIONID=B.ORGUNITID AND A.FLAG=1 AND \r\n                                 (B.ORGUNITID IN {0} OR B.PARENTID IN {0})";

            Users users = null;
            User[] dataUsers = null;
            List<string> rIds = new List<string>(orgUnitIds.Count);
            foreach (var item in orgUnitIds)
            {
                rIds.Add(item.ToString().ToUpper());
            }
            Database database = DatabaseFactory.CreateDatabase();
            using (DbConnection conn = database.CreateConnection())
            {
                conn.Open();
                dataUsers = conn.Query<User>(string.Format(cmdText, string.Concat(SqlDialectFactory.DBDialectInstance.ParameterPrefix, "Ids")), new { Ids = rIds }).ToArray();
            }
            users = new Users(dataUsers);
            return users;
        }


        /// <summary>
        /// 根据登录账户与密码获取指定人员实例。
        /// </summary>
        /// <param name="loginId">登录账户。</param>
        /// <param name="pwd">密码。</param>
        /// <returns></returns>
        public User GetUserByAuthInfo(string loginId, string pwd)
        {
            // Looks up an active user by login ID and password. The login ID is upper-cased and
            // the password is compared as given.
            Database database = DatabaseFactory.CreateDatabase();
            string sql = @"SELECT A.FLAG,A.USERID,A.LOGINID,A.USERNAME,A.USERCODE,A.ORGANIZATIONID,A.MOBILEPHONE,
                           A.PHONE,A.ABBRNAME,A.EMAIL,B.ORGUNITNAME AS ORGANIZATIONNAME,B.ORGUNITCODE AS ORGANIZATIONCODE,
                           B.Levels As ORGUNITLEVEL,B.DeptId,B.DeptName,B.DeptCode FROM ORGANIZATIONUSERS A,V_OU_GroupAndDept B 
                           WHERE A.ORGANIZATIONID=B.ORGUNITID AND A.FLAG=1 AND LOGINID={0} AND PWD={1}";
            Users users = null;

            User[] dataUsers = null;
            var database1 = DatabaseFactory.CreateDatabase();
            using (var connection = database1.CreateConnection())
            {
                connection.Open();
                // A null loginId throws a NullReferenceException from ToUpper.
                dataUsers =
                    connection.Query<User>(string.Format(sql, string.Concat(SqlDialectFactory.DBDialectInstance.ParameterPrefix, "loginid"), string.Concat(SqlDialectFactory.DBDialectInstance.ParameterPrefix, "pwd")),
                        new { loginid = loginId.ToUpper(), pwd }).ToArray();
            }
            users = new Users(dataUsers);
            // FirstOrDefault returns null when no row matches; if several rows match, the first
            // one wins.
            return users.FirstOrDefault();
        }

        /// <summary>
        /// 根据人员Id创建人员集合。
        /// </summary>
        public User CreateUserById<T>(T userId)
        {
            // The single ID is wrapped in a one-item list, so CreateUsers never sees an empty list
            // and always returns a collection. FirstOrDefault then yields null when no user has
            // that ID. T has the same string-or-Guid restriction as CreateUsers.
            Users users = null;
            var dataUsers = new List<T>();
            dataUsers.Add(userId);
            users = CreateUsers<T>(dataUsers);
            return users.FirstOrDefault();
        }

        /// <summary>
        /// 根据人员Id列表创建人员集合。
        /// </summary>
        public Users CreateUsers<T>(List<T> userIdList)
        {
            // An empty list returns null, not an empty collection.
            if (userIdList.Count == 0) return null;
            // Unlike the role queries, there is no Flag condition here, so users of any flag are
            // returned.
            string cmdText = "Select * From V_OU_SELECTORGUSERS Where {1} IN {0}";
            Type userIdType = typeof(T);
            string userIdCol = null;
            // T chooses the column: strings are treated as login IDs and Guids as user IDs. The
            // format call fills {1} with the column and {0} with the parameter, so
            // CreateUsers<Guid> produces "Where USERID IN" followed by the prefixed Ids parameter.
            if (userIdType == typeof(string))
            {
                userIdCol = "LOGINID";
            }
            else if (userIdType == typeof(Guid))
            {
                userIdCol = "USERID";
            }
            else
            {
                throw new ArgumentException("T 必须是string或guid类型。");
            }

            Users users = null;
            User[] dataUsers = null;
            var dataUserIds = new List<string>(userIdList.Count);
            foreach (var item in userIdList)
            {
                // Both kinds of ID are compared as upper-case text, which matches the upper-case
                // login IDs that BatchInsert stores.
                dataUserIds.Add(item.ToString().ToUpper());
            }
            Database database = DatabaseFactory.CreateDatabase();
            using (DbConnection conn = database.CreateConnection())
            {
                conn.Open();
                dataUsers =  conn.Query<User>(string.Format(cmdText, string.Concat(SqlDialectFactory.DBDialectInstance.ParameterPrefix, "Ids"), userIdCol), new { Ids = dataUserIds }).ToArray();
            }
            users = new Users(dataUsers);
            return users;
        }

        /// <summary>
        /// 批量插入人员数据
        /// </summary>
        public static void BatchInsert(DataTable userData, string loginIdColumnName, string userNameColumnName, Guid unitId)
        {
            // Inserts one user per row of userData into the unit unitId, inside one transaction on
            // one connection.
            Database database = DatabaseFactory.CreateDatabase();
            DbConnection conn = database.CreateConnection();

            try
            {
                //已存在人员loginId
                StringBuilder sb = new StringBuilder();
                // ex holds the most recent per-row failure, and sb collects the accounts that
                // failed.
                Exception ex = null;

                conn.Open();
                DbTransaction trans = conn.BeginTransaction();
                // Each row adds a user with FLAG 1 and SORT 99, plus a profile row keyed by the
                // same USERID. FormatSql replaces the numbered slots with the dialect's
                // placeholders for the named parameters.
                string sqlInsertToUser = "Insert Into ORGANIZATIONUSERS (USERID,ORGANIZATIONID,LOGINID,USERNAME,FLAG,SORT) Values ({0},{1},{2},{3},1,99);Insert Into OrganizationUserProfile (USERID) Values ({0})";
                sqlInsertToUser =
                    SqlDialectFactory.DBDialectInstance.FormatSql(sqlInsertToUser, "userId", "orgId", "loginId", "userName");
                // The command and its four parameters are built once; each pass of the loop only
                // resets the parameter values.
                DbCommand userInsertCommand = database.GetSqlStringCommand(sqlInsertToUser);
                database.AddInParameter(userInsertCommand, "userId", DbType.String);
                database.AddInParameter(userInsertCommand, "orgId", DbType.String);
                database.AddInParameter(userInsertCommand, "loginId", DbType.String);
                database.AddInParameter(userInsertCommand, "userName", DbType.String);

                string loginId = null;
                string userName = null;
                foreach (DataRow dataRow in userData.Rows)
                {
                    loginId = dataRow[loginIdColumnName].ToString();
                    userName = dataRow[userNameColumnName].ToString();

                    // Every row gets a fresh GUID, converted by ConvertGuidToId to the form the ID
                    // columns use, while all rows share the same unit.
                    database.SetParameterValue(userInsertCommand, "userId", SqlDialectFactory.ConvertGuidToId(Guid.NewGuid()));
                    database.SetParameterValue(userInsertCommand, "orgId", SqlDialectFactory.ConvertGuidToId(unitId));
                    // Login IDs are stored upper-cased, matching the upper-casing done in
                    // GetUserByAuthInfo and CreateUsers.
                    database.SetParameterValue(userInsertCommand, "loginId", loginId.ToUpper());
                    database.SetParameterValue(userInsertCommand, "userName", userName);
                    try
                    {
                        // A failed row is recorded and the loop moves on, so later rows are still
                        // attempted.
                        database.ExecuteNonQuery(userInsertCommand, trans);
                    }
                    catch (Exception ex1)
                    {
                        ex = ex1;
                        sb.Append("人员Id:" + loginId + " 人员姓名:" + userName);
                    }
                }
                // Rows that succeeded are committed before any failure is reported. An error
                // outside the per-row try, such as a column name missing from userData, skips the
                // commit.
                trans.Commit();
                if (ex != null)
                {
                    // The message lists every failed login ID and name, but the inner exception is
                    // only the last failure.
                    throw new Exception(sb.ToString(), ex);
                }
            }
            finally
            {
                // The connection is disposed whether the insertion succeeds or fails.
                conn.Dispose();
            }

        }

        /// <summary>
        /// 获取单位及人员列表（用于选择界面）
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>单位及人员列表</returns>
        public DataTable GetUserSelectorTable(string condition)
        {
            string cmdText = null;
            // The three supported dialects use the same text; any other dialect throws
            // NotImplementedException.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.OracleSql)
            {
                cmdText = "SELECT * FROM V_OU_SELECTORGUSERS WHERE 1=1 {0}";

            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MsSql)
            {
                cmdText = "SELECT * FROM V_OU_SELECTORGUSERS WHERE 1=1 {0}";
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                cmdText = "SELECT * FROM V_OU_SELECTORGUSERS WHERE 1=1 {0}";
            }
            else
            {
                throw new NotImplementedException("数据库类型未实现。");
            }
            // condition is appended after WHERE 1=1 as it stands, so it must be empty or start
            // with AND, for example " AND FLAG=1".
            cmdText = string.Format(cmdText, condition);

            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];

        }
        /// <summary>
        /// Returns rows whose login ID, name or abbreviated name contains the keyword. The keyword
        /// is upper-cased and wrapped in %, so "ab" becomes "%AB%"; a null keyword throws.
        /// </summary>
        public DataTable SearchUsers(string keyword)
        {
            // ParameterIdFlag is both the placeholder used three times in the text and the name of
            // the single parameter bound below.
            string sql = string.Format("Select * From V_OU_SELECTORGUSERS Where LOGINID LIKE {0} OR USERNAME LIKE {0} OR ABBRNAME LIKE {0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, "%" + keyword.ToUpper() + "%");
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }
    }
}
