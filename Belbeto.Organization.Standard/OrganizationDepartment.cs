/*
 * Maps a department onto the ORGANIZATIONOFFICIAL table and loads its users and child departments
 * from the database. Each override only adds a Column mapping and forwards to OrganizationUnit, so
 * the base class still holds every value. Members runs one view query on first read and caches the
 * list on the instance. GetAllUsers first calls GetChildDepartment to collect the child ids, then
 * fetches users for the department and all its children in one query. GetAllDepartment is static
 * and reads the whole table without needing an instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Linq.Mapping;
using System.Linq;
using Dapper;
using Belbeto.SqlDialect;

namespace Belbeto.Organization.Standard
{
    [Table(Name = "ORGANIZATIONOFFICIAL")]
    public class OrganizationDepartment : OrganizationUnit
    {
        /// <summary>
        /// A fixed department id paired with its display name, which reads "unknown department".
        /// </summary>
        public const string UNKNOWEN_DEPT_ID = "5D26B6ED-9875-442C-A523-51A1C803EF85";
        public const string UNKNOWEN_DEPT_NAME = "未知部门";

        /// <summary>
        /// 成员
        /// </summary>
        private List<User> members = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="departmentId"></param>
        public OrganizationDepartment(string departmentId)
            : base(departmentId)
        { }
        
        /// <summary>
        /// 属性:Id
        /// </summary>
        [Column(Name = "ORGUNITID")]
        public override string Id
        {
            // Forwards to OrganizationUnit.Id, which reads UnitId, so Id and UnitId share one
            // backing field, and both map to ORGUNITID.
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
        /// 属性:Name
        /// </summary>
        [Column(Name = "ORGUNITNAME")]
        public override string Name
        {
            // Forwards to OrganizationUnit.Name, which reads UnitName, so Name and UnitName share
            // one field and both map to ORGUNITNAME.
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        /// <summary>
        /// 属性:UnitId
        /// </summary>
        [Column(Name = "ORGUNITID", DbType = "DbType.String")]
        public override string UnitId
        {
            get
            {
                return base.UnitId;
            }
            // Stores the value as given; only the constructor upper-cases the id.
            set
            {
                base.UnitId = value;
            }
        }

        /// <summary>
        /// 属性:UnitName
        /// </summary>
        [Column(Name = "ORGUNITNAME")]
        public override string UnitName
        {
            get
            {
                return base.UnitName;
            }
            set
            {
                base.UnitName = value;
            }
        }

        /// <summary>
        /// 属性:UnitCode
        /// </summary>
        [Column(Name = "ORGUNITCODE")]
        public override string UnitCode
        {
            get
            {
                return base.UnitCode;
            }
            set
            {
                base.UnitCode = value;
            }
        }

        /// <summary>
        /// 属性:unitType
        /// </summary>
        [Column(Name="ORGTYPE",DbType="DbType.Int32")]
        public override UnitType UnitType
        {
            // Mapped to the integer ORGTYPE column.
            get
            {
                return base.UnitType;
            }
            set
            {
                base.UnitType = value;
            }
        }

        public override List<User> Members
        {
            get
            {
                // The null check makes this a one-time load: later reads return the same cached
                // list, even when it is empty, and database changes are not seen afterwards.
                if (members == null)
                {
                    string strSql = null;
                    // The dialect turns {0} into its own parameter placeholder.
                    strSql = SqlDialectFactory.DBDialectInstance.FormatSql("Select * From V_OU_SELECTORGUSERS Where ORGANIZATIONID={0}", "id");
                    var database = DatabaseFactory.CreateDatabase();
                    using (var connection = database.CreateConnection())
                    {
                        connection.Open();
                        // The anonymous object binds this department's UnitId as the query
                        // parameter.
                        var users = connection.Query<User>(strSql, new { Id = UnitId });
                        members = users.ToList();
                    }
                }
                return members;
            }
        }

        /// <summary>
        /// 获取子部门
        /// </summary>
        /// <returns></returns>
        public DataTable GetChildDepartment()
        {
            //申明数据库对象
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dbCmd = database.GetStoredProcCommand("P_OU_GetChildDepartment");
            // The id is upper-cased before it is passed, matching the upper-cased ids used
            // elsewhere in this class.
            database.AddInParameter(dbCmd, "p_parentDeptId", DbType.String, this.UnitId.ToUpper());
            // Only the first result table is returned; GetAllUsers reads its OrgUnitId column.
            return database.ExecuteScopeDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// 获取所有的用户信息
        /// </summary>
        /// <returns></returns>
        public Users GetAllUsers()
        {
            //结果列表
            List<string> parameters = new List<string>();
            //添加自己
            parameters.Add(this.UnitId.ToUpper());
            //添加子部门
            using (DataTable deptTable = this.GetChildDepartment())
            {
                // Builds the id list with this department first and then its children. For
                // example, department A with children B and C gives ["A","B","C"].
                foreach (DataRow row in deptTable.Rows)
                {
                    parameters.Add(Convert.ToString(row["OrgUnitId"]).ToUpper());
                }
            }
            string strSql = @"Select * From V_OU_SELECTORGUSERS Where ORGANIZATIONID IN {0}";
            var database = DatabaseFactory.CreateDatabase();
            // The dialect prefix is added to "Ids", and Dapper expands the Ids list into one
            // parameter per element inside the IN clause.
            var users = database.Query<User>(string.Format(strSql, SqlDialectFactory.DBDialectInstance.ParameterPrefix + "Ids"), new { Ids = parameters }).ToList();
            return new Users(users);
        }

        /// <summary>
        /// 获取单位下的全部部门
        /// </summary>
        /// <returns>DataTable on departments</returns>
        public static DataTable GetAllDepartment()
        {
            // Returns every row of the table ordered by SORT, with no FLAG filter.
            string strSql = "SELECT * FROM ORGANIZATIONOFFICIAL ORDER BY SORT ASC";
            DbCommand dbCmd = DatabaseFactory.CreateDatabase().GetSqlStringCommand(strSql);
            // Creates a second Database instance to run the command built on the first.
            return DatabaseFactory.CreateDatabase().ExecuteDataSet(dbCmd).Tables[0];
        }
    }
}
