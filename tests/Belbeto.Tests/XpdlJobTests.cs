using System;
using System.Data;
using System.Linq;
using Belbeto.SOA;
using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J07: the sample XPDL package, loaded by the engine's XPDLBuilder and navigated through 013's own types.</summary>
    public class XpdlJobTests
    {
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
            // Loaded as WorkflowProcessManager loads the form's package and process.
            WorkflowProcess process = XPDLBuilder.GetPackageTypeByName("Sample.xpdl").WorkflowProcesses["ExpenseClaim"].Clone();
            WorkflowProcess copy = process.Clone();
            copy.FindActivity("Apply").Name = "changed";
            Assert.NotEqual("changed", process.FindActivity("Apply").Name);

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
    }
}
