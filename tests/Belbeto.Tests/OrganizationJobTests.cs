using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Belbeto.Organization.Standard;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J17: users, roles, departments and units on the seeded rows.</summary>
    public class OrganizationJobTests
    {
        private const string AdminId = "0C000000-0000-4000-8000-000000000001";
        private const string ManagementDept = "0A000000-0000-4000-8000-000000000002";
        private const string ResearchDept = "0A000000-0000-4000-8000-000000000003";

        [Fact]
        public void J17_UsersAreFoundByLoginIdRoleAndUnit()
        {
            var factory = new UserFactory();

            User admin = factory.GetUserByAuthInfo("admin", "admin");
            Assert.Equal(AdminId, admin.UserId);
            Assert.Null(factory.GetUserByAuthInfo("admin", "wrong"));
            Assert.Equal("系统管理员", factory.CreateUserById(new Guid(AdminId)).UserName);

            Assert.Equal(new[] { "ZHANGSAN" }, factory.GetUsersForRoles(new List<string> { "Manager" }).Cast<User>().Select(u => u.LoginId));
            Assert.Contains("ZHANGSAN", factory.GetUsersForOrgUnits(new List<Guid> { new Guid(ManagementDept) }).Cast<User>().Select(u => u.LoginId));
            Assert.Single(factory.SearchUsers("zhang").Rows);
        }

        [Fact]
        public void J17_DepartmentsAndUnitRoles()
        {
            var research = new OrganizationDepartment(ResearchDept);
            Assert.Contains("软件开发组", research.GetChildDepartment().Rows.Cast<DataRow>().Select(r => Convert.ToString(r["OrgUnitName"])));

            // The role held in a department: how the sample package's participants resolve.
            var byUnit = OrganizationUnit.GetUnitRoles(new Dictionary<string, List<string>>
            {
                { ResearchDept, new List<string> { "Director" } },
                { ManagementDept, new List<string> { "Director" } },
            });
            Assert.Equal(new[] { "LISI" }, byUnit.Cast<User>().Select(u => u.LoginId));
        }

        [Fact]
        public void J17_BatchImportAddsUsersToAUnit()
        {
            string login = "IMPORT" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var data = new DataTable();
            data.Columns.Add("Login");
            data.Columns.Add("Name");
            data.Rows.Add(login.ToLower(), "导入用户");

            UserFactory.BatchInsert(data, "Login", "Name", new Guid(ResearchDept));
            try
            {
                DataRow row = new UserFactory().SearchUsers(login).Rows.Cast<DataRow>().Single();
                Assert.Equal("导入用户", row["UserName"]);
            }
            finally
            {
                PortalDb.Scalar("DELETE FROM OrganizationUserProfile WHERE UserId IN (SELECT UserId FROM OrganizationUsers WHERE LoginId=@p0)", login);
                PortalDb.Scalar("DELETE FROM OrganizationUsers WHERE LoginId=@p0", login);
            }
        }
    }
}
