using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J07: the sample XPDL package, read and navigated through 013's own types.</summary>
    public class XpdlJobTests
    {
        private static WorkflowProcess LoadSampleProcess()
        {
            var serializer = new XmlSerializer(typeof(PackageType));
            using (var file = File.OpenRead(Path.Combine(AppConfig.Instance.XPDLStorage, "Sample.xpdl")))
            {
                return ((PackageType)serializer.Deserialize(file)).WorkflowProcesses[0].Clone();
            }
        }

        /// <summary>Fills the data fields the engine reads, as WorkflowProcessManager does, with an amount.</summary>
        private static void SetAmount(WorkflowProcess process, int amount)
        {
            var business = new DataTable("Expense");
            business.Columns.Add("Amount", typeof(int));
            business.Rows.Add(amount);
            process.DataFields = new DataFields();
            process.DataFields.Add(new DataField("ProcessActivityData", new ExpressionType("ProcessActivityData", new WorkflowData())));
            process.DataFields.Add(new DataField("ParticipantChoice", new ExpressionType("ParticipantChoice", null)));
            process.DataFields.Add(new DataField("BusinessData", new ExpressionType("BusinessData", business)));
        }

        private static string[] NextIds(WorkflowProcess process, int amount)
        {
            SetAmount(process, amount);
            return process.GetSplitActivities("Apply").Cast<Activity>().Select(a => a.Id).ToArray();
        }

        [Fact]
        public void J07_SamplePackageLoadsAndNavigates()
        {
            WorkflowProcess process = LoadSampleProcess();
            WorkflowProcess copy = process.Clone();
            copy.FindActivity("Apply").Name = "changed";
            Assert.NotEqual("changed", process.FindActivity("Apply").Name);

            Assert.Equal("ExpenseClaim", process.Id);
            Assert.Equal("Apply", Assert.Single(process.GetStartActivity().Cast<Activity>()).Id);
            Assert.Equal("End", Assert.Single(process.GetEndActivity().Cast<Activity>()).Id);
            // Apply_End is confirmed by the host (ConditionEval), which nothing asks here, so it stays open.
            Assert.Equal(new[] { "DirectorApprove", "End" }, NextIds(process, 5000));
            Assert.Equal(new[] { "End" }, NextIds(process, 500));

            Participant director = process.FindActivity("DirectorApprove").Participant;
            Assert.Equal("Director", director.Id);
            Assert.Equal(ParticipantTypeType.DEPARTMENT_ASSIGN_POST, director.ParticipantType.Type);
            Assert.Equal("Director", director.ExtendedAttributes.GetExtendedAttributeByName("UnitName")[0].Text[0]);
        }

        [Fact]
        public void CollectionsOfADefinitionRefuseDuplicateIds()
        {
            WorkflowProcess process = LoadSampleProcess();

            Assert.Throws<ArgumentException>(() => process.Activities.Add(new Activity { Id = "Apply" }));
            Assert.Throws<ArgumentException>(() => process.Participants.Add(new Participant("Manager", "again")));
            Assert.Null(process.Participants["Nobody"]);
            Assert.Throws<ObjectNotFound>(() => process.Participants.GetParticipantById("Nobody"));
        }

        [Fact]
        public void StatusNumbersMatchTheLiteralsInTheWorkflowSql()
        {
            // PROCESSACTIVITYINSTANCE.ACTIVITYSTATUS: to-do = 1, done IN (5,7,16)
            Assert.Equal(1, (int)ActivityStatus.Running);
            Assert.Equal(1, (int)ActivityStatus.Open_running);
            Assert.Equal(1, (int)ActivityStatus.Arriving);
            Assert.Equal(5, (int)ActivityStatus.Forward);
            Assert.Equal(7, (int)ActivityStatus.Completed);
            Assert.Equal(16, (int)ActivityStatus.Delivered);
            // WORKFLOWPROCESSINSTANCE.PROCESSSTATUS: running IN (1,2), deleted 3, completed 7
            Assert.Equal(0, (int)ProcessTypeStatus.Created);
            Assert.Equal(1, (int)ProcessTypeStatus.Running);
            Assert.Equal(2, (int)ProcessTypeStatus.Active);
            Assert.Equal(3, (int)ProcessTypeStatus.Deleted);
            Assert.Equal(7, (int)ProcessTypeStatus.Completed);
        }
    }
}
