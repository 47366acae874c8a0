using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using Belbeto.LDAP;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J21: the directory page (web/Directory.aspx) against the slapd of run.sh, with the sync settings' account.</summary>
    public class DirectoryJobTests
    {
        [Fact]
        public void J21_DirectoryPageAdministersAccountsUnitsAndGroups()
        {
            var admin = PortalDb.SignIn("admin", "admin");
            Func<string, string, string> post = (query, fields) =>
            {
                var form = fields.Split('&').Select(f => f.Split('=')).ToDictionary(f => f[0], f => f[1]);
                using (var response = admin.PostAsync("Directory.aspx" + query, new FormUrlEncodedContent(form)).Result)
                    return response.Content.ReadAsStringAsync().Result;
            };
            string html = PortalDb.Get(admin, "Directory.aspx?ou=Payroll%20Desk");
            Assert.Contains(">研发中心</a>", html);
            Assert.Contains("<td>Pei Yuan</td><td>peiyuan</td><td>1</td>", html);
            try
            {
                // Made with a password, the account keeps its flags: its unit's list still reads, with it enabled.
                Assert.Contains("<td>Jin Hua</td><td>jinhua</td><td>1</td>", post("?ou=Archive%20Unit", "action=create&account=jinhua&userName=Jin Hua&unit=Archive Unit&email=jinhua@belbeto.local&newPwd=Jin.Hua-2026"));
                Assert.Contains("<td>Jin Hua</td><td>jinhua</td><td>0</td>", post("?ou=Archive%20Unit", "action=disable&account=jinhua"));
                Assert.Contains("<td>Jin Hua</td><td>jinhua</td><td>1</td>", post("?ou=Archive%20Unit", "action=enable&account=jinhua"));
                Assert.Contains("已改名 jinhua", post("", "action=rename&account=jinhua&userName=Jin Hua2"));
                DataRow row = new ADHelper(LDAPSync.Instance).GetUserByOUName("Archive Unit").Select("LoginId='jinhua'").Single();
                Assert.Equal(new object[] { "Jin Hua2", "66048" }, new[] { row["cn"], row["userAccountControl"] });
                Assert.Contains("<td>jinhua</td><td>1</td>", post("?ou=Finance%20Office", "action=move&account=jinhua&unit=Northwind Trading/Finance Office"));
                Assert.Contains("<td>jinhua</td><td>Jin Hua</td><td></td>", post("", "action=info&account=jinhua"));
                Assert.DoesNotContain("<td>jinhua</td>", post("?ou=Finance%20Office", "action=remove&account=jinhua"));

                Assert.Contains(">Test Lab</a>", post("", "action=createUnit&name=Test Lab&unit=Archive Unit"));
                Assert.Contains("已创建组 Auditors", post("", "action=createGroup&name=Auditors&unit=Archive Unit/Test Lab"));
                Assert.Contains("已加入组 Auditors", post("", "action=addToGroup&name=Auditors&unit=Archive Unit/Test Lab&account=peiyuan"));
                Assert.Contains("已删除组 Auditors", post("", "action=deleteGroup&name=Auditors&unit=Archive Unit/Test Lab"));
                Assert.DoesNotContain(">Test Lab</a>", post("", "action=deleteUnit&name=Test Lab&unit=Archive Unit"));
            }
            finally
            {
                post("", "action=remove&account=jinhua");
                post("", "action=deleteGroup&name=Auditors&unit=Archive Unit/Test Lab");
                post("", "action=deleteUnit&name=Test Lab&unit=Archive Unit");
            }
        }
    }
}
