/*
 * Lists every candidate move a computer player could make at each decision point of an SXP game.
 * Each move is an AIActionHolder that holds a string identifier and an object array of arguments,
 * and CallActualAction later turns the chosen holder into a request on ISXPMessageManager by
 * casting those arguments back. Bid lists are capped by MaximumReasonable. That cap rests on
 * MaximumOpponentBidLevel and MaximumBidLevel, which price each level with
 * GameComponentsController.GetBidCost and, under the TwoPlayers rule, add the cost of one other
 * pile the player already holds. The remaining helpers judge whether the player or an opponent can
 * outbid, close out or undercut a pile, and StockVolitility gives per-stock price multipliers when
 * the AdvancedBoard rule is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.AI;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;

namespace garvoVo.Logic.SXP.AI
{
    public class BaseSXPAI
    {
        /// <summary>
        /// Multipliers indexed by stock index 0..5, read by StockVolitility for a rising price. The
        /// down table below matches this one except at index 4.
        /// </summary>
        private static readonly double[] VOLITILITY_MULT_UP = new double[] {1.77, 1.08, 1.00, 1.82, 0.95, 0.91};
        private static readonly double[] VOLITILITY_MULT_DOWN = new double[] {1.77, 1.08, 1.00, 1.82, 0.45, 0.91};

        /// <summary>
        /// Offers CrazyCramer on each of the six stocks in both directions, which makes 12 entries.
        /// It also offers CleverChanda from a stock with regular shares to every other stock, and a
        /// {slot, stock} list for each action card held. The argument order in every entry must
        /// match the casts in CallActualAction.
        /// </summary>
        public static List<AIActionHolder> GetAllActionCardActions(Guid playerId, bool canUseCrazyCramer,
            bool canUseCleverChanda, Game game)
        {
            var actions = new List<AIActionHolder>();
            var player = game.Players[playerId];

            if (canUseCrazyCramer)
            {
                for (int i = 0; i < 6; i++)
                {
                    actions.Add(new AIActionHolder {ActionIdentifier = "CrazyCramer", Arguments = new object[] {i, true}});
                    actions.Add(new AIActionHolder
                        {ActionIdentifier = "CrazyCramer", Arguments = new object[] {i, false}});
                }
            }


            // Share and card counts are stored as rows indexed by the player's position in
            // PlayerGuidsSorted, so that position selects this player's row.
            var playerIndex = game.PlayerGuidsSorted.IndexOf(playerId);
            if (canUseCleverChanda)
            {
                for (int i = 0; i < 6; i++)
                {
                    // A stock can only be the source of a CleverChanda if the player holds at
                    // least one regular share in it.
                    if (player.NumberRegularShares[playerIndex][i] == 0)
                        continue;

                    for (int j = 0; j < 6; j++)
                    {
                        if (i == j)
                            continue;

                        // Each target stock j is offered once for regular shares (false) and once
                        // for split shares (true), and each only when the player holds that kind
                        // of share in j.
                        if (player.NumberRegularShares[playerIndex][j] > 0)
                            actions.Add(new AIActionHolder
                            {
                                ActionIdentifier = "CleverChanda",
                                Arguments = new object[] {i, j, false}
                            });

                        if (player.NumberSplitShares[playerIndex][j] > 0)
                            actions.Add(new AIActionHolder
                            {
                                ActionIdentifier = "CleverChanda",
                                Arguments = new object[] {i, j, true}
                            });
                    }
                }
            }

            var haveactioncard = false;
            // There are two action card slots. Every slot that holds a card yields six entries,
            // one per stock, so holding both cards gives 12.
            for (int i = 0; i < 2; i++)
            {
                if (player.NumberActionCards[playerIndex][i] > 0)
                {
                    haveactioncard = true;
                    for (int j = 0; j < 6; j++)
                    {
                        actions.Add(new AIActionHolder
                        {
                            ActionIdentifier = "CompleteIntegerList",
                            Arguments = new object[] {new List<int> {i, j}}
                        });
                    }
                }
            }

            // With no card in either slot, the single pair {-1, -1} is offered in place of
            // slot/stock pairs.
            if (!haveactioncard)
            {
                actions.Add(new AIActionHolder
                {
                    ActionIdentifier = "CompleteIntegerList",
                    Arguments = new object[] {new List<int> {-1, -1}}
                });
            }

            return actions;
        }

        /// <summary>
        /// During the investor bidding phase this hands off to GetAllInvestorBidAction. Otherwise,
        /// for each pile the player does not own, it offers every bid level from the minimum legal
        /// level up to MaximumReasonable, and stops at the first level the player cannot pay.
        /// MayKnowMartha options are added after the bids.
        /// </summary>
        public static List<AIActionHolder> GetAllBidActions(Guid playerId, Game game)
        {
            if (game.Phase == GamePhase.InvestorBiddingPhase)
                return GetAllInvestorBidAction(playerId, game);

            var actions = new List<AIActionHolder>();
            var player = game.Players[playerId];

            // Counts piles that have no owner but stops at two, because only the case of exactly
            // one open pile matters below.
            var availableBids = 0;
            foreach (var pile in game.StockPileBids)
            {
                if (pile.Owner == Guid.Empty)
                {
                    availableBids++;
                    if (availableBids > 1)
                        break;
                }
            }
            var ihaveavaliablebid = availableBids == 1;

            for (int i = 0; i < game.StockPileBids.Length; i++)
            {
                var pile = game.StockPileBids[i];

                if (pile.Owner == player.Id)
                    continue;

                // A DiscountDonald holder must bid at least 1 on an open pile unless exactly one
                // pile is open. Piles that already have an owner overwrite this minimum just
                // below.
                var minbid = (!ihaveavaliablebid && player.Investors.Contains(InvestorType.DiscountDonald)) ? 1 : 0;

                if (pile.Owner != Guid.Empty)
                {
                    // To take an owned pile the bid must beat its meeple place by one, and by two
                    // when a CunningCarlosBlocker is on it. For example, place 3 with a blocker
                    // gives a minimum of 5.
                    minbid = pile.CurrentMeeplePlace + 1;
                    if (pile.CunningCarlosBlocker)
                        minbid++;
                }

                // Passing an opponent valuation of 99.0 is above 25, so MaximumReasonable skips
                // its MEEPLE_LEVEL cap here.
                var maxReasonable = MaximumReasonable(0,
                    game, player, minbid, ihaveavaliablebid, 99.0);
                for (int t = minbid; t <= maxReasonable; t++)
                {
                    var bidCost = GameComponentsController.GetBidCost(t, player);
                    // Under the TwoPlayers rule the price also includes the bid cost at the meeple
                    // place of the first other pile this player owns. The break means at most one
                    // such pile is added.
                    if (game.OptionalRules[(int)OptionalRules.TwoPlayers])
                    {
                        for (int j = 0; j < game.StockPileBids.Length; j++)
                        {
                            if (j == i)
                                continue;

                            if (game.StockPileBids[j].Owner == player.Id)
                            {
                                bidCost += GameComponentsController.GetBidCost(game.StockPileBids[j].CurrentMeeplePlace, player);
                                break;
                            }
                        }
                    }

                    // A level is offered when the total is within cash or the bare bid cost is
                    // zero. The first level that fails ends the loop, so higher levels are not
                    // tested.
                    if (bidCost <= player.Cash ||
                        GameComponentsController.GetBidCost(t, player) == 0)
                    {
                        actions.Add(new AIActionHolder()
                        {
                            ActionIdentifier = "CompleteIntegerList",
                            Arguments = new object[] { new List<int> { i, t } }
                        });
                    }
                    else
                        break;
                }
            }

            //May Know
            if (player.Investors.Contains(InvestorType.MayknowMartha) &&
                !game.InvestorsTriggered.Contains(InvestorType.MayknowMartha))
            {
                // Offered only while the player has MayknowMartha and it has not yet been
                // triggered this game. There is one entry per opponent, and the second argument is
                // always 0.
                foreach (var kv in game.Players)
                {
                    if (kv.Key == player.Id)
                        continue;

                    actions.Add(new AIActionHolder()
                    {
                        ActionIdentifier = "MayKnowMartha",
                        Arguments = new object[] { kv.Key, 0 }
                    });
                }

                // Guid.Empty as the target is added as an extra choice only while hidden forecast
                // cards remain.
                if (game.HiddenForecast.Count > 0)
                {
                    actions.Add(new AIActionHolder()
                    {
                        ActionIdentifier = "MayKnowMartha",
                        Arguments = new object[] { Guid.Empty, 0 }
                    });
                }
            }

            return actions;
        }

        /// <summary>
        /// Investor-phase version of the bid list. When exactly one pile is open, piles owned by
        /// others are skipped, so only the open pile can be bid on. The minimum is the owner's
        /// place plus one, with no DiscountDonald or blocker adjustment. Affordability is checked
        /// against the cash of the investor attached to pile i, not against the player's cash.
        /// </summary>
        private static List<AIActionHolder> GetAllInvestorBidAction(Guid playerId, Game game)
        {
            var actions = new List<AIActionHolder>();
            var player = game.Players[playerId];

            var availableBids = 0;
            foreach (var pile in game.StockPileBids)
            {
                if (pile.Owner == Guid.Empty)
                {
                    availableBids++;
                    if (availableBids > 1)
                        break;
                }
            }
            var ihaveavaliablebid = availableBids == 1;

            for (int i = 0; i < game.StockPileBids.Length; i++)
            {
                var pile = game.StockPileBids[i];

                if (pile.Owner == player.Id)
                    continue;

                if (pile.Owner != Guid.Empty && ihaveavaliablebid)
                    continue;

                var minbid = 0;
                if (pile.Owner != Guid.Empty)
                {
                    minbid = pile.CurrentMeeplePlace + 1;
                }

                var maxReasonable = MaximumReasonable(0,
                    game, player, minbid, ihaveavaliablebid, 99.0);
                for (int t = minbid; t <= maxReasonable; t++)
                {
                    var bidCost = GameComponentsController.GetBidCost(t, player);
                    // InvestorToBid is indexed by the same pile index i, so it must be at least as
                    // long as StockPileBids.
                    if (bidCost <= GameComponentsController.GetInvestorCash(game.InvestorToBid[i], game.OptionalRules[(int)OptionalRules.TwoPlayers]))
                    {
                        actions.Add(new AIActionHolder()
                        {
                            ActionIdentifier = "CompleteIntegerList",
                            Arguments = new object[] { new List<int> { i, t } }
                        });
                    }
                    else
                        break;
                }
            }
            return actions;
        }

        /// <summary>
        /// Buying zero bonds is always offered first. After that, 1 to 3 bonds are offered while
        /// their total cost fits the player's cash. For example, a bond cost of 10 with 25 cash
        /// yields 0, 1 and 2.
        /// </summary>
        public static List<AIActionHolder> GetAllBuyBondsActions(Guid playerId, Game game)
        {
            var actions = new List<AIActionHolder>();
            var player = game.Players[playerId];

            actions.Add(new AIActionHolder()
            {
                ActionIdentifier = "CompleteInteger",
                Arguments = new object[] { 0 }
            });

            for (var i = 1; i <= 3; i++)
            {
                var cost = GameComponentsController.GetBondCost(game) * i;

                if (cost <= player.Cash)
                {
                    actions.Add(new AIActionHolder()
                    {
                        ActionIdentifier = "CompleteInteger",
                        Arguments = new object[] { i }
                    });
                }
                else
                    break;
            }

            return actions;
        }

        /// <summary>
        /// Offers the seven integers from -1 to 5, regardless of player or game state.
        /// </summary>
        public static List<AIActionHolder> GetAllDividendDeborahActions(Guid playerId, Game game)
        {
            var actions = new List<AIActionHolder>();

            for (int i = -1; i < 6; i++)
            {
                actions.Add(new AIActionHolder()
                {
                    ActionIdentifier = "CompleteInteger",
                    Arguments = new object[] { i }
                });
            }

            return actions;
        }

        /// <summary>
        /// Ending the turn is the only option, so it carries no arguments.
        /// </summary>
        public static List<AIActionHolder> GetAllEndTurnActions(Guid playerId, Game game)
        {
            var actions = new List<AIActionHolder>();

            actions.Add(new AIActionHolder()
            {
                ActionIdentifier = "EndTurn"
            });

            return actions;

        }
    
        /// <summary>
        /// Offers every move of a card at position k in a non-empty pile i to a different pile j,
        /// as the list {i, k, j}. For example, six piles each holding two cards give 6 × 5 × 2 = 60
        /// entries.
        /// </summary>
        public static List<AIActionHolder> GetAllMaverickMarkActions(Guid playerId, Game game)
        {
            var actions = new List<AIActionHolder>();
            var player = game.Players[playerId];

            for (int i = 0; i < game.StockPiles.Length; i++)
            {
                var pile = game.StockPiles[i];

                if (pile.Count == 0)
                    continue;

                for (int j = 0; j < game.StockPiles.Length; j++)
                {
                    if (j == i)
                        continue;

                    for (int k = 0; k < pile.Count; k++)
                    {
                        actions.Add(new AIActionHolder()
                        {
                            ActionIdentifier = "CompleteIntegerList",
                            Arguments = new object[] { new List<int> { i, k, j } }
                        });
                    }
                }
            }

            return actions;
        }

        /// <summary>
        /// When two investors are to be picked, it offers each unordered pair once (j starts above
        /// i), so four choices give six pairs. For any other amount it offers each investor alone.
        /// Investors are passed as their enum integer values.
        /// </summary>
        public static List<AIActionHolder> GetAllPickInvestorActions(Guid playerId, List<InvestorType> investorChoices,
            int amountToPick, Game game)
        {
            var actions = new List<AIActionHolder>();

            if (amountToPick == 2)
            {
                for (int i = 0; i < investorChoices.Count; i++)
                {
                    for (int j = i+1; j < investorChoices.Count; j++)
                    {
                        actions.Add(new AIActionHolder()
                        {
                            ActionIdentifier = "CompleteIntegerList",
                            Arguments = new object[] { new List<int> { (int)investorChoices[i], (int)investorChoices[j] } }
                        });
                    }
                }
            }
            else
            {
                for (int i = 0; i < investorChoices.Count; i++)
                {
                    actions.Add(new AIActionHolder()
                    {
                        ActionIdentifier = "CompleteIntegerList",
                        Arguments = new object[] { new List<int> { (int)investorChoices[i] } }
                    });
                }
            }

            return actions;
        }

        /// <summary>
        /// With exactly two cards and reqhidden, each ordered pile pair (i, j), including i equal
        /// to j, gets two six-value lists that swap the leading 0/1 values. Without reqhidden,
        /// pairs with i equal to j are skipped and the lists have four values. For n piles that
        /// gives 2n² entries or 2n(n − 1) entries. Any other card count gives one {0, i} list per
        /// pile.
        /// </summary>
        public static List<AIActionHolder> GetAllPlaceStockpileCardsActionActions(Guid playerId, 
            List<StockpileCard> cardstoplace, Game game, bool reqhidden)
        {
            var actions = new List<AIActionHolder>();

            if (cardstoplace.Count == 2)
            {
                for (int i = 0; i < game.StockPiles.Length; i++)
                {
                    for (int j = 0; j < game.StockPiles.Length; j++)
                    {
                        if (reqhidden)
                        {
                            actions.Add(new AIActionHolder()
                            {
                                ActionIdentifier = "CompleteIntegerList",
                                Arguments = new object[] { new List<int> { 0, i, 1, 1, j, 0} }
                            });
                            actions.Add(new AIActionHolder()
                            {
                                ActionIdentifier = "CompleteIntegerList",
                                Arguments = new object[] { new List<int> { 1, i, 1, 0, j, 0} }
                            });
                        }
                        else
                        {
                            if (i == j)
                                continue;

                            actions.Add(new AIActionHolder()
                            {
                                ActionIdentifier = "CompleteIntegerList",
                                Arguments = new object[] { new List<int> { 0, i, 1, j } }
                            });
                            actions.Add(new AIActionHolder()
                            {
                                ActionIdentifier = "CompleteIntegerList",
                                Arguments = new object[] { new List<int> { 1, i, 0, j } }
                            });
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < game.StockPiles.Length; i++)
                {
                    actions.Add(new AIActionHolder()
                    {
                        ActionIdentifier = "CompleteIntegerList",
                        Arguments = new object[] { new List<int> { 0, i } }
                    });
                }
            }

            return actions;
        }

        /// <summary>
        /// Each investor is offered by its position in the given list.
        /// </summary>
        public static List<AIActionHolder> GetAllSelectInvestorPriorityActions(Guid playerId, List<InvestorType> investors, Game game)
        { 
            var actions = new List<AIActionHolder>();

            foreach (var inv in investors)
            {
                actions.Add(new AIActionHolder()
                {
                    ActionIdentifier = "CompleteInteger",
                    Arguments = new object[] { investors.IndexOf(inv) }
                });
            }

            return actions;
        }

        /// <summary>
        /// Enumerates every way to sell shares. For each stock it picks a split count from 0 to the
        /// number held, then a regular count from 0 to the regular shares held plus the split count
        /// chosen for that stock. Each list holds six regular counts followed by six split counts.
        /// The result size is the product across all stocks. For example, one split and one regular
        /// share in stock 0 and nothing else gives 2 + 3 = 5 lists.
        /// </summary>
        public static List<AIActionHolder> GetAllSellingActions(Guid playerId, Game game)
        {
            var actions = new List<AIActionHolder>();
            var player = game.Players[playerId];

            var playerIndex = game.PlayerGuidsSorted.IndexOf(playerId);

            for (int s0split = 0; s0split <= player.NumberSplitShares[playerIndex][0]; s0split++)
            {
                for (int s1split = 0; s1split <= player.NumberSplitShares[playerIndex][1]; s1split++)
                {
                    for (int s2split = 0; s2split <= player.NumberSplitShares[playerIndex][2]; s2split++)
                    {
                        for (int s3split = 0; s3split <= player.NumberSplitShares[playerIndex][3]; s3split++)
                        {
                            for (int s4split = 0; s4split <= player.NumberSplitShares[playerIndex][4]; s4split++)
                            {
                                for (int s5split = 0; s5split <= player.NumberSplitShares[playerIndex][5]; s5split++)
                                {

                                    // The upper bound grows with s0split, so each split share
                                    // chosen allows one more regular share to be sold for the same
                                    // stock. The same pattern repeats for stocks 1 to 5.
                                    for (int s0reg = 0; s0reg <= s0split + player.NumberRegularShares[playerIndex][0]; s0reg++)
                                    {
                                        for (int s1reg = 0;
                                            s1reg <= s1split + player.NumberRegularShares[playerIndex][1];
                                            s1reg++)
                                        {
                                            for (int s2reg = 0;
                                                s2reg <= s2split + player.NumberRegularShares[playerIndex][2];
                                                s2reg++)
                                            {
                                                for (int s3reg = 0;
                                                    s3reg <= s3split + player.NumberRegularShares[playerIndex][3];
                                                    s3reg++)
                                                {
                                                    for (int s4reg = 0;
                                                        s4reg <= s4split + player.NumberRegularShares[playerIndex][4];
                                                        s4reg++)
                                                    {
                                                        for (int s5reg = 0;
                                                            s5reg <= s5split + player.NumberRegularShares[playerIndex][5];
                                                            s5reg++)
                                                        {

                                                            actions.Add(new AIActionHolder()
                                                            {
                                                                ActionIdentifier = "CompleteIntegerList",
                                                                Arguments = new object[]
                                                                {
                                                                    new List<int>
                                                                    {
                                                                        s0reg, s1reg, s2reg, s3reg, s4reg, s5reg, s0split,
                                                                        s1split, s2split, s3split, s4split, s5split
                                                                    }
                                                                }
                                                            });
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return actions;
        }

        /// <summary>
        /// Offers -1, then every pile index from 0 to StockPiles.Length − 1.
        /// </summary>
        public static List<AIActionHolder> GetAllWiseWarrenActions(Guid playerId, Game game)
        {
            var actions = new List<AIActionHolder>();

    
            for (int i = -1; i < game.StockPiles.Length; i++)
            {
                actions.Add(new AIActionHolder()
                {
                    ActionIdentifier = "CompleteInteger",
                    Arguments = new object[] { i }
                });
            }

            return actions;
        }
        /// <summary>
        /// Turns a chosen holder into a call on the message manager. Arguments must be an object
        /// array laid out exactly as the enumerators above build it. Stock indices are cast to
        /// StockType, and any cast that does not match throws InvalidCastException. An unknown
        /// identifier throws.
        /// </summary>
        public static void CallActualAction(Guid playerId, AIActionHolder actionHolder, ISXPMessageManager messageManager)
        {
            switch (actionHolder.ActionIdentifier)
            {
                case "CleverChanda":
                    messageManager.RequestCleverChanda(playerId, (StockType)((object[])actionHolder.Arguments)[0],
                        (StockType)((object[])actionHolder.Arguments)[1], (bool)((object[])actionHolder.Arguments)[2]);
                    break;
                case "CompleteInteger":
                    messageManager.RequestCompleteInteger(playerId, (int)((object[])actionHolder.Arguments)[0]);
                    break;
                case "CompleteIntegerList":
                    messageManager.RequestCompleteIntegerList(playerId, (List<int>)((object[])actionHolder.Arguments)[0]);
                    break;
                case "CrazyCramer":
                    messageManager.RequestCrazyCramer(playerId, (StockType)((object[])actionHolder.Arguments)[0], (bool)((object[])actionHolder.Arguments)[1]);
                    break;
                case "EndTurn":
                    messageManager.RequestEndTurn(playerId);
                    break;
                case "MayKnowMartha":
                    messageManager.RequestMayKnowMartha(playerId, (Guid)((object[])actionHolder.Arguments)[0], (int)((object[])actionHolder.Arguments)[1]);
                    break;
                default:
                    throw new Exception("Unknown identifier");
            }
        }

        /// <summary>
        /// Sets the highest bid level worth offering, and never returns less than minBid. For
        /// example, minBid 2, a best opponent level of 5 and a valuation of 12.0 give
        /// MEEPLE_LEVEL[12] = 4, so the result is max(2, min(5, 4)) = 4. A CunningCarlos holder
        /// would get 3 instead.
        /// </summary>
        public static int MaximumReasonable(int aiPersonality, Game game, Player player, int minBid, bool allButOneClaimed,
            double oppValuation)
        {
            // A minimum of 7 or more is pinned to 7, which is the top level the bid helpers here
            // use.
            if (minBid >= 7)
                return 7;

            // When only one pile is left unclaimed and it can be had for 0, the AI caps its bid at
            // 0.
            if (allButOneClaimed && minBid == 0)
                return 0;

            var maxbid = Math.Max(minBid, MaximumOpponentBidLevel(game, player));

            if (oppValuation < 25.0)
            {
                // The valuation is truncated to an index, and negative values clamp to 0. Because
                // only values below 25 reach this line, the index stays within 0..24, which is the
                // table's length.
                maxbid = Math.Max(minBid, Math.Min(maxbid, MEEPLE_LEVEL[(int) Math.Max(0, oppValuation)]));
            }

            if (player.Investors.Contains(InvestorType.CunningCarlos))
                maxbid = Math.Max(minBid, maxbid - 1);

            return maxbid;
        }

        /// <summary>
        /// Maps a truncated valuation to a bid cap. Valuations 1–2 give 1, 3–5 give 2, 6–9 give 3,
        /// 10–14 give 4, 15–19 give 5 and 20–24 give 6.
        /// </summary>
        private static readonly int[] MEEPLE_LEVEL = new int[]
        {
            0,
            1, 1, 2, 2, 2,
            3, 3, 3, 3, 4,
            4, 4, 4, 4, 5,
            5, 5, 5, 5, 6,
            6, 6, 6, 6
        };


        /// <summary>
        /// Highest cash held by any opponent. It is 0 when there are no opponents or none has
        /// positive cash.
        /// </summary>
        public static int MaximumOpponentCash(Game game, Player player)
        {
            var mOppCash = 0;
            foreach (var kv in game.Players)
            {
                if (kv.Value.Cash > mOppCash && kv.Value.Id != player.Id)
                    mOppCash = kv.Value.Cash;
            }

            return mOppCash;
        }

        /// <summary>
        /// Writes the best level any opponent can afford into highestNeededBid. It then reports
        /// whether the player can match it, counting one extra level for CunningCarlos that is only
        /// added below 7.
        /// </summary>
        public static bool MyBidCanBeHighest(Game game, Player player, ref int highestNeededBid)
        {
            var maxBid = MaximumBidLevel(game, player);

            if (maxBid < 7 && player.Investors.Contains(InvestorType.CunningCarlos))
                maxBid++;

            highestNeededBid = MaximumOpponentBidLevel(game, player);

            return maxBid >= highestNeededBid;
        }

        /// <summary>
        /// Requires the player's best affordable level to be strictly higher than the best opponent
        /// level. That opponent level is raised by one if any opponent holds CunningCarlos.
        /// </summary>
        public static bool CanAlwaysOutbid(Game game, Player player)
        {
        
            var maxbid = MaximumBidLevel(game, player);
            var maxOppBid = MaximumOpponentBidLevel(game, player);

            if (OpponentHasInvestor(game, player.Id, InvestorType.CunningCarlos))
                maxOppBid++;

            return maxbid > maxOppBid;
        }

        public static bool OpponentHasInvestor(Game game, Guid currentPlayerId, InvestorType invest)
        {
            foreach (var plyr in game.Players.Values)
            {
                if (plyr.Id == currentPlayerId)
                    continue;

                if (plyr.Investors.Contains(invest))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks levels from 7 down to 1 and returns the first the player can afford, or 0 if
        /// none. Under TwoPlayers it adds the cost of one other owned pile, skipping
        /// overridePileIndex. The CunningCarlos bonus applies only when a pile index is given, and
        /// is capped at 7.
        /// </summary>
        public static int MaximumBidLevel(Game game, Player player, int overridePileIndex = -1)
        {
            for (var l = 7; l > 0; l--)
            {
                var cost = GameComponentsController.GetBidCost(l, player);
                if (game.OptionalRules[(int)OptionalRules.TwoPlayers]) //Double Pay
                {
                    for (int i = 0; i < game.StockPileBids.Length; i++)
                    {
                        if (i == overridePileIndex)
                            continue;

                        if (game.StockPileBids[i].Owner == player.Id)
                        {
                            cost +=
                                GameComponentsController.GetBidCost(game.StockPileBids[i].CurrentMeeplePlace, player);
                            break;
                        }
                    }
                }
                if (cost <= player.Cash)
                {
                    return Math.Min(7, l + (overridePileIndex >= 0 && player.Investors.Contains(InvestorType.CunningCarlos) ? 1 : 0));
                }
            }

            return 0;
        }

        /// <summary>
        /// Best level among opponents still able to bid, where overridePileIndex is the pile being
        /// contested. It returns as soon as any opponent reaches 7.
        /// </summary>
        public static int MaximumOpponentBidLevelIncludingCarlos(Game game, Player player, int overridePileIndex)
        {
            var playerids = new List<Guid>(game.PlayerGuidsSorted);
            playerids.Remove(player.Id);

            // Without TwoPlayers, an opponent who already owns a pile other than the contested one
            // is dropped from the list. Removing an id that is no longer in the list changes
            // nothing.
            if (!game.OptionalRules[(int)OptionalRules.TwoPlayers]) //variant 3 - Double pay. If not enabled, players with bids somewhere cant bid
            {
                for (int i = 0; i < game.StockPileBids.Length; i++)
                {
                    if (i == overridePileIndex)
                        continue;

                    var pile = game.StockPileBids[i];
                    if (pile.Owner != Guid.Empty)
                        playerids.Remove(pile.Owner);
                }
            }
            

            var maxBid = 0;

            foreach (var opponentId in playerids)
            {
                var b = MaximumBidLevel(game, game.Players[opponentId], overridePileIndex);

                if (b == 7)
                    return 7;

                if (b > maxBid)
                    maxBid = b;
            }

            return maxBid;
        }

        /// <summary>
        /// Calls MaximumBidLevel with no pile index, so no Carlos bonus and no pile exclusion apply
        /// here. It returns early at 7 because no level is higher.
        /// </summary>
        public static int MaximumOpponentBidLevel(Game game, Player player)
        {
            var maxBid = 0;

            foreach (var kv in game.Players)
            {
                if (kv.Value.Id == player.Id)
                    continue;

                var b = MaximumBidLevel(game, kv.Value);

                if (b == 7)
                    return 7;

                if (b > maxBid)
                    maxBid = b;
            }

            return maxBid;
        }

        /// <summary>
        /// True if any single opponent could close out the pile at pileIndex.
        /// </summary>
        public static bool OpponentCanCloseOut(Game game, Player currentPlayer, int pileIndex)
        {
            foreach (var kv in game.Players)
            {
                if (kv.Value.Id == currentPlayer.Id)
                    continue;

                if (CanCloseOutPile(game, kv.Value, pileIndex))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A pile already at 7 cannot be closed out. A pile at 6 with a Carlos blocker cannot be
        /// closed out either. Players with less than 20 cash are ruled out before any price is
        /// looked up.
        /// </summary>
        public static bool CanCloseOutPile(Game game, Player player, int pileIndex)
        {
            var pile = game.StockPileBids[pileIndex];

            if (pile.CurrentMeeplePlace == 7)
                return false;

            if (pile.CurrentMeeplePlace == 6 && pile.CunningCarlosBlocker)
                return false;

            if (player.Cash < 20)
                return false;

            // The level needed is 7, except that a CunningCarlos holder facing a pile below 6 is
            // priced at level 6.
            var bidlevel = (pile.CurrentMeeplePlace >= 6 || !player.Investors.Contains(InvestorType.CunningCarlos)) ? 7 : 6;

            var bidcost = GameComponentsController.GetBidCost(bidlevel, player);
            // Same TwoPlayers surcharge as in MaximumBidLevel: the bid cost of the first other
            // pile this player owns is added.
            if (game.OptionalRules[(int)OptionalRules.TwoPlayers]) //Double Pay
            {
                for (int i = 0; i < game.StockPileBids.Length; i++)
                {
                    if (i == pileIndex)
                        continue;

                    if (game.StockPileBids[i].Owner == player.Id)
                    {
                        bidcost += GameComponentsController.GetBidCost(game.StockPileBids[i].CurrentMeeplePlace, player);
                        break;
                    }
                }
            }
            return bidcost <= player.Cash;
        }

        /// <summary>
        /// True only for a CunningCarlos holder whose desired level is at least 1 and more than one
        /// above the pile's place. For example, a desired 5 is true against place 3 but false
        /// against place 4.
        /// </summary>
        public static bool CanBidCheaperWithCarlos(Game game, Player player, int pileIndex, int desiredBidLevel)
        {
            if (player.Investors.Contains(InvestorType.CunningCarlos) && desiredBidLevel >= 1)
            {
                var pile = game.StockPileBids[pileIndex];
                return (pile.CurrentMeeplePlace < desiredBidLevel - 1);
            }
            return false;
        }


        /// <summary>
        /// Without the volatility variant (OptionalRules.AdvancedBoard) every stock moves at 1.0. Otherwise
        /// the multiplier is looked up by stock index, which must be 0..5.
        /// </summary>
        public static double StockVolitility(Game game, StockType type, bool up)
        {
            if (!game.OptionalRules[(int)OptionalRules.AdvancedBoard])
                return 1.0;

            return up ? VOLITILITY_MULT_UP[(int)type] : VOLITILITY_MULT_DOWN[(int)type];
        }

        /// <summary>
        /// Same lookup as the StockType overload, for callers holding a plain index. An index
        /// outside 0..5 throws IndexOutOfRangeException when AdvancedBoard is on.
        /// </summary>
        public static double StockVolitility(Game game, int type, bool up)
        {
            if (!game.OptionalRules[(int)OptionalRules.AdvancedBoard])
                return 1.0;

            return up ?  VOLITILITY_MULT_UP[type] : VOLITILITY_MULT_DOWN[type];
        }
    }
}
