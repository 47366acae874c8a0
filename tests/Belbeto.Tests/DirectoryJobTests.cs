using System;
using Belbeto.LDAP;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J21: the directory sync settings, kept in PORTALCONFIG (directory calls themselves need an AD-capable runtime).</summary>
    public class DirectoryJobTests
    {
        [Fact]
        public void J21_SyncSettingsAreReadAndSaved()
        {
            LDAPSync settings = LDAPSync.Instance;
            Assert.Equal("LDAP://127.0.0.1:3389/DC=belbeto,DC=local", settings.Path);
            string rootName = settings.RootName;
            try
            {
                settings.RootName = "测试根";
                settings.Save();
                string xml = Convert.ToString(PortalDb.Scalar("SELECT EXPRESSION FROM PORTALCONFIG WHERE CONFIGID=@p0", "592FECEC-BB86-4439-AD46-4241E44BC9BB"));
                Assert.Contains("<RootName>测试根</RootName>", xml);
            }
            finally
            {
                settings.RootName = rootName;
                settings.Save();
            }
        }
    }
}
