/*
 * Checks organization data on seeded rows. UserFactory is queried by role name and by unit id,
 * then Organization.aspx is driven as admin to search units, import users into the research
 * department, and create and delete roles. Every login and role made here starts with one random
 * IMPORT prefix, so the finally block can remove them all with a LIKE on that prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Belbeto.Organization.Standard;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J17: users, roles, departments and units on the seeded rows.</summary>
    public class OrganizationJobTests
    {
        private const string ManagementDept = "0A000000-0000-4000-8000-000000000002";
        private const string ResearchDept = "0A000000-0000-4000-8000-000000000003";

        [Fact]
        public void J17_UsersAreFoundByRoleAndUnit()
        {
            var factory = new UserFactory();
            // Exactly one user holds the role Manager in the seed; the sequence comparison fails
            // if any other user appears.
            Assert.Equal(new[] { "ZHANGSAN" }, factory.GetUsersForRoles(new List<string> { "Manager" }).Cast<User>().Select(u => u.LoginId));
            // Uses Contains rather than Equal because the unit may hold other users too.
            Assert.Contains("ZHANGSAN", factory.GetUsersForOrgUnits(new List<Guid> { new Guid(ManagementDept) }).Cast<User>().Select(u => u.LoginId));
        }

        [Fact]
        public void J17_OrganizationPageImportsUsersIntoAUnitAndMakesAndDeletesARole()
        {
            // Eight upper-case hex characters follow IMPORT; the numbered logins 1 to 3 and the
            // roles A and B all share this prefix.
            string login = "IMPORT" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            string page = "Organization.aspx?unit=" + ResearchDept;
            using (var admin = PortalDb.SignIn("admin", "admin"))
            {
                try
                {
                    // Departments of level 2 and the units found by name; the unit with its child department.
                    string html = PortalDb.Post(admin, page, "action", "search", "q", "研发", "level", "2");
                    Assert.Contains("技术研发部</a></td><td>BB-RD</td><td>2</td></tr></table>", html);
                    Assert.Contains(">综合管理部</a></td><td>BB-ADM</td></tr>", html);
                    Assert.Contains(">软件开发组</a></td><td>BB-RD-SW</td></tr>", html);

                    // One line separates login and name with a comma, the other with a tab; both
                    // rows must land in 技术研发部, the unit named in the query string.
                    html = PortalDb.Post(admin, page, "action", "import", "users", login + "1,导入甲\n" + login + "2\t导入乙");
                    Assert.Contains("<tr><td>" + login + "1</td><td>导入甲</td><td>技术研发部</td></tr>", html);
                    Assert.Contains("<tr><td>" + login + "2</td><td>导入乙</td><td>技术研发部</td></tr>", html);
                    // A login that exists already is reported; the other lines are still imported.
                    var content = new FormUrlEncodedContent(new Dictionary<string, string> { { "action", "import" }, { "users", "zhangsan,张三\n" + login + "3,导入丙" } });
                    // Posted without PortalDb.Post, so PostBack's assert on a 200 status does not
                    // apply here; only the answer's text is checked for the clashing login, which
                    // was sent in lower case.
                    using (var response = admin.PostAsync(page, content).Result)
                        Assert.Contains("ZHANGSAN", response.Content.ReadAsStringAsync().Result);
                    // Reading the page afresh shows that the third line was imported despite the
                    // clash.
                    Assert.Contains("<tr><td>" + login + "3</td><td>导入丙</td><td>技术研发部</td></tr>", PortalDb.Get(admin, page));

                    // Two roles in turn, each with its own id; deleting one leaves the other.
                    PortalDb.Post(admin, "Organization.aspx", "action", "createrole", "roleName", login + "A", "roleLevel", "2", "roleScope", "0");
                    // roleScope 2 shows as ProjectRole in the role table.
                    html = PortalDb.Post(admin, "Organization.aspx", "action", "createrole", "roleName", login + "B", "roleLevel", "1", "roleScope", "2");
                    Assert.Contains("<tr><td>" + login + "B</td><td>1</td><td>ProjectRole</td>", html);
                    // The role id is read from the table by name because the page's answer is not
                    // parsed for it.
                    string roleId = Convert.ToString(PortalDb.Scalar("SELECT ROLEID FROM ORGANIZATIONROLES WHERE ROLENAME=@p0", login + "A"));
                    html = PortalDb.Post(admin, "Organization.aspx", "action", "deleterole", "roleId", roleId);
                    Assert.DoesNotContain(login + "A", html);
                    Assert.Contains(login + "B", html);
                }
                finally
                {
                    // Profiles are deleted first, because the subquery can find their users only
                    // while the user rows still exist.
                    PortalDb.Scalar("DELETE FROM OrganizationUserProfile WHERE UserId IN (SELECT UserId FROM OrganizationUsers WHERE LoginId LIKE @p0)", login + "%");
                    PortalDb.Scalar("DELETE FROM OrganizationUsers WHERE LoginId LIKE @p0", login + "%");
                    PortalDb.Scalar("DELETE FROM ORGANIZATIONROLES WHERE ROLENAME LIKE @p0", login + "%");
                }
            }
        }
    }
}
