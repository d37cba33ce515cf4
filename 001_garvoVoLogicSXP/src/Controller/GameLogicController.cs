/*
 * Builds, starts, drives and ends one kind of board game held in a Game object, which every method
 * here reads or changes in place. Setup fills in the rule flags, the seeded random generator, the
 * six stock values, per-player share tables, the stockpiles and the final round index, all derived
 * from the player count and the option flags. After StartGame runs the opening action, each player
 * or AI move is checked and written into the game's RoundDescription before
 * ActionController.CompleteAction processes it. So the pending action and the reply fields must be
 * set before that call. The game ends when EndPhase ranks the players by cash, either through a
 * surrender or once fewer than two human players remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.AI;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Messages;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;

namespace garvoVo.Logic.SXP.Controller
{
    /// <summary>
    /// Most of the engine-specific work is done in static methods, so the base-class overrides
    /// mainly cast their generic game, data and message-manager arguments to this game's types and
    /// forward to them.
    /// </summary>
    public class GameLogicController : GameLogicControllerBase<Game, Player, Statistics>
    {
        public override Game CreateNewGame(CustomGameDescription gd)
        {
            // Only the lower bound is checked here, and a one-player description fails before any
            // game state is built. Later setup still branches on counts of 2, 3, 4 and 5.
            if (gd.SortedPlayerNamePairs.Count < 2)
            {
                throw new Exception("you need at least 2 players for SXP");
            }
            // The cast throws InvalidCastException unless the description's extra data is this
            // game's SXPAdditionalData, so every caller has to supply that type.
            var additionalData = (SXPAdditionalData)gd.AdditionalGameData;
            // This calls the overload that takes a seed, so the game's random generator comes from
            // the seed stored in the description and not from the clock.
            var game = CreateNewGame(gd.GameType, gd.GameId, gd.TurnTimeInMinutes, gd.SortedPlayerNamePairs,
                                     additionalData.AdvancedBoard, additionalData.Investors, additionalData.Bonds,
                                     additionalData.CommoditiesAndTaxes, additionalData.ForecastDie, additionalData.InvestorBidding,
                                     additionalData.RandomSeed);
            foreach (PlayerIdNamePic player in gd.SortedPlayerNamePairs)
            {
                game.Players[player.Id].ImageUrl = player.ImageUrl;
            }
            return game;
        }

        public static Game CreateNewGame(GameType gameType, Guid gameId, int turnTimeInMinutes, 
                                         List<PlayerIdNamePic> sortedPlayerNamePairs,
                                         bool advancedboard, bool investors, bool bonds,
                                         bool commoditiesandtaxes, bool forecastdie, bool investorbidding)
        {
            // Ticks are 100-nanosecond units, so dividing the difference by 10000 gives
            // milliseconds since local midnight. That is at most 86,400,000, which fits in an int.
            // For example, 01:00:00.5 gives 3,600,500 as the seed.
            int timeInMilliseconds = (int)((DateTime.Now.Ticks - DateTime.Today.Ticks) / 10000);
            return CreateNewGame(gameType, gameId, turnTimeInMinutes, sortedPlayerNamePairs, advancedboard, investors, bonds, commoditiesandtaxes, forecastdie, investorbidding, timeInMilliseconds);
        }

        public static Game CreateNewGame(GameType gameType, Guid gameId, int turnTimeInMinutes,
            List<PlayerIdNamePic> sortedPlayerNamePairs,
            bool advancedboard, bool investors, bool bonds,
            bool commoditiesandtaxes, bool forecastdie, bool investorbidding, int randSeed)
        {
            var game = new Game
            {
                Id = gameId,
                MetaGameInfos = new MetaGameInfos {GameType = gameType, TimeForTurn = TimeSpan.FromMinutes(turnTimeInMinutes), GameStartDate = DateTime.UtcNow},
                TurnSteps = new List<TurnStep>(),
                Players = new Dictionary<Guid, Player>(),
                PlayerGuidsSorted = new List<Guid>(),
                RoundDescription = new ActiveRoundDescription(),
                AwaitingInputFromPlayers = new List<Guid>(),
                AwaitingEndTurnFromPlayers = new List<Guid>(),
                PlayerOrder = new List<Guid>(),
                UndoActions = new List<SXPActionBase>(),
                RandomSeed = randSeed,
                OptionalRules = new bool[(int)OptionalRules.COUNT],
                CurrentRoundIndex = 0,
                InvestorsTriggered = new List<InvestorType>(),
                HiddenForecast = new List<ForecastPair>()
            };

            var retgame = game;
            retgame.OptionalRules[(int)OptionalRules.AdvancedBoard] = advancedboard;
            retgame.OptionalRules[(int)OptionalRules.Bonds] = bonds;
            retgame.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes] = commoditiesandtaxes;
            retgame.OptionalRules[(int)OptionalRules.Investors] = investors;
            retgame.OptionalRules[(int)OptionalRules.ForecastDice] = forecastdie;
            // The two-player flag is worked out from the player list, not passed in, so it always
            // matches the real player count.
            retgame.OptionalRules[(int)OptionalRules.TwoPlayers] = sortedPlayerNamePairs.Count == 2;
            retgame.OptionalRules[(int)OptionalRules.InvestorBidding] = investorbidding;
            
            // Each player starts with a due time one full turn length from now, keyed by player
            // id. Duplicate ids in the list would make ToDictionary throw.
            retgame.MetaGameInfos.PlayerDueTimes = sortedPlayerNamePairs.Select(pic => pic.Id).ToDictionary(guid => guid, guid => DateTime.UtcNow + retgame.MetaGameInfos.TimeForTurn);
            retgame.TurnSteps.Add(new TurnStep());
            // Creating the generator from the stored seed makes every game built with the same
            // seed start from the same random sequence.
            retgame.RandGenerator = new CoreClrRandom(randSeed);
            retgame.StockValues = new int[6];
            retgame.StockSoldThisRound = new bool[6];
            
            // Create Stock Values.
            for (int i = 0; i < retgame.StockValues.Length; i++)
            {
                // On the basic board all six stocks start at 5. On the advanced board stock i
                // takes entry i of StockMovementController.AdvancedStockStarts, so that table
                // needs at least six entries.
                if (!advancedboard)
                    retgame.StockValues[i] = 5;
                else
                    retgame.StockValues[i] = StockMovementController.AdvancedStockStarts[i];
                retgame.StockSoldThisRound[i] = false;
            }

            // The player index i passed to CreatePlayer follows the order of the sorted list, and
            // both PlayerGuidsSorted and PlayerOrder start in that same order.
            for (int i = 0; i < sortedPlayerNamePairs.Count; i++)
            {
                PlayerIdNamePic pair = sortedPlayerNamePairs[i];
                retgame.Players[pair.Id] = PlayerController.CreatePlayer(pair.Name,retgame, pair.Id, i);
                retgame.Players[pair.Id].ImageUrl = pair.ImageUrl;
                retgame.PlayerGuidsSorted.Add(pair.Id);
                retgame.PlayerOrder.Add(pair.Id);
            }

            // This runs after every player exists because each table needs the final player count.
            // Every player gets one row per player, so with 3 players NumberRegularShares is 3
            // arrays of 7 ints. The 6-wide rows match the six stock values.
            for (var playerIndex = 0; playerIndex < retgame.PlayerGuidsSorted.Count; playerIndex++)
            {
                Player player = retgame.Players[retgame.PlayerGuidsSorted[playerIndex]];
                player.NumberRegularShares = new int[retgame.PlayerGuidsSorted.Count][];
                player.NumberSplitShares = new int[retgame.PlayerGuidsSorted.Count][];
                player.NumberActionCards = new int[retgame.PlayerGuidsSorted.Count][];
                player.HasNoShares = new bool[retgame.PlayerGuidsSorted.Count][];
                for (var i = 0; i < retgame.PlayerGuidsSorted.Count; i++)
                {
                    player.NumberRegularShares[i] = new int[7];
                    player.NumberSplitShares[i] = new int[6];
                    player.HasNoShares[i] = new bool[6];
                    player.NumberActionCards[i] = new int[3];
                }
            }

            int numberOfStockpiles;
            // A two-player game gets four bid slots. Otherwise there is one slot per player, each
            // filled so that no entry is left null.
            if (retgame.PlayerGuidsSorted.Count == 2)
            {
                retgame.StockPiles = new List<StockpileCard>[4];
                retgame.StockPileBids = new[] {new StockpileBid(), new StockpileBid(), new StockpileBid(), new StockpileBid()};

            } else
            {
                retgame.StockPiles = new List<StockpileCard>[retgame.PlayerGuidsSorted.Count];
                retgame.StockPileBids = new StockpileBid[retgame.PlayerGuidsSorted.Count];
                for (var i = 0; i < retgame.PlayerGuidsSorted.Count; i++)
                {
                    retgame.StockPileBids[i] = new StockpileBid();
                }
            }
            
            // StockPiles is allocated again here from the two-player flag: four piles for two
            // players, otherwise one per player. Every pile starts as an empty list, and this
            // array is the one the game keeps.
            numberOfStockpiles = retgame.Players.Count;
            if (retgame.OptionalRules[(int)OptionalRules.TwoPlayers])
                numberOfStockpiles = 4;
            retgame.StockPiles = new List<StockpileCard>[numberOfStockpiles];
            for (var i = 0; i < numberOfStockpiles; i++)
            {
                retgame.StockPiles[i] = new List<StockpileCard>();
            }
            // The final round index depends only on player count: 3 players end at 7, 2 or 4 at 6,
            // and 5 at 5. Any other count leaves the property unset.
            if (retgame.PlayerGuidsSorted.Count == 3)
                retgame.EndRoundIndex = 7;
            if (retgame.PlayerGuidsSorted.Count == 2 || retgame.PlayerGuidsSorted.Count == 4)
                retgame.EndRoundIndex = 6;
            if (retgame.PlayerGuidsSorted.Count == 5)
                retgame.EndRoundIndex = 5;

            return retgame;
        }

        public override void StartGame(Game game, IMessageManagerBase messageManager)
        {
            // With no manager given, a dummy one is used, so the opening action can run without a
            // client attached.
            if (messageManager == null)
                messageManager = new SXPDummyMessageManager();

            // Time quotas are set for every player before the first action runs. The opening
            // action is then executed on behalf of the first player in sorted order. The cast
            // throws if the manager is not an ISXPMessageManager.
            foreach (var playerId in game.PlayerGuidsSorted)
            {
                TurnTimeHelper.SetPlayerTimeQuota(game, playerId);
            }
            ActionController.CheckAndExecuteAction(new StartGameAction(), game, game.Players[game.PlayerGuidsSorted[0]],
                               (ISXPMessageManager)messageManager);
        }

        public override IAdditionalGameData GetAdditionalGameData(Game game)
        {
            // The option flags and the seed are copied; the player list is not included.
            var originaldata = (SXPAdditionalData) game.NetworkGameInfos.AdditionalGameData;
            return new SXPAdditionalData
            {
                AdvancedBoard = originaldata.AdvancedBoard,
                Bonds = originaldata.Bonds,
                CommoditiesAndTaxes = originaldata.CommoditiesAndTaxes,
                Investors = originaldata.Investors,
                ForecastDie = originaldata.ForecastDie,
                InvestorBidding = originaldata.InvestorBidding,
                RandomSeed = originaldata.RandomSeed
            };
        }

        public override Dictionary<Guid, int> GetCurrentGamePosition(Game game)
        {
            // part of interface, but we dont use it in this game
            return null;
        }

        public override void SetCasualAIPlayers<TMessageManager>(Game game, List<Guid> Ais, TMessageManager mm)
        {
            // Each listed player goes through the same takeover path as a dropout. That path can
            // end the whole game if fewer than two humans remain.
            foreach (Guid guid in Ais)
            {
                AITakeOver(game, guid, (ISXPMessageManager)(object)mm);
            }
        }

        public override void RunServerAI<TMessageManager>(Game game, TMessageManager mm, IBaseAi ai)
        {
            var aiImpl = (ISXPAI) ai;
            var messageManager = (ISXPMessageManager)(object)mm;
            // This picks the first awaiting player flagged as AI. FirstOrDefault yields the empty
            // Guid when none match, which is the case tested next.
            Guid awaitingPlayerGuid = game.AwaitingInputFromPlayers.FirstOrDefault(guid => game.Players[guid].IsAI);
            if (awaitingPlayerGuid == default(Guid))
            {
                throw new Exception("No AI Player found, but RunServerAI called.");
            }
            Player aiPlayer = game.Players[awaitingPlayerGuid];
            // The branch is chosen by the type of the action now waiting, and each case hands
            // control to the matching AI routine, which is expected to submit the move itself.
            switch (game.RoundDescription.ActionToComplete.Type)
            {
                case ActionType.ActionCard:
                    // The two flags tell the AI whether it may still use the CrazyCramer and
                    // CleverChanda investors. Each is true only if the player holds that investor
                    // and it is not in the game's triggered list.
                    aiImpl.DoActionCard(game, messageManager, awaitingPlayerGuid,
                                    aiPlayer.Investors.Contains(InvestorType.CrazyCramer) && !game.InvestorsTriggered.Contains(InvestorType.CrazyCramer),
                                    aiPlayer.Investors.Contains(InvestorType.CleverChanda) && !game.InvestorsTriggered.Contains(InvestorType.CleverChanda));
                    break;
                case ActionType.Bid:
                case ActionType.InvestorBid:
                    aiImpl.DoBid(game, messageManager, awaitingPlayerGuid);
                    break;
                case ActionType.BuyBonds:
                    aiImpl.DoBuyBonds(game, messageManager, awaitingPlayerGuid);
                    break;
                case ActionType.DividendDeborah:
                    aiImpl.DoDividendDeborah(game, messageManager, awaitingPlayerGuid);
                    break;
                case ActionType.MaverickMark:
                    aiImpl.DoMaverickMark(game, messageManager, awaitingPlayerGuid);
                    break;
                case ActionType.PickInvestor:
                    // In a two-player game the AI picks two investors from the current choice,
                    // otherwise one.
                    var iCount = 1;
                    if (game.Players.Count == 2)
                        iCount = 2;
                    aiImpl.DoPickInvestor(game, messageManager, awaitingPlayerGuid, game.CurrentInvestorChoice, iCount);
                    break;
                case ActionType.SelectInvestorPriority:
                    aiImpl.DoSelectInvestorPriority(game, messageManager, awaitingPlayerGuid, game.CurrentInvestorChoice);
                    break;
                case ActionType.Selling:
                    aiImpl.DoSelling(game, messageManager, awaitingPlayerGuid);
                    break;
                case ActionType.WiseWarren:
                    aiImpl.DoWiseWarren(game, messageManager, awaitingPlayerGuid);
                    break;
                case ActionType.PlaceSupplyCards:
                    // Supply and commodity placement share one AI routine, and the final flag
                    // tells them apart: true for supply cards, false for commodity cards.
                    aiImpl.DoPlaceStockpileCardsAction(game, messageManager, awaitingPlayerGuid, game.CurrentCardsToPlace, true);
                    break;
                case ActionType.PlaceCommodityCards:
                    aiImpl.DoPlaceStockpileCardsAction(game, messageManager, awaitingPlayerGuid, game.CurrentCardsToPlace, false);
                    break;
                default:
                    throw new Exception("Cant handle: " + game.RoundDescription.ActionToComplete.Type);
            }
        }

        public override IBaseAi CreateServerAI(Game game)
        {
            return new StandardAI(0, false);
        }

        public override IBaseGameBase CreateNewGame(IAdditionalGameData additionalGameData)
        {
            // The same data object is used as the description's extra data, so it goes through the
            // SXPAdditionalData cast in the description overload.
            return CreateNewGame(new CustomGameDescription
            {
                GameType = additionalGameData.GameType, GameId = additionalGameData.GameId,
                TurnTimeInMinutes = additionalGameData.TurnTimeInMinutes,
                SortedPlayerNamePairs = additionalGameData.SortedPlayerNamePairs,
                AdditionalGameData = additionalGameData
            });
        }

        /// <summary>
        /// Not exctly implemented, as it would need to be a different message manager for Reload than for Gamelogic functions.
        /// </summary>
        /// <param name="game"></param>
        /// <param name="receivers"></param>
        /// <returns></returns>
        public override garvoVo.BaseLogic.garvoVoMessaging.ServerMessageManagerBase CreateServerMessageManagerImpl(IBaseGameBase game, List<Guid> receivers)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a message manager for Logic function usage, but 
        /// specialized in reloading the game for the given 
        /// receivers. Note that the returned object depends
        /// on the game the ReloadMessageManagerImpl 
        /// was called on. It cant be reused on different
        ///  games. The returned mm will be used to
        /// get the initial messages a user receives 
        /// at reloading a game.
        /// </summary>
        /// <returns></returns>
        public override IReloadMessageManager CreateReloadMessageManager(IBaseGameBase game)
        {
            // The reload manager is tied to the game passed in here.
            return new ReloadMessageManager
            {
                Game = (Game) game
            };
        }

        public override IMessageManagerBase CreateDummyMessageManager()
        {
            return new SXPDummyMessageManager();
        }

        public override IBaseGameBase CreateNewGameForReloadByTurnSteps(IBaseGameBase original)
        {
            // This rebuilds a fresh game from the original's stored setup data, including its
            // seed. The new game's generator therefore starts like the original's did, ready for
            // the recorded turn steps to be replayed on it.
            var originalimpl = (Game) original;
            var data = (SXPAdditionalData) originalimpl.NetworkGameInfos.AdditionalGameData;
            return CreateNewGame(original.MetaGameInfos.GameType, original.Id,
                                      data.TurnTimeInMinutes,
                                      data.SortedPlayerNamePairs,
                                      data.AdvancedBoard,
                                      data.Investors, data.Bonds,
                                      data.CommoditiesAndTaxes,
                                      data.ForecastDie, data.InvestorBidding, data.RandomSeed);
        }

        public override void PostReloadByTurnStepsAction(IBaseGameBase original, IBaseGameBase newgame)
        {

        }

        public override KeyValuePair<IBaseGameBase, IAdditionalGameData> CreateRankedGame(List<MatchMakingQueueRequest> requests, IAdditionalGameData additionalGameData)
        {
            throw new NotImplementedException();
        }

        public override IAdditionalGameData ValidateAndPopulateAdditionalDataForCustomGame(Guid descCreator, IAdditionalGameData descAdditionalGameData, List<string> durableiaps)
        {
            throw new NotImplementedException();
        }

        public override IAdditionalGameData FinalizeAdditionalDataForCustomGame(IBaseGameBase game, IAdditionalGameData descAdditionalGameData)
        {
            throw new NotImplementedException();
        }

        public override void SurrenderExecuteOnServer(IBaseGameBase game, Guid surrenderid, ServerMessageManagerBase serverMessageManager)
        {
            throw new NotImplementedException();
        }

        public override void InteractWithGameBecauseOfDueTimeExecuteOnServer(IBaseGameBase game, Guid callingPlayer,
            ServerMessageManagerBase serverMessageManager)
        {
            throw new NotImplementedException();
        }

        public override void IAITakeOver(IBaseGameBase game, Guid userId, IMessageManagerBase mm)
        {
            throw new NotImplementedException();
        }

        public override TypeSwitch CreateServerEndTurnTypeSwitch<TMessageManager>(Game game, Guid garvoVoAccountId, TMessageManager msgman)
        {
            var messageManager = (ISXPMessageManager)(object)msgman;
            // Each case first applies the request to the server's game through the static method
            // of the same name, then forwards it through the message manager. If a check throws,
            // the message is never sent.
            return new TypeSwitch()
                   .Case((RequestCleverChandaSignal step) =>
                            {
                                RequestCleverChanda(game, garvoVoAccountId, messageManager, step.StockToUpgrade, step.StockToDiscard, step.DiscardFromSplit);

                                messageManager.RequestCleverChanda(garvoVoAccountId, step.StockToUpgrade, step.StockToDiscard, step.DiscardFromSplit);
                            })
                   .Case((RequestMayKnowMarthaSignal step) =>
                            {
                                RequestMayKnowMartha(game, garvoVoAccountId, messageManager, step.TargetPlayer, step.TargetIndex);
                                messageManager.RequestMayKnowMartha(garvoVoAccountId, step.TargetPlayer, step.TargetIndex);
                            })
                   .Case((RequestCrazyCramerSignal step) =>
                            {
                                RequestCrazyCramer(game, garvoVoAccountId, messageManager, step.StockToMove, step.MoveUp);
                        messageManager.RequestCrazyCramer(garvoVoAccountId, step.StockToMove, step.MoveUp);
                            })
                   .Case((RequestCompleteIntegerSignal step) =>
                            {
                                RequestCompleteInteger(game, garvoVoAccountId, messageManager, step.Interger);
                                messageManager.RequestCompleteInteger(garvoVoAccountId, step.Interger);
                            })
                   .Case((RequestCompleteIntegerListSignal step) =>
                            {
                                RequestCompleteIntegerList(game, garvoVoAccountId, messageManager, step.IntergerList);
                                messageManager.RequestCompleteIntegerList(garvoVoAccountId, step.IntergerList);
                            });
        }

        public override void ServerEndTurn<TMessageManager>(Game game, Guid playerId, TMessageManager messageManager)
        {
            // Ending a turn does not check whose turn it is or what reply is expected. It simply
            // completes the pending action for that player.
            RequestEndTurn(game, playerId, (ISXPMessageManager)(object)messageManager);
        }

        public static void RequestEndTurn(Game game, Guid playerId, ISXPMessageManager messageManager)
        {
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);
        }

        public static void RequestCompleteIntegerList(Game game, Guid playerId, ISXPMessageManager messageManager, List<Int32> intergerList)
        {
            // Checks run in order: the caller must be the current player, then the reply type must
            // match. Only after both pass is the reply stored and the action completed.
            if (game.GetCurrentPlayer() != playerId)
                throw new Exception("Wrong Player");
            if (game.RoundDescription.ReplyType != ReplyType.IntegerList)
                throw new Exception("Wrong replytype. Expecting: " + game.RoundDescription.ReplyType);

            // The list is copied, so later changes to the caller's list do not change the stored
            // reply.
            game.RoundDescription.IntergerListReply = new List<Int32>(intergerList);
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);
        }

        public static void RequestCompleteInteger(Game game, Guid playerId, ISXPMessageManager messageManager, Int32 interger)
        {
            if (game.GetCurrentPlayer() != playerId)
                throw new Exception("Wrong Player");
            if (game.RoundDescription.ReplyType != ReplyType.Integer)
                throw new Exception("Wrong replytype. Expecting: " + game.RoundDescription.ReplyType);

            // The integer goes into the shared round description, where the pending action reads
            // it during CompleteAction.
            game.RoundDescription.IntegerReply = interger;
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);
        }

        /// <summary>
        /// The three investor requests below follow one pattern. The caller must be the current
        /// player, the investor must not be in the triggered list, the player must hold it, and the
        /// game must be in the right phase. Then the pending action is replaced with that
        /// investor's action and completed.
        /// </summary>
        public static void RequestCleverChanda(Game game, Guid playerId, ISXPMessageManager messageManager, StockType stockToUpgrade, StockType stockToDiscard, Boolean discardFromSplit)
        {
            if (game.GetCurrentPlayer() != playerId)
                throw new Exception("Wrong Player");
            var player = game.Players[playerId];
            if (game.InvestorsTriggered.Contains(InvestorType.CleverChanda))
                throw new Exception("CleverChanda already used");
            if (!player.Investors.Contains(InvestorType.CleverChanda))
                throw new Exception("Player doesnt have CleverChanda");
            // CleverChanda and CrazyCramer are allowed only in the action phase, while
            // MayknowMartha is allowed only in the demand phase.
            if (game.Phase != GamePhase.ActionPhase)
                throw new Exception("Wrong phase to use CleverChanda. Currently: " + game.Phase);

            // The investor action replaces whatever action was pending before CompleteAction runs.
            game.RoundDescription.ActionToComplete = new CleverChandaAction
                                                     {
                                                         DiscardFromSplit = discardFromSplit,
                                                         StockToDiscard = stockToDiscard,
                                                         StockToUpgrade = stockToUpgrade
                                                     };
            ActionController.CompleteAction(game, player, messageManager);
        }

        public static void RequestCrazyCramer(Game game, Guid playerId, ISXPMessageManager messageManager, StockType stockToMove, Boolean moveUp)
        {
            if (game.GetCurrentPlayer() != playerId)
                throw new Exception("Wrong Player");
            var player = game.Players[playerId];
            if (game.InvestorsTriggered.Contains(InvestorType.CrazyCramer))
                throw new Exception("CrazyCramer already used");
            if (!player.Investors.Contains(InvestorType.CrazyCramer))
                throw new Exception("Player doesnt have CrazyCramer");
            if (game.Phase != GamePhase.ActionPhase)
                throw new Exception("Wrong phase to use CrazyCramer. Currently: " + game.Phase);

            game.RoundDescription.ActionToComplete = new CrazyCramerAction
                                                     {
                                                         StockToMove = stockToMove,
                                                         MoveUp = moveUp
                                                     };
            ActionController.CompleteAction(game, player, messageManager);
        }

        public static void RequestMayKnowMartha(Game game, Guid playerId, ISXPMessageManager messageManager, Guid targetPlayer, int targetIndex)
        {
            if (game.GetCurrentPlayer() != playerId)
                throw new Exception("Wrong Player");
            var player = game.Players[playerId];
            if (game.InvestorsTriggered.Contains(InvestorType.MayknowMartha))
                throw new Exception("MayknowMartha already used");
            if (!player.Investors.Contains(InvestorType.MayknowMartha))
                throw new Exception("Player doesnt have MayknowMartha");
            if (game.Phase != GamePhase.DemandPhase)
                throw new Exception("Wrong phase to use MayknowMartha. Currently: " + game.Phase);

            game.RoundDescription.ActionToComplete = new MayknowMarthaAction
                                                     {
                                                         TargetIndex = targetIndex, TargetPlayer = targetPlayer
                                                     };
            ActionController.CompleteAction(game, player, messageManager);
        }

        /// <summary>
        /// The list must be in ascending order of value, and an empty list throws at First(). The
        /// position goes up only when a value is greater than the one before, so equal values share
        /// a position. For example, 10, 20, 20, 30 gives positions 0, 1, 1, 2, so a higher position
        /// means a better result.
        /// </summary>
        public static Dictionary<Guid, int> CalculateEloPosition(List<KeyValuePair<Guid, float>> points)
        {
            var retdict = new Dictionary<Guid, int>();
            int position = 0;
            float lastPosition = points.First().Value;
            foreach (var point in points)
            {
                if (point.Value > lastPosition)
                {
                    position++;
                }
                lastPosition = point.Value;
                retdict[point.Key] = position;
            }
            return retdict;
        }

        public static void Surrender(Game game, Guid surrenderid, ISXPMessageManager messageManager)
        {
            // A surrender marks the player as AI and dropped out, then ends the whole game at
            // once, however many players remain.
            game.Players[surrenderid].IsAI = true;
            game.Players[surrenderid].DroppedOut = true;
            EndPhase(game, messageManager);
        }

        public static void EndPhase(Game game, ISXPMessageManager messageManager)
        {
            game.Phase = GamePhase.EndPhase;
            game.MetaGameInfos.GameEnded = true;

            // Dropped-out players are given -1 for cash and score, so they sort below every player
            // with non-negative cash.
            var playercashdict = new Dictionary<Guid, float>();
            foreach (var player in game.Players.Values)
            {
                if (player.DroppedOut)
                {
                    playercashdict[player.Id] = -1;
                    player.Score = -1;
                    player.Cash=-1;
                }
                else
                    playercashdict[player.Id] = player.Cash;
            }
            var points = playercashdict.ToList();
            // The comparison is reversed to sort cash from high to low, so the first entry becomes
            // the winner and the victory list runs from best to worst.
            points.Sort((pair1, pair2) => pair2.Value.CompareTo(pair1.Value));
            var sortedplayers = new List<Guid>();
            foreach (var point in points)
            {
                sortedplayers.Add(point.Key);
            }
            game.MetaGameInfos.WinnerId = sortedplayers.First();
            messageManager.DisplayVictory(sortedplayers);
            // The ranks are worked out on the ascending copy. For example, A with 30 cash, B with
            // 20 and dropped-out C at -1 reverse to C, B, A and get ranks 0, 1 and 2.
            game.MetaGameInfos.PlayerIdRankDictionary = CalculateEloPosition(Enumerable.Reverse(points).ToList());
        }

        public static void AITakeOver(Game game, Guid takeOverId, ISXPMessageManager mm)
        {
            // Once the game has ended, a takeover changes nothing, so the final ranking stays as
            // it is.
            if (game.MetaGameInfos.GameEnded)
                return;
            game.Players[takeOverId].IsAI = true;
            game.Players[takeOverId].DroppedOut = true;
            game.Players[takeOverId].ImageUrl = "ai_0";
            // Only non-AI players count as human. With three humans, one takeover leaves two and
            // play goes on, while a second leaves one and the game ends with the taken-over
            // players scored at -1.
            var count = game.Players.Values.Count(player => !player.IsAI);
            if (count < 2)
            {
                EndPhase(game, mm);
            }
        }
    }
}
