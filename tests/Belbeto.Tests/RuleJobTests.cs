using System;
using System.Linq;
using Belbeto.Configuration;
using Belbeto.Organization.Standard;
using Belbeto.SOA;
using Xunit;

namespace Belbeto.Tests
{
    /// <summary>J15: a business rule mapped to a transition, resolved through PluginFactory as the engine does.</summary>
    public class RuleJobTests
    {
        [Fact]
        public void J15_TransitionRuleDecidesOnTheClaimRow()
        {
            var rule = new BusinessRule(Guid.NewGuid())
            {
                RuleCode = "R" + Guid.NewGuid().ToString("N").Substring(0, 8),
                RuleName = "金额超过1000",
                EventRuleType = EventRuleType.TransitionEvent,
                EventRuleExp = new EventRuleExp { Expression = new TransitionRuleExp { Sql = "SELECT Amount FROM XFormExpense WHERE ExpenseId=@BizId", Expression = "Amount > 1000" } },
            };
            rule.Create();
            string[] keys = { "ExpenseClaim", "Apply_DirectorApprove", Guid.NewGuid().ToString() };
            var mapping = new RuleMapping(keys) { RuleId = rule.RuleId };
            mapping.Create();
            try
            {
                var stored = new BusinessRule(rule.RuleId);
                Assert.True(stored.Read());
                Assert.Equal("Amount > 1000", ((TransitionRuleExp)stored.EventRuleExp.Expression).Expression);

                // The seeded claim is 1800: over the limit.
                object result = PluginFactory.ExecutePlugin(keys, EventRuleType.TransitionEvent, null,
                    new TransitionEventContext { BusinessId = "6D1B1C9E-4C4F-4E55-9F0B-2B7E2C1A0001" });
                Assert.Equal(true, result);
                Assert.Equal(false, PluginFactory.ExecutePlugin(keys, EventRuleType.TransitionEvent, null,
                    new TransitionEventContext { BusinessId = Guid.NewGuid().ToString() }));
            }
            finally
            {
                mapping.Delete();
                rule.Delete();
            }
        }

        [Fact]
        public void J15_TriggerStartsTheSampleWorkflowForTheCurrentUser()
        {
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
                TriggerFactory.InitTriggers();
                var context = new FeatureContext
                {
                    BusinessId = objectId,
                    CreateWorkflowContext = new CreateWorkflowContext { User = new UserFactory().CreateUserById("ZHANGSAN") },
                };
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
    }
}
