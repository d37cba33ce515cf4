using System;
using System.Collections.Generic;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.Tools;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Logic
{
    public class BaseLibraryTests
    {
        [Theory]
        [InlineData(0)]
        [InlineData(46800000)]
        [InlineData(int.MinValue)]
        public void CoreClrRandom_gives_the_legacy_seeded_draws_and_its_state_survives_json(int seed)
        {
            var legacy = new Random(seed);
            var ours = new CoreClrRandom(seed);
            for (int i = 0; i < 3000; i++)
            {
                Assert.Equal(legacy.Next(), ours.Next());
                Assert.Equal(legacy.Next(i % 17), ours.Next(i % 17));
                Assert.Equal(legacy.NextDouble(), ours.NextDouble());
            }
            var restored = JsonConvert.DeserializeObject<CoreClrRandom>(JsonConvert.SerializeObject(ours));
            for (int i = 0; i < 100; i++)
                Assert.Equal(ours.Next(1000), restored.Next(1000));
            Assert.Throws<ArgumentOutOfRangeException>(() => ours.Next(-1));
        }

        [Fact]
        public void TypeSwitch_runs_the_case_of_the_runtime_type_and_ignores_others()
        {
            var seen = new List<string>();
            var ts = new TypeSwitch().Case<string>(s => seen.Add("string " + s)).Case<int>(i => seen.Add("int " + i));
            ts.Switch("a");
            ts.Switch(3);
            ts.Switch(2.5);
            ts.Switch(null);
            Assert.Equal(new[] { "string a", "int 3" }, seen);
        }

        [Fact]
        public void TurnTimeHelper_creates_the_quotas_and_dates_a_turn_from_the_quota()
        {
            var game = Play.NewGame(2, false);
            var id = game.PlayerGuidsSorted[1];
            game.MetaGameInfos.PlayerTurnTimeQuotas = null;
            TurnTimeHelper.SetPlayerTimeQuota(game, id);
            Assert.Equal(TimeSpan.FromMinutes(5), game.MetaGameInfos.PlayerTurnTimeQuotas[id]);
            game.MetaGameInfos.PlayerTurnTimeQuotas[id] = TimeSpan.FromMinutes(60);
            TurnTimeHelper.SetPlayerDueTime(game, id);
            Assert.InRange(game.MetaGameInfos.PlayerDueTimes[id] - DateTime.UtcNow, TimeSpan.FromMinutes(59), TimeSpan.FromMinutes(60));
        }
    }
}
