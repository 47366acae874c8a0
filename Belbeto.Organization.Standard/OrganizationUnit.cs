/*
 * Represents an organization unit as a workflow Participant that also implements IUnit, where Id
 * and Name are aliases of UnitId and UnitName. The static and instance helpers query the database
 * for users in roles. GetUnitRoles chooses the call pattern by SQL dialect: SQL Server gets one
 * XML-driven procedure call, while Oracle and MySql get one procedure call per unit/role pair.
 * GetUnitRoles and GetUsersByRole then remove duplicate users by UserId plus GroupCode, using the
 * private DistinctUser comparer. GetUnitIdsByUserId gathers the unit ids a user belongs to,
 * through both primary and extended memberships. Members returns null in this class and is
 * overridden by subclasses.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Text;
using Dapper;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.SqlDialect;
using Belbeto.XPDL.Standard;

namespace Belbeto.Organization.Standard
{
    /// <summary>
    /// 组织抽象类
    /// </summary>
    public class OrganizationUnit : Participant, IUnit
    {
        #region private field
        /// <summary>
        /// Read from ORGUNITLEVEL. GetUnitIdsByUserId treats level 3 units differently from the
        /// others.
        /// </summary>
        private int unitLevel;
        private string parentId;
        /// <summary>
        /// 单位Id
        /// </summary>
        private string unitId;
        /// <summary>
        /// 单位名称
        /// </summary>
        private string unitName;
        /// <summary>
        /// 单位代码
        /// </summary>
        private string unitCode;
        /// <summary>
        /// 单位类型
        /// </summary>
        private UnitType unitType;
        #endregion private field

        /// <summary>
        /// Leaves every field at its default value, so UnitId stays null until it is set through a
        /// property.
        /// </summary>
        public OrganizationUnit()
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="unitId">单位Id</param>
        public OrganizationUnit(string unitId)
        {
            // The id is upper-cased so that it compares equal to other upper-cased ids. Passing
            // null throws a NullReferenceException here.
            this.UnitId = unitId.ToUpper();
        }

        /// <summary>
        /// 属性:UnitLevel
        /// </summary>
        [Column(Name="ORGUNITLEVEL",DbType="DbType.Int32")]
        public int UnitLevel
        {
            get
            {
                return this.unitLevel;
            }
            set
            {
                this.unitLevel = value;
            }
        }

        /// <summary>
        /// 父单位Id
        /// </summary>
        [Column(Name="PARENTID")]
        public string ParentId
        {
            get
            {
                return this.parentId;
            }
            set
            {
                this.parentId = value;
            }
        }

        /// <summary>
        /// 单位Id
        /// </summary>
        public override string Id
        {
            get
            {
                // Goes through the virtual UnitId, so subclass overrides of UnitId also affect Id.
                return this.UnitId;
            }
            set
            {
                this.UnitId = value;
            }
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        public override string Name
        {
            get
            {
                return this.UnitName;
            }
            set
            {
                this.UnitName = value;
            }
        }

        /// <summary>
        /// 成员
        /// </summary>
        public virtual List<User> Members
        {
            // The base class has no member list. Callers get null unless a subclass, such as
            // OrganizationDepartment, overrides this property.
            get { return null; }
        }

        /// <summary>
        /// 获取角色成员
        /// </summary>
        /// <param name="unitRoles"></param>
        /// <returns></returns>
        public static Users GetUnitRoles(Dictionary<string, List<string>> unitRoles)
        {
            //申明数据库连接
            Database database = DatabaseFactory.CreateDatabase();
            //申明用户列表
            List<User> result = null;

            // SQL Server takes all pairs in one call; Oracle and MySql call the procedure per pair.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                // Writes one element per unit/role pair. For example, {"U1": ["R1","R2"]} produces
                // two RoleName elements, both with UnitID='U1'.
                StringBuilder roleXml = new StringBuilder();
                foreach (var item in unitRoles)
                {
                    foreach (var roleName in item.Value)
                    {
                        roleXml.AppendFormat("<RoleName UnitID='{0}' Value='{1}'></RoleName>", item.Key, roleName);
                    }
                }
                // An empty dictionary, or one whose lists are all empty, produces no elements and
                // is rejected.
                if (roleXml.Length <= 0)
                    throw new ArgumentException("角色查找错误。", "unitRoles");

                //创建xml查询参数
                string xml = roleXml.ToString();
                // The SQL Server path resolves every pair in this single procedure call.
                result = database.Query<User>("P_OU_GETUSERSBYROLEXML", new { Xml = xml }, CommandType.StoredProcedure).ToList();
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle || SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // Only the dictionary count is checked here. A dictionary whose lists are all
                // empty passes this check and gives an empty result.
                if (unitRoles.Count == 0)
                    throw new ArgumentException("角色查找错误。", "unitRoles");

                //循环角色成员
                result = new List<User>();
                foreach (var item in unitRoles)
                {
                    var orgId = item.Key;
                    foreach (var roleName in item.Value)
                    {
                        // Runs one procedure call per pair and appends the rows, so the same user
                        // can appear once for each pair.
                        var data = database.Query<User>("P_OU_GETUSERSBYROLE", new { p_roleName = roleName, p_userOrgId = orgId }, CommandType.StoredProcedure).ToList();
                        result.AddRange(data);
                    }
                }
            }
            // Duplicates are removed by UserId plus GroupCode. The same user returned under two
            // group codes is kept twice.
            result = result.Distinct(new DistinctUser()).ToList();
            return new Users(result);
        }

        /// <summary>
        /// 获取组织单位角色成员
        /// </summary>
        /// <param name="roleName"></param>
        /// <returns></returns>
        public virtual Users GetUsersByRole(string roleName)
        {
            //申明数据库连接
            Database database = DatabaseFactory.CreateDatabase();
            // Uses the same per-pair procedure as GetUnitRoles, with this unit's UnitId as the
            // organization.
            List<User> result = database.Query<User>("P_OU_GETUSERSBYROLE", new { p_roleName = roleName, p_userOrgId = UnitId }, CommandType.StoredProcedure).ToList();
            result = result.Distinct(new DistinctUser()).ToList();
            return new Users(result);
        }


        /// <summary>
        /// 获取通用角色下的成员
        /// </summary>
        /// <param name="roleName"></param>
        /// <param name="unitIds"></param>
        /// <returns></returns>
        [Obsolete("此方法已过时。")]
        public static Users GetUsersByGeneralRole(string roleName, string[] unitIds)
        {
            // Only users with FLAG=1 are returned; each GroupCode comes from the role assignment's
            // organization.
            string strSql = @"SELECT OUS.UserId,OUS.LoginId,OUS.UserName,OUS.OrgUnitId,
	                       OU.OrgUnitName,Ous.Sort,OU.OrgUnitCode,A.OrganizationId As GroupCode 
                           FROM OrganizationUsersInRoles A JOIN OrganizationRoles B ON A.RoleId=B.RoleId 
                           JOIN OrganizationUsers OUS ON A.UserId=OUS.UserId JOIN OrganizationOfficial OU ON OU.OrganizationId=OUS.OrganizationId
                           WHERE OUS.FLAG=1 And B.RoleName=@roleName";
            string strIds = string.Empty;
            if (unitIds != null)
            {
                for (int i = 0; i < unitIds.Length; i++)
                {
                    // Builds numbered placeholders. Three ids give "@unitId0,@unitId1,@unitId2".
                    strIds = strIds + "@unitId" + i + ",";
                }
                strIds = strIds.TrimEnd(',');
            }
            // When unitIds is null or empty, no IN filter is added and the role is matched in
            // every unit.
            if (strIds != string.Empty)
            {
                strSql = strSql + " And A.OrganizationId In (" + strIds + ")";
            }
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dbCommand, "@roleName", DbType.String, roleName);
            if (strIds != string.Empty)
            {
                for (int i = 0; i < unitIds.Length; i++)
                {
                    // Each parameter name matches a placeholder built above, by the same index.
                    database.AddInParameter(dbCommand, "@unitId" + i, DbType.String, unitIds[i]);
                }
            }
            Users users = null;
            User user = null;
            using (DataTable dataTable = database.ExecuteDataSet(dbCommand).Tables[0])
            {

                // The dictionary acts as a set of UserIds already seen, so only the first row for
                // each user is kept.
                Dictionary<string, string> repeatUserId = new Dictionary<string, string>(dataTable.Rows.Count);
                users = new Users();
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    string UserId = dataRow["UserID"].ToString();
                    if (repeatUserId.ContainsKey(UserId))
                    {
                        continue;
                    }
                    repeatUserId.Add(UserId, null);
                    user = new User();
                    user.UserId = UserId;
                    user.UserName = dataRow["UserName"].ToString();
                    user.LoginId = dataRow["LoginId"].ToString();
                    user.OwnerOrgId = Convert.ToString(dataRow["OrgUnitId"]);
                    user.OwnerOrgName = dataRow["OrgUnitName"].ToString();
                    user.OrganizationCode = dataRow["OrgUnitCode"].ToString();
                    user.GroupCode = Convert.ToString(dataRow["GroupCode"]);
                    // Set to 1 because the query returns only rows with FLAG=1.
                    user.Flag = 1;
                    users.Add(user);
                }
            }
            return users;
        }


        /// <summary>
        /// 根据用户Id获取所属的所有部门组织Id
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static List<string> GetUnitIdsByUserId(Guid userId)
        {
            List<string> unitIds = new List<string>();
            SqlDialectBase dialect = SqlDialectFactory.DBDialectInstance;
            string strSql = @"SELECT A.USERID,B.ORGUNITID,B.ORGUNITNAME,B.ORGUNITLEVEL,
                                C.ORGUNITID AS DEPTID,C.ORGUNITNAME AS DEPTNAME FROM ORGANIZATIONUSERS A INNER JOIN  ORGANIZATIONOFFICIAL B
                                ON A.ORGANIZATIONID=B.ORGUNITID LEFT JOIN ORGANIZATIONOFFICIAL C 
                                ON B.PARENTID=C.ORGUNITID WHERE A.USERID={0} AND B.FLAG=1
                                UNION ALL
                                SELECT A.USERID,B.ORGUNITID,B.ORGUNITNAME,B.ORGUNITLEVEL,
                                C.ORGUNITID AS DEPTID,C.ORGUNITNAME AS DEPTNAME  FROM ORGANIZATIONUSERSEXTEND A INNER JOIN ORGANIZATIONOFFICIAL B
                                ON A.UNITID=B.ORGUNITID LEFT JOIN ORGANIZATIONOFFICIAL C ON B.PARENTID=C.ORGUNITID WHERE A.USERID={0} AND B.FLAG=1";
            // Both {0} placeholders, one in each half of the UNION, become the same p_userId
            // parameter.
            strSql = dialect.FormatSql(strSql, "p_userId");
            // This method runs against AppConfig.PortalDataBase instead of DatabaseFactory.
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            // The Guid is converted by SqlDialectFactory.ConvertGuidToId before it is bound.
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "p_userId", DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            using (DataTable table = AppConfig.PortalDataBase.ExecuteDataSet(dbCmd).Tables[0])
            {
                foreach (DataRow dr in table.Rows)
                {
                    string orgId = Convert.ToString(dr["ORGUNITID"]);
                    string deptId = Convert.ToString(dr["DEPTID"]);
                    // The level is compared as the string "3". The Contains checks keep first-seen
                    // order and drop repeats.
                    if (dr["OrgUnitLevel"].ToString() != "3")
                    {
                        if (!unitIds.Contains(orgId))
                        {
                            unitIds.Add(orgId);
                        }
                    }
                    else if (dr["OrgUnitLevel"].ToString() == "3")
                    {
                        if (!unitIds.Contains(orgId))
                        {
                            unitIds.Add(orgId);
                        }
                        // Level 3 rows also add the parent unit (DEPTID). For example, a user in
                        // level 3 unit X under parent D yields [X, D]. When there is no parent
                        // row, Convert.ToString of DBNull gives an empty string.
                        if (!unitIds.Contains(deptId))
                        {
                            unitIds.Add(deptId);
                        }
                    }
                }
            }
            return unitIds;
        }

        #region IUnit 成员

        /// <summary>
        /// 属性:UnitId
        /// </summary>
        public virtual string UnitId
        {
            // These setters store values unchanged; only the constructor upper-cases.
            set { this.unitId = value; }
            get { return this.unitId; }
        }

        /// <summary>
        /// 属性:UnitName
        /// </summary>
        public virtual string UnitName
        {
            set { this.unitName = value; }
            get { return this.unitName; }
        }

        /// <summary>
        /// 属性:UnitCode
        /// </summary>
        public virtual string UnitCode
        {
            set { this.unitCode = value; }
            get { return this.unitCode; }
        }

        /// <summary>
        /// 单位类型
        /// </summary>
        public virtual UnitType UnitType
        {
            set { this.unitType = value; }
            get { return this.unitType; }
        }

        /// <summary>
        /// 判断重复对象
        /// </summary>
        private class DistinctUser : IEqualityComparer<User>
        {
            public bool Equals(User x, User y)
            {
                // Two users are equal when their "UserId|GroupCode" keys match. For example,
                // "U1|G1" and "U1|G2" count as different users.
                var xstr = x.UserId + "|" + x.GroupCode;
                var ystr = y.UserId + "|" + y.GroupCode;
                return xstr.Equals(ystr);
            }

            public int GetHashCode(User obj)
            {
                // Hashes the same key used by Equals, so Distinct groups users consistently.
                return (obj.UserId + "|" + obj.GroupCode).GetHashCode();
            }
        }

        #endregion
    }
}
