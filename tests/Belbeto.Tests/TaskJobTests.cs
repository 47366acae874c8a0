using System;
using System.Data;
using System.Linq;
using Belbeto.Organization.Standard;
using Belbeto.SOA;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J08 catalogue, J12 task lists, J13 consign, J14 deliver/forward/force-finish, on a sent claim.</summary>
    public class TaskJobTests
    {
        private const string Zhangsan = "0C000000-0000-4000-8000-000000000002";
        private const string Lisi = "0C000000-0000-4000-8000-000000000003";
        private const string Wangwu = "0C000000-0000-4000-8000-000000000004";
        private readonly WorkflowTaskManager tasks = new WorkflowTaskManager();

        private static bool Lists(DataTable table, string processInstanceId)
        {
            return table.Rows.Cast<DataRow>().Any(r => string.Equals(Convert.ToString(r["PROCESSINSTANCEID"]), processInstanceId, StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void J08_CatalogueHoldsTheSampleForm()
        {
            WorkflowFactory.InitWorkflows();
            WorkflowForm form = WorkflowFactory.AllWorkflows.Single(f => f.FormID == "1");
            Assert.Equal("Sample.xpdl", form.PackageName);
            Assert.Contains("费用报销", WorkflowFactory.GetNoCacheWorkflows().Select(f => f.FormName));
        }

        [Fact]
        public void J12_ToDoDoneCountsAndTracking()
        {
            DataRow task = WorkflowJobTests.SendToDirector();
            string prc = (string)task["PROCESSINSTANCEID"];

            Assert.True(Lists(tasks.GetToDoList(100, Lisi, "", "", ""), prc));
            Assert.False(Lists(tasks.GetToDoList(100, Zhangsan, "", "", ""), prc));
            Assert.True(WorkflowTaskManager.GetToDoItemsCount(new Guid(Lisi), "") >= 1);
            Assert.True(Lists(tasks.GetDoneTaskList(new Guid(Zhangsan), -1, "", ""), prc));
            Assert.Equal(2, tasks.GetProcessTracking(new Guid(prc)).Rows.Count);
        }

        [Fact]
        public void J13_ConsignIsAddedListedAndDeleted()
        {
            tasks.DeleteUserWorkConsign(new Guid(Zhangsan));
            tasks.AddWorkConsign("1", "费用报销", Zhangsan, "张三", Lisi, "李四", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), 3);

            DataRow consign = tasks.GetConsignList(Zhangsan).Rows.Cast<DataRow>().Single();
            Assert.Equal(Lisi, consign["CONSIGNUSERID"]);
            Assert.Single(tasks.GetActiveConsign(Zhangsan).Rows);
            Assert.True(tasks.HasConsignInfo(Zhangsan, Lisi, "1"));

            tasks.DeleteWorkConsign(new Guid((string)consign["FLAGID"]));
            Assert.Empty(tasks.GetConsignList(Zhangsan).Rows);
        }

        [Fact]
        public void J14_DeliverForwardAndForceFinish()
        {
            DataRow task = WorkflowJobTests.SendToDirector();
            Guid prc = new Guid((string)task["PROCESSINSTANCEID"]), act = new Guid((string)task["ACTIVITYINSTANCEID"]);
            User wangwu = new UserFactory().CreateUserById(new Guid(Wangwu));

            tasks.DeliverTask(prc, act, wangwu, "请王五处理", "ExpenseClaim");
            DataRow[] rows = WorkflowJobTests.Activities(prc);
            Assert.Equal(16, Convert.ToInt32(rows.Single(r => (string)r["ACTIVITYINSTANCEID"] == (string)task["ACTIVITYINSTANCEID"])["ACTIVITYSTATUS"]));
            Assert.Equal(1, Convert.ToInt32(rows.Single(r => (string)r["PARTID"] == Wangwu)["ACTIVITYSTATUS"]));

            tasks.ForwardForm(new Users(new[] { wangwu }), prc, act, "1", "费用报销", Lisi, "李四", "ExpenseClaim");
            Assert.True(Lists(tasks.GetForwardList(Wangwu, ""), prc.ToString()));

            var manager = new WorkflowProcessManager(prc, act);
            manager.CurrentParticipant = new UserFactory().CreateUserById(new Guid(Lisi));
            manager.ForceProcessFinish();
            Assert.Equal(7, Convert.ToInt32(PortalDb.Scalar("SELECT PROCESSSTATUS FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID=@p0", prc.ToString().ToUpper())));
            Assert.DoesNotContain(WorkflowJobTests.Activities(prc), r => Convert.ToInt32(r["ACTIVITYSTATUS"]) == 1);
        }
    }
}
