/*
 * Builds the card decks, the forecast dice and the lookup tables of the game, and applies the
 * bookkeeping for money, fees, commodities, shares and action cards. Most share and action-card
 * changes loop over every player, because each Player keeps its own view of every player's
 * holdings. That view is NumberRegularShares[owner][type], with an Unknown slot for cards that
 * viewer cannot identify, plus HasNoShares flags for types the viewer can rule out. Owner indexes
 * are positions in game.PlayerGuidsSorted. Random draws come from game.RandGenerator, and results
 * reach players through ISXPMessageManager calls made after the state has changed.
 */
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace garvoVo.Logic.SXP.Controller
{
    /// <summary>
    /// Holds no per-game state of its own; apart from the static tables below, every method reads
    /// and changes only the Game, Player and card objects passed in.
    /// </summary>
    public static class GameComponentsController
    {
        /// <summary>
        /// Builds an unshuffled deck of 80 cards in insertion order: 60 stock cards and 20 fee and
        /// action cards. Each card gets its own empty KnownBy list, so revealing one card to a
        /// player never marks another card as known.
        /// </summary>
        public static List<StockpileCard> CreateMarketDeck()
        {
            List<StockpileCard> deck = new List<StockpileCard>();

            // Ten passes of six stock types give ten cards of each type.
            for (int i = 0; i < 10; i++)
            {
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Stock, CommodityType = CommodityType.None, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.AmericanAutomotive });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Stock, CommodityType = CommodityType.None, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.BottomlineBank });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Stock, CommodityType = CommodityType.None, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.CosmicComputers });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Stock, CommodityType = CommodityType.None, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.EpicElectric });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Stock, CommodityType = CommodityType.None, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.LeadingLaboratories });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Stock, CommodityType = CommodityType.None, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.StanfordSteel });
            }

            // Four passes of five cards give four of each fee size and four each of StockBoom and
            // StockBust, which makes twenty cards.
            for (int i = 0; i < 4; i++)
            {
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Fee, CommodityType = CommodityType.None, FeeType = FeeType.F1K, KnownBy = new List<Guid>(), StockType = StockType.None });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Fee, CommodityType = CommodityType.None, FeeType = FeeType.F2K, KnownBy = new List<Guid>(), StockType = StockType.None });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Fee, CommodityType = CommodityType.None, FeeType = FeeType.F3K, KnownBy = new List<Guid>(), StockType = StockType.None });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.StockBoom, CardType = CardType.Action, CommodityType = CommodityType.None, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.None });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.StockBust, CardType = CardType.Action, CommodityType = CommodityType.None, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.None });
            }

            return deck;
        }

        /// <summary>
        /// Looks up a fixed cash amount for an investor, with smallvalue choosing the first or the
        /// second column of the table. An investor without a case here throws, so a new
        /// InvestorType needs a case added before it can be dealt.
        /// </summary>
        public static int GetInvestorCash(InvestorType investor, bool smallvalue)
        {
            switch (investor)
            {
                case InvestorType.AgileAna:
                    return smallvalue ? 12 : 15;
                case InvestorType.BillionaireBill:
                    return smallvalue ? 35 : 32;
                case InvestorType.BrokerBernie:
                    return smallvalue ? 16 : 16;
                case InvestorType.CleverChanda:
                    return smallvalue ? 9 : 14;
                case InvestorType.CrazyCramer:
                    return smallvalue ? 12 : 18;
                case InvestorType.CunningCarlos:
                    return smallvalue ? 6 : 15;
                case InvestorType.DividendDeborah:
                    return smallvalue ? 14 : 20;
                case InvestorType.DaringDangote:
                    return smallvalue ? 7 : 18;
                case InvestorType.DiscountDonald:
                    return smallvalue ? 4 : 13;
                case InvestorType.GoldenGraham:
                    return smallvalue ? 6 : 16;
                case InvestorType.LucrativeLi:
                    return smallvalue ? 20 : 20;
                case InvestorType.MaverickMark:
                    return smallvalue ? 22 : 25;
                case InvestorType.MayknowMartha:
                    return smallvalue ? 20 : 22;
                case InvestorType.SecretiveStuart:
                    return smallvalue ? 16 : 22;
                case InvestorType.TacticalTalal:
                    return smallvalue ? 18 : 20;
                case InvestorType.WiseWarren:
                    return smallvalue ? 23 : 20;
                default:
                    throw new Exception("Dont know investor: " + investor);
            }
        }


        /// <summary>
        /// The bond cost falls by one for each extra player, from 7 with two players to 4 with
        /// five. Any other player count throws, so the game supports only 2 to 5 players.
        /// </summary>
        public static int GetBondCost(Game game)
        {
            switch (game.Players.Count)
            {
                case 2:
                    return 7;
                case 3:
                    return 6;
                case 4:
                    return 5;
                case 5:
                    return 4;
                default:
                    throw new Exception("Invalid player cound");
            }
        }

        /// <summary>
        /// Rolls all six forecast dice once. Entry i of the result comes from die i, so the list
        /// order matches the rows of ForcastDice. Next(6) is used as a face index into the six
        /// faces of that row.
        /// </summary>
        public static List<ForecastType> RollForcastDice(Game game)
        {
            var result = new List<ForecastType>();
            for (int i = 0; i < 6; i++)
            {
                result.Add(ForcastDice[i][game.RandGenerator.Next(6)]);
            }
            return result;
        }


        /// <summary>
        /// Builds 25 commodity cards: 4 Cattle, 4 Corn, 3 NaturalGas, 3 Oil, 2 Platinum, 2 Gold and
        /// 7 Taxes. The deck is then shuffled, unlike CreateMarketDeck.
        /// </summary>
        public static List<StockpileCard> CreateSuffledCommerceDeck(Game game)
        {
            List<StockpileCard> deck = new List<StockpileCard>();
            for (int i = 0; i < 4; i++)
            {
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Commodity, CommodityType = CommodityType.Cattle, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.None });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Commodity, CommodityType = CommodityType.Corn, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.None });
            }
            for (int i = 0; i < 3; i++)
            {
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Commodity, CommodityType = CommodityType.NaturalGas, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.None });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Commodity, CommodityType = CommodityType.Oil, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.None });
            }
            for (int i = 0; i < 2; i++)
            {
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Commodity, CommodityType = CommodityType.Platinum, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.None });
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Commodity, CommodityType = CommodityType.Gold, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.None });
            }
            for (int i = 0; i < 7; i++)
            {
                deck.Add(new StockpileCard { ActionCardType = ActionCardType.None, CardType = CardType.Commodity, CommodityType = CommodityType.Taxes, FeeType = FeeType.None, KnownBy = new List<Guid>(), StockType = StockType.None });
            }
            // Shuffles by sorting on a random key drawn once per card, since OrderBy computes each
            // key a single time. The shuffle therefore depends only on the state of
            // game.RandGenerator.
            return deck.OrderBy(a => (game.RandGenerator.Next())).ToList();
        }

        /// <summary>
        /// Six dice of six faces each. RollForcastDice indexes them as [die][face], so every row
        /// must keep exactly six entries.
        /// </summary>
        public static ForecastType[][] ForcastDice = new ForecastType[][]
        {
            new ForecastType[]{ForecastType.Bust1,ForecastType.Bust1,ForecastType.Bust2,ForecastType.Bust2,ForecastType.Bust2,ForecastType.Bust3},
             new ForecastType[]{ForecastType.Grow1,ForecastType.Grow2,ForecastType.Grow2,ForecastType.Grow3,ForecastType.Dividend3,ForecastType.Dividend3},
            new ForecastType[]{ForecastType.Bust1,ForecastType.Grow1,ForecastType.Grow2,ForecastType.Grow3,ForecastType.Dividend2,ForecastType.Dividend2},
            new ForecastType[]{ForecastType.Grow4,ForecastType.Grow4,ForecastType.Grow4,ForecastType.Grow3,ForecastType.Grow3,ForecastType.Grow5},
              new ForecastType[]{ForecastType.Bust2,ForecastType.Bust2,ForecastType.Bust2,ForecastType.Bust3,ForecastType.Bust3,ForecastType.Bust4},
              new ForecastType[]{ForecastType.Grow1,ForecastType.Grow2,ForecastType.Grow2,ForecastType.Bust2,ForecastType.Dividend1,ForecastType.Dividend1}};


        /// <summary>
        /// Returns the price of the next bid on a stockpile. It returns 0 while no one owns the
        /// stockpile, and -1 when the next place would be past place 7, which means no further bid
        /// is possible. For example, a meeple on place 5 with the CunningCarlos blocker skips to
        /// place 7 and costs 25. A meeple on place 6 with the blocker reaches 8 and gets -1.
        /// </summary>
        public static int GetNextBidCost(StockpileBid stockpile, Player player)
        {
            if (stockpile.Owner == Guid.Empty) return 0;
            int index = stockpile.CurrentMeeplePlace + 1;
            if (stockpile.CunningCarlosBlocker) index++;
            // The cap at 8 keeps GetBidCost within its accepted range of -1 to 7.
            if (index >= 8)
            {
                return -1;
            }
            else
            {
                return GetBidCost(index, player);
            }
        }
        /// <summary>
        /// Maps a meeple place to a bid cost along the curve 0, 1, 3, 6, 10, 15, 20, 25. A player
        /// holding DiscountDonald pays the price of the place one step lower, so place 3 costs 3
        /// instead of 6. A null player gets no discount.
        /// </summary>
        public static int GetBidCost(int meepleindex, Player player)
        {
            int index = meepleindex;
            if (player != null && player.Investors.Contains(InvestorType.DiscountDonald)) index--;
            switch (index)
            {
                // Case -1 exists only for a discounted bid on place 0, which stays free.
                case -1:
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 3;
                case 3:
                    return 6;
                case 4:
                    return 10;
                case 5:
                    return 15;
                case 6:
                    return 20;
                case 7:
                    return 25;
                // Places above 7 throw, and so does a place below 0, or below -1 with the
                // discount. Callers must cap the index as GetNextBidCost does.
                default:
                    throw new Exception("Meeple shouldnt be here");

            }
        }

        /// <summary>
        /// Income for one set of distinct commodities, indexed by the set size from 0 to 6. For
        /// example, a set of 3 pays 15.
        /// </summary>
        private static int[] CommodityIncome = new int[]
        {
            0,
            3,
            8,
            15,
            24,
            35,
            48
        };

        /// <summary>
        /// Tax cost indexed by the number of Taxes cards held, from 0 to 7. The values are negative
        /// so the caller can add them to Cash.
        /// </summary>
        private static int[] TaxValue = new int[]
        {
            0,
            -2,
            -6,
            -12,
            -20,
            -30,
            -42,
            -56
        };

        /// <summary>
        /// Settles every outstanding fee card of the player at once. Each F3K, F2K or F1K card
        /// moves cash by 3, 2 or 1. The cash is deducted normally, but it is credited instead when
        /// the player holds BrokerBernie. For example, one F3K and two F1K fees cost 5, or earn 5
        /// with BrokerBernie.
        /// </summary>
        public static void PayUnpaidFees(Player player, Game game, ISXPMessageManager messageManager)
        {

            //Pay open fees
            bool unpaidfees = false;
            foreach (var fee in player.UnpaidFees)
            {
                if (fee > 0)
                {
                    unpaidfees = true;
                    break;
                }
            }

            // The early return skips all messages, including the BrokerBernie trigger, when
            // nothing is owed.
            if (!unpaidfees) return;

            int money = 0;
            // Counts the cards settled per fee size, indexed by (int)FeeType. This requires F1K,
            // F2K and F3K to map to 0 to 2.
            int[] amountpaid = new int[3];

            for (int i = 0; i < player.UnpaidFees[(int)FeeType.F3K]; i++)
            {
                if (player.Investors.Contains(InvestorType.BrokerBernie))
                {
                    money += 3;
                    amountpaid[(int)FeeType.F3K]++;
                }
                else
                {
                    money -= 3;
                    amountpaid[(int)FeeType.F3K]++;
                }
            }

            for (int i = 0; i < player.UnpaidFees[(int)FeeType.F2K]; i++)
            {
                if (player.Investors.Contains(InvestorType.BrokerBernie))
                {
                    money += 2;
                    amountpaid[(int)FeeType.F2K]++;
                }
                else
                {
                    money -= 2;
                    amountpaid[(int)FeeType.F2K]++;
                }
            }

            for (int i = 0; i < player.UnpaidFees[(int)FeeType.F1K]; i++)
            {
                if (player.Investors.Contains(InvestorType.BrokerBernie))
                {
                    money++;
                    amountpaid[(int)FeeType.F1K]++;
                }
                else
                {
                    money--;
                    amountpaid[(int)FeeType.F1K]++;
                }
            }

            // Each loop settles every card it counts, so subtracting the counts brings the
            // UnpaidFees entries to zero. Cash gets no lower bound here.
            player.Cash += money;
            for (int i = 0; i < amountpaid.Length; i++)
            {
                player.UnpaidFees[i] -= amountpaid[i];
            }

            // The trigger is recorded and shown every time this method settles fees for a
            // BrokerBernie holder.
            if (player.Investors.Contains(InvestorType.BrokerBernie))
            {
                game.InvestorsTriggered.Add(InvestorType.BrokerBernie);
                messageManager.DisplayInvestorTriggered(player.Id, InvestorType.BrokerBernie);
            }

            // Money is passed signed, so negative means paid and positive means received.
            messageManager.DisplayPaidFees(money, amountpaid, player.Investors.Contains(InvestorType.BrokerBernie));
        }



        /// <summary>
        /// Removes one regular share of stockType from the player at indexofplayer in every
        /// viewer's record. A viewer that has seen such a share loses it from that type. Otherwise
        /// the viewer loses one from its Unknown slot, since the removed card must be one of the
        /// hidden ones. A count that would go below zero throws.
        /// </summary>
        public static void RemoveStockFromNormal(int indexofplayer, StockType stockType, Game game)
        {
            foreach (var player in game.Players.Values)
            {
                if (player.NumberRegularShares[indexofplayer][(int)stockType] > 0)
                {
                    player.NumberRegularShares[indexofplayer][(int)stockType]--;
                    if (player.NumberRegularShares[indexofplayer][(int)stockType] < 0) throw new Exception("Negative shares");
                }
                else
                {
                    player.NumberRegularShares[indexofplayer][(int)StockType.Unknown]--;
                    if (player.NumberRegularShares[indexofplayer][(int)StockType.Unknown] < 0) throw new Exception("Negative shares");
                }
                // When a viewer has no known and no hidden shares left for this owner, it can be
                // certain the owner holds none of this type.
                if (player.NumberRegularShares[indexofplayer][(int)stockType] == 0 && player.NumberRegularShares[indexofplayer][(int)StockType.Unknown] == 0) player.HasNoShares[indexofplayer][(int)stockType] = true;
            }
        }



        /// <summary>
        /// Removes amount shares one at a time through RemoveStockFromNormal. Afterwards it marks
        /// the type as absent for every viewer, because removing all the owner's shares of that
        /// type makes the result public even to viewers who tracked them as Unknown. An amount of 0
        /// still sets the flags.
        /// </summary>
        public static void RemoveAllStockFromNormal(int indexofplayer, StockType stockType, Game game, int amount)
        {
            for (int i = 0; i < amount; i++) RemoveStockFromNormal(indexofplayer, stockType, game);
            foreach (var player in game.Players.Values)
            {
                player.HasNoShares[indexofplayer][(int)stockType] = true;
            }
        }



        /// <summary>
        /// Split shares are counted by type for every viewer with no Unknown slot, so they are
        /// known to all players.
        /// </summary>
        public static void AddStockToSplit(int indexofplayer, StockType stockType, Game game)
        {
            foreach (var player in game.Players.Values)
            {
                player.NumberSplitShares[indexofplayer][(int)stockType]++;
            }
        }


        /// <summary>
        /// Turns one split share back into one regular share of the same type for every viewer. The
        /// regular share goes straight to the known type slot, because the split share's type was
        /// already public.
        /// </summary>
        public static void TransferStockFromSplitToNormal(int indexofplayer, StockType stockType, Game game)
        {
            foreach (var player in game.Players.Values)
            {
                player.NumberSplitShares[indexofplayer][(int)stockType]--;
                player.NumberRegularShares[indexofplayer][(int)stockType]++;
                if (player.NumberSplitShares[indexofplayer][(int)stockType] < 0) throw new Exception("Negative shares");
            }
        }

        /// <summary>
        /// Checks the player's record of its own hand, at its position in PlayerGuidsSorted, so
        /// hidden cards are never involved. Only action-card slots 0 and 1 are examined.
        /// </summary>
        public static bool PlayerHasActionCards(Player player, Game game)
        {
            for (int i = 0; i < 2; i++)
            {
                if (player.NumberActionCards[game.PlayerGuidsSorted.IndexOf(player.Id)][i] > 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Decrements the split count for every viewer and throws if any would go below zero.
        /// </summary>
        public static void RemoveStockFromSplit(int indexofplayer, StockType stockType, Game game)
        {
            foreach (var player in game.Players.Values)
            {
                player.NumberSplitShares[indexofplayer][(int)stockType]--;
                if (player.NumberSplitShares[indexofplayer][(int)stockType] < 0) throw new Exception("Negative shares");
            }
        }

        /// <summary>
        /// !!!Not the index of player from list, but from 0-n order of current game setup!!!
        /// </summary>
        public static void RevealRegularStocks(int indexofplayer, StockType stockType, Game game, int amount)
        {
            foreach (var player in game.Players.Values)
            {
                // The hidden slot funds only the shortfall: if the viewer already counts 2 and
                // amount is 5, difference is 3, moved from the Unknown slot to the stock slot. A viewer
                // already at or above amount is left unchanged.
                int difference = amount - player.NumberRegularShares[indexofplayer][(int)stockType];
                if (difference > 0)
                {
                    player.NumberRegularShares[indexofplayer][(int)stockType] += difference;
                    player.NumberRegularShares[indexofplayer][(int)StockType.Unknown] -= difference;
                    // A viewer holding fewer hidden cards than the shortfall cannot account for
                    // the revealed shares, so this throws.
                    if (player.NumberRegularShares[indexofplayer][(int)StockType.Unknown] < 0) throw new Exception("Negative shares");
                }
            }
        }

        /// <summary>
        /// !!!Not the index of player from list, but from 0-n order of current game setup!!!
        /// </summary>
        public static void AddRegularStock(int indexofplayer, StockpileCard card, Game game)
        {
            // Cast once because every viewer updates the same type slot.
            int typeindex = (int)card.StockType;
            foreach (var player in game.Players.Values)
            {
                // The owner and anyone listed in KnownBy record the real stock type; every other
                // viewer only gains an unknown card in the Unknown slot.
                if (game.PlayerGuidsSorted.IndexOf(player.Id) == indexofplayer || card.KnownBy.Contains(player.Id))
                {
                    player.NumberRegularShares[indexofplayer][typeindex]++;
                    player.HasNoShares[indexofplayer][typeindex] = false;

                }
                else
                {
                    player.NumberRegularShares[indexofplayer][(int)StockType.Unknown]++;
                    // A hidden card could be any stock type, so this viewer clears the no-shares
                    // flag for indexes 0 to 5.
                    for (int i = 0; i < 6; i++) player.HasNoShares[indexofplayer][i] = false;
                }
            }
        }

        /// <summary>
        /// !!!Not the index of player from list, but from 0-n order of current game setup!!!
        /// </summary>
        public static void AddRegularStock(int indexofplayer, StockType stockType, bool open, Game game)
        {
            foreach (var player in game.Players.Values)
            {
                if (game.PlayerGuidsSorted.IndexOf(player.Id) == indexofplayer || open)
                {
                    player.NumberRegularShares[indexofplayer][(int)stockType]++;
                    player.HasNoShares[indexofplayer][(int)stockType] = false;

                }
                else
                {
                    player.NumberRegularShares[indexofplayer][(int)StockType.Unknown]++;
                    for (int i = 0; i < 6; i++) player.HasNoShares[indexofplayer][i] = false;
                }
            }
        }

        /// <summary>
        /// Adds money for collected commodities of a player.
        /// All sets are evaluated and money is given.
        /// increments:
        /// 1 -> 3
        /// 2 -> 8
        /// 3 -> 15
        /// 4 -> 24
        /// 5 -> 35
        /// 6 -> 48
        /// </summary>
        public static void EvaluateCommodities(Guid playerId, Game game, ISXPMessageManager messageManager)
        {
            // Pays for commodity sets by repeatedly taking one card of each kind held in slots 0
            // to 5, removing them and paying CommodityIncome for that set size. For example,
            // holdings of 2, 1 and 0 pay 8 for a pair, then 3 for a single, and stop on an empty
            // pass, for 11 in total. Each paid set is shown separately.
            var player = game.Players[playerId];
            int sum = 0;
            while (true)
            {
                List<CommodityType> currentpoolOfCommodities = new List<CommodityType>();
                for (int j = 0; j < 6; j++)
                {
                    if (player.Commodities[j] > 0)
                    {
                        currentpoolOfCommodities.Add((CommodityType)j);
                        player.Commodities[j]--;
                    }
                }

                // Sum is reset on every pass, so it holds the income of the current set, not a
                // running total.
                sum = CommodityIncome[currentpoolOfCommodities.Count];
                if (sum > 0)
                {
                    player.Cash += sum;
                    messageManager.DisplayCommoditySetIncome(playerId, currentpoolOfCommodities, sum);
                }
                else
                {
                    break;
                }
            }
        }


        public static void EvaluateTaxes(Guid playerId, Game game, ISXPMessageManager messageManager)
        {
            var player = game.Players[playerId];
            // The Taxes slot of Commodities holds the tax cards. The table allows 0 to 7 of them, which matches
            // the seven Taxes cards in the commerce deck. Three tax cards cost 12.
            int tax = TaxValue[player.Commodities[(int)CommodityType.Taxes]];
            // With no tax cards the value is 0, so no payment and no message happen. The tax cards
            // stay in Commodities, unlike the commodity cards that EvaluateCommodities removes.
            if (tax < 0)
            {
                player.Cash += tax;
                messageManager.DisplayTaxPayment(playerId, tax);
            }
        }

        /// <summary>
        /// !!!Not the index of player from list, but from 0-n order of current game setup!!!
        /// </summary>
        public static int GetStocksAmount(int playerindex, StockType stockType, Game game)
        {
            int amount = 0;
            // Reads the owner's own record, where every share's real type is known, so the Unknown
            // slot plays no part.
            Player relaventPlayer = game.Players[game.PlayerGuidsSorted[playerindex]];
            amount += relaventPlayer.NumberRegularShares[playerindex][(int)stockType];
            // Each split share counts as two shares. For example, 3 regular and 2 split give 7.
            amount += relaventPlayer.NumberSplitShares[playerindex][(int)stockType] * 2;
            return amount;
        }

        /// <summary>
        /// Removes one action card of cardtype from the player at playerindex in every viewer's
        /// record. A viewer that knows of such a card decrements that slot; a viewer that does not
        /// decrements its Unknown slot, because the played card must have been one of its hidden
        /// cards.
        /// </summary>
        public static void RemoveActionCard(int playerindex, ActionCardType cardtype, Game game)
        {
            //Remove Action Card of player from hand
            for (int i = 0; i < game.PlayerGuidsSorted.Count; i++)
            {
                Player relaventPlayer = game.Players[game.PlayerGuidsSorted[i]];
                if (relaventPlayer.NumberActionCards[playerindex][(int)cardtype] > 0)
                {
                    relaventPlayer.NumberActionCards[playerindex][(int)cardtype]--;
                }
                else
                {
                    relaventPlayer.NumberActionCards[playerindex][(int)ActionCardType.Unknown]--;
                }
            }
        }
    }



}
