/*
 * Checks sign-in, page access and the home page through the running host. Each seeded user is
 * signed in with PortalDb.SignIn, and fragments of the returned HTML are matched. The final test
 * calls AccessController directly after inserting PORTALACL rows on the report page for LISI. A
 * department rule lifts LISI's level from None to Create, and a user rule then lifts it to Delete.
 * Both rules are removed by id in a finally block.
 */
using System;
using System.Data;
using Belbeto.Portal.ACL;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J02 sign-in, J18 page access, J22 portal home: through the running host.</summary>
    public class PortalJobTests
    {
        private const string BusinessPage = "Business.aspx?secid=2A000000-0000-4000-8000-000000000002";
        private const string ReportPage = "2A000000-0000-4000-8000-000000000003";
        private const string Lisi = "0C000000-0000-4000-8000-000000000003";

        [Fact]
        public void J02_SignedInPagesKnowTheUserAndAWrongPasswordIsRefused()
        {
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                // A signed-in page names the user and login id in the p element with id "user".
                Assert.Contains("<p id=\"user\">张三 (ZHANGSAN)</p>", PortalDb.Get(zhangsan, "Default.aspx"));
            }
            using (var wrong = PortalDb.SignIn("zhangsan", "wrong"))
            {
                // SignIn does not check its result, so after a wrong password Default.aspx shows
                // the login form (a loginId field) and no user line.
                string html = PortalDb.Get(wrong, "Default.aspx");
                Assert.Contains("name=\"loginId\"", html);
                Assert.DoesNotContain("id=\"user\"", html);
            }
        }

        [Fact]
        public void J18_DeniedPageEndsAndAllowedPageSetsControlsByAccessLevel()
        {
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            {
                // LISI's response to the business page is nothing but the denial text.
                Assert.Equal("您没有权限访问此页面。", PortalDb.Get(lisi, BusinessPage).Trim());
            }
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string html = PortalDb.Get(zhangsan, BusinessPage);
                // Update access: editing stays, delete is disabled, the purge button (AccessGrant=1) is hidden.
                Assert.Contains("<input type=\"text\" name=\"txtTitle\" id=\"txtTitle\"", html);
                // With Update access the title box stays editable, while the delete button is
                // rendered disabled and the purge button is left out entirely.
                Assert.Contains("value=\"删除\" disabled=\"disabled\"", html);
                Assert.DoesNotContain("btnPurge", html);
                // Extra actions: Export is granted to the role Manager, Approve to nobody.
                Assert.Contains("btnExport", html);
                // Of the two extra actions only Export is rendered for ZHANGSAN.
                Assert.DoesNotContain("btnApprove", html);
            }
        }

        [Fact]
        public void J22_HomeListsRibbonGroupsAndTheTilesTheUserMaySee()
        {
            using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
            {
                string html = PortalDb.Get(zhangsan, "Default.aspx");
                // The ribbon groups are rendered as one list in this order.
                Assert.Contains("<ul><li>新建</li><li>处理</li></ul>", html);
                Assert.Contains(">业务数据</a>", html);
                Assert.Contains(">部门报表</a>", html);
                Assert.DoesNotContain(">权限管理</a>", html);
            }
            // The administrator, using PortalDb's shared signed-in client, sees the 权限管理 tile that
            // ZHANGSAN is denied.
            Assert.Contains(">权限管理</a>", PortalDb.Get("Default.aspx"));
        }

        private static void AddRule(string ruleId, int level, string operatorId, int operatorType)
        {
            // SECURITYOBJECTTYPE is fixed at '1', and the numbers go in as strings because Scalar
            // binds every parameter as DbType.String.
            PortalDb.Scalar("INSERT INTO PORTALACL (RULEID, SECURITYOBJECTID, SECURITYOBJECTTYPE, ACCESSLEVEL, OPERATORID, OPERATORNAME, OPERATORTYPE) VALUES (@p0, @p1, '1', @p2, @p3, 'test', @p4)",
                ruleId, ReportPage, level.ToString(), operatorId, operatorType.ToString());
        }

        [Fact]
        public void AclIsTieredUserThenDepartmentThenRole()
        {
            var controller = new AccessController();
            string deptRule = Guid.NewGuid().ToString().ToUpper(), userRule = Guid.NewGuid().ToString().ToUpper();
            try
            {
                // Role Director (LISI) is denied the report page by the seed.
                Assert.Equal(AccessLevel.None, controller.GetActionAccessLevel(new Guid(ReportPage), new Guid(Lisi)));
                // A level-2 rule for the department id, with operator type 2, lifts LISI from None
                // to Create.
                AddRule(deptRule, 2, "0A000000-0000-4000-8000-000000000003", 2);
                Assert.Equal(AccessLevel.Create, controller.GetActionAccessLevel(new Guid(ReportPage), new Guid(Lisi)));
                // A level-4 rule for LISI as a user (type 0) then yields Delete.
                AddRule(userRule, 4, Lisi, 0);
                Assert.Equal(AccessLevel.Delete, controller.GetActionAccessLevel(new Guid(ReportPage), new Guid(Lisi)));
            }
            finally
            {
                // Removes both inserted rules in one statement, whether or not the assertions
                // passed.
                PortalDb.Scalar("DELETE FROM PORTALACL WHERE RULEID IN (@p0, @p1)", deptRule, userRule);
            }
        }
    }
}
