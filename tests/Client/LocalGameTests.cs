/*
 * Runs local games through the client's menus, managers and player loop, then checks what the
 * screens and holders show against the game model. The constructor resets the player loop, sends
 * persistent data to a fresh temp folder, switches every optional rule on in PlayerPrefs, clears
 * the sound manager's taken flag and boots the host with Scene.Wire. Dispose resets the loop and
 * deletes the folder. Most tests start a game through the menu (StartLocalGame) or through a
 * seeded start command (StartSeededGame), then step the loop with RunUntil until a condition
 * holds. A few tests build a Game with the Play helpers and register it in GameHolder by hand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Shared;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;
using Tests.Logic;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    /// <summary>
    /// Local games through the client as its start joins it (examples/UnityHost), on a scene whose
    /// wired fields are filled as the engine's scene would fill them.
    /// </summary>
    [Collection("Engine")]
    public class LocalGameTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own class instance and so its own folder. Saves made by one test
        /// can't be loaded by another.
        /// </summary>
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "sxp-tests-" + Guid.NewGuid());

        public LocalGameTests()
        {
            // The loop is reset before Boot, so Boot runs against a loop that holds nothing from
            // an earlier test in the shared Engine collection.
            PlayerLoop.Reset();
            // SaveGameCopy and the running-games load both go through this path, so they stay
            // inside the temp folder.
            Application.persistentDataPath = dataPath;
            // Each of the six rules is stored as 1 before Boot, so the settings are already in
            // place when the host comes up.
            foreach (var rule in new[] { "Bonds", "CommoditiesAndTaxes", "AdvancedBoard", "ForecastDie", "Investors", "InvestorBidding" })
                PlayerPrefs.SetInt(rule, 1);
            // A fresh start of the app: no sound manager was taken yet.
            typeof(SoundManager).GetField("instanceTaken", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
            // Scene.Wire is the same callback the running-games row test uses on a hand-made
            // GameObject.
            UnityHost.Program.Boot(Scene.Wire);
        }

        public void Dispose()
        {
            // Resetting here too keeps this test's frames from reaching the next test. The
            // recursive delete also removes any saved games.
            PlayerLoop.Reset();
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
        }

        /// <summary>The new-game screen's result as the start gives it: one seat on this device (played by the AI, as AlwaysAI lets it), two AIs.</summary>
        private static Game StartLocalGame()
        {
            // Seat 0 is the one local seat. Skip(locals) gives the two AI ids, and Take(locals)
            // gives the local id.
            const int locals = 1;
            var seats = Play.Seats(3);
            AIHolder.Instance.AlwaysAI = true;
            // The AI ids are passed before the local ids.
            MenuScreenManagerBase<Game, Player, Statistics>.Instance.StartLocalGame(GameType.Local2Players, seats,
                seats.Skip(locals).Select(s => s.Id).ToArray(), seats.Take(locals).Select(s => s.Id).ToArray(), 0);
            // Callers keep this reference and watch it change as the loop runs, because the start
            // has made this game current in GameHolder.
            return GameHolder.Instance.GetCurrentGameData().Data;
        }

        /// <summary>The local game's start, its game made with the setup's seed instead of the time of day.</summary>
        private class SeededStart : DisplayStartGameCommand
        {
            /// <summary>
            /// Kept because CreateGameData needs the rule flags and the seed, which the base
            /// constructor does not pass on.
            /// </summary>
            private readonly SXPAdditionalData setup;

            public SeededStart(Guid[] ai, List<PlayerIdNamePic> seats, Guid[] local, SXPAdditionalData setup)
                : base(true, GameType.Local2Players, ai, seats, local, setup.GameId, 0, setup)
            {
                this.setup = setup;
            }

            protected override GameData<Game, Player, Statistics> CreateGameData()
            {
                // Only Data is replaced, so whatever else the base sets on the wrapper is kept.
                var data = base.CreateGameData();
                // The arguments match the menu's start, plus RandomSeed. For example, seed 10
                // deals the same game on every run, which the theory's investor checks rely on.
                data.Data = GameLogicController.CreateNewGame(GameType.Local2Players, setup.GameId, 0, setup.SortedPlayerNamePairs,
                    setup.AdvancedBoard, setup.Investors, setup.Bonds, setup.CommoditiesAndTaxes, setup.ForecastDie, setup.InvestorBidding, setup.RandomSeed);
                return data;
            }
        }

        /// <summary>
        /// PlayerLoop.RunUntil's result is asserted, so a condition that is never reached fails the
        /// test instead of leaving it hanging.
        /// </summary>
        private static void RunUntil(Func<bool> condition)
        {
            Assert.True(PlayerLoop.RunUntil(condition, 20000, 1f));
        }

        /// <summary>
        /// Seed 10 seats Crazy Cramer on this device (left unused while held cards are aimed, used from round 3),
        /// seed 14 Dividend Deborah; in both an AI's Maverick Mark moves cards on the board.
        /// </summary>
        [Theory]
        [InlineData(10, InvestorType.CrazyCramer)]
        [InlineData(14, InvestorType.DividendDeborah)]
        public void A_seat_played_through_the_controls_plays_to_the_end_with_no_refused_command_and_the_board_holds_the_games_piles(int seed, InvestorType investor)
        {
            // Collects every logged error whose text contains " was rejected".
            var refused = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error && text.Contains(" was rejected")) refused.Add(text); };
            // Subscribed before the start, so rejections during setup are caught as well.
            Application.logMessageReceived += onLog;
            // The seeded start makes seat 0 local and seats 1 and 2 AI.
            var seats = StartSeededGame(seed);
            var game = GameHolder.Instance.GetCurrentGameData().Data;
            var seat = new Seat(seats[0].Id, 3);
            // Collects the indices of the piles whose board cards differed from the model at a
            // check.
            var unlike = new List<int>();
            RunUntil(() =>
            {
                // Act is called on every step, before the checks.
                seat.Act();
                // The demand phase's bids come after its Maverick Mark.
                if (game.Phase == GamePhase.DemandPhase && game.AwaitingInputFromPlayers.Contains(seats[0].Id) && MessageManager.Instance.AreQueuesEmpty())
                    unlike.AddRange(Enumerable.Range(0, game.StockPiles.Length).Where(p => !Cards(StockpileController.Instance.GetStockpile(p).GetStocks().Select(c => (c.cardType, c.stockType)))
                        .SequenceEqual(Cards(game.StockPiles[p].Select(c => (c.CardType, c.StockType))))));
                // The test waits for the message queues to drain as well as for the end, so the
                // last displays have played before the asserts.
                return game.MetaGameInfos.GameEnded && MessageManager.Instance.AreQueuesEmpty();
            });
            // Removed before any assert, so a failing assert does not leave the handler on the
            // static event for later tests.
            Application.logMessageReceived -= onLog;

            Assert.Empty(refused);
            // Each check compared the board with the model pile by pile through Cards, which sorts
            // the cards, so order within a pile is ignored.
            Assert.Empty(unlike);
            // With this seed, seat 0 ends holding the given investor.
            Assert.Contains(investor, game.Players[seats[0].Id].Investors);
            // It must also appear in InvestorsTriggered, so holding it alone is not enough.
            Assert.Contains(investor, game.InvestorsTriggered);
            // Only seats other than seat 0 are searched for Maverick Mark.
            Assert.Contains(InvestorType.MaverickMark, game.Players.Values.Where(p => p.Id != seats[0].Id).SelectMany(p => p.Investors));
        }

        /// <summary>A 3-player local game with every optional rule, made with the seed; seat 0 is on this device.</summary>
        private static List<PlayerIdNamePic> StartSeededGame(int seed)
        {
            var seats = Play.Seats(3);
            for (var i = 0; i < seats.Count; i++)
                seats[i].Id = new Guid(i + 1, 0, 0, new byte[8]);
            // All six rules are set here and do not depend on PlayerPrefs.
            var setup = new SXPAdditionalData { Bonds = true, CommoditiesAndTaxes = true, AdvancedBoard = true, ForecastDie = true, Investors = true, InvestorBidding = true,
                RandomSeed = seed, GameId = Guid.NewGuid(), SortedPlayerNamePairs = seats };
            // Seats 1 and 2 become AI and seat 0 is local. SeededStart builds the game with the
            // seed.
            MessageManager.Instance.TryDisplay(new SeededStart(seats.Skip(1).Select(s => s.Id).ToArray(), seats, new[] { seats[0].Id }, setup));
            return seats;
        }

        [Fact]
        public void A_share_dragged_to_the_sale_after_a_tap_on_its_counter_leaves_the_portfolio_and_is_sold()
        {
            var me = StartSeededGame(10)[0].Id;
            var game = GameHolder.Instance.GetCurrentGameData().Data;
            var seat = new Seat(me, 3);
            // portfolioCounter is private, so it is read by reflection from the
            // PortfolioController instance.
            var counters = (List<StockCounter>)typeof(PortfolioController).GetField("portfolioCounter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(PortfolioController.Instance);
            StockCounter counter = null;
            // `counter` is assigned inside the condition. It is the first of the first six
            // counters that is interactable and holds a share. Act runs only when the condition
            // fails, so the seat does not play the sale itself.
            RunUntil(() =>
            {
                if (game.RoundDescription.ActionToComplete?.Type == ActionType.Selling && game.AwaitingInputFromPlayers.Contains(me) && MessageManager.Instance.AreQueuesEmpty()
                    && (counter = counters.Take(6).FirstOrDefault(c => c.Interactable && c.GetAmount() > 0)) != null)
                    return true;
                seat.Act();
                return false;
            });
            // As the scene sets them: the counters drag either way, and a counter's token is of its stock.
            counter.DragTriggerDir = DragTriggerDir.Both;
            // The counter's drag token is given the counter's stock index.
            counter.DragPrefab.GetComponent<StockToken>().StockIndex = counter.Index;
            // NumberRegularShares is indexed first by seat position in PlayerGuidsSorted, then by
            // stock.
            var held = game.Players[me].NumberRegularShares[game.PlayerGuidsSorted.IndexOf(me)][counter.Index];

            // The first begin and end drag happen with the mouse still, which acts as a tap on the
            // counter. Then a second drag starts.
            Input.mousePosition = Vector3.zero;
            counter.OnBeginDrag(null);
            counter.OnEndDrag(null);
            counter.OnBeginDrag(null);
            // The pointer moves 100 pixels right before OnDrag.
            Input.mousePosition = Vector3.right * 100;
            counter.OnDrag(null);
            // The drop lands on the selling area before the drag ends.
            SellingController.Instance.OnDrop(null);
            counter.OnEndDrag(null);
            // The counter shows one share less right away, before the turn has ended.
            Assert.Equal(held - 1, counter.GetAmount());

            PlayerLoop.RunFrames(10);
            EndTurnButton.Instance.EndTurn();
            // Waits until the sale is no longer pending for this seat.
            RunUntil(() => !game.AwaitingInputFromPlayers.Contains(me) || game.RoundDescription.ActionToComplete?.Type != ActionType.Selling);
            // The model agrees with the counter, so the sale reached the game logic.
            Assert.Equal(held - 1, game.Players[me].NumberRegularShares[game.PlayerGuidsSorted.IndexOf(me)][counter.Index]);
        }

        [Fact]
        public void A_seat_on_this_device_holding_Maverick_Mark_and_Wise_Warren_goes_on_to_both_in_the_given_order()
        {
            var game = Play.NewGame(3, true, investorBidding: false);
            // Plays to the first supply phase and hands seat 0 both investors.
            var mm = Play.ToSupplyWithMaverickAndWarren(game);
            var me = game.PlayerGuidsSorted[0];
            // RandomAI with seed 1 answers until the investor priority choice is the action to
            // complete.
            mm.Answer(new garvoVo.Logic.SXP.AI.RandomAI(), 1, () => game.RoundDescription.ActionToComplete?.Type == ActionType.SelectInvestorPriority);
            // Registering the game as local, with seat 0 on this device and the rest AI, lets the
            // client's MessageManager act on it as the current game.
            GameHolder.Instance.Games[game.Id] = new GameData<Game, Player, Statistics> { Data = game, IsLocal = true, LocalPlayers = { me }, AiPlayers = game.PlayerGuidsSorted.Skip(1).ToList() };
            GameHolder.Instance.CurrentGameGuid = game.Id;

            // The offered order is sent back unchanged as seat 0's choice.
            MessageManager.Instance.InteractionSelectInvestorPriority(me, game.CurrentInvestorChoice);
            PlayerLoop.RunFrames(10);

            // Maverick Mark comes first, and Wise Warren waits first in EnqueuedActions.
            Assert.Equal(ActionType.MaverickMark, game.RoundDescription.ActionToComplete.Type);
            Assert.IsType<WiseWarrenAction>(game.RoundDescription.EnqueuedActions[0]);
        }

        [Fact]
        public void A_running_games_row_for_a_game_that_the_ai_plays_for_this_player_offers_no_surrender()
        {
            var game = Play.NewGame(3, true);
            // PlayerIsAi marks a game that the AI plays for this player.
            game.MetaGameInfos.GameType = GameType.PlayerIsAi;
            var row = new GameObject("Row").AddComponent<RunningGame>();
            // Wiring fills the row's fields, such as SurrenderButton, as the scene would.
            Scene.Wire(row.gameObject);

            row.Init(game, false);

            Assert.False(row.SurrenderButton.gameObject.activeSelf);
            // Init is also expected to leave updatetime false.
            Assert.False(row.updatetime);
        }

        [Fact]
        public void Agile_Anas_income_over_two_shares_shows_in_the_players_cash_in_full()
        {
            var me = StartSeededGame(10)[0].Id;
            var game = GameHolder.Instance.GetCurrentGameData().Data;
            var seat = new Seat(me, 3);
            RunUntil(() =>
            {
                seat.Act();
                // The queues must be empty, so the cash on display has settled before it is read.
                return game.Phase == GamePhase.SupplyPhase && game.AwaitingInputFromPlayers.Contains(me) && MessageManager.Instance.AreQueuesEmpty();
            });
            var info = PlayerInfoController.Instance.GetPlayerInfo(me);
            // The cash shown before the payment.
            var shown = info.CurrentCash;
            // As the rules leave it when Agile Ana pays: two split shares, one more in cash for each.
            game.Players[me].NumberSplitShares[game.PlayerGuidsSorted.IndexOf(me)][0] = 1;
            game.Players[me].NumberSplitShares[game.PlayerGuidsSorted.IndexOf(me)][1] = 1;
            game.Players[me].Cash += 2;

            // The display is told the amount 2 and the two stocks.
            MessageManager.Instance.DisplayAgileAna(me, 2, new List<StockType> { (StockType)0, (StockType)1 });
            // 120 frames give the display time to reach its final value.
            PlayerLoop.RunFrames(120);

            // The full 2 must show, not one share's worth.
            Assert.Equal(shown + 2, info.CurrentCash);
        }

        private static IEnumerable<string> Cards(IEnumerable<(CardType Type, StockType Stock)> cards)
        {
            // Only stock cards add their stock. For example, a Stock card becomes "Stock" plus its
            // stock, while any other card is just its type. The list is sorted, so two piles
            // holding the same cards compare equal.
            return cards.Select(c => c.Type + (c.Type == CardType.Stock ? " " + c.Stock : "")).OrderBy(c => c);
        }

        [Fact]
        public void A_local_game_logs_its_moves_the_top_bar_follows_it_and_quit_after_the_end_returns_to_the_menu()
        {
            var game = StartLocalGame();
            var bar = TopPanelManager.Instance;
            // Every distinct top bar state seen on any frame of the game.
            var states = new HashSet<GameState>();
            RunUntil(() =>
            {
                states.Add(bar.State);
                return game.MetaGameInfos.GameEnded && MessageManager.Instance.AreQueuesEmpty();
            });
            // Both playing and calculating states must have been seen at some point.
            Assert.Superset(new HashSet<GameState> { GameState.InGame, GameState.Calculation }, states);
            Assert.Equal(GameState.GameEnded, bar.State);
            // The private Content transform holds one child per history entry.
            var log = (Transform)typeof(HistoryManager).GetField("Content", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(HistoryManager.Instance);
            Assert.True(log.childCount > 10);

            // Quit after the end must reach the menu, drop the game from GameHolder and show the
            // menu screen.
            GameOverScreen.Instance.QuitClicked();
            Assert.Equal(GameState.InMenu, bar.State);
            Assert.False(GameHolder.Instance.Games.ContainsKey(game.Id));
            Assert.True(MenuScreenManagerBase<Game, Player, Statistics>.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void Skip_turns_the_animations_off_again_before_a_seat_on_this_device_gets_the_turn()
        {
            StartLocalGame();
            var bar = TopPanelManager.Instance;
            // The Calculation state is reached while the AI seats play.
            RunUntil(() => bar.State == GameState.Calculation);

            bar.SkipClicked();
            // Skip sets the flag at once.
            Assert.True(MainGameScreenManager.Instance.SkipAnimations);
            RunUntil(() => bar.State == GameState.InGame);
            // When the bar returns to InGame, the flag is off again.
            Assert.False(MainGameScreenManager.Instance.SkipAnimations);
        }

        [Fact]
        public void A_saved_local_game_comes_back_into_the_running_games_with_its_ai_seats()
        {
            var game = StartLocalGame();
            // Waits until the game reaches round index 2 before saving.
            RunUntil(() => game.CurrentRoundIndex == 2);
            MainGameScreenManager.Instance.SaveGameCopy();
            // Clearing the in-memory games leaves the save as the only way back.
            GameHolder.Instance.Games.Clear();

            // Init is an enumerator. One MoveNext runs it up to its first yield, which must
            // already have loaded the saved games.
            OnlinePlayManager.Instance.Init(Guid.Empty).MoveNext();

            // The indexer throws if the game was not loaded.
            var loaded = GameHolder.Instance.Games[game.Id];
            Assert.True(loaded.IsLocal);
            Assert.Equal(game.PlayerGuidsSorted.Take(1), loaded.LocalPlayers);
            Assert.Equal(game.PlayerGuidsSorted.Skip(1), loaded.AiPlayers);
            Assert.Equal(game.CurrentRoundIndex, loaded.Data.CurrentRoundIndex);
            // The players' cash must match, read in the same order as in the saved game.
            Assert.Equal(game.Players.Values.Select(p => p.Cash), loaded.Data.Players.Values.Select(p => p.Cash));
        }

        [Fact]
        public void A_replay_plays_its_turn_steps_by_itself()
        {
            var seats = Play.Seats(3);
            // The flags and seed here match the CreateNewGame call below. There, in the order
            // AdvancedBoard, Investors, Bonds, CommoditiesAndTaxes, ForecastDie, InvestorBidding,
            // seed, only Investors and Bonds are on and the seed is 3.
            var setup = new SXPAdditionalData { Bonds = true, Investors = true, RandomSeed = 3 };
            var game = GameLogicController.CreateNewGame(GameType.Local2Players, Guid.NewGuid(), 5, seats, false, true, true, false, false, false, 3);
            // The scripted manager records each request made until round 1.
            var moves = Play.Until(game, () => game.CurrentRoundIndex == 1).Recorded;
            // Each move is stamped with this game's id.
            moves.ForEach(m => m.GameId = game.Id);
            var replay = new GameReplayData
            {
                GameId = game.Id,
                PlayerOrder = seats.Select(s => s.Id).ToList(),
                PlayerDict = seats.ToDictionary(s => s.Id, s => new ReplayPlayerInfo { Name = s.Name, ProfilePic = s.ImageUrl }),
                AdditionalGameData = setup,
                TurnSteps = moves.Select(m => new TurnStep { Actions = { m } }).ToList()
            };

            MessageManager.Instance.DisplayReplayGame(replay);

            RunUntil(() =>
            {
                HotSeatBlendController.Instance.ContinueHotSeat(); // a viewer taps through the seat changes
                // Done once every turn step has been played.
                return ReplayManager.Instance.TurnStepIndex == replay.TurnSteps.Count;
            });
            // The replayed game reaches round 1, as the recorded one did.
            Assert.Equal(1, GameHolder.Instance.GetCurrentGameData().Data.CurrentRoundIndex);
        }

        [Fact]
        public void Leaving_a_replay_hides_its_controls()
        {
            var seats = Play.Seats(2);
            // An empty replay is enough to show its controls.
            MessageManager.Instance.DisplayReplayGame(new GameReplayData { GameId = Guid.NewGuid(), PlayerOrder = seats.Select(s => s.Id).ToList(), AdditionalGameData = new SXPAdditionalData(),
                PlayerDict = seats.ToDictionary(s => s.Id, s => new ReplayPlayerInfo { Name = s.Name }), TurnSteps = new List<TurnStep>() });
            RunUntil(() => ReplayManager.Instance.ReplayActive);

            MainGameScreenManager.Instance.ToMainMenuClicked();

            // Leaving for the menu must turn the replay off.
            Assert.False(ReplayManager.Instance.ReplayActive);
        }

        [Fact]
        public void Leaving_a_game_during_investor_bidding_leaves_none_of_its_tokens_on_the_board()
        {
            var game = StartLocalGame();
            // Stops once investor bidding has begun and the queues have drained.
            RunUntil(() => game.Phase == GamePhase.InvestorBiddingPhase && MessageManager.Instance.AreQueuesEmpty());

            MainGameScreenManager.Instance.ToMainMenuClicked();

            // Seat 0 must have no tokens left on the board after leaving.
            Assert.Equal(0, StockpileController.Instance.GetStockCount(game.PlayerGuidsSorted[0]));
        }

        [Fact]
        public void The_end_of_a_tutorial_lesson_greys_it_out_in_the_tutorial_menu()
        {
            // Starts tutorial lesson 1.
            MessageManager.Instance.DisplayStartTutorial(1);
            RunUntil(() => MainGameScreenManager.Instance.InTutorial && MessageManager.Instance.AreQueuesEmpty());

            TutorialHelper.Instance.EndOfTutorial();
            // Init rebuilds the tutorial menu, so it reads the state left by the end of the
            // lesson.
            TutorialMenuManager.Instance.Init();

            // Lesson 1's image is greyed out, while lesson 0's stays white.
            Assert.NotEqual(Color.white, TutorialMenuManager.Instance.TutorialImage1.color);
            Assert.Equal(Color.white, TutorialMenuManager.Instance.TutorialImage0.color);
        }
    }
}
