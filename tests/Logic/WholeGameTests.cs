/*
 * Plays whole games of the rules library through the Play and Scripted test helpers and
 * GameLogicController, then checks the state at the end: phase, round, ranks, money collected in
 * the scoring, investor announcements, take-over and surrender, rank positions, and that a replay
 * or a JSON copy ends the same way. Play.NewGame builds a seeded game, and Play.Until advances it
 * with a scripted message manager until a condition holds. The Answer method of that manager plays
 * on with the AI it is given, and the manager records the requests sent so they can be replayed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Messages;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Logic
{
    using RandomAI = garvoVo.Logic.SXP.AI.RandomAI;
    using StandardAI = garvoVo.Logic.SXP.AI.StandardAI;

    public class WholeGameTests
    {
        [Theory]
        [InlineData(2, true, false)]
        [InlineData(3, false, false)]
        [InlineData(2, false, true)]
        [InlineData(5, true, true)]
        public void AIs_play_whole_games_to_the_scoring(int players, bool rules, bool standard)
        {
            // The seed comes from the case, so each case replays the same game, e.g. 5 players
            // with rules gives 5*31+1 = 156.
            var game = Play.NewGame(players, rules, seed: players * 31 + (rules ? 1 : 0));
            // Both StandardAI cases pass players % 3 as the first argument, which is 2 for 2
            // players and also 2 for 5 players.
            Play.ToEnd(game, standard ? new StandardAI(players % 3, false) : new RandomAI());

            Assert.Equal(GamePhase.EndPhase, game.Phase);
            Assert.Equal(game.EndRoundIndex, game.CurrentRoundIndex);
            Assert.Equal(players, game.MetaGameInfos.PlayerIdRankDictionary.Count);
            var richest = game.Players.Values.OrderByDescending(p => p.Cash).First();
            // The richest player must hold the highest rank value, so a higher rank number means a
            // better result, as the Elo test below also shows.
            Assert.Equal(game.MetaGameInfos.PlayerIdRankDictionary.Values.Max(), game.MetaGameInfos.PlayerIdRankDictionary[richest.Id]);
            Assert.Contains(game.Players.Values, p => p.Stats.MoneyCollected > 0);
        }

        [Fact]
        public void The_server_AI_plays_every_seat_to_the_end()
        {
            var game = Play.NewGame(3, true, seed: 11);
            // Every seat is marked as AI so RunServerAI always has a player to act for.
            foreach (var player in game.Players.Values)
                player.IsAI = true;
            var controller = new GameLogicController();
            var mm = (ReloadMessageManager)controller.CreateReloadMessageManager(game);
            var ai = controller.CreateServerAI(game);
            controller.StartGame(game, mm);
            // Each step either lets the server AI answer pending input or ends the turn of the
            // first player the game waits on; the 10000 bound fails the test if the game never
            // ends.
            for (int i = 0; !game.MetaGameInfos.GameEnded; i++)
            {
                Assert.True(i < 10000);
                if (game.AwaitingInputFromPlayers.Count > 0)
                    controller.RunServerAI(game, mm, ai);
                else
                    controller.ServerEndTurn(game, game.AwaitingEndTurnFromPlayers[0], mm);
            }
            Assert.Equal(GamePhase.EndPhase, game.Phase);

            var human = Play.NewGame(2, false);
            controller.StartGame(human, mm);
            // The fresh two-player game has no seat marked AI, and the test expects RunServerAI to
            // throw with exactly this message.
            Assert.Equal("No AI Player found, but RunServerAI called.", Assert.Throws<Exception>(() => controller.RunServerAI(human, mm, ai)).Message);
        }

        [Fact]
        public void The_end_game_credits_each_player_with_their_own_money()
        {
            var game = Play.NewGame(4, false, seed: 3);
            // Stops in the last round's selling phase just before the final end of turn, with no
            // player change still queued, so the next answer triggers the scoring.
            var mm = Play.Until(game, () => game.CurrentRoundIndex == game.EndRoundIndex && game.Phase == GamePhase.SellingPhase
                && game.RoundDescription.ActionToComplete.Type == ActionType.EndTurn
                && game.RoundDescription.EnqueuedActions.All(a => a.Type != ActionType.ChangePlayer));
            // Snapshots each player's cash, collected money and the sum of his NumberRegularShares
            // entry at his own seat index in PlayerGuidsSorted.
            var before = game.Players.Values.ToDictionary(p => p.Id, p => new { p.Cash, p.Stats.MoneyCollected, Shares = p.NumberRegularShares[game.PlayerGuidsSorted.IndexOf(p.Id)].Sum() });
            mm.Answer(new RandomAI());

            Assert.True(game.MetaGameInfos.GameEnded);
            foreach (var player in game.Players.Values)
            {
                var collected = player.Stats.MoneyCollected - before[player.Id].MoneyCollected;
                // Money collected in the scoring must be at least 1 if the player held shares,
                // else at least 0, and at most his own cash gain, e.g. with shares and cash going
                // from 100 to 160 it must lie in 1..60.
                Assert.InRange(collected, before[player.Id].Shares > 0 ? 1 : 0, player.Cash - before[player.Id].Cash);
            }
        }

        [Fact]
        public void Discount_Donald_is_announced_for_the_holder_who_pays_less()
        {
            // Investor bidding is off here, so the test can hand out the investor itself.
            var game = Play.NewGame(3, true, seed: 4, investorBidding: false);
            var mm = Play.Until(game, () => game.Phase == GamePhase.SupplyPhase);
            var holder = game.PlayerGuidsSorted[1];
            // Gives the Discount Donald investor to the player in seat 1 before the supply phase
            // is answered.
            Play.Own(game, holder, InvestorType.DiscountDonald);
            mm.Answer(new RandomAI());

            // Each displayed entry carries the player id at index 0 and the investor type at index
            // 1, and every announcement of this investor must name the holder.
            var announced = mm.Displayed.Where(d => d.Key == "DisplayInvestorTriggered" && (InvestorType)d.Value[1] == InvestorType.DiscountDonald).ToList();
            Assert.NotEmpty(announced);
            Assert.All(announced, d => Assert.Equal(holder, (Guid)d.Value[0]));
        }

        [Fact]
        public void Take_over_and_surrender_end_the_game_when_fewer_than_two_humans_remain()
        {
            var game = Play.NewGame(3, true);
            var mm = Play.Until(game, () => game.CurrentRoundIndex == 2);
            Guid a = game.PlayerGuidsSorted[0], b = game.PlayerGuidsSorted[1], c = game.PlayerGuidsSorted[2];

            // After this first take-over two humans remain, so the game goes on.
            GameLogicController.AITakeOver(game, a, mm.Self);
            Assert.True(game.Players[a].IsAI && game.Players[a].DroppedOut);
            Assert.False(game.MetaGameInfos.GameEnded);

            // Making b an AI leaves only c human, which ends the game with c as winner; a, taken
            // over earlier, ends with cash -1 and rank 0, and c gets rank 1.
            new GameLogicController().SetCasualAIPlayers(game, new List<Guid> { b }, mm.Self);
            Assert.True(game.MetaGameInfos.GameEnded);
            Assert.Equal(c, game.MetaGameInfos.WinnerId);
            Assert.Equal(-1, game.Players[a].Cash);
            Assert.Equal(0, game.MetaGameInfos.PlayerIdRankDictionary[a]);
            Assert.Equal(1, game.MetaGameInfos.PlayerIdRankDictionary[c]);

            var other = Play.NewGame(3, false);
            var mm2 = Play.Until(other, () => other.CurrentRoundIndex == 1);
            // In a second game, the surrender of the player in seat 2 ends the game at once, and
            // the one who surrenders cannot be the winner.
            GameLogicController.Surrender(other, other.PlayerGuidsSorted[2], mm2.Self);
            Assert.True(other.MetaGameInfos.GameEnded);
            Assert.Equal(GamePhase.EndPhase, other.Phase);
            Assert.NotEqual(other.PlayerGuidsSorted[2], other.MetaGameInfos.WinnerId);
        }

        [Fact]
        public void Elo_positions_share_ties_and_rise_with_cash()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid(), d = Guid.NewGuid();
            var ranks = GameLogicController.CalculateEloPosition(new List<KeyValuePair<Guid, float>>
            {
                new KeyValuePair<Guid, float>(a, 10), new KeyValuePair<Guid, float>(b, 10),
                new KeyValuePair<Guid, float>(c, 25), new KeyValuePair<Guid, float>(d, 40)
            });
            // Positions count the distinct lower scores: both 10s tie at 0, 25 gets 1 and 40 gets
            // 2, so ties share a place and no place is skipped after them.
            Assert.Equal(new[] { 0, 0, 1, 2 }, new[] { ranks[a], ranks[b], ranks[c], ranks[d] });
        }

        [Fact]
        public void A_game_rebuilt_from_its_recorded_requests_reaches_the_same_state()
        {
            var game = Play.NewGame(3, true, seed: 5);
            // The network infos carry the game's settings and seed, and the rebuild below is made
            // from this game.
            game.NetworkGameInfos = new NetworkGameInfos
            {
                AdditionalGameData = new SXPAdditionalData
                {
                    TurnTimeInMinutes = 5, SortedPlayerNamePairs = game.PlayerGuidsSorted.Select(id => new PlayerIdNamePic { Id = id, Name = game.Players[id].Name }).ToList(),
                    AdvancedBoard = true, Investors = true, Bonds = true, CommoditiesAndTaxes = true, ForecastDie = true, InvestorBidding = true, RandomSeed = 5
                }
            };
            // A condition that never holds plays the game to its end, so mm.Recorded then holds
            // every request made.
            var mm = Play.Until(game, () => false);
            Assert.True(game.MetaGameInfos.GameEnded);

            var controller = new GameLogicController();
            var rebuilt = (Game)controller.CreateNewGameForReloadByTurnSteps(game);
            // The rebuilt game is started with a dummy manager, then each recorded request is fed
            // in order through a reload manager.
            controller.StartGame(rebuilt, controller.CreateDummyMessageManager());
            var reload = controller.CreateReloadMessageManager(rebuilt);
            foreach (var message in mm.Recorded)
                reload.HandleMessage(message);

            Assert.True(rebuilt.MetaGameInfos.GameEnded);
            Assert.Equal(game.StockValues, rebuilt.StockValues);
            Assert.Equal(game.Players.Values.Select(p => p.Cash), rebuilt.Players.Values.Select(p => p.Cash));
            Assert.Equal(game.MetaGameInfos.PlayerIdRankDictionary, rebuilt.MetaGameInfos.PlayerIdRankDictionary);
        }

        [Fact]
        public void A_json_copy_mid_game_plays_on_identically()
        {
            var game = Play.NewGame(3, true, seed: 9);
            var mm = Play.Until(game, () => game.CurrentRoundIndex == 3);

            // TypeNameHandling.Auto writes type names where a value's type differs from its
            // declared type, so polymorphic members come back as their concrete types.
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            var copy = JsonConvert.DeserializeObject<Game>(JsonConvert.SerializeObject(game, settings), settings);
            var copyMm = Scripted.For(copy);
            // The copy's manager gets the same pending requests, so both games go on from the same
            // open questions.
            foreach (var pending in mm.Pending)
                copyMm.Pending.Enqueue(pending);
            // Both games are answered in the same way, so equal cash and stock values afterwards
            // show that the copy holds all the state that decides the rest of play.
            mm.Answer(new RandomAI(), 3);
            copyMm.Answer(new RandomAI(), 3);

            Assert.True(copy.MetaGameInfos.GameEnded);
            Assert.Equal(game.Players.Values.Select(p => p.Cash), copy.Players.Values.Select(p => p.Cash));
            Assert.Equal(game.StockValues, copy.StockValues);
        }
    }
}
