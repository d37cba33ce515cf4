/*
 * Runs the game as a queue of actions stored in game.RoundDescription.EnqueuedActions.
 * CheckAndExecuteAction checks an action's preconditions and sends it to its Execute method by
 * ActionType. A phase action appends ChangePlayer, work and EndTurn entries for each player, plus
 * the next phase, then calls DoFollowupAction, which pops the head of the queue and runs it; the
 * chain recurses until an action needs input. An interactive Execute method stores itself in
 * ActionToComplete, sets ReplyType, marks the player as awaited and prompts the client.
 * CompleteAction later sends the reply to the matching Complete method, which validates it,
 * changes state and resumes the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;
using garvoVo.Logic.SXP.Model.Preconditions;

namespace garvoVo.Logic.SXP.Controller
{
    public static partial class ActionController
    {
        /// <summary>
        /// Finishes an investor-bid turn opened by ExecuteInvestorBidAction. The reply is [pile
        /// index, meeple place]. It checks the pile exists and the place beats the current holder,
        /// prices the place with GetBidCost and compares it to the cash the investor on that pile
        /// would give. It then takes the pile for the active player, announces it and resumes the
        /// queue. Example: another player holds pile 1 at place 2, so a reply of [1, 2] throws and
        /// [1, 3] takes the pile.
        /// </summary>
        private static void CompleteInvestorBidAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var action = (InvestorBidAction)game.RoundDescription.ActionToComplete;
            // The player leaves AwaitingInputFromPlayers before any check below runs.
            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);
            // The reply list must have at least two entries; index 0 selects the StockPileBids
            // entry and index 1 is the meeple place on that pile's track.
            var pileIndex = game.RoundDescription.IntergerListReply[0];
            var meeplePlace = game.RoundDescription.IntergerListReply[1];
            if (pileIndex < 0 || pileIndex >= game.StockPileBids.Length) throw new Exception("Trying to bid on a pile that doesn't exist");

            var bid = game.StockPileBids[pileIndex];
            // Stays 0 for a pile with no owner, so any non-negative place is accepted on a free
            // pile.
            var minBidding = 0;

            //player is bidding on a track that someone is bidding on
            if (bid.Owner != Guid.Empty)
            {
                // A player may not raise their own pile. A player who has been outbid gets another
                // turn from ExecuteInvestorBiddingPhaseResolveAction instead.
                if (bid.Owner == activeplayer.Id)
                {
                    throw new Exception("Cant bid on track you already own");
                }

                // Outbidding needs a strictly higher place. Unlike CompleteBidAction, no
                // CunningCarlos step is added here.
                minBidding = bid.CurrentMeeplePlace + 1;
            }

            if (meeplePlace < minBidding) throw new Exception("Not bidding high enough");

            // The value -1 is what the check below treats as a place that cannot be taken.
            var cost = GameComponentsController.GetBidCost(meeplePlace, activeplayer);

            // InvestorToBid is indexed in step with StockPileBids, so this is the investor offered
            // on the chosen pile. The limit is the cash that investor provides, not the player's
            // current Cash. The bool passed is the TwoPlayers rule flag.
            var investorCash = GameComponentsController.GetInvestorCash(game.InvestorToBid[pileIndex], game.OptionalRules[(int)OptionalRules.TwoPlayers]);
            // A cost of -1 passes this comparison and is caught by the next check.
            if (cost > investorCash) throw new Exception("Not enough Cash");

            //can't afford or not allowed to bid 
            if (cost == -1) throw new Exception("Cant place the meeple on this stockpile");

            // Writing a new Owner removes the previous bidder from this pile, so that bidder
            // counts as short in the next resolve pass.
            bid.CurrentMeeplePlace = meeplePlace;
            bid.Owner = activeplayer.Id;

            // show the other player what you bid
            messageManager.DisplayBid(activeplayer.Id, pileIndex, bid.CurrentMeeplePlace, bid.CunningCarlosBlocker);
            
            // Appends any follow-ups of the action and continues with the head of the queue,
            // usually the EndTurnAction queued after this bid.
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Decides whether investor bidding is over. A player with no pile, or with one pile under
        /// TwoPlayers, gets another ChangePlayer/InvestorBid/EndTurn triple, and this resolve
        /// action is queued again behind them, so bidding repeats until no one is short. When no
        /// one is short, each owner pays for their final places, receives the investors on their
        /// piles, and PlayerSetupPhase is queued.
        /// </summary>
        private static void ExecuteInvestorBiddingPhaseResolveAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (InvestorBiddingPhaseResolveAction)action;

            var members = new List<Guid>();
            foreach (var player in game.PlayerOrder)
            {
                var bids = 0;
                foreach (var bid in game.StockPileBids)
                {
                    if (bid.Owner == player)
                    {
                        bids++;
                    }
                }

                // Under TwoPlayers each player must hold two piles, so one bid still counts as
                // short. Example with three players where A and B own piles and C owns none:
                // members becomes [C].
                if (bids == 0 || (game.OptionalRules[(int)OptionalRules.TwoPlayers] && bids == 1))
                    members.Add(player);
            }

            // if there are players that didn't place a bid
            if (members.Count != 0)
            {
                foreach (var member in members)
                {
                    // Members are queued in PlayerOrder, because they were collected by walking
                    // PlayerOrder above.
                    game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = member });
                    game.RoundDescription.EnqueuedActions.Add(new InvestorBidAction());
                    game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
                }
                // Queued behind the rebids so the shortage count is taken again once they finish.
                game.RoundDescription.EnqueuedActions.Add(new InvestorBiddingPhaseResolveAction());

                // Passing the resolve action appends its own follow-ups, if any, after the repeat
                // resolve.
                DoFollowupAction(a, game, activeplayer, messageManager);
            }
            //the bidding phase is actually finished and we can determine who won what
            else
            {
                foreach (var id in game.PlayerOrder)
                {
                    var player = game.Players[id];
                    var stockPiles = new List<int>();

                    for (var i = 0; i < game.StockPileBids.Length; i++)
                    {
                        if (game.StockPileBids[i].Owner == id)
                            stockPiles.Add(i);
                    }

                    foreach (var stockPile in stockPiles)
                    {
                        var stockPileBid = game.StockPileBids[stockPile];

                        // The price uses the final meeple place on the pile, so a winner pays once
                        // for where they ended, not for each earlier raise.
                        var price = GameComponentsController.GetBidCost(stockPileBid.CurrentMeeplePlace, player);
                        player.Cash -= price;
                        // The investor sits at the same index as the pile, so winning pile i gives
                        // InvestorToBid[i].
                        player.Investors.Add(game.InvestorToBid[stockPile]);
                    }

                    // Sets the stat flag for every investor the player now holds; setting a flag
                    // that is already true changes nothing.
                    foreach (var e in player.Investors)
                    {
                        player.Stats.InvestorTriggered[(int)e] = true;
                    }
                    // A new list is passed, so changes made to it by the message manager don't
                    // reach player.Investors.
                    messageManager.DisplayPickedInvestor(player.Id, new List<InvestorType>(player.Investors));
                }

                // Bidding ends in PlayerSetupPhase, where investor cash is credited to each
                // player.
                game.RoundDescription.EnqueuedActions.Add(new PlayerSetupPhaseAction());
                DoFollowupAction(action, game, activeplayer, messageManager);
            }
        }

        /// <summary>
        /// Opens an investor-bid turn. It records the action as ActionToComplete with an
        /// IntegerList reply, adds the player to AwaitingInputFromPlayers once, and prompts the
        /// client. It doesn't call DoFollowupAction, so the queue waits until CompleteAction sends
        /// the reply to CompleteInvestorBidAction.
        /// </summary>
        private static void ExecuteInvestorBidAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (InvestorBidAction)action;

            game.RoundDescription.ActionToComplete = a;
            game.RoundDescription.ReplyType = ReplyType.IntegerList;

            // The Contains check keeps the awaited list free of duplicates if the same player is
            // prompted twice.
            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionInvestorBid(activeplayer.Id);
        }

        /// <summary>
        /// Starts investor bidding. It sets the phase, clears every pile bid, then queues one bid
        /// turn per player in PlayerOrder and a resolve action after them.
        /// </summary>
        private static void ExecuteInvestorBiddingPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (InvestorBiddingPhaseAction)action;

            game.Phase = GamePhase.InvestorBiddingPhase;
            messageManager.DisplayChangePhase(GamePhase.InvestorBiddingPhase);

            // The reset is needed because the resolve step counts ownership across all piles; an
            // Owner left from an earlier phase would count as a bid.
            foreach (var pile in game.StockPileBids)
            {
                pile.CurrentMeeplePlace = 0;
                pile.Owner = Guid.Empty;
                pile.CunningCarlosBlocker = false;
            }

            foreach (var member in game.PlayerOrder)
            {
                game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = member });
                game.RoundDescription.EnqueuedActions.Add(new InvestorBidAction());
                game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
            }
            game.RoundDescription.EnqueuedActions.Add(new InvestorBiddingPhaseResolveAction());

            DoFollowupAction(a, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Copies one forecast into the active player's KnownForecasts, flagged Onlyknowledge. The
        /// target comes from the action object (TargetPlayer, TargetIndex), not from the reply
        /// lists. Guid.Empty selects HiddenForecast; any other id selects that player's
        /// KnownForecasts. The method then queues the end of the turn and resumes.
        /// </summary>
        private static void CompleteMayknowMarthaAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var action = (MayknowMarthaAction)game.RoundDescription.ActionToComplete;

            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);
            // Use is limited per round through InvestorsTriggered, which ExecuteNewRoundAction
            // clears.
            if (game.InvestorsTriggered.Contains(InvestorType.MayknowMartha))
                throw new Exception("Cant use Mayknow Martha twice!");

            game.InvestorsTriggered.Add(InvestorType.MayknowMartha);
            messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.MayknowMartha);

            var targetPlayer = action.TargetPlayer;
            var targetForecastIndex = action.TargetIndex;

            // Checked after the use has been recorded above.
            if (targetPlayer == activeplayer.Id) throw new Exception("Can't target yourself with mayknow martha");

            // A Guid.Empty target reads from the undisclosed leftovers in HiddenForecast.
            if (targetPlayer == Guid.Empty)
            {
                if (targetForecastIndex < 0 || targetForecastIndex >= game.HiddenForecast.Count)
                    throw new Exception("Target index out of bounds for mayknow martha");

                var forecast = game.HiddenForecast[targetForecastIndex];
                // Onlyknowledge marks the entry as information only. ExecuteMovementPhaseAction
                // skips such entries, so the forecast is resolved from its real source and not
                // from this copy.
                activeplayer.KnownForecasts.Add(new ForecastPair
                {
                    StockType = forecast.StockType,
                    ForecastType = forecast.ForecastType,
                    Onlyknowledge = true
                });
            }
            else
            {
                // The index is checked against the target player's own list. An id that isn't in
                // game.Players fails in the dictionary lookup before this comparison.
                if (targetForecastIndex < 0 || targetForecastIndex >= game.Players[targetPlayer].KnownForecasts.Count)
                    throw new Exception("Target index out of bounds for mayknow martha");

                var forecast = game.Players[targetPlayer].KnownForecasts[targetForecastIndex];

                activeplayer.KnownForecasts.Add(new ForecastPair
                {
                    StockType = forecast.StockType,
                    ForecastType = forecast.ForecastType,
                    Onlyknowledge = true
                });
            }
            messageManager.DisplayMayknowMartha(activeplayer.Id, targetPlayer, targetForecastIndex);

            // If an EndTurn is already pending for the player, only an EndTurnAction is put at the
            // head of the queue.
            if (game.AwaitingEndTurnFromPlayers.Contains(activeplayer.Id))
                game.RoundDescription.EnqueuedActions.Insert(0, new EndTurnAction());
            else
            {
                // Inserting at 0 and then at 1 leaves the queue head as EndTurnAction followed by
                // BidAction, ahead of everything queued earlier.
                game.RoundDescription.EnqueuedActions.Insert(0, new EndTurnAction());
                game.RoundDescription.EnqueuedActions.Insert(1, new BidAction());
            }

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// This is the engine's step function. It appends the finished action's FollowUpActions to
        /// the end of the queue, then removes the head entry and runs it through
        /// CheckAndExecuteAction. Non-interactive Execute methods end by calling this, so a chain
        /// of phase actions runs as nested calls until an action waits for input or the queue is
        /// empty.
        /// </summary>
        public static void DoFollowupAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            //copy the follow up actions into the queue
            if (action.FollowUpActions != null && action.FollowUpActions.Count > 0)
            {
                // Follow-ups go to the tail, behind anything already queued, so they run after the
                // work a phase has just queued.
                foreach (var followupaction in action.FollowUpActions)
                {
                    game.RoundDescription.EnqueuedActions.Add(followupaction);
                }
            }
            // A null activeplayer stops the chain, because CheckAndExecuteAction reads
            // activeplayer.Id.
            if (activeplayer != null && game.RoundDescription.EnqueuedActions.Count > 0)
            {
                // First-in, first-out. The Insert(0, ...) calls elsewhere are how an action jumps
                // ahead of the queue.
                var followupaction = game.RoundDescription.EnqueuedActions.First();
                game.RoundDescription.EnqueuedActions.RemoveAt(0);

                CheckAndExecuteAction(followupaction, game, activeplayer, messageManager);
            }
        }

        /// <summary>
        /// Undo runs last-in, first-out: the newest entry of UndoActions is removed and sent to
        /// UndoAction. An empty list does nothing.
        /// </summary>
        private static void DoFollowupUndo(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            if (game.UndoActions.Count == 0)
                return;
            var action = game.UndoActions[game.UndoActions.Count - 1];
            game.UndoActions.RemoveAt(game.UndoActions.Count - 1);
            UndoAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Confirms an EndTurn prompt from one player. A player who isn't awaited causes a throw.
        /// The turn time quota is updated, the player is removed from AwaitingEndTurnFromPlayers,
        /// and the queue resumes once no confirmations are outstanding.
        /// </summary>
        private static void CompleteEndTurnAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var action = (EndTurnAction)game.RoundDescription.ActionToComplete;

            if (!game.AwaitingEndTurnFromPlayers.Contains(activeplayer.Id))
                throw new Exception("Not awaiting endturn from " + activeplayer.Id);

            // Runs while the player is still in the awaited list and only after the check above
            // has passed.
            garvoVo.BaseLogic.BaseController.TurnTimeHelper.SetPlayerTimeQuota(game, activeplayer.Id);

            game.AwaitingEndTurnFromPlayers.Remove(activeplayer.Id);

            // With several players awaited, only the last confirmation resumes the game. A fresh
            // OptionalAction is the vehicle for re-entering DoFollowupAction.
            if (game.AwaitingEndTurnFromPlayers.Count == 0)
                DoFollowupAction(new OptionalAction(), game, activeplayer, messageManager);
        }

        /// <summary>
        /// Deals the round's forecasts. It builds six forecast values (rolled dice or a fixed set)
        /// and six stock types, then repeatedly pairs a random stock with a random forecast and
        /// removes both from their lists. Each player gets one private pair, or two under
        /// TwoPlayers. Without TwoPlayers one public pair is drawn, and the remaining pairs become
        /// HiddenForecast. SupplyPhase is queued next.
        /// </summary>
        private static void ExecuteInformationPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (InformationPhaseAction)action;

            game.Phase = GamePhase.InformationPhase;
            messageManager.DisplayChangePhase(GamePhase.InformationPhase);

            List<ForecastType> forecastDice;
            // With the ForecastDice rule the values come from
            // GameComponentsController.RollForcastDice and are shown to clients. Otherwise the
            // fixed list below is used.
            if (game.OptionalRules[(int)OptionalRules.ForecastDice])
            {
                forecastDice = GameComponentsController.RollForcastDice(game);
                messageManager.DisplayForecastDiceRolled(new List<ForecastType>(forecastDice));
            }
            else
            {
                forecastDice = new List<ForecastType>
                {
                    ForecastType.Dividend2,
                    ForecastType.Grow4,
                    ForecastType.Grow2,
                    ForecastType.Grow1,
                    ForecastType.Bust2,
                    ForecastType.Bust3
                };
            }
            // Stored as a copy, because forecastDice is consumed by the Remove calls below while
            // ForecastTypes keeps the full set.
            game.ForecastTypes = new List<ForecastType>(forecastDice);

            var stockTypes = new List<StockType>
            {
                StockType.AmericanAutomotive,
                StockType.BottomlineBank,
                StockType.CosmicComputers,
                StockType.EpicElectric,
                StockType.LeadingLaboratories,
                StockType.StanfordSteel
            };


            // Players are served in PlayerOrder, so a different seat draws first each round as the
            // order rotates.
            for (var i = 0; i < game.PlayerOrder.Count; i++)
            {
                var player = game.Players[game.PlayerOrder[i]];
                // Clearing also drops Onlyknowledge copies left from last round's MayknowMartha.
                player.KnownForecasts.Clear();

                // Random.Next(n) returns 0 to n-1, so the pick is always a valid index. Removing
                // by value takes out the first equal entry, which for a repeated forecast value is
                // an equal one.
                var stockType = stockTypes[game.RandGenerator.Next(stockTypes.Count)];
                stockTypes.Remove(stockType);

                var forecastType = forecastDice[game.RandGenerator.Next(forecastDice.Count)];
                forecastDice.Remove(forecastType);

                player.KnownForecasts.Add(new ForecastPair
                {
                    ForecastType = forecastType,
                    StockType = stockType
                });

                // Example: two players under TwoPlayers take four of the six stocks, no public
                // forecast is drawn, and two stocks are hidden. Three players without the rule
                // take three, one is public and two are hidden.
                if (game.OptionalRules[(int)OptionalRules.TwoPlayers])
                {
                    stockType = stockTypes[game.RandGenerator.Next(stockTypes.Count)];
                    stockTypes.Remove(stockType);

                    forecastType = forecastDice[game.RandGenerator.Next(forecastDice.Count)];
                    forecastDice.Remove(forecastType);

                    player.KnownForecasts.Add(new ForecastPair
                    {
                        ForecastType = forecastType,
                        StockType = stockType
                    });
                }

                messageManager.DisplayPlayerForecast(player.Id, new List<ForecastPair>(player.KnownForecasts));
            }

            // The public forecast is drawn after all private ones, from whatever is left.
            if (!game.OptionalRules[(int)OptionalRules.TwoPlayers])
            {
                var stockType = stockTypes[game.RandGenerator.Next(stockTypes.Count)];
                stockTypes.Remove(stockType);

                var forecastType = forecastDice[game.RandGenerator.Next(forecastDice.Count)];
                forecastDice.Remove(forecastType);

                game.PublicForecast = new ForecastPair
                {
                    ForecastType = forecastType,
                    StockType = stockType
                };

                messageManager.DisplayPublicForecast(game.PublicForecast);
            }

            // Cleared before refilling so only this round's leftovers remain.
            game.HiddenForecast.Clear();

            // Runs until every stock has a forecast. forecastDice shrinks in step with stockTypes,
            // so both lists start at six and empty together.
            while (stockTypes.Count > 0)
            {
                var stockType = stockTypes[game.RandGenerator.Next(stockTypes.Count)];
                stockTypes.Remove(stockType);

                var forecastType = forecastDice[game.RandGenerator.Next(forecastDice.Count)];
                forecastDice.Remove(forecastType);

                game.HiddenForecast.Add(new ForecastPair
                {
                    ForecastType = forecastType,
                    StockType = stockType
                });
            }


            // SupplyPhase runs next, after any follow-ups of the information action are appended.
            game.RoundDescription.EnqueuedActions.Add(new SupplyPhaseAction());

            DoFollowupAction(a, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Queues one BuyBonds turn per player in PlayerOrder, then InformationPhase. It is reached
        /// from ExecuteNewRoundAction only when the Bonds rule is on.
        /// </summary>
        private static void ExecuteBondsBuyingPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (BondsBuyingPhaseAction)action;

            game.Phase = GamePhase.BondbuyingPhase;
            messageManager.DisplayChangePhase(GamePhase.BondbuyingPhase);

            for (int i = 0; i < game.PlayerOrder.Count; i++)
            {
                game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = game.PlayerOrder[i] });
                game.RoundDescription.EnqueuedActions.Add(new BuyBondsAction());
                game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
            }

            game.RoundDescription.EnqueuedActions.Add(new InformationPhaseAction());

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Opens a bond-buying prompt that expects a single integer reply, the number of bonds. The
        /// queue waits until CompleteBuyBondsAction runs.
        /// </summary>
        private static void ExecuteBuyBondsAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (BuyBondsAction)action;
            game.RoundDescription.ActionToComplete = a;
            //has to reply to complete action
            game.RoundDescription.ReplyType = ReplyType.Integer;

            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionBuyBonds(activeplayer.Id);
        }

        /// <summary>
        /// Buys 0 to 3 bonds at GetBondCost(game) each and resumes the queue. Zero skips payment
        /// and the message. Example: a bond cost of 4 and a reply of 3 cost 12, and a player
        /// holding 11 cash gets a throw.
        /// </summary>
        private static void CompleteBuyBondsAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var action = (BuyBondsAction)game.RoundDescription.ActionToComplete;

            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            var amountToBuy = game.RoundDescription.IntegerReply;

            // The range check runs before any cash is touched, so a bad reply changes nothing
            // except the awaited list.
            if (amountToBuy < 0 || amountToBuy > 3)
                throw new Exception("Invalid bonds purchase amount");

            if (amountToBuy == 0)
            {
                DoFollowupAction(action, game, activeplayer, messageManager);
                return;
            }

            // The bond price is read once and multiplied, so all bonds in one purchase cost the
            // same.
            var cost = GameComponentsController.GetBondCost(game) * amountToBuy;
            if (cost > activeplayer.Cash)
                throw new Exception("Not enough cash to buy the bonds");


            activeplayer.Cash -= cost;
            activeplayer.Bonds += amountToBuy;
            activeplayer.Stats.BondsCollected += amountToBuy;

            messageManager.DisplayBondsPurchased(activeplayer.Id, cost, amountToBuy);

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Runs the demand phase setup. It clears every pile bid. With the Investors rule it queues
        /// a turn for each player who holds MaverickMark and/or WiseWarren. Then it queues one Bid
        /// turn per player in PlayerOrder and DemandPhaseResolve, so investor abilities come before
        /// any bidding.
        /// </summary>
        private static void ExecuteDemandPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (DemandPhaseAction)action;

            game.Phase = GamePhase.DemandPhase;
            messageManager.DisplayChangePhase(GamePhase.DemandPhase);

            //reset bids
            foreach (var bid in game.StockPileBids)
            {
                bid.CurrentMeeplePlace = 0;
                bid.Owner = Guid.Empty;
                bid.CunningCarlosBlocker = false;
            }

            // Investor abilities are queued only under the Investors rule; without it the bids
            // start at once.
            if (game.OptionalRules[(int)OptionalRules.Investors])
            {
                foreach (var playerId in game.PlayerOrder)
                {
                    var investorsInOrder = new List<InvestorType>();

                    var player = game.Players[playerId];
                    // investorsInOrder is built in a fixed order, MaverickMark then WiseWarren.
                    // When both are held, the player chooses the order through
                    // SelectInvestorPriorityAction.
                    if (player.Investors.Contains(InvestorType.MaverickMark))
                        investorsInOrder.Add(InvestorType.MaverickMark);
                    if (player.Investors.Contains(InvestorType.WiseWarren))
                        investorsInOrder.Add(InvestorType.WiseWarren);

                    if (investorsInOrder.Count > 0)
                    {
                        game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = playerId });

                        if (investorsInOrder.Count == 2)
                        {
                            // CompleteSelectInvestorPriorityAction indexes CurrentInvestorChoice
                            // with the player's reply, so this two-entry list is what that reply
                            // selects from.
                            game.CurrentInvestorChoice = investorsInOrder;
                            game.RoundDescription.EnqueuedActions.Add(new SelectInvestorPriorityAction());
                        }
                        else
                        {
                            switch (investorsInOrder[0])
                            {
                                case InvestorType.MaverickMark:
                                    game.RoundDescription.EnqueuedActions.Add(new MaverickMarkAction());
                                    break;
                                case InvestorType.WiseWarren:
                                    game.RoundDescription.EnqueuedActions.Add(new WiseWarrenAction());
                                    break;
                                default:
                                    break;
                            }
                        }

                        // One EndTurn follows the investor actions, so the player confirms before
                        // the next player's entries run.
                        game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
                    }
                }
            }

            // Bidding order follows PlayerOrder, which ExecuteNewRoundAction rotates each round.
            foreach (var member in game.PlayerOrder)
            {
                game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = member });
                game.RoundDescription.EnqueuedActions.Add(new BidAction());
                game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
            }
            game.RoundDescription.EnqueuedActions.Add(new DemandPhaseResolveAction());

            DoFollowupAction(a, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Queues one PlaceCommodityCards turn per player in PlayerOrder, then DemandPhase. It
        /// doesn't change game.Phase, so clients stay in the phase announced before it.
        /// </summary>
        private static void ExecuteCommoditySupplyPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (CommoditySupplyPhaseAction)action;

            foreach (var member in game.PlayerOrder)
            {
                game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = member });
                game.RoundDescription.EnqueuedActions.Add(new PlaceCommodityCardsAction());
                game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
            }

            game.RoundDescription.EnqueuedActions.Add(new DemandPhaseAction());

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Finishes a demand-phase bid. The reply is [pile index, meeple place]. The minimum place
        /// is one above the current holder, and one more if that holder set the CunningCarlos
        /// blocker. Under TwoPlayers the price of one other pile the player owns is added before
        /// the cash check. The bid is then recorded, CunningCarlos may set the blocker, and the
        /// queue resumes.
        /// </summary>
        private static void CompleteBidAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var action = (BidAction)game.RoundDescription.ActionToComplete;
            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            var pileIndex = game.RoundDescription.IntergerListReply[0];
            var meeplePlace = game.RoundDescription.IntergerListReply[1];

            if (pileIndex < 0 || pileIndex >= game.StockPileBids.Length) throw new Exception("Trying to bid on a pile that doesn't exist");

            var bid = game.StockPileBids[pileIndex];
            var minBidding = 0;

            //player is bidding on a track that someone is bidding on
            if (bid.Owner != Guid.Empty)
            {
                // A player can't raise their own pile; DemandPhaseResolve gives outbid players a
                // new turn instead.
                if (bid.Owner == activeplayer.Id)
                {
                    throw new Exception("Cant bid on track you already own");
                }

                minBidding = bid.CurrentMeeplePlace + 1;

                // Example: another player holds the pile at place 2 with the blocker set, so the
                // minimum is 4.
                if (bid.CunningCarlosBlocker)
                    minBidding++;
            }

            if (meeplePlace < minBidding) throw new Exception("Not bidding high enough");

            // The price comes from GameComponentsController.GetBidCost for this place and player;
            // -1 is treated below as a place that cannot be taken.
            var cost = GameComponentsController.GetBidCost(meeplePlace, activeplayer);

            //check for full park
            if (game.OptionalRules[(int)OptionalRules.TwoPlayers])
            {
                // Under TwoPlayers the loop adds the price of the first other pile the player owns
                // and stops, so the cash check covers both holdings. Example: the new place costs
                // 3 and the other owned pile costs 5, so 8 cash is needed.
                for (int i = 0; i < game.StockPileBids.Length; i++)
                {
                    if (i == pileIndex)
                        continue;

                    if (game.StockPileBids[i].Owner == activeplayer.Id)
                    {
                        cost += GameComponentsController.GetBidCost(game.StockPileBids[i].CurrentMeeplePlace, activeplayer);
                        break;
                    }
                }
            }

            // A cost of zero or less skips the cash test, so a -1 price reaches the next check
            // instead of failing here.
            if (cost > 0 && cost > activeplayer.Cash) throw new Exception("Not enough Cash");

            //can't afford or not allowed to bid 
            if (cost == -1) throw new Exception("Cant place the meeple on this stockpile");

            // The place is written before the blocker and owner, and all three are set only after
            // every check above has passed.
            bid.CurrentMeeplePlace = meeplePlace;

            // A bidder holding CunningCarlos always sets the blocker, and each rebid by anyone
            // else clears it through the else branch.
            if (activeplayer.Investors.Contains(InvestorType.CunningCarlos))
            {
                bid.CunningCarlosBlocker = true;

                if (!game.InvestorsTriggered.Contains(InvestorType.CunningCarlos))
                    game.InvestorsTriggered.Add(InvestorType.CunningCarlos);
                messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.CunningCarlos);
            }
            else
            {
                bid.CunningCarlosBlocker = false;
            }

            bid.Owner = activeplayer.Id;

            // show the other player what you bid
            messageManager.DisplayBid(activeplayer.Id, pileIndex, bid.CurrentMeeplePlace, bid.CunningCarlosBlocker);

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Finishes a MaverickMark turn. The reply is [from pile, card index, to pile]. A from-pile
        /// of -1 ends the ability without moving anything. Otherwise one card is taken from the
        /// first pile and appended to the end of the second, and the queue resumes without offering
        /// a second move.
        /// </summary>
        private static void CompleteMaverickMarkAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (MaverickMarkAction)game.RoundDescription.ActionToComplete;
            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            // The reply must have three entries even when ending, because all three are read
            // before the -1 test.
            var pileIndex = game.RoundDescription.IntergerListReply[0];
            var cardIndex = game.RoundDescription.IntergerListReply[1];
            var pileIndex2 = game.RoundDescription.IntergerListReply[2];

            if (pileIndex == -1)
            {
                //end action
                messageManager.DisplayMaverickMarkAction(activeplayer.Id, pileIndex, cardIndex, pileIndex2);
                DoFollowupAction(a, game, activeplayer, messageManager);
            }
            else
            {
                // Same-pile moves are rejected before the bounds checks, so [2, 0, 2] throws here
                // even if pile 2 is empty.
                if (pileIndex == pileIndex2) throw new Exception("Tryting to move a card to the same pile");

                if (pileIndex < 0 || pileIndex >= game.StockPiles.Length) throw new Exception("Trying to move a card from a pile that doesn't exist");
                if (pileIndex2 < 0 || pileIndex2 >= game.StockPiles.Length) throw new Exception("Trying to move a card to a pile that doesn't exist");

                var pile = game.StockPiles[pileIndex];
                // The card index is checked against the source pile's current length; pile 0 with
                // three cards accepts indices 0 to 2.
                if (cardIndex < 0 || cardIndex >= pile.Count) throw new Exception("Card to move index bigger than the stockpile");

                game.InvestorsTriggered.Add(InvestorType.MaverickMark);
                messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.MaverickMark);

                // The card is removed from its slot and added at the end of the target pile, so
                // later cards in the source pile shift down by one.
                var card = pile[cardIndex];
                pile.RemoveAt(cardIndex);

                var pile2 = game.StockPiles[pileIndex2];
                // The card object moves as it is, so its KnownBy and PlacedBy are unchanged.
                pile2.Add(card);

                messageManager.DisplayMaverickMarkAction(activeplayer.Id, pileIndex, cardIndex, pileIndex2);

                DoFollowupAction(a, game, activeplayer, messageManager);
            }
        }

        /// <summary>
        /// Sets the action phase and queues an ActionCard turn for each player in PlayerOrder who
        /// holds action cards or has an unused CleverChanda or CrazyCramer. SellingPhase is queued
        /// last.
        /// </summary>
        private static void ExecuteActionPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (ActionPhaseAction)action;

            game.Phase = GamePhase.ActionPhase;
            messageManager.DisplayChangePhase(GamePhase.ActionPhase);

            foreach (var member in game.PlayerOrder)
            {
                var player = game.Players[member];
                // In this condition && binds tighter than ||, so each investor test reads "holds
                // it and hasn't triggered it this round".
                if (GameComponentsController.PlayerHasActionCards(player, game) ||
                    player.Investors.Contains(InvestorType.CleverChanda) && !game.InvestorsTriggered.Contains(InvestorType.CleverChanda) ||
                    player.Investors.Contains(InvestorType.CrazyCramer) && !game.InvestorsTriggered.Contains(InvestorType.CrazyCramer))
                {

                    game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = player.Id });
                    game.RoundDescription.EnqueuedActions.Add(new ActionCardAction());
                    game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
                }

            }

            game.RoundDescription.EnqueuedActions.Add(new SellingPhaseAction());

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Opens an action-card prompt with an IntegerList reply. The two flags tell the client
        /// whether CrazyCramer and CleverChanda can still be used this round, using the same test
        /// as the phase setup.
        /// </summary>
        private static void ExecuteActionCardAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (ActionCardAction)action;

            game.RoundDescription.ActionToComplete = a;
            game.RoundDescription.ReplyType = ReplyType.IntegerList;

            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionActionCard(
                activeplayer.Id,
                (activeplayer.Investors.Contains(InvestorType.CrazyCramer) && !game.InvestorsTriggered.Contains(InvestorType.CrazyCramer)),
                (activeplayer.Investors.Contains(InvestorType.CleverChanda) && !game.InvestorsTriggered.Contains(InvestorType.CleverChanda)));
        }

        /// <summary>
        /// Finishes one action-card choice. The reply is [card type index or -1, stock type]. -1
        /// ends the turn and is allowed only when the player has no action cards left. Otherwise
        /// the card must be held; it is removed and applied to the chosen stock through
        /// StockMovementController.DoAction. If anything usable remains, another ActionCardAction
        /// goes to the head of the queue so the same player continues before the EndTurn.
        /// </summary>
        private static void CompleteActionCardAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var action = (ActionCardAction)game.RoundDescription.ActionToComplete;

            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            // The second entry is read even when ending with -1, so the reply still needs two
            // entries.
            var index = game.RoundDescription.IntergerListReply[0];
            var stockChoice = (StockType)game.RoundDescription.IntergerListReply[1];

            // PlayerGuidsSorted gives each player a fixed seat index for the per-seat arrays
            // (NumberActionCards, shares). PlayerOrder, by contrast, rotates every round.
            var indexInGame = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);

            if (index == -1)
            {
                if (GameComponentsController.PlayerHasActionCards(activeplayer, game))
                    throw new Exception("Cant end the Action phase if you still have action cards");

                DoFollowupAction(action, game, activeplayer, messageManager);
            }
            else
            {
                var actionType = (ActionCardType)index;

                // NumberActionCards[seat] is this player's view of a seat's cards. Indexing with
                // the player's own seat reads their own, fully known hand.
                if (activeplayer.NumberActionCards[indexInGame][index] == 0)
                    throw new Exception("Cant do action that you dont have");

                GameComponentsController.RemoveActionCard(indexInGame, actionType, game);

                StockMovementController.DoAction(actionType, stockChoice, game, messageManager);

                if (GameComponentsController.PlayerHasActionCards(activeplayer, game) ||
                    activeplayer.Investors.Contains(InvestorType.CleverChanda) && !game.InvestorsTriggered.Contains(InvestorType.CleverChanda) ||
                    activeplayer.Investors.Contains(InvestorType.CrazyCramer) && !game.InvestorsTriggered.Contains(InvestorType.CrazyCramer))
                {
                    // Inserting at 0 puts the new prompt ahead of the EndTurn queued by
                    // ExecuteActionPhaseAction, so the turn continues until nothing usable is
                    // left.
                    game.RoundDescription.EnqueuedActions.Insert(0, new ActionCardAction());
                }


                DoFollowupAction(action, game, activeplayer, messageManager);
            }
        }

        /// <summary>
        /// Finishes a CrazyCramer use: the chosen stock moves one step up or down. The investor is
        /// recorded first, so the re-prompt check below counts only the remaining action cards and
        /// CleverChanda.
        /// </summary>
        private static void CompleteCrazyCramerAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var action = (CrazyCramerAction)game.RoundDescription.ActionToComplete;
            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            // This record also turns off the CrazyCramer flag in the next ActionCard prompt this
            // round.
            game.InvestorsTriggered.Add(InvestorType.CrazyCramer);

            messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.CrazyCramer);

            if (action.MoveUp)
            {
                StockMovementController.MoveUp(action.StockToMove, 1, game, messageManager);

            }
            else
            {
                StockMovementController.MoveDown(action.StockToMove, 1, game, messageManager);
            }

            // The same test as in CompleteActionCardAction decides whether the player gets another
            // action-card prompt before EndTurn.
            if (GameComponentsController.PlayerHasActionCards(activeplayer, game) ||
                activeplayer.Investors.Contains(InvestorType.CleverChanda) && !game.InvestorsTriggered.Contains(InvestorType.CleverChanda) ||
                activeplayer.Investors.Contains(InvestorType.CrazyCramer) && !game.InvestorsTriggered.Contains(InvestorType.CrazyCramer))
            {
                game.RoundDescription.EnqueuedActions.Insert(0, new ActionCardAction());
            }

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Finishes a CleverChanda use, which turns one regular share of StockToUpgrade into a
        /// split share at the cost of another share. With DiscardFromSplit false, one regular share
        /// of StockToDiscard is removed. With it true, one split share of StockToDiscard is turned
        /// back into a regular share instead. StockType.None declines, yet the investor is still
        /// recorded as used.
        /// </summary>
        private static void CompleteCleverChandaAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var action = (CleverChandaAction)game.RoundDescription.ActionToComplete;
            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            // The seat index picks this player's own row in the per-seat share tables.
            var indexInGame = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);

            if (action.StockToUpgrade != StockType.None)
            {
                if (activeplayer.NumberRegularShares[indexInGame][(int)action.StockToUpgrade] < 1)
                    throw new Exception("Dont have the stock I want to upgrade");

                if (!action.DiscardFromSplit)
                {
                    // Discarding and upgrading the same stock uses two regular shares. Example:
                    // with one regular share of a stock, upgrading it and discarding the same
                    // stock throws.
                    if (action.StockToUpgrade == action.StockToDiscard &&
                        activeplayer.NumberRegularShares[indexInGame][(int)action.StockToUpgrade] < 2)
                        throw new Exception("Dont have enough of the stock to discard");
                    if (activeplayer.NumberRegularShares[indexInGame][(int)action.StockToDiscard] < 1)
                        throw new Exception("Dont have enough of the stock to discard");
                    GameComponentsController.RemoveStockFromNormal(indexInGame, action.StockToDiscard, game);
                }
                else
                {
                    // The split share must exist before
                    // GameComponentsController.TransferStockFromSplitToNormal turns it into a
                    // regular share.
                    if (activeplayer.NumberSplitShares[indexInGame][(int)action.StockToDiscard] < 1)
                        throw new Exception("Dont have enough of the stock to discard");
                    GameComponentsController.TransferStockFromSplitToNormal(indexInGame, action.StockToDiscard, game);
                }
                // The upgrade happens after the discard: one regular share of StockToUpgrade is
                // removed and one split share added.
                GameComponentsController.RemoveStockFromNormal(indexInGame, action.StockToUpgrade, game);
                GameComponentsController.AddStockToSplit(indexInGame, action.StockToUpgrade, game);

                messageManager.DisplayCleverChandaAction(activeplayer.Id, action.StockToDiscard, action.StockToUpgrade, action.DiscardFromSplit);
                messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.CleverChanda);
            }

            // Recorded even when declined, so CleverChanda is no longer offered this round.
            game.InvestorsTriggered.Add(InvestorType.CleverChanda);

            if (GameComponentsController.PlayerHasActionCards(activeplayer, game) ||
                activeplayer.Investors.Contains(InvestorType.CleverChanda) && !game.InvestorsTriggered.Contains(InvestorType.CleverChanda) ||
                activeplayer.Investors.Contains(InvestorType.CrazyCramer) && !game.InvestorsTriggered.Contains(InvestorType.CrazyCramer))
            {
                game.RoundDescription.EnqueuedActions.Insert(0, new ActionCardAction());
            }

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Sets the movement phase, clears the six sold-this-round flags, and builds one
        /// RevealAndResolveForecastAction per stock type from players' forecasts, the public
        /// forecast and the hidden ones. These are queued in StockType order rather than player
        /// order, followed by RoundEndPhase.
        /// </summary>
        private static void ExecuteMovementPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (MovementPhaseAction)action;

            game.Phase = GamePhase.MovementPhase;

            // The fixed count of six matches the six stock types dealt in
            // ExecuteInformationPhaseAction.
            for (int i = 0; i < 6; i++)
                game.StockSoldThisRound[i] = false;

            messageManager.DisplayChangePhase(GamePhase.MovementPhase);

            // There is one slot per StockType value 0 to 5, and a later assignment to a slot
            // replaces an earlier one.
            List<SXPActionBase> stockQueue = new List<SXPActionBase> { null, null, null, null, null, null };
            foreach (var member in game.PlayerOrder)
            {
                for (int i = 0; i < game.Players[member].KnownForecasts.Count; i++)
                {
                    // Skips MayknowMartha copies so a forecast known by several players is
                    // resolved once.
                    if (game.Players[member].KnownForecasts[i].Onlyknowledge) continue;

                    // Index records the entry's position in the player's KnownForecasts, which
                    // ExecuteRevealAndResolveForecastAction reads back.
                    stockQueue[(int)game.Players[member].KnownForecasts[i].StockType] = new RevealAndResolveForecastAction() { PlayerId = member, Index = i };
                }
            }

            // PublicForecast is checked for null because it isn't drawn under TwoPlayers.
            if (game.PublicForecast != null)
            {
                stockQueue[(int)game.PublicForecast.StockType] = new RevealAndResolveForecastAction() { PlayerId = Guid.Empty, Hidden = false };
            }

            for (int i = 0; i < game.HiddenForecast.Count; i++)
            {
                stockQueue[(int)game.HiddenForecast[i].StockType] = new RevealAndResolveForecastAction() { PlayerId = Guid.Empty, Hidden = true, Index = i };
            }


            // AddRange keeps slot order, so stocks resolve in StockType order.
            game.RoundDescription.EnqueuedActions.AddRange(stockQueue);

            game.RoundDescription.EnqueuedActions.Add(new RoundEndPhaseAction());

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Runs the final payout. With the Bonds rule, bonds are sold back at the bond cost. With
        /// CommoditiesAndTaxes, commodities and taxes are settled. Each stock then pays a majority
        /// bonus, 10 to a sole leader or 5 to each tied leader. Finally all shares are sold at
        /// current value, split shares counting double and GoldenGraham adding 1 per regular and 2
        /// per split share. ScoringAndEndGame is queued last.
        /// </summary>
        private static void ExecuteEndGamePhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            //Selling all bonds
            //Valuate their commodities (Stacking additions) Differentiate between majority/tie and the rest
            //All majority / tie players recieve their bonus
            //The full value of stock is paid
            //It's all added to cash

            var a = (EndGamePhaseAction)action;

            game.Phase = GamePhase.EndPhase;
            messageManager.DisplayChangePhase(GamePhase.EndPhase);

            if (game.OptionalRules[(int)OptionalRules.Bonds])
            {
                messageManager.DisplaySellingAllBonds();
                foreach (var member in game.PlayerOrder)
                {
                    var player = game.Players[member];

                    // Example: 3 bonds at a bond cost of 4 give 12 cash, and Bonds is reset to 0.
                    var cashForBonds = player.Bonds * GameComponentsController.GetBondCost(game);
                    if (cashForBonds > 0)
                    {
                        messageManager.DisplayPlayerSoldBonds(player.Id, player.Bonds, cashForBonds);
                        player.Cash += cashForBonds;
                        player.Stats.MoneyCollected += cashForBonds;
                        player.Bonds = 0;
                    }
                }
            }

            if (game.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes])
            {
                messageManager.DisplayEvaluateCommoditiesAndTaxes();

                foreach (var member in game.PlayerOrder)
                {

                    // Commodities are evaluated before taxes for each player, in PlayerOrder.
                    GameComponentsController.EvaluateCommodities(member, game, messageManager);
                    GameComponentsController.EvaluateTaxes(member, game, messageManager);
                }
            }

            // Majorities are settled before shares are removed further down, so the counts here
            // still include every share.
            for (int stockindex = 0; stockindex < 6; stockindex++)
            {
                var bestPlayerId = new List<Guid>();
                var bestStockAmount = 0;

                foreach (var player in game.PlayerOrder)
                {
                    var playerindex = game.PlayerGuidsSorted.IndexOf(player);
                    var stockAmount = GameComponentsController.GetStocksAmount(playerindex, (StockType)stockindex, game);
                    // Players with zero shares never qualify, so a stock nobody holds leaves the
                    // list empty and pays 0, though it is still announced.
                    if (stockAmount > 0)
                    {
                        if (stockAmount > bestStockAmount)
                        {
                            bestStockAmount = stockAmount;
                            bestPlayerId.Clear();
                            bestPlayerId.Add(player);
                        }
                        else if (stockAmount == bestStockAmount)
                        {
                            bestPlayerId.Add(player);
                        }
                    }
                }

                // Example: A and B hold 3 each and C holds 1, so A and B each get 5; if A alone
                // holds 4, A gets 10.
                var valueMajority = 0;

                if (bestPlayerId.Count == 1)
                {
                    valueMajority = 10;
                    game.Players[bestPlayerId[0]].Cash += valueMajority;
                    game.Players[bestPlayerId[0]].Stats.MoneyCollected += valueMajority;
                }
                else if (bestPlayerId.Count > 1)
                {
                    valueMajority = 5;
                    foreach (var majoritypayer in bestPlayerId)
                    {
                        game.Players[majoritypayer].Cash += valueMajority;
                        game.Players[majoritypayer].Stats.MoneyCollected += valueMajority;
                    }
                }

                messageManager.DisplayMajorityShareholder((StockType)stockindex, bestPlayerId, bestStockAmount, valueMajority);
            }

            foreach (var member in game.PlayerOrder)
            {
                var player = game.Players[member];
                var index = game.PlayerGuidsSorted.IndexOf(member);

                var value = 0;

                // Copies are made before shares are removed, so DisplaySoldAllStock reports the
                // holdings that were sold.
                var numberRegularShares = new int[player.NumberRegularShares[index].Length];
                for (int i = 0; i < numberRegularShares.Length; i++)
                {
                    numberRegularShares[i] = player.NumberRegularShares[index][i];
                }
                var numberSplitShares = new int[player.NumberSplitShares[index].Length];
                for (int i = 0; i < numberSplitShares.Length; i++)
                {
                    numberSplitShares[i] = player.NumberSplitShares[index][i];
                }

                for (int i = 0; i < 6; i++)
                {
                    // The count is read before the removal calls, so the value below uses the
                    // holdings as they were before removal.
                    var numberRegular = player.NumberRegularShares[index][i];
                    for (int j = 0; j < numberRegular; j++)
                    {
                        GameComponentsController.RemoveStockFromNormal(index, (StockType)i, game);
                    }
                    // Under AdvancedBoard, StockValues[i] is a position used to look up
                    // AdvancedStockValues; otherwise StockValues[i] is the price itself.
                    if (game.OptionalRules[(int)OptionalRules.AdvancedBoard])
                        value += numberRegular * StockMovementController.AdvancedStockValues[i][game.StockValues[i]];
                    else
                        value += numberRegular * game.StockValues[i];

                    var numberSplit = player.NumberSplitShares[index][i];
                    for (int j = 0; j < numberSplit; j++)
                    {
                        GameComponentsController.RemoveStockFromSplit(index, (StockType)i, game);
                    }
                    // A split share is worth twice the price. Example: price 6 with 2 regular and
                    // 1 split gives 12 + 12 = 24, and GoldenGraham adds 2 + 2 for 28.
                    if (game.OptionalRules[(int)OptionalRules.AdvancedBoard])
                        value += 2 * numberSplit * StockMovementController.AdvancedStockValues[i][game.StockValues[i]];
                    else
                        value += 2 * numberSplit * game.StockValues[i];

                    if (player.Investors.Contains(InvestorType.GoldenGraham))
                    {
                        value += numberRegular + numberSplit + numberSplit;
                    }
                }

                player.Cash += value;
                player.Stats.MoneyCollected += value;

                if (player.Investors.Contains(InvestorType.GoldenGraham))
                    messageManager.DisplayInvestorTriggered(member, InvestorType.GoldenGraham);

                messageManager.DisplaySoldAllStock(player.Id, value, numberRegularShares, numberSplitShares);
            }
            game.RoundDescription.EnqueuedActions.Add(new ScoringAndEndGameAction());

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Opens the DividendDeborah prompt with a single integer reply: a stock type index, or -1
        /// to decline.
        /// </summary>
        private static void ExecuteDividendDeborahAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (DividendDeborahAction)action;

            game.RoundDescription.ActionToComplete = a;

            game.RoundDescription.ReplyType = ReplyType.Integer;

            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionDividendDeborah(activeplayer.Id);
        }

        /// <summary>
        /// Pays AgileAna income with no prompt: 1 cash for each stock type the player holds. A type
        /// with a split share counts as it is. A type with only regular shares counts after one
        /// regular share is revealed through RevealRegularStocks. Example: a split in one stock and
        /// regulars in two others give 3 cash and reveal one share of each of those two.
        /// </summary>
        private static void ExecuteAgileAnaAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (AgileAnaAction)action;

            var income = 0;

            var indexInGame = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);

            var stocksTypes = new List<StockType>();

            for (int i = 0; i < 6; i++)
            {
                // The split test comes first, so a stock held both ways counts once and reveals
                // nothing.
                if (activeplayer.NumberSplitShares[indexInGame][i] > 0)
                {
                    stocksTypes.Add((StockType)i);
                    income++;
                }
                else if (activeplayer.NumberRegularShares[indexInGame][i] > 0)
                {
                    GameComponentsController.RevealRegularStocks(indexInGame, (StockType)i, game, 1);

                    stocksTypes.Add((StockType)i);
                    income++;
                }
            }

            // With no shares at all, nothing is recorded or announced, and the queue continues.
            if (income > 0)
            {
                game.InvestorsTriggered.Add(InvestorType.AgileAna);
                messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.AgileAna);

                activeplayer.Cash += income;
                activeplayer.Stats.MoneyCollected += income;

                messageManager.DisplayAgileAna(activeplayer.Id, income, stocksTypes);
            }

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Pays DaringDangote income with no prompt: the sum of the player's six commodity counts.
        /// Example: counts [1, 0, 2, 0, 0, 0] give 3 cash.
        /// </summary>
        private static void ExecuteDaringDaroteAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (DaringDaroteAction)action;

            var income = 0;

            for (int i = 0; i < 6; i++)
            {
                income += activeplayer.Commodities[i];
            }

            // Zero commodities skip the record and the messages.
            if (income > 0)
            {
                game.InvestorsTriggered.Add(InvestorType.DaringDangote);
                messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.DaringDangote);

                activeplayer.Cash += income;
                activeplayer.Stats.MoneyCollected += income;

                messageManager.DisplayDaringDangoteIncome(activeplayer.Id, income);
            }

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Pays bond income to every player in PlayerOrder, not only the active one: 1 cash per
        /// bond. LucrativeLi adds half the bonds rounded up.
        /// </summary>
        private static void ExecuteBondsIncomeAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (BondsIncomeAction)action;

            foreach (var member in game.PlayerOrder)
            {
                var player = game.Players[member];
                var income = game.Players[member].Bonds;

                if (player.Investors.Contains(InvestorType.LucrativeLi))
                {
                    game.InvestorsTriggered.Add(InvestorType.LucrativeLi);
                    messageManager.DisplayInvestorTriggered(player.Id, InvestorType.LucrativeLi);

                    // Half rounded up is integer division plus the remainder. Example: 5 bonds
                    // give 5 + 2 + 1 = 8; 0 bonds give 0, yet LucrativeLi is still recorded and
                    // announced.
                    income += ((game.Players[member].Bonds / 2) + (game.Players[member].Bonds % 2));
                }

                player.Cash += income;
                player.Stats.MoneyCollected += income;

                messageManager.DisplayBondsPayout(player.Id, income);
            }

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Finishes DividendDeborah. The investor is recorded and announced even on a -1 decline;
        /// any other reply pays a dividend of step 1 on that stock through
        /// StockMovementController.Dividends.
        /// </summary>
        private static void CompleteDividendDeborahAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var action = (DividendDeborahAction)game.RoundDescription.ActionToComplete;
            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            game.InvestorsTriggered.Add(InvestorType.DividendDeborah);

            messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.DividendDeborah);

            var stockType = game.RoundDescription.IntegerReply;
            // The reply is cast to StockType without a range check here.
            if (stockType != -1)
            {
                StockMovementController.Dividends((StockType)stockType, 1, game, messageManager);
            }

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Ends the game: it sets the phase, flags GameEnded, ranks players by Cash from highest to
        /// lowest, announces the placements and stores Elo results. It doesn't call
        /// DoFollowupAction, so the queue stops here.
        /// </summary>
        private static void ExecuteScoringAndEndGameAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (ScoringAndEndGameAction)action;


            game.Phase = GamePhase.EndPhase;

            game.MetaGameInfos.GameEnded = true;

            #region Evaluate Winners

            var playerPlacements = new Dictionary<Guid, float>();
            foreach (var player in game.Players.Values)
            {
                // Dropped-out players get Cash -1, which ranks them below anyone with zero or more
                // cash.
                if (player.DroppedOut)
                    player.Cash = -1;
                playerPlacements[player.Id] = player.Cash;
            }

            var sortedplayers = playerPlacements.ToList();
            // The comparison is reversed (pair2 against pair1), so the list runs from highest to
            // lowest cash.
            sortedplayers.Sort((pair1, pair2) => pair2.Value.CompareTo(pair1.Value));

            var placements = new List<Guid>();
            foreach (var placement in sortedplayers)
            {
                placements.Add(placement.Key);
            }

            messageManager.DisplayVictory(placements);

            // Reversed to lowest cash first, the order CalculateEloPosition receives.
            var playerWinlossPoints = sortedplayers.ToList().AsEnumerable().Reverse().ToList();

            game.MetaGameInfos.PlayerIdRankDictionary = GameLogicController.CalculateEloPosition(playerWinlossPoints);

            #endregion //evaluate winners
        }

        /// <summary>
        /// Queues end-of-round payouts: bond income under the Bonds rule, then, under Investors, a
        /// turn for each player holding DaringDangote, AgileAna or DividendDeborah, in that order.
        /// Last comes EndGamePhase if this was the final round, otherwise NewRound.
        /// </summary>
        private static void ExecuteRoundEndPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (RoundEndPhaseAction)action;

            game.Phase = GamePhase.RoundEndPhase;
            messageManager.DisplayChangePhase(GamePhase.RoundEndPhase);

            if (game.OptionalRules[(int)OptionalRules.Bonds])
            {
                game.RoundDescription.EnqueuedActions.Add(new BondsIncomeAction());
            }

            if (game.OptionalRules[(int)OptionalRules.Investors])
            {
                foreach (var member in game.PlayerOrder)
                {
                    var player = game.Players[member];
                    // A ChangePlayer is queued whenever any of the three is held. EndTurn is added
                    // only with DividendDeborah, because it is the only one of the three that
                    // waits for input.
                    if (player.Investors.Contains(InvestorType.DividendDeborah) ||
                        player.Investors.Contains(InvestorType.AgileAna) ||
                        player.Investors.Contains(InvestorType.DaringDangote))
                    {
                        game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = member });

                        if (player.Investors.Contains(InvestorType.DaringDangote))
                            game.RoundDescription.EnqueuedActions.Add(new DaringDaroteAction());

                        if (player.Investors.Contains(InvestorType.AgileAna))
                            game.RoundDescription.EnqueuedActions.Add(new AgileAnaAction());

                        if (player.Investors.Contains(InvestorType.DividendDeborah))
                        {
                            game.RoundDescription.EnqueuedActions.Add(new DividendDeborahAction());
                            game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
                        }
                    }
                }
            }

            // CurrentRoundIndex is raised in ExecuteNewRoundAction, so it equals EndRoundIndex
            // once the last round has started.
            if (game.CurrentRoundIndex == game.EndRoundIndex)
            {
                game.RoundDescription.EnqueuedActions.Add(new EndGamePhaseAction());
            }
            else
            {
                game.RoundDescription.EnqueuedActions.Add(new NewRoundAction());
            }
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Reveals and applies one forecast, read from one of three sources: a player's
        /// KnownForecasts[Index] when PlayerId is set, PublicForecast when PlayerId is empty and
        /// Hidden is false, or HiddenForecast[Index] when Hidden is true.
        /// StockMovementController.Executeforecast moves the stock.
        /// </summary>
        private static void ExecuteRevealAndResolveForecastAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            RevealAndResolveForecastAction a = (RevealAndResolveForecastAction)action;

            // Index is the position recorded in ExecuteMovementPhaseAction, so KnownForecasts must
            // not be reordered between queueing and this call.
            if (a.PlayerId != Guid.Empty)
            {
                Player player = game.Players[a.PlayerId];

                messageManager.DisplayRevealAndResolveForecast(a.PlayerId, a.Hidden, player.KnownForecasts[a.Index]);

                StockMovementController.Executeforecast(player.KnownForecasts[a.Index], game, messageManager);
            }
            else
            {
                if (!a.Hidden)
                {
                    messageManager.DisplayRevealAndResolveForecast(a.PlayerId, a.Hidden, game.PublicForecast);

                    StockMovementController.Executeforecast(game.PublicForecast, game, messageManager);
                }
                else
                {
                    messageManager.DisplayRevealAndResolveForecast(a.PlayerId, a.Hidden, game.HiddenForecast[a.Index]);

                    StockMovementController.Executeforecast(game.HiddenForecast[a.Index], game, messageManager);
                }


            }

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Finishes a sale. The reply holds 12 counts: entries 0 to 5 are regular shares sold per
        /// stock, and entries 6 to 11 are split shares sold per stock. Selling a split share turns
        /// it into a regular share and pays one price. Example: 1 split, 0 regular, price 5 and
        /// counts 1 and 1 for that stock give 5 for the split, then 5 for the new regular, 10 in
        /// all.
        /// </summary>
        private static void CompleteSellingAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (SellingAction)game.RoundDescription.ActionToComplete;
            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            var command = game.RoundDescription.IntergerListReply;

            // Any other length throws before any share is checked or moved.
            if (command.Count != 12)
                throw new Exception("Wrong sell order list size");

            var indexInGame = game.PlayerGuidsSorted.IndexOf(activeplayer.Id);

            for (int stockIter = 0; stockIter < 6; stockIter++)
            {
                // The regular count is tested against regular plus split, because each split sold
                // first adds one regular share that may then be sold.
                if (activeplayer.NumberRegularShares[indexInGame][stockIter] + activeplayer.NumberSplitShares[indexInGame][stockIter] < command[stockIter])
                    throw new Exception("Want to sell " + command[stockIter] + " shares of regular " + (StockType)stockIter + " but only have " +
                                        (activeplayer.NumberRegularShares[indexInGame][stockIter] + activeplayer.NumberSplitShares[indexInGame][stockIter]));
                if (activeplayer.NumberSplitShares[indexInGame][stockIter] < command[stockIter + 6])
                    throw new Exception("Want to sell " + command[stockIter + 6] + " shares of split " +
                                        (StockType)stockIter + " but only have " + activeplayer.NumberSplitShares[indexInGame][stockIter]);

                // Only regular sales set StockSoldThisRound; selling split shares alone leaves the
                // flag false.
                if (command[stockIter] > 0)
                    game.StockSoldThisRound[stockIter] = true;
            }

            var valueOfStock = 0;

            for (int stockIter = 0; stockIter < 6; stockIter++)
            {
                // Split shares are converted before regular shares are removed, so the new regular
                // shares are available to the loop below.
                for (int shareIter = 0; shareIter < command[stockIter + 6]; shareIter++)
                {
                    GameComponentsController.RemoveStockFromSplit(indexInGame, (StockType)stockIter, game);
                    GameComponentsController.AddRegularStock(indexInGame, (StockType)stockIter, true, game);
                }
                if (game.OptionalRules[(int)OptionalRules.AdvancedBoard])
                    valueOfStock += command[stockIter + 6] * StockMovementController.AdvancedStockValues[stockIter][game.StockValues[stockIter]];
                else
                    valueOfStock += command[stockIter + 6] * game.StockValues[stockIter];

                // Regular shares are removed one at a time, and each pays the stock's current
                // value.
                for (int shareIter = 0; shareIter < command[stockIter]; shareIter++)
                {
                    GameComponentsController.RemoveStockFromNormal(indexInGame, (StockType)stockIter, game);
                }
                if (game.OptionalRules[(int)OptionalRules.AdvancedBoard])
                    valueOfStock += command[stockIter] * StockMovementController.AdvancedStockValues[stockIter][game.StockValues[stockIter]];
                else
                    valueOfStock += command[stockIter] * game.StockValues[stockIter];
            }

            // A sale worth nothing pays no bonus and sends no message.
            if (valueOfStock > 0)
            {
                if (activeplayer.Investors.Contains(InvestorType.GoldenGraham))
                {
                    messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.GoldenGraham);
                    game.InvestorsTriggered.Add(InvestorType.GoldenGraham);
                    // GoldenGraham adds 1 per entry value across all 12 counts. In the example
                    // above that adds 2, for 12.
                    foreach (var element in command)
                    {
                        valueOfStock += element;
                    }
                }

                activeplayer.Cash += valueOfStock;
                activeplayer.Stats.MoneyCollected += valueOfStock;

                messageManager.DisplaySelling(activeplayer.Id, new List<int>(command), valueOfStock);
            }
            DoFollowupAction(a, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Opens the selling prompt with an IntegerList reply; CompleteSellingAction expects 12
        /// entries.
        /// </summary>
        private static void ExecuteSellingAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (SellingAction)action;

            game.RoundDescription.ActionToComplete = a;
            game.RoundDescription.ReplyType = ReplyType.IntegerList;

            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionSelling(activeplayer.Id);
        }

        /// <summary>
        /// Sets the selling phase and queues a Selling turn per player in PlayerOrder. A
        /// TacticalTalal holder who isn't already last is left out of the loop and queued after
        /// everyone else. MovementPhase follows.
        /// </summary>
        private static void ExecuteSellingPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (SellingPhaseAction)action;

            game.Phase = GamePhase.SellingPhase;

            messageManager.DisplayChangePhase(GamePhase.SellingPhase);

            var tacticalTalalActivatorId = Guid.Empty;
            foreach (var member in game.PlayerOrder)
            {
                // A holder who is already last in PlayerOrder takes the else branch and sells in
                // place.
                if (game.Players[member].Investors.Contains(InvestorType.TacticalTalal) && !(game.PlayerOrder.IndexOf(member) == (game.PlayerOrder.Count - 1)))
                {
                    tacticalTalalActivatorId = member;
                }
                else
                {
                    game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = member });
                    game.RoundDescription.EnqueuedActions.Add(new SellingAction());
                    game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
                }
            }


            // The deferred holder gets the same triple as everyone else, just at the end.
            if (tacticalTalalActivatorId != Guid.Empty)
            {
                game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = tacticalTalalActivatorId });
                game.RoundDescription.EnqueuedActions.Add(new SellingAction());
                game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
            }

            game.RoundDescription.EnqueuedActions.Add(new MovementPhaseAction());

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Turns the player's order choice into queued actions. The reply (0 or 1) indexes
        /// CurrentInvestorChoice to pick the investor that goes first.
        /// </summary>
        private static void CompleteSelectInvestorPriorityAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (SelectInvestorPriorityAction)game.RoundDescription.ActionToComplete;
            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            // intList is [reply, 1 - reply], so it lists both indices with the chosen one first.
            var intList = new List<int> { game.RoundDescription.IntegerReply, 1 - game.RoundDescription.IntegerReply };

            // Inserting at the head in reverse order leaves the chosen one first. Example: choice
            // [MaverickMark, WiseWarren] and reply 1 give a queue head of WiseWarren,
            // MaverickMark, then the EndTurn.
            for (int i = 1; i >= 0; i--)
            {
                switch (game.CurrentInvestorChoice[intList[i]])
                {
                    case InvestorType.MaverickMark:
                        game.RoundDescription.EnqueuedActions.Insert(0, new MaverickMarkAction());
                        break;
                    case InvestorType.WiseWarren:
                        game.RoundDescription.EnqueuedActions.Insert(0, new WiseWarrenAction());
                        break;
                    default:
                        break;
                }
            }

            DoFollowupAction(a, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Finishes WiseWarren: the reply is a pile index, or -1 to decline. The player is added to
        /// KnownBy on every card of that pile, then the queue resumes.
        /// </summary>
        private static void CompleteWiseWarrenAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var action = (WiseWarrenAction)game.RoundDescription.ActionToComplete;
            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            var pileToView = game.RoundDescription.IntegerReply;

            // A decline is still sent to clients, with -1 as the pile.
            if (pileToView == -1)
            {
                //end action
                messageManager.DisplayWiseWarrenAction(activeplayer.Id, pileToView);
                DoFollowupAction(action, game, activeplayer, messageManager);
            }
            else
            {
                if (pileToView < 0 || pileToView >= game.StockPiles.Length) throw new Exception("Trying to look at a pile that doesn't exist");

                game.InvestorsTriggered.Add(InvestorType.WiseWarren);
                messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.WiseWarren);

                var chosenPile = game.StockPiles[pileToView];
                // The Contains test keeps the player from appearing twice in a card's KnownBy.
                foreach (var card in chosenPile)
                {
                    if (!card.KnownBy.Contains(activeplayer.Id))
                        card.KnownBy.Add(activeplayer.Id);
                }
                messageManager.DisplayWiseWarrenAction(activeplayer.Id, pileToView);
                DoFollowupAction(action, game, activeplayer, messageManager);
            }
        }

        /// <summary>
        /// Opens the WiseWarren prompt with a single integer reply.
        /// </summary>
        private static void ExecuteWiseWarrenAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (WiseWarrenAction)action;

            game.RoundDescription.ActionToComplete = a;
            game.RoundDescription.ReplyType = ReplyType.Integer;

            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionWiseWarren(activeplayer.Id);
        }

        /// <summary>
        /// Opens the MaverickMark prompt with an IntegerList reply of three entries.
        /// </summary>
        private static void ExecuteMaverickMarkAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (MaverickMarkAction)action;

            game.RoundDescription.ActionToComplete = a;
            game.RoundDescription.ReplyType = ReplyType.IntegerList;

            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionMaverickMark(activeplayer.Id);
        }

        /// <summary>
        /// Same repeat-until-settled check as the investor resolve, but with BidAction. Once every
        /// player holds enough piles, each owner, in PlayerOrder, pays for each pile and takes all
        /// of its cards. Stocks become regular shares, commodities raise Commodities, action cards
        /// update every player's view of the owner's seat, and fees go to UnpaidFees. ActionPhase
        /// is queued after that.
        /// </summary>
        private static void ExecuteDemandPhaseResolveAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (DemandPhaseResolveAction)action;

            var members = new List<Guid>();
            foreach (var player in game.PlayerOrder)
            {
                var bids = 0;
                foreach (var bid in game.StockPileBids)
                {
                    if (bid.Owner == player)
                    {
                        bids++;
                    }
                }

                // Under TwoPlayers one pile counts as short, matching the two-pile rule used when
                // bidding.
                if (bids == 0 || (game.OptionalRules[(int)OptionalRules.TwoPlayers] && bids == 1))
                    members.Add(player);
            }

            if (members.Count != 0)
            {
                foreach (var member in members)
                {
                    game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = member });
                    game.RoundDescription.EnqueuedActions.Add(new BidAction());
                    game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
                }

                game.RoundDescription.EnqueuedActions.Add(new DemandPhaseResolveAction());

                DoFollowupAction(a, game, activeplayer, messageManager);
            }
            else
            {
                foreach (var id in game.PlayerOrder)
                {
                    var player = game.Players[id];
                    var pindex = game.PlayerGuidsSorted.IndexOf(id);

                    var stockPileIndices = new List<int>();

                    for (var i = 0; i < game.StockPileBids.Length; i++)
                    {
                        if (game.StockPileBids[i].Owner == id)
                            stockPileIndices.Add(i);
                    }

                    foreach (var stockPile in stockPileIndices)
                    {
                        var stockPileBid = game.StockPileBids[stockPile];
                        // The pile's card list is read, not emptied. ExecuteSupplyPhaseAction
                        // clears the piles it refills at the start of the next supply phase.
                        var stockPileCards = game.StockPiles[stockPile];

                        // The price is taken from the final meeple place. DiscountDonald below is
                        // recorded and announced, with no change to price in this method.
                        var price = GameComponentsController.GetBidCost(stockPileBid.CurrentMeeplePlace, player);

                        if (player.Investors.Contains(InvestorType.DiscountDonald))
                        {

                            if (!game.InvestorsTriggered.Contains(InvestorType.DiscountDonald))
                                game.InvestorsTriggered.Add(InvestorType.DiscountDonald);
                            messageManager.DisplayInvestorTriggered(player.Id, InvestorType.DiscountDonald);
                        }

                        player.Cash -= price;

                        // Cards are sorted by CardType. Any type other than the four handled
                        // throws.
                        foreach (var stockPileCard in stockPileCards)
                        {
                            if (stockPileCard.CardType == CardType.Stock)
                            {
                                player.Stats.StocksCollected++;

                                GameComponentsController.AddRegularStock(
                                        pindex,
                                        stockPileCard,
                                        game);
                            }
                            else if (stockPileCard.CardType == CardType.Commodity)
                            {
                                player.Stats.CommoditiesCollected++;
                                player.Commodities[(int)stockPileCard.CommodityType]++;
                            }
                            else if (stockPileCard.CardType == CardType.Action)
                            {
                                // Each player keeps a per-seat table of other players' action
                                // cards. A viewer sees the real type if they are the new owner or
                                // appear in KnownBy, otherwise the Unknown count goes up. Example:
                                // the owner and B saw the card, so both record its type and C
                                // records Unknown.
                                for (int i = 0; i < game.PlayerGuidsSorted.Count; i++)
                                {
                                    var otherPlayer = game.Players[game.PlayerGuidsSorted[i]];

                                    if (otherPlayer.Id == id || stockPileCard.KnownBy.Contains(otherPlayer.Id))
                                    {
                                        otherPlayer.NumberActionCards[pindex][(int)stockPileCard.ActionCardType]++;
                                    }
                                    else
                                    {
                                        otherPlayer.NumberActionCards[pindex][(int)ActionCardType.Unknown]++;
                                    }
                                }
                            }
                            else if (stockPileCard.CardType == CardType.Fee)
                            {
                                player.UnpaidFees[(int)stockPileCard.FeeType]++;
                            }
                            else
                            {
                                throw new Exception("Unknown Cardtype " + stockPileCard.StockType);
                            }
                        }

                        messageManager.DisplayReceivedStockpile(player.Id, stockPile, price);
                    }

                    // Fees are paid once per player, after all of their piles are taken.
                    GameComponentsController.PayUnpaidFees(player, game, messageManager);
                }

                game.RoundDescription.EnqueuedActions.Add(new ActionPhaseAction());

                DoFollowupAction(action, game, activeplayer, messageManager);
            }
        }

        /// <summary>
        /// Opens the priority prompt with a single integer reply and sends a copy of the two
        /// choices.
        /// </summary>
        private static void ExecuteSelectInvestorPriorityAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (SelectInvestorPriorityAction)action;

            game.RoundDescription.ActionToComplete = a;
            game.RoundDescription.ReplyType = ReplyType.Integer;

            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionSelectInvestorPriority(activeplayer.Id, new List<InvestorType>(game.CurrentInvestorChoice));
        }

        /// <summary>
        /// Opens the demand-phase bid prompt with an IntegerList reply of [pile, place].
        /// </summary>
        private static void ExecuteBidAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (BidAction)action;

            game.RoundDescription.ActionToComplete = a;
            game.RoundDescription.ReplyType = ReplyType.IntegerList;

            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionBid(activeplayer.Id);
        }

        /// <summary>
        /// Finishes commodity placement. The reply is pairs of [card index, pile index]. Each drawn
        /// card may be placed once, two pairs in a row may not target the same pile, and placed
        /// cards are face up for all players. Example: [0, 1, 1, 2] places card 0 on pile 1 and
        /// card 1 on pile 2, while [0, 1, 1, 1] throws.
        /// </summary>
        private static void CompletePlaceCommodityCardsAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (PlaceCommodityCardsAction)game.RoundDescription.ActionToComplete;
            var intList = game.RoundDescription.IntergerListReply;
            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            // last holds the previous pair's pile, starting at -1 so the first pair never matches.
            int last = -1;

            if (intList.Count % 2 != 0) throw new Exception("Wrong commodity placement list size");

            // The HashSet rejects a card index that is used twice in one reply.
            var placedCardIndices = new HashSet<int>();

            for (int i = 0; i < intList.Count; i += 2)
            {
                if (i > game.CurrentCardsToPlace.Count) throw new Exception("Trying to place more commodity cards than allowed to");

                if (intList[i] < 0 || intList[i] >= game.CurrentCardsToPlace.Count || !placedCardIndices.Add(intList[i]))
                    throw new Exception("Trying to place a commodity card that doesn't exist");

                if (intList[i + 1] < 0 || intList[i + 1] >= game.StockPiles.Length)
                    throw new Exception("Trying to place a commodity card on a pile that doesn't exist");

                if (last == intList[i + 1]) throw new Exception("Cant place both commodities on the same pile");

                last = intList[i + 1];
                var card = game.CurrentCardsToPlace[intList[i]];

                // A new KnownBy list holding every player replaces whatever the card carried.
                card.KnownBy = new List<Guid>();

                foreach (var player in game.PlayerGuidsSorted)
                {
                    card.KnownBy.Add(player);
                }

                card.PlacedBy = activeplayer.Id;

                game.StockPiles[intList[i + 1]].Add(card);
                messageManager.DisplayAddCardToStockpile(intList[i + 1], card, activeplayer.Id);
            }

            // An empty reply places nothing, and this Clear still drops the drawn cards.
            game.CurrentCardsToPlace.Clear();
            DoFollowupAction(a, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Draws cards from the front of CommerceDeck, one card or two under TwoPlayers, stores
        /// them as CurrentCardsToPlace and opens the placement prompt. The false flag marks the
        /// prompt as commodity placement.
        /// </summary>
        private static void ExecutePlaceCommodityCardsAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (PlaceCommodityCardsAction)action;

            var currentCards = new List<StockpileCard>();

            var horses = 1;
            if (game.OptionalRules[(int)OptionalRules.TwoPlayers])
                horses = 2;
            //Flip as many Cards as you have Playing Pieces on Commodity Tracks
            for (int i = 0; i < horses; i++)
            {
                // Taking index 0 and removing it draws from the top; the deck is shuffled when
                // ExecutePlayerSetupPhaseAction creates it.
                var card = game.CommerceDeck[0];
                game.CommerceDeck.RemoveAt(0);
                currentCards.Add(card);
            }


            //Then place those Cards on the Commodity Cards
            game.CurrentCardsToPlace = currentCards;

            game.RoundDescription.ActionToComplete = a;
            game.RoundDescription.ReplyType = ReplyType.IntegerList;

            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);


            messageManager.InteractionPlaceStockpileCardsAction(activeplayer.Id, new List<StockpileCard>(currentCards), false);
        }

        /// <summary>
        /// Finishes supply placement. The reply is triples of [card index, pile index, hidden
        /// flag], with 1 meaning face down. A hidden card is known only to the player who placed
        /// it, and the rest are known to all. With SecretiveStuart, face-up cards are treated as
        /// known only to the placer too, and a second hidden card also triggers the investor.
        /// Example: [0, 2, 1, 1, 3, 0] puts card 0 face down on pile 2 and card 1 face up on pile
        /// 3.
        /// </summary>
        private static void CompletePlaceSupplyCardsAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (PlaceSupplyCardsAction)game.RoundDescription.ActionToComplete;
            var intList = game.RoundDescription.IntergerListReply;

            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);


            var pickedHiddenCard = false;
            var index = 0;

            // A length that isn't a multiple of three throws before any counting.
            if (intList.Count % 3 != 0) throw new Exception("Wrong supply placement list size");

            // Without SecretiveStuart exactly one card goes face down; checked before any card is placed.
            var hiddenCards = Enumerable.Range(0, intList.Count / 3).Count(i => intList[i * 3 + 2] == 1);
            if (hiddenCards != 1 && !activeplayer.Investors.Contains(InvestorType.SecretiveStuart))
                throw new Exception(hiddenCards == 0 ? "Must place a hidden card" : "Cant place two hidden cards");

            var placedCardIndices = new HashSet<int>();

            for (int i = 0; i < intList.Count; i += 3)
            {
                // index counts triples; more triples than drawn cards throws.
                index++;
                if (index > game.CurrentCardsToPlace.Count) throw new Exception("Trying to place more supply cards than allowed to");
                var cardIndex = intList[i];
                var barIndex = intList[i + 1];
                // Any flag value other than 1 counts as face up.
                var hidden = intList[i + 2] == 1;

                if (cardIndex < 0 || cardIndex >= game.CurrentCardsToPlace.Count || !placedCardIndices.Add(cardIndex))
                    throw new Exception("Trying to place a supply card that doesn't exist");

                if (barIndex < 0 || barIndex >= game.StockPiles.Length)
                    throw new Exception("Trying to place a supply card on a pile that doesn't exist");

                var card = game.CurrentCardsToPlace[cardIndex];

                // pickedHiddenCard is already true only on a second hidden card, which the earlier
                // check allows only to SecretiveStuart holders.
                if (hidden)
                {
                    // A second hidden card is left only to SecretiveStuart (checked above).
                    if (pickedHiddenCard)
                    {
                        game.InvestorsTriggered.Add(InvestorType.SecretiveStuart);
                        messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.SecretiveStuart);
                    }

                    pickedHiddenCard = true;
                    card.KnownBy = new List<Guid> { activeplayer.Id };
                }
                else if (activeplayer.Investors.Contains(InvestorType.SecretiveStuart))
                {
                    // For a SecretiveStuart holder, a face-up request still gives a card known
                    // only to the placer, and counts as the hidden pick.
                    game.InvestorsTriggered.Add(InvestorType.SecretiveStuart);
                    messageManager.DisplayInvestorTriggered(activeplayer.Id, InvestorType.SecretiveStuart);
                    card.KnownBy = new List<Guid> { activeplayer.Id };
                    pickedHiddenCard = true;
                }
                else
                {
                    // A new list of every player replaces the card's KnownBy.
                    card.KnownBy = new List<Guid>();

                    foreach (var player in game.PlayerGuidsSorted)
                    {
                        card.KnownBy.Add(player);
                    }
                }
                card.PlacedBy = activeplayer.Id;

                game.StockPiles[barIndex].Add(card);
                messageManager.DisplayAddCardToStockpile(barIndex, card, activeplayer.Id);
            }

            // Requires at least one card kept from other players before the drawn cards are
            // cleared.
            if (!pickedHiddenCard)
                throw new Exception("Must place a hidden card");


            game.CurrentCardsToPlace.Clear();
            DoFollowupAction(a, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Starts a new round. It clears InvestorsTriggered, rotates PlayerOrder so a different
        /// seat goes first, increments CurrentRoundIndex, announces the round and queues
        /// BondsBuyingPhase or InformationPhase depending on the Bonds rule.
        /// </summary>
        private static void ExecuteNewRoundAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (NewRoundAction)action;

            // Example: 3 players and round index 4 give start 1, so PlayerOrder becomes seats 1,
            // 2, 0.
            var startingIndex = game.CurrentRoundIndex % game.Players.Count;

            game.PlayerOrder.Clear();
            // Clearing this list resets every per-round investor limit.
            game.InvestorsTriggered.Clear();
            var count = 0;
            for (int i = startingIndex; i < game.Players.Count; i++)
            {
                game.PlayerOrder.Add(game.PlayerGuidsSorted[i]);
                count++;
            }
            // The index is raised between the two fill loops; the start seat was already computed
            // from the old value.
            game.CurrentRoundIndex++;
            // The second loop wraps to seat 0 and adds seats until every player is listed once.
            for (int i = 0; count < game.Players.Count; i++)
            {
                game.PlayerOrder.Add(game.PlayerGuidsSorted[i]);
                count++;
            }

            messageManager.DisplayNewRound(game.CurrentRoundIndex);

            if (game.OptionalRules[(int)OptionalRules.Bonds])
                game.RoundDescription.EnqueuedActions.Add(new BondsBuyingPhaseAction());
            else
                game.RoundDescription.EnqueuedActions.Add(new InformationPhaseAction());

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Draws two cards from the front of MarketDeck into CurrentCardsToPlace and opens the
        /// placement prompt; the true flag marks it as supply placement.
        /// </summary>
        private static void ExecutePlaceSupplyCardsAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (PlaceSupplyCardsAction)action;

            var currentCards = new List<StockpileCard>();

            //Flip two more new cards from the MarketDeck
            for (int i = 0; i < 2; i++)
            {
                var card = game.MarketDeck[0];
                game.MarketDeck.RemoveAt(0);
                currentCards.Add(card);
            }

            game.CurrentCardsToPlace = currentCards;

            game.RoundDescription.ActionToComplete = a;
            game.RoundDescription.ReplyType = ReplyType.IntegerList;

            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionPlaceStockpileCardsAction(activeplayer.Id, new List<StockpileCard>(currentCards), true);
        }

        /// <summary>
        /// Sets the supply phase. It clears as many piles as there are players, or four under
        /// TwoPlayers, and seeds each with one market card placed by no one. It then queues a
        /// PlaceSupplyCards turn per player, twice around under TwoPlayers, followed by
        /// CommoditySupplyPhase or DemandPhase.
        /// </summary>
        private static void ExecuteSupplyPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (SupplyPhaseAction)action;

            game.Phase = GamePhase.SupplyPhase;
            messageManager.DisplayChangePhase(GamePhase.SupplyPhase);

            // Example: three players use piles 0 to 2, and a TwoPlayers game uses piles 0 to 3.
            int pilescount = game.Players.Count;
            if (game.OptionalRules[(int)OptionalRules.TwoPlayers])
                pilescount = 4;

            for (var pilecount = 0; pilecount < pilescount; pilecount++)
            {
                //clear piles
                game.StockPiles[pilecount].Clear();
                // Seed cards come from the top of the same MarketDeck that supply turns draw from.
                var card = game.MarketDeck[0];
                game.MarketDeck.RemoveAt(0);

                foreach (var player in game.PlayerGuidsSorted)
                {
                    // Players are appended to the card's existing KnownBy here, rather than the
                    // list being replaced as in the placement methods.
                    card.KnownBy.Add(player);
                }

                // Guid.Empty as PlacedBy marks a seed card that no player placed.
                card.PlacedBy = Guid.Empty;

                game.StockPiles[pilecount].Add(card);
                messageManager.DisplayAddCardToStockpile(pilecount, card, Guid.Empty);
            }

            foreach (var member in game.PlayerOrder)
            {
                game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = member });
                game.RoundDescription.EnqueuedActions.Add(new PlaceSupplyCardsAction());
                game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
            }

            // The second pass gives each TwoPlayers participant another placement turn, in the
            // same order.
            if (game.OptionalRules[(int)OptionalRules.TwoPlayers])
            {
                foreach (var member in game.PlayerOrder)
                {
                    game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = member });
                    game.RoundDescription.EnqueuedActions.Add(new PlaceSupplyCardsAction());
                    game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
                }
            }

            // Commodity placement happens only under CommoditiesAndTaxes; otherwise bidding
            // follows supply directly.
            if (game.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes])
                game.RoundDescription.EnqueuedActions.Add(new CommoditySupplyPhaseAction());
            else
                game.RoundDescription.EnqueuedActions.Add(new DemandPhaseAction());

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Finishes an investor pick. It needs exactly one pick, or two under TwoPlayers, each from
        /// CurrentInvestorChoice. Under InvestorBidding the picks join InvestorToBid for later
        /// bidding; otherwise they become the player's investors and are announced.
        /// </summary>
        private static void CompletePickInvestorAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (PickInvestorAction)game.RoundDescription.ActionToComplete;
            var intList = game.RoundDescription.IntergerListReply;

            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);

            // The two clauses throw unless the count is 1 without TwoPlayers or 2 with it.
            if ((intList.Count != 1 || game.OptionalRules[(int)OptionalRules.TwoPlayers]) &&
                (intList.Count != 2 || !game.OptionalRules[(int)OptionalRules.TwoPlayers]))
                throw new Exception("Incorrect investor amount chosen");

            // Each pick is checked for membership in the offered choice.
            foreach (var e in intList)
            {
                if (!game.CurrentInvestorChoice.Contains((InvestorType)e))
                    throw new Exception("Picked investor that is not part of the choice: " + (InvestorType)e);
            }

            // The player's investors are cleared even under InvestorBidding, where nothing is
            // added back here.
            activeplayer.Investors.Clear();

            // Offered investors that aren't picked don't return to InvestorsLeft, because
            // ExecutePickInvestorAction already removed them.
            if (game.OptionalRules[(int)OptionalRules.InvestorBidding])
            {
                foreach (var e in intList)
                {
                    game.InvestorToBid.Add((InvestorType)e);
                }
            }
            else
            {
                foreach (var e in intList)
                {
                    activeplayer.Investors.Add((InvestorType)e);
                    // Stats.InvestorTriggered is indexed by the investor's integer value.
                    activeplayer.Stats.InvestorTriggered[e] = true;
                }
                messageManager.DisplayPickedInvestor(activeplayer.Id, new List<InvestorType>(activeplayer.Investors));
            }

            DoFollowupAction(a, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Draws two random investors, or four under TwoPlayers, from InvestorsLeft without
        /// replacement, stores them as CurrentInvestorChoice and prompts for picks. investorAmount
        /// / 2 tells the client to pick 1 or 2, matching the count CompletePickInvestorAction
        /// requires.
        /// </summary>
        private static void ExecutePickInvestorAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (PickInvestorAction)action;

            var currentInvestors = new List<InvestorType>();

            var investorAmount = 2;

            if (game.OptionalRules[(int)OptionalRules.TwoPlayers])
                investorAmount = 4;

            for (var i = 0; i < investorAmount; i++)
            {
                // Removing each drawn investor keeps the same investor from being offered twice.
                var investorType = game.InvestorsLeft[game.RandGenerator.Next(game.InvestorsLeft.Count)];
                currentInvestors.Add(investorType);
                game.InvestorsLeft.Remove(investorType);
            }

            game.CurrentInvestorChoice = currentInvestors;

            game.RoundDescription.ActionToComplete = a;
            game.RoundDescription.ReplyType = ReplyType.IntegerList;

            if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id))
                game.AwaitingInputFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionPickInvestor(activeplayer.Id, new List<InvestorType>(currentInvestors), investorAmount / 2);
        }

        /// <summary>
        /// Opens an EndTurn prompt. It uses AwaitingEndTurnFromPlayers rather than
        /// AwaitingInputFromPlayers, and doesn't call DoFollowupAction, so the queue waits until
        /// CompleteEndTurnAction.
        /// </summary>
        private static void ExecuteEndTurnAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (EndTurnAction)action;

            game.RoundDescription.ActionToComplete = a;

            // The Contains check keeps a player from being listed twice if EndTurn is queued twice
            // for them.
            if (!game.AwaitingEndTurnFromPlayers.Contains(activeplayer.Id))
                game.AwaitingEndTurnFromPlayers.Add(activeplayer.Id);

            messageManager.InteractionEndTurn(activeplayer.Id);
        }

        /// <summary>
        /// Switches the current player and continues the queue with that player as activeplayer,
        /// which is how the rest of a ChangePlayer/action/EndTurn triple runs for the new player.
        /// </summary>
        private static void ExecuteChangePlayerAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (ChangePlayerAction)action;

            game.SetCurrentPlayer(a.NewPlayer);

            messageManager.DisplayChangeActivePlayer(a.NewPlayer);

            // The incoming activeplayer argument is replaced by the player looked up after
            // SetCurrentPlayer.
            DoFollowupAction(action, game, game.Players[game.GetCurrentPlayer()], messageManager);
        }

        /// <summary>
        /// Sets up players. It creates the market deck and gives each seat starting cash. Each
        /// player gets one random starting stock, visible to its owner and counted as Unknown by
        /// others, and one card of that stock is removed from the deck. The deck is then shuffled,
        /// the commerce deck is built under CommoditiesAndTaxes, and NewRound is queued.
        /// </summary>
        private static void ExecutePlayerSetupPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var c = (PlayerSetupPhaseAction)action;

            game.Phase = GamePhase.SetupPhase;
            messageManager.DisplayChangePhase(GamePhase.SetupPhase);

            game.MarketDeck = GameComponentsController.CreateMarketDeck();

            for (int i = 0; i < game.PlayerGuidsSorted.Count; i++)
            {
                var player = game.Players[game.PlayerGuidsSorted[i]];
                // Under Investors, cash is added on top of the current Cash for each held
                // investor; otherwise Cash is set to 20, or 30 under TwoPlayers.
                if (game.OptionalRules[(int)OptionalRules.Investors])
                {
                    foreach (var investor in player.Investors)
                    {
                        // The second argument is whether exactly two players are seated, not the
                        // TwoPlayers rule flag.
                        player.Cash += GameComponentsController.GetInvestorCash(investor, game.Players.Count == 2);
                    }
                }
                else
                {
                    player.Cash = 20;
                    if (game.OptionalRules[(int)OptionalRules.TwoPlayers])
                        player.Cash = 30;
                }


                // Random.Next(6) returns 0 to 5, so it picks one of six stock types, and two
                // players may draw the same one.
                var st = (StockType)game.RandGenerator.Next(6);
                // Each player's table holds every seat's shares from that viewer's side: the owner
                // sees the real type, and other players see Unknown.
                for (int j = 0; j < game.PlayerGuidsSorted.Count; j++)
                {
                    var otherPlayer = game.Players[game.PlayerGuidsSorted[j]];
                    if (j == i)
                        otherPlayer.NumberRegularShares[i][(int)st]++;
                    else
                        otherPlayer.NumberRegularShares[i][(int)StockType.Unknown]++;
                }

                //find a card of the starting stock in the market deck and remove it
                for (int j = 0; j < game.MarketDeck.Count; j++)
                {
                    // Only the first matching card is removed; if none matches, the deck is left
                    // unchanged.
                    if (game.MarketDeck[j].StockType == st)
                    {
                        game.MarketDeck.RemoveAt(j);
                        break;
                    }
                }

                messageManager.DisplayStartingValues(player.Id, player.Cash, st);
            }

            // Sorting by a random key per card shuffles the deck.
            game.MarketDeck = game.MarketDeck.OrderBy(a => game.RandGenerator.Next()).ToList();

            if (game.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes])
            {
                game.CommerceDeck = GameComponentsController.CreateSuffledCommerceDeck(game);
            }

            game.RoundDescription.EnqueuedActions.Add(new NewRoundAction());

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Starts investor picking. It builds a pool of fourteen investors, adds DaringDangote
        /// under CommoditiesAndTaxes and LucrativeLi under Bonds, and empties InvestorToBid. It
        /// then queues a PickInvestor turn per player in seat order (PlayerGuidsSorted) and, after
        /// them, InvestorBiddingPhase or PlayerSetupPhase.
        /// </summary>
        private static void ExecuteInvestorPickingPhaseAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (InvestorPickingPhaseAction)action;

            game.Phase = GamePhase.InvestorpickingPhase;
            messageManager.DisplayChangePhase(GamePhase.InvestorpickingPhase);

            game.InvestorsLeft = new List<InvestorType>
            {
                InvestorType.AgileAna,
                InvestorType.BillionaireBill,
                InvestorType.BrokerBernie,
                InvestorType.CleverChanda,
                InvestorType.CrazyCramer,
                InvestorType.CunningCarlos,
                InvestorType.DiscountDonald,
                InvestorType.DividendDeborah,
                InvestorType.GoldenGraham,
                InvestorType.MaverickMark,
                InvestorType.MayknowMartha,
                InvestorType.SecretiveStuart,
                InvestorType.TacticalTalal,
                InvestorType.WiseWarren,
            };

            // Rule-dependent investors join the pool only when the rule that gives them a use is
            // on.
            if (game.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes])
                game.InvestorsLeft.Add(InvestorType.DaringDangote);

            if (game.OptionalRules[(int)OptionalRules.Bonds])
                game.InvestorsLeft.Add(InvestorType.LucrativeLi);

            game.InvestorToBid = new List<InvestorType>();

            // Seat order is used here because PlayerOrder is first built in ExecuteNewRoundAction,
            // which runs later.
            for (int i = 0; i < game.PlayerGuidsSorted.Count; i++)
            {
                game.RoundDescription.EnqueuedActions.Add(new ChangePlayerAction() { NewPlayer = game.PlayerGuidsSorted[i] });
                game.RoundDescription.EnqueuedActions.Add(new PickInvestorAction());
                game.RoundDescription.EnqueuedActions.Add(new EndTurnAction());
            }

            // With InvestorBidding, picked investors go up for bids before setup; otherwise
            // players keep what they picked.
            if (game.OptionalRules[(int)OptionalRules.InvestorBidding])
            {
                game.RoundDescription.EnqueuedActions.Add(new InvestorBiddingPhaseAction());
            }
            else
            {
                game.RoundDescription.EnqueuedActions.Add(new PlayerSetupPhaseAction());
            }

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Entry point of the chain: it queues InvestorPickingPhase under the Investors rule,
        /// otherwise PlayerSetupPhase, and starts the queue.
        /// </summary>
        private static void ExecuteStartGameAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            var a = (StartGameAction)action;

            if (game.OptionalRules[(int)OptionalRules.Investors])
            {
                game.RoundDescription.EnqueuedActions.Add(new InvestorPickingPhaseAction());
            }
            else
            {
                game.RoundDescription.EnqueuedActions.Add(new PlayerSetupPhaseAction());
            }

            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Runs one action. Each precondition is evaluated in turn; on the first failure the action
        /// is skipped, its follow-ups are never appended, and the queue continues through an
        /// OptionalAction. Otherwise UndoPlayer is stamped and the action is dispatched by Type; a
        /// type with no case here throws.
        /// </summary>
        public static void CheckAndExecuteAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            if (action.Preconditions != null)
            {
                foreach (PreconditionBase precondition in action.Preconditions)
                {
                    // Evaluation stops at the first false result, so later preconditions aren't
                    // evaluated.
                    if (!PreconditionController.EvaluatePrecondition(precondition, game, activeplayer, false))
                    {
                        DoFollowupAction(new OptionalAction(), game, activeplayer, messageManager);
                        return;
                    }
                }
            }

            // Set after preconditions pass, so a skipped action keeps its previous UndoPlayer.
            action.UndoPlayer = activeplayer.Id;
            switch (action.Type)
            {
                case ActionType.Optional:
                    ExecuteOptionalAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.StartGame:
                    ExecuteStartGameAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PlayerSetupPhase:
                    ExecutePlayerSetupPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.InvestorPickingPhase:
                    ExecuteInvestorPickingPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ChangePlayer:
                    ExecuteChangePlayerAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PickInvestor:
                    ExecutePickInvestorAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EndTurn:
                    ExecuteEndTurnAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.BondsBuyingPhase:
                    ExecuteBondsBuyingPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.InformationPhase:
                    ExecuteInformationPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.BuyBonds:
                    ExecuteBuyBondsAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.SupplyPhase:
                    ExecuteSupplyPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.NewRound:
                    ExecuteNewRoundAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PlaceSupplyCards:
                    ExecutePlaceSupplyCardsAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.CommoditySupplyPhase:
                    ExecuteCommoditySupplyPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.DemandPhase:
                    ExecuteDemandPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PlaceCommodityCards:
                    ExecutePlaceCommodityCardsAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.DemandPhaseResolve:
                    ExecuteDemandPhaseResolveAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.WiseWarren:
                    ExecuteWiseWarrenAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.Bid:
                    ExecuteBidAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.MaverickMark:
                    ExecuteMaverickMarkAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.SelectInvestorPriority:
                    ExecuteSelectInvestorPriorityAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ActionPhase:
                    ExecuteActionPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ActionCard:
                    ExecuteActionCardAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.SellingPhase:
                    ExecuteSellingPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.Selling:
                    ExecuteSellingAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.MovementPhase:
                    ExecuteMovementPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.RoundEndPhase:
                    ExecuteRoundEndPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.RevealAndResolveForecast:
                    ExecuteRevealAndResolveForecastAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.BondsIncome:
                    ExecuteBondsIncomeAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.DaringDarote:
                    ExecuteDaringDaroteAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.AgileAna:
                    ExecuteAgileAnaAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.DividendDeborah:
                    ExecuteDividendDeborahAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EndGamePhase:
                    ExecuteEndGamePhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ScoringAndEndGame:
                    ExecuteScoringAndEndGameAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.InvestorBiddingPhase:
                    ExecuteInvestorBiddingPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.InvestorBid:
                    ExecuteInvestorBidAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.InvestorBiddingPhaseResolve:
                    ExecuteInvestorBiddingPhaseResolveAction(action, game, activeplayer, messageManager);
                    break;
                default:
                    throw new Exception("Action of type " + action.Type + " not implemented.");
            }
        }



        /// <summary>
        /// Sends a reply to the Complete method for ActionToComplete.Type. The caller must first
        /// put the reply in RoundDescription (IntegerReply or IntergerListReply, matching
        /// ReplyType). Types not listed throw.
        /// </summary>
        public static void CompleteAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            switch (game.RoundDescription.ActionToComplete.Type)
            {
                case ActionType.Optional:
                    CompleteOptionalAction(game, activeplayer, messageManager);
                    break;
                case ActionType.EndTurn:
                    CompleteEndTurnAction(game, activeplayer, messageManager);
                    break;
                case ActionType.PickInvestor:
                    CompletePickInvestorAction(game, activeplayer, messageManager);
                    break;
                case ActionType.BuyBonds:
                    CompleteBuyBondsAction(game, activeplayer, messageManager);
                    break;
                case ActionType.PlaceSupplyCards:
                    CompletePlaceSupplyCardsAction(game, activeplayer, messageManager);
                    break;
                case ActionType.PlaceCommodityCards:
                    CompletePlaceCommodityCardsAction(game, activeplayer, messageManager);
                    break;
                case ActionType.WiseWarren:
                    CompleteWiseWarrenAction(game, activeplayer, messageManager);
                    break;
                case ActionType.Bid:
                    CompleteBidAction(game, activeplayer, messageManager);
                    break;
                case ActionType.MaverickMark:
                    CompleteMaverickMarkAction(game, activeplayer, messageManager);
                    break;
                case ActionType.SelectInvestorPriority:
                    CompleteSelectInvestorPriorityAction(game, activeplayer, messageManager);
                    break;
                case ActionType.ActionCard:
                    CompleteActionCardAction(game, activeplayer, messageManager);
                    break;
                case ActionType.CrazyCramer:
                    CompleteCrazyCramerAction(game, activeplayer, messageManager);
                    break;
                case ActionType.CleverChanda:
                    CompleteCleverChandaAction(game, activeplayer, messageManager);
                    break;
                case ActionType.Selling:
                    CompleteSellingAction(game, activeplayer, messageManager);
                    break;
                case ActionType.DividendDeborah:
                    CompleteDividendDeborahAction(game, activeplayer, messageManager);
                    break;
                case ActionType.MayknowMartha:
                    CompleteMayknowMarthaAction(game, activeplayer, messageManager);
                    break;
                case ActionType.InvestorBid:
                    CompleteInvestorBidAction(game, activeplayer, messageManager);
                    break;
                default:
                    throw new Exception("Action of type " + game.RoundDescription.ActionToComplete + " not implemented.");
            }
        }

        /// <summary>
        /// Reverses an action by type; Optional is the only case handled here, and any other type
        /// throws.
        /// </summary>
        public static void UndoAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {

            switch (action.Type)
            {
                case ActionType.Optional:
                    UndoOptionalAction(action, game, activeplayer, messageManager);
                    break;
                default:
                    throw new Exception("Action of type " + action.Type + " not implemented.");
            }
        }
    }
}
