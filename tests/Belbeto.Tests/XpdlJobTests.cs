/*
 * Deserializes Sample.xpdl from the configured XPDL storage folder and uses a clone of its first
 * workflow process. SetAmount replaces the process's data fields with a one-row business table.
 * Each NextIds call therefore changes the amount the split logic reads before it asks which
 * activities follow Apply. The test also checks that Clone gives an independent copy, the start
 * and end activities, and the DirectorApprove participant.
 */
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
            // A new DataFields replaces the earlier one, so a second call does not leave the
            // previous amount's fields alongside the new ones.
            process.DataFields = new DataFields();
            process.DataFields.Add(new DataField("ProcessActivityData", new ExpressionType("ProcessActivityData", new WorkflowData())));
            process.DataFields.Add(new DataField("ParticipantChoice", new ExpressionType("ParticipantChoice", null)));
            process.DataFields.Add(new DataField("BusinessData", new ExpressionType("BusinessData", business)));
        }

        private static string[] NextIds(WorkflowProcess process, int amount)
        {
            SetAmount(process, amount);
            // Activities are cast and reduced to ids in the order returned, so the assertions
            // compare ordered arrays.
            return process.GetSplitActivities("Apply").Cast<Activity>().Select(a => a.Id).ToArray();
        }

        [Fact]
        public void J07_SamplePackageLoadsAndNavigates()
        {
            WorkflowProcess process = LoadSampleProcess();
            WorkflowProcess copy = process.Clone();
            // Renaming the copy's activity must leave the original's unchanged, which shows the
            // two do not share Activity objects.
            copy.FindActivity("Apply").Name = "changed";
            Assert.NotEqual("changed", process.FindActivity("Apply").Name);

            Assert.Equal("ExpenseClaim", process.Id);
            Assert.Equal("Apply", Assert.Single(process.GetStartActivity().Cast<Activity>()).Id);
            Assert.Equal("End", Assert.Single(process.GetEndActivity().Cast<Activity>()).Id);
            // Apply_End is confirmed by the host (ConditionEval), which nothing asks here, so it stays open.
            Assert.Equal(new[] { "DirectorApprove", "End" }, NextIds(process, 5000));
            // Unlike 5000 above, 500 drops DirectorApprove, so the amount decides whether the
            // director step follows Apply.
            Assert.Equal(new[] { "End" }, NextIds(process, 500));

            Participant director = process.FindActivity("DirectorApprove").Participant;
            Assert.Equal("Director", director.Id);
            Assert.Equal(ParticipantTypeType.DEPARTMENT_ASSIGN_POST, director.ParticipantType.Type);
            Assert.Equal("Director", director.ExtendedAttributes.GetExtendedAttributeByName("UnitName")[0].Text[0]);
        }
    }
}
