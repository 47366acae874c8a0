/*
 * Exercises the rule layer directly against the portal database: a create-workflow trigger bound
 * to a fresh business id and run for a user, a transition rule whose SQL names @BizId twice, and
 * an aggregate expression over an in-memory table. The trigger test has to create the row before
 * InitTriggers loads triggers. It then deletes the row and drops its cache entry in a finally
 * block, so the cleanup runs even when an assertion fails.
 */
using System;
using System.Linq;
using Belbeto.Configuration;
using Belbeto.Organization.Standard;
using Belbeto.SOA;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J15: a create-workflow trigger (the sample's rule, mapping and forward trigger run from the form page: WorkflowPageTests).</summary>
    public class RuleJobTests
    {
        [Fact]
        public void J15_TriggerStartsTheSampleWorkflowForTheCurrentUser()
        {
            // The upper-cased Guid is both the business id the trigger is bound to and, through
            // its first eight characters, a trigger code unique to this run.
            string objectId = Guid.NewGuid().ToString().ToUpper();
            var trigger = new TriggerFeature
            {
                Id = Guid.NewGuid(),
                TriggerCode = "T" + objectId.Substring(0, 8),
                TriggerName = "提交后发起报销",
                FeatureType = TriggerFeature.SOAFeatureType.CreateWorkflow,
                FeatureObjectType = FeatureObjectType.BusinessEntity,
                FeatureObjectId = objectId,
                Flag = 1,
                Feature = new CreateWorkflowFeature
                {
                    FormId = "1", PackageName = "Sample.xpdl", XpdlId = "ExpenseClaim", BusinessName = "Parameters!UserName.Value + '的报销'",
                    CreateForCurrUser = true, IgnoreConditionRule = true, NewBussiness = true,
                },
            };
            trigger.Create();
            try
            {
                // InitTriggers runs after Create so that the new row is among the triggers it
                // loads.
                TriggerFactory.InitTriggers();
                var context = new FeatureContext
                {
                    BusinessId = objectId,
                    CreateWorkflowContext = new CreateWorkflowContext { User = new UserFactory().CreateUserById("ZHANGSAN") },
                };
                // Single asserts that exactly one trigger fired for this id. Its result is split
                // on '|' into the created process instance id, looked up upper-cased, and a second
                // field expected to be "1".
                string[] created = TriggerFactory.ExecuteTriggers(objectId, null, context).Single().Split('|');
                Assert.Equal("1", created[1]);
                Assert.Equal("张三的报销", PortalDb.Scalar("SELECT PROCESSINSTANCENAME FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID=@p0", created[0].ToUpper()));
            }
            finally
            {
                trigger.Delete();
                TriggerFactory.RemoveTriggerCache(trigger.Id);
            }
        }

        [Fact]
        public void J15_TransitionRuleMayUseBizIdTwice()
        {
            var rule = new TransitionRuleExp
            {
                Sql = "SELECT E.Amount, (SELECT COUNT(*) FROM XFormExpenseItem I WHERE I.ExpenseId=@BizId) AS Items FROM XFormExpense E WHERE E.ExpenseId=@BizId",
                Expression = "Items > 0",
            };
            // Resolve must bind both @BizId placeholders to the same id. True means this seeded
            // claim has at least one item row, so Items > 0 holds.
            Assert.True(rule.Resolve(new TransitionEventContext { BusinessId = "6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0001" }));
        }

        [Fact]
        public void J15_ExpressionSumsAFieldOverTheBusinessTable()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("Amount", typeof(decimal));
            table.Rows.Add(300m);
            table.Rows.Add(500m);
            // Sum spans every row while the bare field reads a single row: 300 + 500 = 800, minus
            // the first row's 300, gives 500.
            var exp = new CommonExp { Expression = "Sum(Fields!Amount.Value) - Fields!Amount.Value" };
            Assert.Equal("500", Convert.ToString(exp.Resolve(new CommonExpContext { Table = table })));
        }
    }
}
