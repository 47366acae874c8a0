using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Belbeto.Organization.Standard;
using Belbeto.SOA;
using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J14 press, J16 notifications (the default message plugin); attention and object tracking from the pages: WorkflowPageTests.</summary>
    public class NotificationJobTests
    {
        private const string Zhangsan = "0C000000-0000-4000-8000-000000000002";

        [Fact]
        public void J14_PressingMarksTheOpenTaskOfTheDirector()
        {
            DataRow director = WorkflowJobTests.SendToDirector();
            Guid prc = new Guid((string)director["PROCESSINSTANCEID"]);
            DataRow apply = WorkflowJobTests.Activities(prc).Single(r => (string)r["ACTIVITYID"] == "Apply");

            Assert.Equal(new[] { "总监审批(李四)" }, new WorkflowTaskManager().PressUserToDo(prc, new Guid((string)apply["ACTIVITYINSTANCEID"])));
            Assert.Equal(1, Convert.ToInt32(PortalDb.Scalar("SELECT ALERTTIMES FROM PROCESSACTIVITYINSTANCE WHERE ACTIVITYINSTANCEID=@p0", director["ACTIVITYINSTANCEID"])));
        }

        /// <summary>The director asks the manager for comments (Consult, a Response activity) and keeps the task.</summary>
        private static DataRow Consult(out Guid prc)
        {
            DataRow director = WorkflowJobTests.SendToDirector();
            prc = new Guid((string)director["PROCESSINSTANCEID"]);
            WorkflowProcessManager manager = WorkflowJobTests.Open(prc, new Guid((string)director["ACTIVITYINSTANCEID"]), "LISI", 5000);
            var consult = new ParticipantChoice();
            KeyValuePair<Activity, Participants> step = manager.GetNextActivities().Single(c => c.Key.Id == "Consult");
            consult.Add(step.Key, step.Value);
            manager.UserChoice = consult;
            manager.SetWorkflowProcessDataFields();
            new WorkflowTransaction().RunWorkflow(manager);
            DataRow[] rows = WorkflowJobTests.Activities(prc);
            Assert.Equal(1, Convert.ToInt32(rows.Single(r => (string)r["ACTIVITYID"] == "DirectorApprove")["ACTIVITYSTATUS"]));
            return rows.Single(r => (string)r["ACTIVITYID"] == "Consult");
        }

        [Fact]
        public void J14_ReplyCompletesTheConsultationAndNotifiesTheDirector()
        {
            Guid prc;
            DataRow consult = Consult(out prc);
            Assert.Equal(Zhangsan, consult["PARTID"]);
            int before = NotificationMgr.GetNotifications("0C000000-0000-4000-8000-000000000003").Count;

            WorkflowTaskManager.ResponseToSender(prc.ToString().ToUpper(), (string)consult["ACTIVITYINSTANCEID"]);
            Assert.Equal(7, Convert.ToInt32(PortalDb.Scalar("SELECT ACTIVITYSTATUS FROM PROCESSACTIVITYINSTANCE WHERE ACTIVITYINSTANCEID=@p0", consult["ACTIVITYINSTANCEID"])));
            Assert.Equal(before + 1, NotificationMgr.GetNotifications("0C000000-0000-4000-8000-000000000003").Count);
        }

        [Fact]
        public void J14_OpenConsultationIsDeletedButTheDirectorsTaskIsNot()
        {
            Guid prc;
            DataRow consult = Consult(out prc);
            DataRow director = WorkflowJobTests.Activities(prc).Single(r => (string)r["ACTIVITYID"] == "DirectorApprove");

            Assert.False(WorkflowTaskManager.DeleteTask((string)director["ACTIVITYINSTANCEID"]));
            Assert.True(WorkflowTaskManager.DeleteTask((string)consult["ACTIVITYINSTANCEID"]));
            Assert.DoesNotContain(WorkflowJobTests.Activities(prc), r => (string)r["ACTIVITYID"] == "Consult");
        }

        [Fact]
        public void J16_MailGoesThroughTheDefaultMessagePlugin()
        {
            NotificationMgr.InitMessagePlugin();
            var users = new UserFactory();
            string title = "报销待审批 " + Guid.NewGuid();
            string mail = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Mail")).FullName;

#pragma warning disable 618
            new NotificationMgr().MessageTest(users.CreateUserById("ZHANGSAN"), title, "请审批", new Users(new[] { users.CreateUserById("LISI") }), MessageType.Email);
#pragma warning restore 618

            Assert.Contains(Directory.GetFiles(mail, "*.eml"), f => File.ReadAllText(f).Contains("lisi@"));
        }
    }
}
