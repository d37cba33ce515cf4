/*
 * Connects the game controller to an AI player and logs game events to the console. Prompts for a
 * decision go to the Ai object's Do methods, except end-turn prompts, which wait in a queue. The
 * AI's choices come back in through the Request methods, which forward them to GameLogicController
 * with this instance as the message manager. Display notifications only write a log line when
 * Verbose is true and leave all state alone. The game and Ai properties must both be set before
 * any prompt or request arrives, because almost every method reads game.Players or calls into Ai.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Controller;

namespace garvoVo.Logic.SXP.AI
{
    /// <summary>
    /// Implements ISXPMessageManager in both directions: the Interaction and Display methods take
    /// calls, and the Request methods pass the AI's moves back to the controller. Its only state of
    /// its own is the end-turn queue and its running flag.
    /// </summary>
    public class AIMessageManager : ISXPMessageManager
    {
        /// <summary>
        /// Controls every console write except PrintAiThinking. When false, the Display methods do
        /// nothing at all, and the other methods skip the player-name lookup that the log line
        /// needs.
        /// </summary>
        public bool Verbose = true;
        /// <summary>
        /// Shared game state that is passed to the controller and the AI on every call, and used to
        /// look up player names for logging. Nothing in this class assigns it, so the caller must
        /// set it first.
        /// </summary>
        public Game game { get; set; }

        /// <summary>
        /// The AI that makes the decisions. Every Interaction method calls it at once, except
        /// InteractionEndTurn, which only reaches it through the queue in RunNextQueuedCommand.
        /// </summary>
        public ISXPAI Ai { get; set; }

        /// <summary>
        /// Player ids whose end-turn prompt has not yet been handed to the AI, served first in,
        /// first out. Both InteractionEndTurn and RunNextQueuedCommand touch it.
        /// </summary>
        private Queue<Guid> QueuedCommands = new Queue<Guid>();

        /// <summary>
        /// True only while Ai.DoEndTurn is running. It stops a nested call from starting a second
        /// end turn before the first one returns.
        /// </summary>
        private bool RunningCommand = false;

        /// <summary>
        /// Hands at most one queued end turn to the AI per call. It does nothing when the queue is
        /// empty or a command is already running, so an id queued during a running command stays
        /// queued until RunNextQueuedCommand is called again.
        /// </summary>
        public void RunNextQueuedCommand()
        {
            if (QueuedCommands.Count == 0) return;
            // This check is what makes a call that re-enters from inside Ai.DoEndTurn return at
            // once instead of recursing.
            if (RunningCommand) return;
            RunningCommand = true;
            // The id is dequeued before the AI runs, so a nested InteractionEndTurn adds its own
            // id behind any that remain. For example, with ids A and B queued, A is removed and
            // run, and B waits.
            Ai.DoEndTurn(game, this, QueuedCommands.Dequeue());
            // The flag is cleared only after DoEndTurn returns normally.
            RunningCommand = false;
        }

        #region Requests

        /// <summary>
        /// The Request methods log the AI's choice and pass it to GameLogicController with this
        /// instance as the message manager. The logic of each move lives in the controller, not
        /// here.
        /// </summary>
        public void RequestCleverChanda(Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit)
        {
            // The Name lookup runs only when Verbose is true, so logging is the only reason an
            // unknown playerId would fail at this point.
            if (Verbose) Console.WriteLine("RequestCleverChanda. playerId: {0} stockToUpgrade: {1} stockToDiscard: {2} discardFromSplit: {3} ", game.Players[playerId].Name, stockToUpgrade, stockToDiscard, discardFromSplit);
            GameLogicController.RequestCleverChanda(game, playerId, this, stockToUpgrade, stockToDiscard, discardFromSplit);
        }

        public void RequestCompleteInteger(Guid playerId, int interger)
        {
            if (Verbose) Console.WriteLine("RequestCompleteInteger. playerId: {0} interger: {1} ", game.Players[playerId].Name, interger);
            GameLogicController.RequestCompleteInteger(game, playerId, this, interger);
        }

        /// <summary>
        /// Writes each element itself, because List&lt;int&gt; passed straight to a format string
        /// would print its type name instead of its values.
        /// </summary>
        public void RequestCompleteIntegerList(Guid playerId, List<int> intergerList)
        {
            if (Verbose)
            {
                Console.Write("RequestCompleteIntegerList. playerId: {0} intergerList: ", game.Players[playerId].Name);
                // An empty list prints just the prefix and then a blank line ending.
                foreach (int i in intergerList) Console.Write("{0} ", i);
                Console.WriteLine("");
            }
            GameLogicController.RequestCompleteIntegerList(game, playerId, this, intergerList);
        }

        public void RequestCrazyCramer(Guid playerId, StockType stockToMove, bool moveUp)
        {
            if (Verbose) Console.WriteLine("RequestCrazyCramer. playerId: {0} stockToMove: {1} moveUp: {2} ", game.Players[playerId].Name, stockToMove, moveUp);
            GameLogicController.RequestCrazyCramer(game, playerId, this, stockToMove, moveUp);
        }

        public void RequestEndTurn(Guid playerId)
        {
            if (Verbose) Console.WriteLine("RequestEndTurn. playerId: {0} ", game.Players[playerId].Name);
            GameLogicController.RequestEndTurn(game, playerId, this);
        }

        public void RequestMayKnowMartha(Guid playerId, Guid targetPlayer, int targetIndex)
        {
            if (Verbose) Console.WriteLine("RequestMayKnowMartha. playerId: {0} targetPlayer: {1} targetIndex: {2} ", game.Players[playerId].Name, targetPlayer, targetIndex);
            GameLogicController.RequestMayKnowMartha(game, playerId, this, targetPlayer, targetIndex);
        }
        #endregion

        #region Interactions

        /// <summary>
        /// The Interaction methods log the prompt and give the decision to the matching Ai method,
        /// passing the game, this manager and the player.
        /// </summary>
        public void InteractionActionCard(Guid playerId, bool canUseCrazyCramer, bool canUseCleverChanda)
        {
            if (Verbose) Console.WriteLine("InteractionActionCard. playerId: {0} canUseCrazyCramer: {1} canUseCleverChanda: {2} ", game.Players[playerId].Name, canUseCrazyCramer, canUseCleverChanda);
            Ai.DoActionCard(game, this, playerId, canUseCrazyCramer, canUseCleverChanda);
        }

        public void InteractionBid(Guid playerId)
        {
            if (Verbose) Console.WriteLine("InteractionBid. playerId: {0} ", game.Players[playerId].Name);
            Ai.DoBid(game, this, playerId);
        }

        /// <summary>
        /// Calls the same Ai.DoBid as InteractionBid, so through this class the AI gets the same
        /// call for both kinds of bid.
        /// </summary>
        public void InteractionInvestorBid(Guid playerId)
        {
            if (Verbose) Console.WriteLine("InteractionInvestorBid. playerId: {0} ", game.Players[playerId].Name);
            Ai.DoBid(game, this, playerId);
        }

        public void InteractionBuyBonds(Guid playerId)
        {
            if (Verbose) Console.WriteLine("InteractionBuyBonds. playerId: {0} ", game.Players[playerId].Name);
            Ai.DoBuyBonds(game, this, playerId);
        }

        public void InteractionDividendDeborah(Guid playerId)
        {
            if (Verbose) Console.WriteLine("InteractionDividendDeborah. playerId: {0} ", game.Players[playerId].Name);
            Ai.DoDividendDeborah(game, this, playerId);
        }

        /// <summary>
        /// End-turn prompts are queued instead of handed to the AI straight away, so an end turn
        /// raised while another is still running does not nest inside it.
        /// </summary>
        public void InteractionEndTurn(Guid playerId)
        {
            if (Verbose) Console.WriteLine("InteractionEndTurn. playerId: {0} ", game.Players[playerId].Name);
            // The id is queued before the run attempt, so a call made during a running command is
            // kept rather than lost.
            QueuedCommands.Enqueue(playerId);
            RunNextQueuedCommand();
        }

        public void InteractionMaverickMark(Guid playerId)
        {
            if (Verbose) Console.WriteLine("InteractionMaverickMark. playerId: {0} ", game.Players[playerId].Name);
            Ai.DoMaverickMark(game, this, playerId);
        }

        /// <summary>
        /// investorChoices is passed to the format string whole, so the log shows the list's type
        /// name rather than its entries. The AI still receives the full list.
        /// </summary>
        public void InteractionPickInvestor(Guid playerId, List<InvestorType> investorChoices, int amountToPick)
        {
            if (Verbose) Console.WriteLine("InteractionPickInvestor. playerId: {0} investorChoices: {1} amountToPick: {2} ", game.Players[playerId].Name, investorChoices, amountToPick);
            Ai.DoPickInvestor(game, this, playerId, investorChoices, amountToPick);
        }

        public void InteractionPlaceStockpileCardsAction(Guid playerId, List<StockpileCard> cardstoplace, bool reqhidden)
        {
            if (Verbose) Console.WriteLine("InteractionPlaceStockpileCardsAction. playerId: {0} cardstoplace: {1} reqhidden: {2}", game.Players[playerId].Name, cardstoplace, reqhidden);
            Ai.DoPlaceStockpileCardsAction(game, this, playerId, cardstoplace, reqhidden);
        }

        public void InteractionSelectInvestorPriority(Guid playerId, List<InvestorType> investors)
        {
            if (Verbose) Console.WriteLine("InteractionSelectInvestorPriority. playerId: {0} investors: {1} ", game.Players[playerId].Name, investors);
            Ai.DoSelectInvestorPriority(game, this, playerId, investors);
        }

        public void InteractionSelling(Guid playerId)
        {
            if (Verbose) Console.WriteLine("InteractionSelling. playerId: {0} ", game.Players[playerId].Name);
            Ai.DoSelling(game, this, playerId);
        }

        public void InteractionWiseWarren(Guid playerId)
        {
            if (Verbose) Console.WriteLine("InteractionWiseWarren. playerId: {0} ", game.Players[playerId].Name);
            Ai.DoWiseWarren(game, this, playerId);
        }

        #endregion

        #region Displays

        /// <summary>
        /// Logs the raw playerID rather than a name, so this method never looks anything up in
        /// game.Players.
        /// </summary>
        public void DisplayAddCardToStockpile(int stockPileIndex, StockpileCard stockpileCard, Guid playerID)
        {
            if (Verbose) Console.WriteLine("DisplayAddCardToStockpile. stockPileIndex: {0} stockpileCard: {1} playerId: {2}", stockPileIndex, stockpileCard, playerID);
        }

        public void DisplayAgileAna(Guid playerId, int totalincome, List<StockType> stocktypes)
        {
            if (Verbose) Console.WriteLine("DisplayAgileAna. playerId: {0} totalincome: {1} stocktypes: {2} ", game.Players[playerId].Name, totalincome, stocktypes);
        }

        /// <summary>
        /// Like the other Display methods with no player argument, it needs neither game nor Ai, so
        /// it works even before they are set.
        /// </summary>
        public void DisplayBankruptcy(StockType stockType)
        {
            if (Verbose) Console.WriteLine("DisplayBankruptcy. stockType: {0} ", stockType);
        }

        public void DisplayBid(Guid playerId, int pileindex, int newmeepleindex, bool cunningCarlosBlocker)
        {
            if (Verbose) Console.WriteLine("DisplayBid. playerId: {0} pileindex: {1} newmeepleindex: {2} cunningCarlosBlocker: {3} ", game.Players[playerId].Name, pileindex, newmeepleindex, cunningCarlosBlocker);
        }

        public void DisplayBondsPayout(Guid playerId, int totalincome)
        {
            if (Verbose) Console.WriteLine("DisplayBondsPayout. playerId: {0} totalincome: {1} ", game.Players[playerId].Name, totalincome);
        }

        public void DisplayBondsPurchased(Guid playerId, int totalcost, int bondsamount)
        {
            if (Verbose) Console.WriteLine("DisplayBondsPurchased. playerId: {0} totalcost: {1} bondsamount: {2} ", game.Players[playerId].Name, totalcost, bondsamount);
        }

        public void DisplayChangeActivePlayer(Guid playerId)
        {
            if (Verbose) Console.WriteLine("DisplayChangeActivePlayer. playerId: {0} ", game.Players[playerId].Name);
        }

        public void DisplayChangePhase(GamePhase newPhase)
        {
            if (Verbose) Console.WriteLine("DisplayChangePhase. newPhase: {0} ", newPhase);
        }

        public void DisplayCleverChandaAction(Guid playerId, StockType stockToDiscard, StockType stockToUpgrade, bool discardFromSplit)
        {
            if (Verbose) Console.WriteLine("DisplayCleverChandaAction. playerId: {0} stockToDiscard: {1} stockToUpgrade: {2} discardFromSplit: {3} ", game.Players[playerId].Name, stockToDiscard, stockToUpgrade, discardFromSplit);
        }

        public void DisplayCommoditySetIncome(Guid playerId, List<CommodityType> set, int totalincome)
        {
            if (Verbose) Console.WriteLine("DisplayCommoditySetIncome. playerId: {0} set: {1} totalincome: {2} ", game.Players[playerId].Name, set, totalincome);
        }

        public void DisplayDaringDangoteIncome(Guid playerId, int totalincome)
        {
            if (Verbose) Console.WriteLine("DisplayDaringDangoteIncome. playerId: {0} totalincome: {1} ", game.Players[playerId].Name, totalincome);
        }

        public void DisplayDividendPayout(StockType stockType, int amount)
        {
            if (Verbose) Console.WriteLine("DisplayDividendPayout. stockType: {0} amount: {1} ", stockType, amount);
        }

        public void DisplayEvaluateCommoditiesAndTaxes()
        {
            if (Verbose) Console.WriteLine("DisplayEvaluateCommoditiesAndTaxes. ");
        }

        public void DisplayForecastDiceRolled(List<ForecastType> results)
        {
            if (Verbose) Console.WriteLine("DisplayForecastDiceRolled. results: {0} ", results);
        }

        public void DisplayInvestorTriggered(Guid playerId, InvestorType investorType)
        {
            if (Verbose) Console.WriteLine("DisplayInvestorTriggered. playerId: {0} investorType: {1} ", game.Players[playerId].Name, investorType);
        }

        public void DisplayLostStock(Guid playerId, StockType stockType, int losingregular, int losingsplit)
        {
            if (Verbose) Console.WriteLine("DisplayLostStock. playerId: {0} stockType: {1} losingregular: {2} losingsplit: {3} ", game.Players[playerId].Name, stockType, losingregular, losingsplit);
        }

        public void DisplayMajorityShareholder(StockType stockType, List<Guid> majorityholders, int stockamount, int totalincome)
        {
            if (Verbose) Console.WriteLine("DisplayMajorityShareholder. stockType: {0} majorityholders: {1} stockamount: {2} totalincome: {3} ", stockType, majorityholders, stockamount, totalincome);
        }

        /// <summary>
        /// Overload that itemizes the shares sold by stock index; the other DisplaySoldAllStock
        /// only logs the total. It assumes both arrays have at least six entries, one for each
        /// index from 0 to 5.
        /// </summary>
        public void DisplaySoldAllStock(Guid playerId, int totalincome, int[] regular, int[] split)
        {
            if (Verbose)
            {
                Console.Write("{0} sells ", game.Players[playerId].Name);
                for (int i = 0; i < 6; i++)
                {
                    // A split share counts as two. For example, regular[2] = 3 and split[2] = 1
                    // gives 3 + 2*1 = 5, written as "5 of type 2".
                    int totalstock = regular[i] + 2 * split[i];
                    // Stock types the player sold none of are left out of the line.
                    if (totalstock == 0) continue;
                    // Writes the numeric index i, not a StockType name, and puts no separator
                    // between entries.
                    Console.Write("{0} of type {1}", totalstock, i);
                }
                Console.WriteLine("");
            }
        }

        public void DisplayMaverickMarkAction(Guid playerId, int frompile, int fromcardindex, int topile)
        {
            if (Verbose) Console.WriteLine("DisplayMaverickMarkAction. playerId: {0} frompile: {1} fromcardindex: {2} topile: {3} ", game.Players[playerId].Name, frompile, fromcardindex, topile);
        }

        public void DisplayMayknowMartha(Guid playerId, Guid targetplayer, int targetindex)
        {
            if (Verbose) Console.WriteLine("DisplayMayknowMartha. playerId: {0} targetplayer: {1} targetindex: {2} ", game.Players[playerId].Name, targetplayer, targetindex);
        }

        public void DisplayNewRound(int currentRoundIndex)
        {
            if (Verbose) Console.WriteLine("DisplayNewRound. currentRoundIndex: {0} ", currentRoundIndex);
        }

        public void DisplayPaidFees(int cashfromfee, int[] paidfees, bool brokerbernie)
        {
            if (Verbose) Console.WriteLine("DisplayPaidFees. cashfromfee: {0} paidfees: {1} brokerbernie: {2} ", cashfromfee, paidfees, brokerbernie);
        }

        public void DisplayPickedInvestor(Guid playerId, List<InvestorType> investors)
        {
            if (Verbose) Console.WriteLine("DisplayPickedInvestor. playerId: {0} investors: {1} ", game.Players[playerId].Name, investors);
        }

        public void DisplayPlayerDividend(Guid playerId, StockType stockType, int totalincome, int regulardividends, int doubledividends)
        {
            if (Verbose) Console.WriteLine("DisplayPlayerDividend. playerId: {0} stockType: {1} totalincome: {2} regulardividends: {3} doubledividends: {4} ", game.Players[playerId].Name, stockType, totalincome, regulardividends, doubledividends);
        }

        public void DisplayPlayerForecast(Guid playerId, List<ForecastPair> forecastPairs)
        {
            if (Verbose) Console.WriteLine("DisplayPlayerForecast. playerId: {0} forecastPairs: {1} ", game.Players[playerId].Name, forecastPairs);
        }

        public void DisplayPlayerSoldBonds(Guid playerId, int amount, int totalincome)
        {
            if (Verbose) Console.WriteLine("DisplayPlayerSoldBonds. playerId: {0} amount: {1} totalincome: {2} ", game.Players[playerId].Name, amount, totalincome);
        }

        /// <summary>
        /// Besides logging the forecast, this dumps what each player knows of every player's
        /// holdings. That makes the output grow with the square of the player count.
        /// </summary>
        public void DisplayPublicForecast(ForecastPair publicForecast)
        {
            if (Verbose)
            {
                Console.WriteLine("DisplayPublicForecast. publicForecast: {0} ", publicForecast);
                foreach (Player p in game.Players.Values)
                {
                    // Row i of a player's share tables is labeled with game.PlayerGuidsSorted[i].
                    // PlayerGuidsSorted must therefore have at least as many entries as
                    // NumberRegularShares has rows.
                    for (int i = 0; i < p.NumberRegularShares.Length; i++)
                    {
                        Console.Write("{0} knows about {1}'s : ", p.Name, game.Players[game.PlayerGuidsSorted[i]].Name);
                        // The first six columns print as regular+split pairs. The Unknown column
                        // is then written separately, from the regular table only.
                        for (int j = 0; j < 6; j++)
                            Console.Write("{0}+{1}, ", p.NumberRegularShares[i][j], p.NumberSplitShares[i][j]);
                        // Casting StockType.Unknown to int gives the column that holds shares
                        // whose type the player does not know.
                        Console.WriteLine(p.NumberRegularShares[i][(int)StockType.Unknown]);
                    }
                }
            }
        }

        public void DisplayReceivedStockpile(Guid playerId, int stockpileindex, int cost)
        {
            if (Verbose) Console.WriteLine("DisplayReceivedStockpile. playerId: {0} stockpileindex: {1} cost: {2} ", game.Players[playerId].Name, stockpileindex, cost);
        }

        public void DisplayRevealAndResolveForecast(Guid playerId, bool hidden, ForecastPair pair)
        {
            if (Verbose)
            {
                // Guid.Empty marks a reveal that belongs to no player. Such a call skips the name
                // lookup, which needs a real entry in game.Players.
                if (playerId == Guid.Empty)
                    Console.WriteLine("DisplayRevealAndResolveForecast. hidden: {0} pair: {1} ", hidden, pair);
                else
                    Console.WriteLine("DisplayRevealAndResolveForecast. playerId: {0} hidden: {1} pair: {2} ", game.Players[playerId].Name, hidden, pair);
            }
        }

        /// <summary>
        /// sellorders is formatted as a whole list, so the log shows its type rather than the
        /// individual orders.
        /// </summary>
        public void DisplaySelling(Guid playerId, List<int> sellorders, int totalincome)
        {
            if (Verbose) Console.WriteLine("DisplaySelling. playerId: {0} sellorders: {1} totalincome: {2} ", game.Players[playerId].Name, sellorders, totalincome);
        }

        public void DisplaySellingAllBonds()
        {
            if (Verbose) Console.WriteLine("DisplaySellingAllBonds. ");
        }

        /// <summary>
        /// Overload without per-stock arrays; it only logs the total income of the sale.
        /// </summary>
        public void DisplaySoldAllStock(Guid playerId, int totalincome)
        {
            if (Verbose) Console.WriteLine("DisplaySoldAllStock. playerId: {0} totalincome: {1} ", game.Players[playerId].Name, totalincome);
        }

        public void DisplaySplit(StockType stockType)
        {
            if (Verbose) Console.WriteLine("DisplaySplit. stockType: {0} ", stockType);
        }

        /// <summary>
        /// upgradedregulars, dividendsplit and totalincome are logged as given. This class does no
        /// arithmetic on them.
        /// </summary>
        public void DisplaySplitStocks(Guid playerId, StockType stockType, int upgradedregulars, int dividendsplit, int totalincome)
        {
            if (Verbose) Console.WriteLine("DisplaySplitStocks. playerId: {0} stockType: {1} upgradedregulars: {2} dividendsplit: {3} totalincome: {4} ", game.Players[playerId].Name, stockType, upgradedregulars, dividendsplit, totalincome);
        }

        public void DisplayStartingValues(Guid playerId, int startingcash, StockType startingstock)
        {
            if (Verbose) Console.WriteLine("DisplayStartingValues. playerId: {0} startingcash: {1} startingstock: {2} ", game.Players[playerId].Name, startingcash, startingstock);
        }

        public void DisplayStartTutorial(int index)
        {
            if (Verbose) Console.WriteLine("DisplayStartTutorial. index: {0} ", index);
        }

        public void DisplayStockMoved(StockType stockType, int amount, bool moveup)
        {
            if (Verbose) Console.WriteLine("DisplayStockMoved. stockType: {0} amount: {1} moveup: {2} ", stockType, amount, moveup);
        }

        public void DisplayTaxPayment(Guid playerId, int totalincome)
        {
            if (Verbose) Console.WriteLine("DisplayTaxPayment. playerId: {0} totalincome: {1} ", game.Players[playerId].Name, totalincome);
        }

        /// <summary>
        /// scoreorder holds player ids in score order. It is logged as a list object, with no name
        /// lookups.
        /// </summary>
        public void DisplayVictory(List<Guid> scoreorder)
        {
            if (Verbose) Console.WriteLine("DisplayVictory. scoreorder: {0} ", scoreorder);
        }

        public void DisplayWiseWarrenAction(Guid playerId, int pileindex)
        {
            if (Verbose) Console.WriteLine("DisplayWiseWarrenAction. playerId: {0} pileindex: {1} ", game.Players[playerId].Name, pileindex);
        }

        /// <summary>
        /// Always writes, whatever Verbose is set to, so the AI's reasoning stays visible even when
        /// game logging is turned off.
        /// </summary>
        public void PrintAiThinking(string str)
        {
            Console.WriteLine(str);
        }

        #endregion
    }
}
