/*
 * Calls the task manager and workflow factory directly rather than through pages. It checks the
 * sample form in the workflow catalogue, then adds, reads and deletes a consignment between two
 * users. It also delivers a director's task, built by WorkflowJobTests.SendToDirector, to a third
 * user. The user id constants are compared as strings with the values the database columns return.
 */
using System;
using System.Data;
using System.Linq;
using Belbeto.Organization.Standard;
using Belbeto.SOA;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J08 catalogue, J13 consign, J14 deliver, on a sent claim.</summary>
    public class TaskJobTests
    {
        private const string Zhangsan = "0C000000-0000-4000-8000-000000000002";
        private const string Lisi = "0C000000-0000-4000-8000-000000000003";
        private const string Wangwu = "0C000000-0000-4000-8000-000000000004";
        private readonly WorkflowTaskManager tasks = new WorkflowTaskManager();

        [Fact]
        public void J08_CatalogueHoldsTheSampleForm()
        {
            WorkflowFactory.InitWorkflows();
            WorkflowForm form = WorkflowFactory.AllWorkflows.Single(f => f.FormID == "1");
            Assert.Equal("Sample.xpdl", form.PackageName);
            Assert.Contains("费用报销", WorkflowFactory.GetNoCacheWorkflows().Select(f => f.FormName));
        }

        [Fact]
        public void J13_ConsignIsAddedListedAndDeleted()
        {
            // Clears the user's existing consignments, so that Single below sees only the one
            // added here.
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
        public void J14_DeliverHandsTheTaskOn()
        {
            DataRow task = WorkflowJobTests.SendToDirector();
            Guid prc = new Guid((string)task["PROCESSINSTANCEID"]), act = new Guid((string)task["ACTIVITYINSTANCEID"]);
            User wangwu = new UserFactory().CreateUserById(new Guid(Wangwu));

            tasks.DeliverTask(prc, act, wangwu, "请王五处理", "ExpenseClaim");
            DataRow[] rows = WorkflowJobTests.Activities(prc);
            // After delivery, the original activity instance's status must read 16, and the row
            // whose PARTID is the third user's id must read 1. Single fails if no such row exists
            // or if several do.
            Assert.Equal(16, Convert.ToInt32(rows.Single(r => (string)r["ACTIVITYINSTANCEID"] == (string)task["ACTIVITYINSTANCEID"])["ACTIVITYSTATUS"]));
            Assert.Equal(1, Convert.ToInt32(rows.Single(r => (string)r["PARTID"] == Wangwu)["ACTIVITYSTATUS"]));
        }
    }
}
