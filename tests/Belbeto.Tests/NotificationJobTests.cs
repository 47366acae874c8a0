using System;
using System.IO;
using System.Linq;
using Belbeto.Organization.Standard;
using Belbeto.SOA;
using Belbeto.XPDL.Common;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J16 notifications (the default message plugin); attention and object tracking from the pages: WorkflowPageTests.</summary>
    public class NotificationJobTests
    {
        [Fact]
        public void J16_MailGoesThroughTheDefaultMessagePlugin()
        {
            NotificationMgr.InitMessagePlugin();
            var users = new UserFactory();
            string title = "报销待审批 " + Guid.NewGuid();
            string mail = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Mail");

#pragma warning disable 618
            new NotificationMgr().MessageTest(users.CreateUserById("ZHANGSAN"), title, "请审批", new Users(new[] { users.CreateUserById("LISI") }), MessageType.Email);
#pragma warning restore 618

            Assert.Contains(Directory.GetFiles(mail, "*.eml"), f => File.ReadAllText(f).Contains("lisi@"));
        }
    }
}
