/*
 * Drives the directory page over HTTP as the admin through one test account's whole life, from
 * creation to removal, and through a unit and a group. Each step posts an action and asserts on
 * the list or message the page returns. One step reads the account straight from the directory
 * with ADHelper to check its stored attributes. The finally block repeats the removals, so a
 * failed assert leaves no account, group or unit behind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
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
            // The ou query names the unit whose accounts are listed.
            string html = PortalDb.Get(admin, "Directory.aspx?ou=Payroll%20Desk");
            Assert.Contains(">研发中心</a>", html);
            Assert.Contains("<td>Pei Yuan</td><td>peiyuan</td><td>1</td>", html);
            try
            {
                // Made with a password, the account keeps its flags: its unit's list still reads, with it enabled.
                Assert.Contains("<td>Jin Hua</td><td>jinhua</td><td>1</td>", PortalDb.Post(admin, "Directory.aspx?ou=Archive%20Unit", "action", "create", "account", "jinhua", "userName", "Jin Hua", "unit", "Archive Unit", "email", "jinhua@belbeto.local", "newPwd", "Jin.Hua-2026"));
                // Disable and then enable must flip that flag to 0 and back to 1.
                Assert.Contains("<td>Jin Hua</td><td>jinhua</td><td>0</td>", PortalDb.Post(admin, "Directory.aspx?ou=Archive%20Unit", "action", "disable", "account", "jinhua"));
                Assert.Contains("<td>Jin Hua</td><td>jinhua</td><td>1</td>", PortalDb.Post(admin, "Directory.aspx?ou=Archive%20Unit", "action", "enable", "account", "jinhua"));
                Assert.Contains("已改名 jinhua", PortalDb.Post(admin, "Directory.aspx", "action", "rename", "account", "jinhua", "userName", "Jin Hua2"));
                // Reads the renamed account directly from the directory, not through the page, to
                // check its cn and its userAccountControl value.
                DataRow row = new ADHelper(LDAPSync.Instance).GetUserByOUName("Archive Unit").Select("LoginId='jinhua'").Single();
                Assert.Equal(new object[] { "Jin Hua2", "66048" }, new[] { row["cn"], row["userAccountControl"] });
                // The target unit is given as a path from the top unit, while the ou query names
                // only the last unit.
                Assert.Contains("<td>jinhua</td><td>1</td>", PortalDb.Post(admin, "Directory.aspx?ou=Finance%20Office", "action", "move", "account", "jinhua", "unit", "Northwind Trading/Finance Office"));
                Assert.Contains("<td>jinhua</td><td>Jin Hua</td><td></td>", PortalDb.Post(admin, "Directory.aspx", "action", "info", "account", "jinhua"));
                // After removal the account must be gone from its new unit's list.
                Assert.DoesNotContain("<td>jinhua</td>", PortalDb.Post(admin, "Directory.aspx?ou=Finance%20Office", "action", "remove", "account", "jinhua"));

                // The new unit goes under an existing unit, and the group goes inside the new
                // unit, so that path holds two levels.
                Assert.Contains(">Test Lab</a>", PortalDb.Post(admin, "Directory.aspx", "action", "createUnit", "name", "Test Lab", "unit", "Archive Unit"));
                Assert.Contains("已创建组 Auditors", PortalDb.Post(admin, "Directory.aspx", "action", "createGroup", "name", "Auditors", "unit", "Archive Unit/Test Lab"));
                Assert.Contains("已加入组 Auditors", PortalDb.Post(admin, "Directory.aspx", "action", "addToGroup", "name", "Auditors", "unit", "Archive Unit/Test Lab", "account", "peiyuan"));
                // The group is deleted before its unit, the reverse of the order they were created
                // in.
                Assert.Contains("已删除组 Auditors", PortalDb.Post(admin, "Directory.aspx", "action", "deleteGroup", "name", "Auditors", "unit", "Archive Unit/Test Lab"));
                Assert.DoesNotContain(">Test Lab</a>", PortalDb.Post(admin, "Directory.aspx", "action", "deleteUnit", "name", "Test Lab", "unit", "Archive Unit"));
            }
            finally
            {
                // These run whatever the outcome, and their replies are not checked, since any of
                // them may already be gone.
                PortalDb.Post(admin, "Directory.aspx", "action", "remove", "account", "jinhua");
                PortalDb.Post(admin, "Directory.aspx", "action", "deleteGroup", "name", "Auditors", "unit", "Archive Unit/Test Lab");
                PortalDb.Post(admin, "Directory.aspx", "action", "deleteUnit", "name", "Test Lab", "unit", "Archive Unit");
            }
        }
    }
}
