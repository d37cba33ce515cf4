/*
 * Checks that merging two Statistics records adds the match and money counters, keeps the higher
 * best score, takes the current score from the second record and ORs the investor trigger flags.
 */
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

            // Combine is called on one record but takes both records as arguments, and its result
            // has to be cast back to Statistics.
            var combined = (Statistics)first.Combine(first, second);

            Assert.Equal(5, combined.PlayedMatches);
            Assert.Equal(1, combined.WonMatches);
            Assert.Equal(3, combined.LostMatches);
            Assert.Equal(1200, combined.HighestELOScore);
            // 1080 comes from the second record: the current score is taken from the later
            // argument, not maximised, or 1150 would win.
            Assert.Equal(1080, combined.CurrentELOScore);
            Assert.Equal(70, combined.MoneyCollected);
            Assert.True(combined.InvestorTriggered[3] && combined.InvestorTriggered[15] && !combined.InvestorTriggered[0]);
        }
    }
}
