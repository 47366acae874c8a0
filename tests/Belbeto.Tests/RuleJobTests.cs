using System;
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
    }
}
