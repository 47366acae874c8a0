/*
 * Drives access control and business pages through the running host with seeded users.
 * AclAdmin.aspx grants, changes and revokes a page rule, and AccessController resolves a user's
 * page level from role and user rules. Row and column filters shape NoticeList.aspx, Notice.aspx
 * creates, edits and soft-deletes a notice through WebForms postbacks, and the user selector
 * preselects and returns users. Tests that add rows to PORTALACL or PORTALNOTICE remove them in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Belbeto.Portal.ACL;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J19 ACL admin, J20 data filters, J23 business page, J24 selector page: through the running host.</summary>
    public class PortalPageTests
    {
        /// <summary>
        /// AclAdmin's secid is the same id as AclPage, so the rules granted on AclPage decide who
        /// may open AclAdmin itself.
        /// </summary>
        private const string AclAdmin = "AclAdmin.aspx?secid=2A000000-0000-4000-8000-000000000004";
        private const string AclPage = "2A000000-0000-4000-8000-000000000004";
        private const string NoticeList = "NoticeList.aspx?secid=2A000000-0000-4000-8000-000000000006";
        private const string NoticePage = "Notice.aspx?secid=2A000000-0000-4000-8000-000000000002";
        private const string Zhangsan = "0C000000-0000-4000-8000-000000000002";
        private const string Lisi = "0C000000-0000-4000-8000-000000000003";
        private const string Manager = "0D000000-0000-4000-8000-000000000001";

        [Fact]
        public void J19_AdminGrantsReadsAndRevokesAPageRule()
        {
            string path = AclAdmin + "&obj=" + AclPage + "&user=" + Lisi;
            // Name/value pairs in order: operator Lisi of operType 0 on objType 1, at level 3.
            string[] grant = { "grant", "1", "operId", Lisi, "operName", "李四", "operType", "0", "objType", "1", "level", "3" };
            using (var admin = PortalDb.SignIn("admin", "admin"))
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            {
                try
                {
                    // Before any grant, lisi gets the denial text instead of the page.
                    Assert.Equal("您没有权限访问此页面。", PortalDb.Get(lisi, AclAdmin).Trim());
                    // A server call is checked like the page, and only a WebMethod may be called.
                    Assert.Equal("您没有权限访问此页面。", PortalDb.Get(lisi, AclAdmin + "&asyfunc=ToString").Trim());
                    // Admin passes the page check, so the 403 comes from ToString not being a
                    // WebMethod.
                    Assert.Equal(HttpStatusCode.Forbidden, admin.GetAsync(AclAdmin + "&asyfunc=ToString").Result.StatusCode);
                    // Without secid the page answers its own security object; the denial says it is UTF-8.
                    using (var denied = lisi.GetAsync("AclAdmin.aspx").Result)
                    {
                        Assert.Equal("utf-8", denied.Content.Headers.ContentType.CharSet);
                        Assert.Equal("您没有权限访问此页面。", denied.Content.ReadAsStringAsync().Result.Trim());
                    }
                    // The answer lists the new rule with lisi's name, operator type and level.
                    string html = PortalDb.Post(admin, path, grant);
                    Assert.Contains("<tr><td>李四</td><td>User</td><td>3</td>", html);
                    Assert.Contains("<tr><td>系统管理</td><td>权限管理</td><td>3</td></tr>", html);
                    Assert.Contains("<tr><td>费用报销</td><td>1</td></tr>", html);
                    // After the grant, lisi can open the page and sees the rules table.
                    Assert.Contains("id=\"rules\"", PortalDb.Get(lisi, AclAdmin + "&obj=" + AclPage));
                    // Granting again changes the level of the operator's rule instead of adding one.
                    html = PortalDb.Post(admin, path, grant.Concat(new[] { "level", "1" }).ToArray());
                    // A single row for the object shows that the second grant updated the first
                    // instead of adding another.
                    Assert.Equal(1L, Convert.ToInt64(PortalDb.Scalar("SELECT COUNT(*) FROM PORTALACL WHERE SECURITYOBJECTID=@p0", AclPage)));
                    // Picks the revoke button of the row whose level cell is 1, which is the
                    // updated rule.
                    string ruleId = Regex.Match(html, "<td>1</td>\\s*<td><button name=\"revoke\" value=\"([^\"]+)\"").Groups[1].Value;
                    html = PortalDb.Post(admin, path, "revoke", ruleId);
                    Assert.DoesNotContain("李四", html);
                    Assert.DoesNotContain("<td>权限管理</td>", html);
                    // With the rule gone, lisi is denied again.
                    Assert.Equal("您没有权限访问此页面。", PortalDb.Get(lisi, AclAdmin).Trim());
                }
                finally
                {
                    // Clears every rule on the object, including any left behind by a failed
                    // assert.
                    PortalDb.Scalar("DELETE FROM PORTALACL WHERE SECURITYOBJECTID=@p0", AclPage);
                }
            }
        }

        [Fact]
        public void UserPageAclTakesTheUsersOwnRuleBeforeTheRolesRule()
        {
            var controller = new AccessController();
            try
            {
                // A role rule at Update for Manager; Zhangsan's page level then reads 3, so
                // Zhangsan holds that role.
                controller.AddObjectACL(new Guid(AclPage), ObjectSecurityType.Page, AccessLevel.Update,
                    new List<SecurityOperator> { new SecurityOperator { OperatorId = new Guid(Manager), OperatorName = "Manager" } }, OperatorType.Role);
                // GetUserPageACL returns a table, and Select on PAGEID takes the first matching
                // row's ACCESSLEVEL; with no match, the [0] index throws and fails the test.
                Func<string> level = () => Convert.ToString(AccessController.GetUserPageACL(new Guid(Zhangsan)).Select("PAGEID='" + AclPage + "'")[0]["ACCESSLEVEL"]);
                Assert.Equal("3", level());
                controller.AddObjectACL(new Guid(AclPage), ObjectSecurityType.Page, AccessLevel.Read,
                    new List<SecurityOperator> { new SecurityOperator { OperatorId = new Guid(Zhangsan), OperatorName = "张三" } }, OperatorType.User);
                // The user's own Read rule (1) wins over the role's Update rule (3), even though
                // it is lower.
                Assert.Equal("1", level());
            }
            finally
            {
                PortalDb.Scalar("DELETE FROM PORTALACL WHERE SECURITYOBJECTID=@p0", AclPage);
            }
        }

        /// <summary>
        /// Inserts a notice straight into the table with FLAG 0; isTop goes in as text because
        /// Scalar binds every parameter as a string.
        /// </summary>
        private static void AddNotice(string id, string title, string userId, int isTop)
        {
            PortalDb.Scalar("INSERT INTO PORTALNOTICE (NOTICEID, TITLE, CONTENT, ISTOP, CREATEDATE, CREATEUSERID, CREATEUSERNAME, FLAG) VALUES (@p0, @p1, '测试内容', @p2, NOW(), @p3, '张三', 0)",
                id, title, isTop.ToString(), userId);
        }

        [Fact]
        public void J20_GridShowsTheRowsAndColumnsTheUsersFiltersAllow()
        {
            string id = Guid.NewGuid().ToString().ToUpper();
            try
            {
                // A notice created by Zhangsan that is not a top notice.
                AddNotice(id, "张三的通知", Zhangsan, 0);
                // Role Manager: only the rows the user created, without the column 内容.
                using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
                {
                    // Without secid the page applies the filters of its own security object.
                    string html = PortalDb.Get(zhangsan, "NoticeList.aspx");
                    Assert.Contains("张三的通知", html);
                    Assert.DoesNotContain("门户上线通知", html);
                    Assert.DoesNotContain("<th scope=\"col\">内容</th>", html);
                    Assert.Contains("<th scope=\"col\">发布人</th>", html);
                }
                // No filter names role Director: every row and column.
                using (var lisi = PortalDb.SignIn("lisi", "lisi"))
                {
                    // Lisi opens the list with an explicit secid, unlike zhangsan above.
                    string html = PortalDb.Get(lisi, NoticeList);
                    Assert.Contains("张三的通知", html);
                    Assert.Contains("门户上线通知", html);
                    Assert.Contains("<th scope=\"col\">内容</th>", html);
                }
            }
            finally
            {
                PortalDb.Scalar("DELETE FROM PORTALNOTICE WHERE NOTICEID=@p0", id);
            }
        }

        [Fact]
        public void RowFilterOfTheHighestLevelReplacesTheLowerOnes()
        {
            string id = Guid.NewGuid().ToString().ToUpper();
            Guid filterId = Guid.NewGuid();
            // The operator condition limits the filter to role Manager; the role list is an XML
            // string escaped into the Value element.
            string managers = "<ConditionExp><Type>AclOperator</Type><Items><ConditionItem><Relation>AND</Relation><Code>@Role</Code><Operator>In</Operator>"
                + "<Value>&lt;root&gt;&lt;o id=\"" + Manager + "\" name=\"Manager\"/&gt;&lt;/root&gt;</Value></ConditionItem></Items></ConditionExp>";
            // The row condition keeps rows whose ISTOP equals 1, compared as an int.
            string topOnly = "<ConditionExp><Items><ConditionItem><Relation>AND</Relation><Code>ISTOP</Code><Type>int</Type><Operator>Equal</Operator><Value>1</Value></ConditionItem></Items></ConditionExp>";
            try
            {
                AddNotice(id, "张三的通知", Zhangsan, 0);
                // Added at level 2 on the notice list's security object, the same id as
                // NoticeList's secid.
                FilterController.AddRowFilter(ObjectSecurityType.Row, new Guid("2A000000-0000-4000-8000-000000000006"), managers, topOnly, "置顶", 2, filterId);
                using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan"))
                {
                    // Level 2 (top notices) stands alone: the level-1 filter (own notices) no longer applies.
                    string html = PortalDb.Get(zhangsan, NoticeList);
                    Assert.Contains("门户上线通知", html);
                    Assert.DoesNotContain("张三的通知", html);
                }
            }
            finally
            {
                // Removes the added filter so that later tests see only the seeded rules.
                FilterController.DeleteFilter(filterId);
                PortalDb.Scalar("DELETE FROM PORTALNOTICE WHERE NOTICEID=@p0", id);
            }
        }

        [Fact]
        public void J23_BusinessPageCreatesEditsAndDeletesANotice()
        {
            // Stays null until the save answers with an id, and finally deletes only when one was
            // found.
            string id = null;
            try
            {
                // An English Accept-Language makes the buttons read Save and Delete.
                using (var zhangsan = PortalDb.SignIn("zhangsan", "zhangsan", "en-us"))
                {
                    // actiontype 2 opens an empty form for a new notice.
                    string html = PortalDb.Get(zhangsan, NoticePage + "&actiontype=2");
                    Assert.Contains("value=\"Save\"", html);
                    // Posts back the GET page's hidden inputs together with the title, the
                    // content, the checked top box and the Save button.
                    html = PortalDb.PostBackHtml(zhangsan, NoticePage + "&actiontype=2", html, "txtTitle", "新通知", "txtContent", "正文", "chkTop", "on", "btnSave", "Save");
                    // Saved, then shown again in edit mode with its id and the success message.
                    id = Regex.Match(html, "\"action\":3,\"bizId\":\"([^\"]+)\"").Groups[1].Value;
                    // The answer's script state carries action 3 and the new bizId, which the
                    // regex above reads.
                    Assert.NotEmpty(id);
                    Assert.Contains("var $actionResult=", html);
                    Assert.Contains("value=\"新通知\"", html);
                    Assert.Contains("<span id=\"lblCreator\" class=\"aspNetDisabled\" Field=\"CREATEUSERNAME\">张三</span>", html);
                    // Delete stays disabled for zhangsan on the saved notice.
                    Assert.Contains("value=\"Delete\" disabled=\"disabled\"", html);
                    // The checked top box is stored as ISTOP 1 with FLAG 0.
                    Assert.Equal(Zhangsan + "|1|0", PortalDb.Scalar("SELECT CONCAT(CREATEUSERID, '|', ISTOP, '|', FLAG) FROM PORTALNOTICE WHERE NOTICEID=@p0", id));

                    // Opened from the list, changed and saved, then changed again on the page the save answers.
                    string edit = WebUtility.HtmlDecode(Regex.Match(PortalDb.Get(zhangsan, NoticeList), "href=\"(Notice.aspx[^\"]*" + id + ")\"", RegexOptions.IgnoreCase).Groups[1].Value);
                    // The first save posts the edit page's own hidden state. The second posts back
                    // the page that the first save answered with, at that answer's request URI, so
                    // it carries the fresh view state.
                    using (HttpResponseMessage saved = PortalDb.PostBack(zhangsan, edit, PortalDb.Get(zhangsan, edit), "txtTitle", "改过的通知", "txtContent", "正文", "btnSave", "Save"))
                        PortalDb.PostBack(zhangsan, saved.RequestMessage.RequestUri.PathAndQuery, saved.Content.ReadAsStringAsync().Result, "txtTitle", "改过的通知", "txtContent", "再改的正文", "btnSave", "Save").Dispose();
                    // chkTop was not sent in either edit, so ISTOP drops to 0, and the second
                    // save's content is the one that stays.
                    Assert.Equal("改过的通知|再改的正文|0|张三", PortalDb.Scalar("SELECT CONCAT(TITLE, '|', CONTENT, '|', ISTOP, '|', LASTMODIFYUSERNAME) FROM PORTALNOTICE WHERE NOTICEID=@p0", id));
                }
                using (var admin = PortalDb.SignIn("admin", "admin"))
                {
                    string edit = NoticePage + "&actiontype=3&bizId=" + id;
                    // A client that sends no Accept-Language; the saved page keeps the one mixed-case bizId.
                    admin.DefaultRequestHeaders.AcceptLanguage.Clear();
                    // Saving through an edit URL built from the id that the first save returned
                    // must answer with that same id string.
                    using (HttpResponseMessage saved = PortalDb.PostBack(admin, edit, PortalDb.Get(admin, edit), "txtTitle", "改过的通知", "txtContent", "再改的正文", "btnSave", "保存"))
                        Assert.Contains("\"action\":3,\"bizId\":\"" + id + "\"", saved.Content.ReadAsStringAsync().Result);
                    // Delete answers with the list page.
                    string list = PortalDb.PostBackHtml(admin, edit, PortalDb.Get(admin, edit), "btnDelete", "删除");
                    // The delete is soft: the row stays with FLAG 2 and drops out of the list.
                    Assert.Equal("2", Convert.ToString(PortalDb.Scalar("SELECT FLAG FROM PORTALNOTICE WHERE NOTICEID=@p0", id)));
                    Assert.DoesNotContain("改过的通知", list);
                    Assert.Contains("门户上线通知", list);
                }
            }
            finally
            {
                // Removes the row whether or not it was soft-deleted.
                if (!string.IsNullOrEmpty(id)) PortalDb.Scalar("DELETE FROM PORTALNOTICE WHERE NOTICEID=@p0", id);
            }
        }

        [Fact]
        public void J24_SelectorListsPreselectsAndReturnsTheChosenUsers()
        {
            // f is a JSON filter on name, and InputXML lists the users to preselect; both are
            // URL-escaped into the query.
            string path = "Sys/OrgUsers/UserSelector.aspx?secid=2A000000-0000-4000-8000-000000000005&f=" + Uri.EscapeDataString("{\"name\":\"s\"}")
                + "&InputXML=" + Uri.EscapeDataString("<root><o id=\"" + Zhangsan + "\" name=\"张三\"/><o id=\"" + Lisi + "\" name=\"李四\"/></root>");
            using (var lisi = PortalDb.SignIn("lisi", "lisi"))
            {
                string html = PortalDb.Get(lisi, path);
                // The name filter leaves out 王五's row.
                Assert.DoesNotContain("<td>王五</td>", html);
                // The listed zhangsan row carries an HTML-escaped JSON object in its double-click
                // handler.
                Assert.Contains("ondblclick=\"addObject({&quot;id&quot;:&quot;" + Zhangsan + "&quot;", html);
                // Each preselected user is added by script with att2 set to the login id, which
                // the page fills in because InputXML held only id and name.
                Assert.Contains("addDefualtObject({\"id\":\"" + Zhangsan + "\",\"name\":\"张三\",\"att2\":\"ZHANGSAN\"},false);", html);
                Assert.Contains("addDefualtObject({\"id\":\"" + Lisi + "\",\"name\":\"李四\",\"att2\":\"LISI\"},false);", html);

                string output = "<root><o id=\"" + Zhangsan + "\" name=\"张三\" att2=\"ZHANGSAN\"/><o id=\"" + Lisi + "\" name=\"李四\" att2=\"LISI\"/></root>";
                // Posts the chosen users as output XML in hiOutputXML together with the Finish
                // button.
                html = PortalDb.PostBackHtml(lisi, path, html, "ctl00$hiOutputXML", output, "ctl00$main$btnFinish", "确定");
                // Whitespace before tags is removed so that the two list items compare as
                // adjacent.
                Assert.Contains("<li>张三</li><li>李四</li>", Regex.Replace(html, "\\s+<", "<"));
                // The answer closes the selector window.
                Assert.Contains("closeWindow();", html);
            }
        }
    }
}
