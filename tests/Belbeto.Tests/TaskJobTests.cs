using System;
using System.Data;
using System.Linq;
using Belbeto.Organization.Standard;
using Belbeto.SOA;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J14 deliver, on a sent claim.</summary>
    public class TaskJobTests
    {
        private const string Wangwu = "0C000000-0000-4000-8000-000000000004";
        private readonly WorkflowTaskManager tasks = new WorkflowTaskManager();

        [Fact]
        public void J14_DeliverHandsTheTaskOn()
        {
            DataRow task = WorkflowJobTests.SendToDirector();
            Guid prc = new Guid((string)task["PROCESSINSTANCEID"]), act = new Guid((string)task["ACTIVITYINSTANCEID"]);
            User wangwu = new UserFactory().CreateUserById(new Guid(Wangwu));

            tasks.DeliverTask(prc, act, wangwu, "请王五处理", "ExpenseClaim");
            DataRow[] rows = WorkflowJobTests.Activities(prc);
            Assert.Equal(16, Convert.ToInt32(rows.Single(r => (string)r["ACTIVITYINSTANCEID"] == (string)task["ACTIVITYINSTANCEID"])["ACTIVITYSTATUS"]));
            Assert.Equal(1, Convert.ToInt32(rows.Single(r => (string)r["PARTID"] == Wangwu)["ACTIVITYSTATUS"]));
        }
    }
}
