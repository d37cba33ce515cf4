using System;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using Xunit;

namespace Tests.Logic
{
    public class RulesTests
    {
        [Fact]
        public void Statistics_combine_sums_counters_keeps_the_highest_score_and_any_trigger()
        {
            var first = new Statistics { PlayedMatches = 2, WonMatches = 1, HighestELOScore = 1200, CurrentELOScore = 1150, MoneyCollected = 50 };
            var second = new Statistics { PlayedMatches = 3, LostMatches = 3, HighestELOScore = 1100, CurrentELOScore = 1080, MoneyCollected = 20 };
            first.InvestorTriggered[3] = true;
            second.InvestorTriggered[15] = true;

            var combined = (Statistics)first.Combine(first, second);

            Assert.Equal(5, combined.PlayedMatches);
            Assert.Equal(1, combined.WonMatches);
            Assert.Equal(3, combined.LostMatches);
            Assert.Equal(1200, combined.HighestELOScore);
            Assert.Equal(1080, combined.CurrentELOScore);
            Assert.Equal(70, combined.MoneyCollected);
            Assert.True(combined.InvestorTriggered[3] && combined.InvestorTriggered[15] && !combined.InvestorTriggered[0]);

            var snapshot = new Statistics(first);
            snapshot.InvestorTriggered[0] = true;
            Assert.True(snapshot.InvestorTriggered[3]);
            Assert.False(first.InvestorTriggered[0]);
        }

        [Fact]
        public void The_rule_tables_the_client_reads()
        {
            Assert.Equal(9, GameComponentsController.GetInvestorCash(InvestorType.CleverChanda, true));
            Assert.Equal(14, GameComponentsController.GetInvestorCash(InvestorType.CleverChanda, false));
            Assert.Throws<Exception>(() => GameComponentsController.GetInvestorCash(InvestorType.None, true));

            var donald = new Player { Investors = new System.Collections.Generic.List<InvestorType> { InvestorType.DiscountDonald } };
            Assert.Equal(10, GameComponentsController.GetBidCost(4, null));
            Assert.Equal(6, GameComponentsController.GetBidCost(4, donald));
            Assert.Equal(0, GameComponentsController.GetBidCost(0, donald));
            Assert.Throws<Exception>(() => GameComponentsController.GetBidCost(8, null));

            Assert.Equal(6, StockMovementController.AdvancedStockValues.Length);
            Assert.All(StockMovementController.AdvancedStockValues, track => Assert.Equal(0, track[0]));
            Assert.Equal(new[] { 3, 4, 6, 4, 5, 6 }, StockMovementController.AdvancedStockSplitStarts);
        }
    }
}
