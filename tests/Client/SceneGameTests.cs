using System;
using System.Collections.Generic;
using System.IO;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    /// <summary>
    /// The client's boot objects on a wired scene (Scene.Wire) play a local game to its end. The
    /// engine's state is global, so this runs with the other engine tests, one at a time.
    /// </summary>
    [Collection("Engine")]
    public class SceneGameTests : IDisposable
    {
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "sxp-tests-" + Guid.NewGuid());

        public SceneGameTests()
        {
            PlayerLoop.Reset();
            Application.persistentDataPath = dataPath;
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
        }

        [Fact]
        public void A_local_game_against_two_AIs_with_every_optional_rule_plays_to_its_end()
        {
            // The new-game screen's optional rules, all on, as it saves them.
            foreach (var rule in new[] { "AdvancedBoard", "Investors", "Bonds", "CommoditiesAndTaxes", "ForecastDie", "InvestorBidding" })
                PlayerPrefs.SetInt(rule, 1);
            UnityHost.Program.Boot(Scene.Wire);
            AIHolder.Instance.AlwaysAI = true;
            var seats = new List<PlayerIdNamePic>
            {
                new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "You", ImageUrl = "sxp_STD" },
                new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "Ada (Hard)", ImageUrl = "AI_1" },
                new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "Ben (Hard)", ImageUrl = "AI_2" }
            };
            var menu = (MenuManager)MenuScreenManagerBase<Game, Player, Statistics>.Instance;
            menu.StartLocalGame(GameType.Local2Players, seats, new[] { seats[1].Id, seats[2].Id }, new[] { seats[0].Id }, 0);

            Game game = null;
            var ended = PlayerLoop.RunUntil(() => (game = GameHolder.Instance.GetCurrentGameData()?.Data) != null && game.MetaGameInfos.GameEnded, 20000, 1f);

            Assert.True(ended);
            Assert.Equal(new[] { true, true, false, true, true, true, true }, game.OptionalRules);
            Assert.Equal(GamePhase.EndPhase, game.Phase);
        }
    }
}
