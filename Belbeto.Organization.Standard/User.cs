/*
 * Represents a workflow participant as a user with profile, department and organization data,
 * built on Participant so that identity, name and code live in the base class. UserId and LoginId
 * are stored upper-cased, and UserCode also writes base.Code. The organization id and name each
 * have two backing fields that fall back to each other when one is empty, so a value set through
 * either property can be read through both. GetExecuteDepartment resolves departments at requested
 * levels from the user's own level and a parent-lookup stored procedure. RemoveUserInRoles deletes
 * one role assignment by id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.Configuration;
using Belbeto.XPDL.Standard;
using Belbeto.SqlDialect;

namespace Belbeto.Organization.Standard
{
    [Serializable]
    [XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
    [XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
    public class User : Participant, IUser
    {
        #region private field
        /// <summary>
        /// Paired with ownerOrgId: the OrganizationId and OwnerOrgId getters each return the other
        /// field when their own is empty.
        /// </summary>
        private string organizationId;
        private string organizationName;
        private string organizationCode;
        private bool isAdmin = false;
        private string userCode;
        private string deptId;
        private string deptName;
        private string deptCode;
        private string loginId;
        private string email;
        private string instantMessaging;
        private string mobilePhone;
        private string phone;
        /// <summary>
        /// Stays DateTime.MinValue until assigned.
        /// </summary>
        private DateTime lastModifyPwd;

        /// <summary>
        /// Backing field of AbbrName; because it is public, it can also be read and written
        /// directly.
        /// </summary>
        public string abbrName;

        private string ownerOrgId;
        private string ownerOrgName;

        private int sort;
        private int orgUnitLevel;
        private int flag;

        #endregion

        #region class constructor

        /// <summary>
        /// Only this constructor sets Flag to 1; the other two leave it at 0.
        /// </summary>
        public User()
        {
            Flag = 1;
        }

        /// <summary>
        /// userId must not be null, because the UserId setter upper-cases it.
        /// </summary>
        public User(string userId)
        {
            UserId = userId;
        }

        public User(string userId, string userName)
        {
            UserId = userId;
            UserName = userName;
        }

        #endregion

        /// <summary>
        /// Returns one entry per requested level, in the same order. Null stands for a level below
        /// this user's own. A level above it is looked up among parent departments. If no parent at
        /// that level is found, null is added for it.
        /// </summary>
        public List<OrganizationDepartment> GetExecuteDepartment(int[] deptLevel)
        {
            // One entry is added per requested level, so index i of the result matches
            // deptLevel[i].
            var retList = new List<OrganizationDepartment>();

            for(int i=0;i < deptLevel.Length;i++){
                int exeLevel = deptLevel[i];

                // At the same level, the department is built from the user's own organization
                // fields without a database call.
                if(OrgUnitLevel == exeLevel) {
                    var dept = new OrganizationDepartment(OwnerOrgId);
                    dept.UnitCode = OrganizationCode;
                    dept.UnitName = OwnerOrgName;
                    dept.UnitLevel = OrgUnitLevel;
                    retList.Add(dept);
                }
                else if(OrgUnitLevel < exeLevel) {
                    retList.Add(null);
                }
                else if(OrgUnitLevel > exeLevel) {
                    // Records the count so the code can tell afterward whether a matching parent
                    // row was added.
                    int countBefore = retList.Count;
                    var db = DatabaseFactory.CreateDatabase();
                    // The procedure is called again for every higher level requested. OwnerOrgId
                    // is sent upper-cased and must not be null.
                    var cmd = db.GetStoredProcCommand("P_OU_GetParentDepartment");
                    db.AddInParameter(cmd, "p_childUnitId", DbType.String, OwnerOrgId.ToUpper());
                    // The DataTable is disposed once its rows have been scanned.
                    using(DataTable reader = db.ExecuteDataSet(cmd).Tables[0]) {
                        foreach(DataRow row in reader.Rows) {
                            int unitLevel = Convert.ToInt32(row["OrgUnitLevel"]);
                            // The first row at the requested level is taken and the scan stops.
                            // Example: a user at level 3 asking for [3, 4, 1] gets its own
                            // department, null, and then the level-1 parent or null.
                            if(unitLevel == exeLevel) {
                                var unitId = Convert.ToString(row["OrgUnitId"]);
                                var unitName = Convert.ToString(row["OrgUnitName"]);
                                var unitCode = Convert.ToString(row["OrgUnitCode"]);

                                var dept = new OrganizationDepartment(unitId);
                                dept.UnitName = unitName;
                                dept.UnitCode = unitCode;
                                dept.UnitLevel = unitLevel;

                                retList.Add(dept);
                                break;
                             }
                        }//D-foreach
                    }//D-using
                    if(retList.Count == countBefore) {
                        retList.Add(null);
                    }
                }//D-else
            }//F-for
            return retList;
        }

        public static void RemoveUserInRoles(string userInRoleId) {
            // The id is bound as a parameter rather than placed in the SQL text.
            string sql = string.Format("DELETE FROM ORGANIZATIONUSERSINROLES WHERE ORGANIZATIONUSERSINROLESID={0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "OrganizationUsersInRolesID");

            var db = DatabaseFactory.CreateDatabase();
            var cmd = db.GetSqlStringCommand(sql);
            db.AddInParameter(cmd, "OrganizationUsersInRolesID", System.Data.DbType.String, userInRoleId);
            db.ExecuteNonQuery(cmd);
        }

        #region public Property

        [Browsable(true)]
        public string DeptId
        {
            get { return deptId; }
            set { deptId = value; }
        }


        [Browsable(true)]
        public string DeptName
        {
            get { return deptName; }
            set { deptName = value; }
        }

        [Browsable(true)]
        public string DeptCode
        {
            get { return deptCode; }
            set { deptCode = value; }
        }


        /// <summary>
        /// 机构编号
        /// </summary>
        [Browsable(true)]
        public string OrganizationId
        {
            // Writes through OwnerOrgId into ownerOrgId. A value set here is read back by the
            // getter's fallback whenever organizationId is empty.
            set
            {
                this.OwnerOrgId = value;
            }
            get
            {
                if(string.IsNullOrEmpty(organizationId) && !string.IsNullOrEmpty(ownerOrgId))
                {
                    return ownerOrgId;
                }
                return organizationId;
            }
        }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Browsable(true)]
        public string OrganizationName
        {
            set
                {
                    this.organizationName = value;
                }
            // Falls back to ownerOrgName when organizationName is empty; e.g. after setting only
            // OwnerOrgName = "X", this returns "X".
            get
                {
                    if (string.IsNullOrEmpty(organizationName)
                        && !string.IsNullOrEmpty(ownerOrgName)) {
                        return ownerOrgName;
                    }
                    return organizationName;
                }
        }

        /// <summary>
        /// 最后一次修改密码时间
        /// </summary>
        public DateTime LastModifyPwd
        {
          get { return lastModifyPwd; }
          set { lastModifyPwd = value; }
        }

        /// <summary>
        /// 机构层级
        /// </summary>
        public int OrgUnitLevel
        {
            get { return orgUnitLevel; }
            set { orgUnitLevel = value; }
        }

        [Browsable(true)]
        public string OrganizationCode
        {
            get
            {
                return organizationCode;
            }
            set
            {
                this.organizationCode = value;
            }
        }

        public bool IsAdmin
        {
            get
            {
                return this.isAdmin;
            }
            set
            {
                this.isAdmin = value;
            }
        }

        /// <summary>
        /// 用户代码
        /// </summary>
        public string UserCode
        {
            get
            {
                return userCode;
            }
            set
            {
                this.userCode = value;
                // Keeps the Participant code in step with the user code.
                base.Code = value;
            }
        }

        /// <summary>
        /// 用户标识
        /// </summary>
        [Browsable(true)]
        public string UserId
        {
            set
            {
                // Stored upper-cased in base.Id, so "ab12" reads back as "AB12"; a null value
                // throws.
                base.Id = value.ToUpper();
            }
            get
            {
                return base.Id;
            }
        }

        /// <summary>
        /// 用户姓名
        /// </summary>
        [Browsable(true)]
        public string UserName
        {
            set
            {
                base.Name = value;
            }
            get
            {
                return base.Name;
            }
        }

        /// <summary>
        /// 登录名
        /// </summary>
        [Browsable(true)]
        public string LoginId
        {
            set
            {
                // Stored upper-cased, so lookups by login name see only upper-case text; a null
                // value throws.
                loginId = value.ToUpper();
            }
            get
            {
                return loginId;
            }
        }


        /// <summary>
        /// 电子邮箱
        /// </summary>
        public string Email
        {
            set
            {
                this.email = value;
            }
            get
            {
                return this.email;
            }
        }

        /// <summary>
        /// IM号码(即时通讯号码)
        /// </summary>
        public string InstantMessaging
        {
            set
            {
                this.instantMessaging = value;
            }

            get
            {
                return this.instantMessaging;
            }
        }

        /// <summary>
        /// 手机号码
        /// </summary>
        [Browsable(true)]
        public string MobilePhone
        {
            set
            {
                this.mobilePhone = value;
            }

            get
            {
                return this.mobilePhone;
            }
        }

        /// <summary>
        /// 办公电话
        /// </summary>
        [Browsable(true)]
        public string Phone
        {
            set
            {
                this.phone = value;
            }
            get
            {
                return phone;
            }
        }

        /// <summary>
        /// 简写
        /// </summary>
        public string AbbrName
        {
            get
            {
                return this.abbrName;
            }
            set
            {
                this.abbrName = value;
            }
        }

        public int Sort
        {
            set
            {
                sort = value;
            }
            get
            {
                return sort;
            }
        }

        public int Flag
        {
            set
            {
                this.flag = value;
            }
            get
            {
                return this.flag;
            }
        }

        /// <summary>
        /// Mirrors OrganizationId by returning organizationId when ownerOrgId is empty. Both
        /// getters read the fields directly, so the two properties do not recurse into each other.
        /// </summary>
        public override string OwnerOrgId
        {
            set
            {
                this.ownerOrgId = value;
            }
            get
            {
                if (string.IsNullOrEmpty(ownerOrgId) && !string.IsNullOrEmpty(organizationId))
                {
                    return organizationId;
                }
                else
                {
                    return ownerOrgId;
                }
            }
        }

        /// <summary>
        /// Returns organizationName when ownerOrgName is empty, the reverse of the fallback in
        /// OrganizationName.
        /// </summary>
        public override string OwnerOrgName
        {
            set
            {
                this.ownerOrgName = value;
            }
            get
            {
                if (string.IsNullOrEmpty(ownerOrgName) && !string.IsNullOrEmpty(organizationName))
                {
                    return organizationName;
                }
                else
                {
                    return ownerOrgName;
                }
            }
        }

        /// <summary>
        /// Returns OrganizationId, including its fallback to the owner id, only for
        /// UnitType.OrgUnit; every other unit type gives null.
        /// </summary>
        public string GetOganiztionId(UnitType type)
        {
            if(type == UnitType.OrgUnit)
                return OrganizationId;
            else
                return null;
        }

        #endregion

    }
}
