/*
 * Drives GameLogicController directly, with no engine. It covers game creation and sizing, the
 * start-up to the first input, refusal of wrong requests, turn passing, the server's signal
 * switch, investor powers and supply placement rules. Games come from Play.NewGame with a fixed
 * seed, and managers come from Scripted. Scripted holds each interaction in Pending and, unless
 * Apply is off, applies and records each Request call. Play.Until and Scripted.Answer let RandomAI
 * answer until a condition holds. Refused requests surface as Exception, whose message is matched
 * exactly or by its start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Messages.Messages;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;
using Xunit;

namespace Tests.Logic
{
    public class GameFlowTests
    {
        /// <summary>
        /// For example, 2 players give end round 6 and 4 piles, 3 players give 7 and 3, and 5
        /// players give 5 and 5.
        /// </summary>
        [Theory]
        [InlineData(2, 6, 4)]
        [InlineData(3, 7, 3)]
        [InlineData(5, 5, 5)]
        public void CreateNewGame_sizes_the_game_by_player_count(int players, int endRound, int piles)
        {
            var seats = Play.Seats(players);
            // Only the first rule flag, AdvancedBoard, is on.
            var game = GameLogicController.CreateNewGame(GameType.Local2Players, Guid.NewGuid(), 5, seats,
                true, false, false, false, false, false);
            Assert.Equal(endRound, game.EndRoundIndex);
            Assert.Equal(piles, game.StockPiles.Length);
            // The TwoPlayers rule is set only when there are exactly two seats.
            Assert.Equal(players == 2, game.OptionalRules[(int)OptionalRules.TwoPlayers]);
            // The seats keep the order they were given in.
            Assert.Equal(seats.Select(s => s.Id), game.PlayerGuidsSorted);
            // Because AdvancedBoard is on, the stocks start from the advanced values.
            Assert.Equal(StockMovementController.AdvancedStockStarts, game.StockValues);
        }

        [Fact]
        public void CreateNewGame_from_a_description_or_setup_data_refuses_fewer_than_two_players()
        {
            var controller = new GameLogicController();
            var data = new SXPAdditionalData
            {
                GameId = Guid.NewGuid(), TurnTimeInMinutes = 3, SortedPlayerNamePairs = Play.Seats(1),
                Investors = true, RandomSeed = 5
            };
            // A single seat is refused. Throws<Exception> also requires the exact Exception type.
            Assert.Throws<Exception>(() => controller.CreateNewGame(new CustomGameDescription
                { SortedPlayerNamePairs = data.SortedPlayerNamePairs, AdditionalGameData = data }));

            data.SortedPlayerNamePairs = Play.Seats(3);
            // The overload that takes the setup data alone builds the game from its id, rules,
            // seed and turn time.
            var game = (Game)controller.CreateNewGame(data);
            Assert.Equal(data.GameId, game.Id);
            Assert.True(game.OptionalRules[(int)OptionalRules.Investors]);
            Assert.Equal(5, game.RandomSeed);
            Assert.Equal(TimeSpan.FromMinutes(3), game.MetaGameInfos.TimeForTurn);
            // Play.Seats names seat 2's picture "pic2", so this checks that pictures follow their
            // seats.
            Assert.Equal("pic2", game.Players[data.SortedPlayerNamePairs[2].Id].ImageUrl);
        }

        [Fact]
        public void StartGame_runs_the_setup_to_the_first_input_the_same_way_for_the_same_seed()
        {
            var game = Play.NewGame(3, true);
            var mm = Scripted.For(game);
            // StartGame runs setup until the first input is needed.
            new GameLogicController().StartGame(game, mm.Self);
            Assert.Equal(GamePhase.InvestorpickingPhase, game.Phase);
            Assert.Equal(ActionType.PickInvestor, game.RoundDescription.ActionToComplete.Type);
            Assert.Equal(new[] { game.PlayerGuidsSorted[0] }, game.AwaitingInputFromPlayers);
            // Exactly one interaction is held, the investor pick.
            Assert.Equal("InteractionPickInvestor", Assert.Single(mm.Pending).Key);

            // Same default seed and a null manager. The same investors are offered, so setup
            // depends only on the seed.
            var twin = Play.NewGame(3, true);
            new GameLogicController().StartGame(twin, null);
            Assert.Equal(game.CurrentInvestorChoice, twin.CurrentInvestorChoice);

            var plain = Play.NewGame(2, false);
            // With no rules, the start stops in the supply phase, and each player holds one
            // regular share in their own seat's row.
            new GameLogicController().StartGame(plain, null);
            Assert.Equal(GamePhase.SupplyPhase, plain.Phase);
            Assert.All(plain.Players.Values, p => Assert.Equal(1, p.NumberRegularShares[plain.PlayerGuidsSorted.IndexOf(p.Id)].Sum()));
        }

        [Fact]
        public void Answers_from_another_player_or_of_another_type_are_refused_and_end_turns_pass_the_turn()
        {
            var game = Play.NewGame(3, true, investorBidding: false);
            var mm = Scripted.For(game);
            var controller = new GameLogicController();
            controller.StartGame(game, mm.Self);
            Guid first = game.PlayerGuidsSorted[0], second = game.PlayerGuidsSorted[1];
            // The first player picks the first investor offered.
            var pick = new List<int> { (int)game.CurrentInvestorChoice[0] };

            // The second player is not the one asked.
            Assert.Equal("Wrong Player", Assert.Throws<Exception>(() => GameLogicController.RequestCompleteIntegerList(game, second, mm.Self, pick)).Message);
            // Right player, but an integer reply where a list is expected.
            Assert.StartsWith("Wrong replytype", Assert.Throws<Exception>(() => GameLogicController.RequestCompleteInteger(game, first, mm.Self, 0)).Message);

            GameLogicController.RequestCompleteIntegerList(game, first, mm.Self, pick);
            Assert.Equal(new[] { (InvestorType)pick[0] }, game.Players[first].Investors);
            // After the pick, the player still has to end the turn.
            Assert.Equal(ActionType.EndTurn, game.RoundDescription.ActionToComplete.Type);

            GameLogicController.RequestEndTurn(game, first, mm.Self);
            Assert.Equal(second, game.GetCurrentPlayer());
            // The second player's due time lies within one minute below TimeForTurn from now.
            Assert.InRange(game.MetaGameInfos.PlayerDueTimes[second] - DateTime.UtcNow, game.MetaGameInfos.TimeForTurn - TimeSpan.FromMinutes(1), game.MetaGameInfos.TimeForTurn);
            GameLogicController.RequestCompleteIntegerList(game, second, mm.Self, new List<int> { (int)game.CurrentInvestorChoice[1] });
            // The server's end turn also passes the turn, and leaves no one awaiting an end turn.
            controller.ServerEndTurn(game, second, mm.Self);
            Assert.Equal(game.PlayerGuidsSorted[2], game.GetCurrentPlayer());
            Assert.Empty(game.AwaitingEndTurnFromPlayers);
        }

        [Fact]
        public void The_server_switch_applies_a_batch_of_signals_and_hands_each_to_the_manager()
        {
            var game = Play.NewGame(2, true, investorBidding: false);
            var mm = Scripted.For(game);
            // The proxy only records. Any change to the game must come from the switch itself.
            mm.Apply = false;
            var controller = new GameLogicController();
            controller.StartGame(game, mm.Self);
            var account = game.PlayerGuidsSorted[0];
            var pick = game.CurrentInvestorChoice.Take(2).Select(i => (int)i).ToList();

            var ts = controller.CreateServerEndTurnTypeSwitch(game, account, mm.Self);
            // A batch of two signals: the investor list, then the end turn.
            foreach (object signal in new object[] { new RequestCompleteIntegerListSignal(game.Id, pick), new RequestEndTurnSignal(game.Id) })
                ts.Switch(signal);
            controller.ServerEndTurn(game, account, mm.Self);

            // The picks reached the game even though the proxy applied nothing.
            Assert.Equal(pick, game.Players[account].Investors.Select(i => (int)i));
            // Only the list request was recorded as a message, with this account as its player.
            var recorded = Assert.IsType<RequestCompleteIntegerListMessage>(Assert.Single(mm.Recorded));
            Assert.Equal(account, recorded.PlayerId);
            Assert.Equal(game.PlayerGuidsSorted[1], game.GetCurrentPlayer());
        }

        [Fact]
        public void Investor_powers_are_checked_then_used_once()
        {
            var game = Play.NewGame(3, true, investorBidding: false);
            // Plays until the action to complete is a bid.
            var mm = Play.Until(game, () => game.RoundDescription.ActionToComplete?.Type == ActionType.Bid);
            var bidder = game.GetCurrentPlayer();
            // Another player who knows at least one forecast, for Mayknow Martha to copy.
            var other = game.PlayerGuidsSorted.First(id => id != bidder && game.Players[id].KnownForecasts.Count > 0);
            // Only the current player may use a power.
            Assert.Equal("Wrong Player", Assert.Throws<Exception>(() => GameLogicController.RequestMayKnowMartha(game, other, mm.Self, bidder, 0)).Message);
            Play.Own(game, bidder, InvestorType.CrazyCramer);
            // Crazy Cramer is refused while bidding.
            Assert.StartsWith("Wrong phase", Assert.Throws<Exception>(() => GameLogicController.RequestCrazyCramer(game, bidder, mm.Self, StockType.CosmicComputers, true)).Message);

            var known = game.Players[bidder].KnownForecasts.Count;
            Play.Own(game, bidder, InvestorType.MayknowMartha);
            // Martha copies the other player's forecast at index 0, so the bidder knows one more.
            GameLogicController.RequestMayKnowMartha(game, bidder, mm.Self, other, 0);
            Assert.Equal(known + 1, game.Players[bidder].KnownForecasts.Count);
            Assert.Equal(game.Players[other].KnownForecasts[0].StockType, game.Players[bidder].KnownForecasts.Last().StockType);
            GameLogicController.RequestEndTurn(game, bidder, mm.Self);
            Assert.Equal(ActionType.Bid, game.RoundDescription.ActionToComplete.Type);
            // The end turn after Martha leaves the bid to the same bidder.
            Assert.Equal(bidder, game.GetCurrentPlayer());

            mm.Pending.Clear();
            // The queue is cleared and a single bid interaction is queued for the bidder, so
            // RandomAI answers exactly that.
            mm.Pending.Enqueue(new KeyValuePair<string, object[]>("InteractionBid", new object[] { bidder }));
            mm.Answer(new garvoVo.Logic.SXP.AI.RandomAI(), 1, () => game.RoundDescription.ActionToComplete.Type == ActionType.ActionCard);
            var actor = game.GetCurrentPlayer();
            // The first stock valued below 5. For example, a value of 4 must become 5 after the
            // raise.
            var stock = Enumerable.Range(0, 6).First(i => game.StockValues[i] < 5);
            var value = game.StockValues[stock];
            Play.Own(game, actor, InvestorType.CrazyCramer);
            GameLogicController.RequestCrazyCramer(game, actor, mm.Self, (StockType)stock, true);
            Assert.Equal(value + 1, game.StockValues[stock]);
            // A second use in the same turn is refused.
            Assert.Equal("CrazyCramer already used", Assert.Throws<Exception>(() =>
                GameLogicController.RequestCrazyCramer(game, actor, mm.Self, (StockType)stock, true)).Message);

            // Without Clever Chanda, the request is refused before its stocks are looked at.
            game.Players[actor].Investors.Remove(InvestorType.CleverChanda);
            Assert.Equal("Player doesnt have CleverChanda", Assert.Throws<Exception>(() =>
                GameLogicController.RequestCleverChanda(game, actor, mm.Self, StockType.None, StockType.None, false)).Message);
            var seat = game.PlayerGuidsSorted.IndexOf(actor);
            // Two regular shares of the chosen stock turn into one split share.
            game.Players[actor].NumberRegularShares[seat][stock] = 2;
            Play.Own(game, actor, InvestorType.CleverChanda);
            GameLogicController.RequestCleverChanda(game, actor, mm.Self, (StockType)stock, (StockType)stock, false);
            Assert.Equal(0, game.Players[actor].NumberRegularShares[seat][stock]);
            Assert.Equal(1, game.Players[actor].NumberSplitShares[seat][stock]);
        }

        [Fact]
        public void A_player_holding_Maverick_Mark_and_Wise_Warren_orders_them_and_uses_both_before_the_bids()
        {
            var game = Play.NewGame(3, true, investorBidding: false);
            var mm = Play.ToSupplyWithMaverickAndWarren(game);
            var holder = game.PlayerGuidsSorted[0];
            var asked = new List<string>();
            mm.Answer(new garvoVo.Logic.SXP.AI.RandomAI(), 1, () =>
            {
                // Records only the interactions asked of the holder during the demand phase.
                if (game.Phase == GamePhase.DemandPhase && mm.Pending.Count > 0 && (Guid)mm.Pending.Peek().Value[0] == holder)
                    asked.Add(mm.Pending.Peek().Key);
                return game.RoundDescription.ActionToComplete?.Type == ActionType.Bid;
            });
            // The order is asked for first, then both powers, all before the bid.
            Assert.Equal("InteractionSelectInvestorPriority", asked[0]);
            Assert.Contains("InteractionMaverickMark", asked);
            Assert.Contains("InteractionWiseWarren", asked);
        }

        [Fact]
        public void A_supply_placement_with_no_card_or_two_cards_face_down_is_refused_before_any_card_is_placed()
        {
            var game = Play.NewGame(3, true, investorBidding: false);
            var mm = Play.Until(game, () => game.RoundDescription.ActionToComplete?.Type == ActionType.PlaceSupplyCards);
            var placer = game.GetCurrentPlayer();
            // Secretive Stuart is taken from the placer before the two placements are tried.
            game.Players[placer].Investors.Remove(InvestorType.SecretiveStuart);
            var piles = game.StockPiles.Select(p => p.Count).ToList();

            Assert.Equal("Must place a hidden card", Assert.Throws<Exception>(() =>
                GameLogicController.RequestCompleteIntegerList(game, placer, mm.Self, new List<int> { 0, 0, 0, 1, 1, 0 })).Message);
            Assert.Equal("Cant place two hidden cards", Assert.Throws<Exception>(() =>
                GameLogicController.RequestCompleteIntegerList(game, placer, mm.Self, new List<int> { 0, 0, 1, 1, 1, 1 })).Message);
            // No pile changed, so each placement was refused before any card was placed.
            Assert.Equal(piles, game.StockPiles.Select(p => p.Count));
        }

        [Fact]
        public void Mayknow_Martha_after_the_bid_leaves_one_end_turn_to_give()
        {
            var game = Play.NewGame(3, true, investorBidding: false);
            var mm = Play.Until(game, () => game.RoundDescription.ActionToComplete?.Type == ActionType.Bid);
            var bidder = game.GetCurrentPlayer();
            // Answers until the bidder, still current, only has the end turn left.
            mm.Answer(new garvoVo.Logic.SXP.AI.RandomAI(), 1, () => game.RoundDescription.ActionToComplete.Type == ActionType.EndTurn);
            Assert.Equal(bidder, game.GetCurrentPlayer());
            var other = game.PlayerGuidsSorted.First(id => id != bidder && game.Players[id].KnownForecasts.Count > 0);

            Play.Own(game, bidder, InvestorType.MayknowMartha);
            GameLogicController.RequestMayKnowMartha(game, bidder, mm.Self, other, 0);
            // Using Martha after the bid leaves only the bidder owing an end turn.
            Assert.Equal(new[] { bidder }, game.AwaitingEndTurnFromPlayers);
            GameLogicController.RequestEndTurn(game, bidder, mm.Self);
            // A single end turn passes the turn on.
            Assert.NotEqual(bidder, game.GetCurrentPlayer());
        }

        [Fact]
        public void The_setup_data_for_a_rebuild_keeps_investor_bidding_and_the_seed()
        {
            var game = Play.NewGame(2, true);
            // The stored setup data holds Bonds, InvestorBidding and seed 77.
            game.NetworkGameInfos = new NetworkGameInfos { AdditionalGameData = new SXPAdditionalData { Bonds = true, InvestorBidding = true, RandomSeed = 77 } };
            var data = (SXPAdditionalData)new GameLogicController().GetAdditionalGameData(game);
            Assert.True(data.Bonds && data.InvestorBidding);
            // The rebuild data carries the seed through.
            Assert.Equal(77, data.RandomSeed);
        }
    }
}
