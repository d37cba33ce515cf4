/*
 * Computer opponent for a stock-market card game. Each public Do method gathers the legal moves
 * from BaseSXPAI, scores or filters them, and sends one AIActionHolder back through
 * BaseSXPAI.CallActualAction. Methods that depend on sharesDelta or cashDelta first call
 * RefreshStatistics, which sets those per-instance fields from every player's cash and estimated
 * shareholdings. Scoring runs through a chain of valuation helpers, from single cards through
 * stocks, commodities and whole piles. Many choices end in a soft-max roulette draw on the game's
 * random generator. All tuning numbers come from a static table with one row per personality,
 * loaded from CSV by the constructor and shared by every instance. Many helpers append the public
 * forecast to a player's KnownForecasts and remove the last entry before returning, so those calls
 * nest like a stack and must stay paired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using garvoVo.BaseLogic.AI;
using garvoVo.BaseLogic.Helpers;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using Console = System.Console;

namespace garvoVo.Logic.SXP.AI
{
    /// <summary>
    /// The scratch fields cashDelta and sharesDelta are overwritten by each RefreshStatistics call
    /// and then read by the helpers of the same decision. A helper therefore sees the statistics of
    /// whichever call refreshed them last, so the refresh must come before any scoring in each Do
    /// method.
    /// </summary>
    public class StandardAI : ISXPAI, IBaseAi
    {
        #region Tuning parameters

        /// <summary>
        /// Signed square root of how far this player's cash valuation sits above (positive) or
        /// below (negative) a blend of the best and the average cash valuation at the table.
        /// RefreshStatistics sets it, and card placement, Maverick Mark and the selling helpers
        /// read it. Example: sitting 4 below the blend gives −2.
        /// </summary>
        private double cashDelta = 0.0;
        private double[] sharesDelta = new double[6];

        // things we recompute each time (third approximation):
        private double[] stockValuations = new double[6];
        private double[] commodityValuations = new double[7];

        /// <summary>
        /// Static, so every StandardAI instance shares one table indexed [personality,
        /// AI_PARAMETER]. Each constructor call allocates a fresh table and reloads it, replacing
        /// the values that other instances read from then on.
        /// </summary>
        public static double[,] aiParameters;
        /// <summary>
        /// Row count of aiParameters. loadParameters reads exactly NUM_PERSONALITIES ×
        /// NUM_AI_PARAMETERS numbers, and any aiPersonality at or above this value makes every
        /// parameter lookup throw.
        /// </summary>
        public static readonly int NUM_PERSONALITIES=20;
        /// <summary>
        /// Column indices into aiParameters. Members count up from zero, so
        /// POTENTIAL_BANKRUPTCY_MULTIPLIER_0 lands on 26. The explicit CASH_DELTA_TOP_WEIGHT = 30
        /// leaves columns 27 to 29 without names; StockValuation reaches them as
        /// POTENTIAL_BANKRUPTCY_MULTIPLIER_0 plus a stock position of 1 to 3. Counting on from 30,
        /// NUM_AI_PARAMETERS comes out at 39, the number of columns per personality.
        /// </summary>
        public enum AI_PARAMETER
        {
            EXCESS_CASH_VALUE,
            CARLOS_CASH_VALUE,
            FACEDOWN_VALUE_NO_BIDS,
            FACEDOWN_VALUE_BID_BASE,
            FACEDOWN_VALUE_BID_MULTIPLIER,
            FACEDOWN_UNCERTAINTY_NO_BIDS,
            FACEDOWN_UNCERTAINTY_BID_BASE,
            FACEDOWN_UNCERTAINTY_BID_MULTIPLIER,
            BOOM_UNCERTAINTY,
            BUST_UNCERTAINTY,
            COMMODITY_UNCERTAINTY_MULTIPLIER,
            STANDARD_SQUARED_UNCERTAINTY_STOCKS,
            INTRINSIC_ADDER, INTRINSIC_MULTIPLIER,
            SWEET_SPOT_VALUE,
            CRAMER_OWNS_PREMIUM,
            UNCERTAINTY_PRICE_REDUCTION,
            EXTRA_VALUE_PILE_MULTIPLIER,
            EXTRA_FACEDOWN_MULTIPLIER, WIDE_VALUE_FACEDOWN_MULTIPLIER,
            CARD_CHOICE_TEMPERATURE,    // 2p: 10, 3p: 5, 4p: 3, 5p: 2.4, 6p: 2
            MAVERICK_MARK_TEMPERATURE,
            LOW_CASH_PENALTY,
            BOND_THRESHOLD_NORMAL, BOND_THRESHOLD_LI, SELL_MAJORITY_THRESHOLD,
            POTENTIAL_BANKRUPTCY_MULTIPLIER_0,
            /// <summary>
            /// The members before this one must stay at value 29 or below. If more were inserted
            /// above it, two names would share column 30, and every later name would still keep its
            /// numbering from 31.
            /// </summary>
            CASH_DELTA_TOP_WEIGHT = 30,
            SINGLE_STOCK_BEST_THRESHOLD,
            MULTIPLE_PILE_CASH_THRESHOLD,
            MULTIPLE_PILE_ABS_VALUE_MULTIPLIER,
            MULTIPLE_PILE_TOTAL_VALUE_MULTIPLIER,
            EXTRA_VALUE_THRESHOLD,
            /// <summary>
            /// OVERALL_VALUE_SCALAR_BEGIN and OVERALL_VALUE_SCALAR_END are the two ends of the
            /// round-by-round factor that DoBid applies to the pile value all players share.
            /// </summary>
            TWO_P_BOND_THRESHOLD, OVERALL_VALUE_SCALAR_BEGIN, OVERALL_VALUE_SCALAR_END,
            NUM_AI_PARAMETERS 
        }
        #endregion

        #region Helpers
        /// <summary>
        /// MaximumBid indexes this table by cash from 0 to 24 and returns the entry. Example: cash
        /// 7 reads 6 and cash 14 reads 10. MaximumBid handles cash of 25 or more itself and returns
        /// 25 without using the table.
        /// </summary>
        private readonly int[] MAX_BID = {0,1,1,3,3,3,6,6,6,6,10,10,10,10,10,15,15,15,15,15,20,20,20,20,20};
        /// <summary>
        /// Same indexing, for a player who holds Discount Donald. Each entry is one step further
        /// along the same sequence as MAX_BID: cash 0 already gives 1, cash 10 gives 15, and cash
        /// 20 gives 25.
        /// </summary>
        private readonly int[] MAX_BID_DONALD = {1,3,3,6,6,6,10,10,10,10,15,15,15,15,15,20,20,20,20,20,25,25,25,25,25};
        #endregion

        /// <summary>
        /// Row of aiParameters that this instance reads. Its remainder by 3 sets the difficulty,
        /// and a value above 2 makes the personality tricky.
        /// </summary>
        public int aiPersonality;

        /// <summary>
        /// The values follow declaration order 0, 1, 2, which the constructor relies on when it
        /// casts aiPersonality % 3. The code below only ever tests for Hard, so Medium and Easy
        /// both simply skip the Hard-only bids.
        /// </summary>
        private enum DifficultyLevel
        {
            Hard,
            Medium,
            Easy
        }

        /// <summary>
        /// We can instantiate AI at various levels of difficulty. Just for completeness,
        ///  I don't think there will be much use for the "Easy" modes.
        /// </summary>
        private DifficultyLevel difficultyLevel;
        /// <summary>
        /// True for personalities 3 and above. Together with Hard difficulty, it enables the
        /// stealth bid in DoBid.
        /// </summary>
        private bool trickyPersonality;
        /// <summary>
        /// Selects this instance's parameter row and reloads the shared table. With evolving false,
        /// the CSV is read from the resource embedded in the assembly that defines ISXPAI. With
        /// evolving true, it is read as a file from a relative path, so the working directory
        /// decides which file loads. Example: personality 7 gives 7 % 3 = 1 (Medium), and it is
        /// tricky because 7 &gt; 2.
        /// </summary>
        public StandardAI(int personalityNumber, bool evolving)
        {
            this.aiPersonality = personalityNumber;
            aiParameters = new double[NUM_PERSONALITIES,(int)AI_PARAMETER.NUM_AI_PARAMETERS];
            string path = "garvoVo.Logic.SXP.AI.aiParams.csv";
            if (evolving) path = "..\\..\\..\\..\\Logic\\Games\\garvoVo.Logic.SXP\\AI\\aiParams.csv";
            loadParameters(path, !evolving);
            difficultyLevel = (DifficultyLevel) (aiPersonality%3);
            trickyPersonality = (aiPersonality > 2);
        }
        #region Action specific functions
        /// <summary>
        /// Uses an action card or an investor power, trying these in order: a held StockBoom, a
        /// held StockBust, Crazy Cramer, Clever Chanda, and otherwise the only move the list
        /// offers. RefreshStatistics has to run before the stock pickers because they read
        /// sharesDelta.
        /// </summary>
        public void DoActionCard(Game game, ISXPMessageManager messageManager, Guid playerId, bool canUseCrazyCramer, bool canUseCleverChanda)
        {
            List<AIActionHolder> moveList = BaseSXPAI.GetAllActionCardActions(playerId, canUseCrazyCramer, canUseCleverChanda, game);
            Player player = game.Players[playerId];
            AIActionHolder finalAction = new AIActionHolder();

            // Seat index in PlayerGuidsSorted. The per-seat tables such as NumberActionCards,
            // NumberRegularShares and NumberSplitShares are indexed by it.
            int myPosition = game.PlayerGuidsSorted.IndexOf(playerId);
            RefreshStatistics(game, player);
            // Each stock picker writes the score of the stock it returns into this variable. Only
            // the Crazy Cramer branch compares the two scores.
            double cramerValue = 0.0;
            // A boom passes 2 steps to the increase picker, so CausesRiskySplit checks a two-step
            // rise. The Cramer branch below passes 1.
            if (player.NumberActionCards[myPosition][(int) ActionCardType.StockBoom] > 0)
            {
                // making a stock go UP to cash out
                finalAction = new AIActionHolder
                                  {
                                      ActionIdentifier = "CompleteIntegerList",
                                      Arguments =
                                          new object[]
                                              {
                                                  new List<int>()
                                                      {
                                                          (int) ActionCardType.StockBoom,
                                                          StockIndexIWantToIncrease(game, player, ref cramerValue, 2)
                                                      }
                                              }
                                  };
            }
            else if (player.NumberActionCards[myPosition][(int)ActionCardType.StockBust] > 0)
            {
                // making a stock go DOWN to cash out
                finalAction = new AIActionHolder
                                  {
                                      ActionIdentifier = "CompleteIntegerList",
                                      Arguments =
                                          new object[]
                                              {
                                                  new List<int>()
                                                      {
                                                          (int) ActionCardType.StockBust,
                                                          StockIndexIWantToDecrease(game, ref cramerValue, player)
                                                      }
                                              }
                                  };
            }
            else if (canUseCrazyCramer)
            {
                // The best one-step rise is scored first, and its score is copied into Value. This
                // copy is needed because the bust picker called next overwrites cramerValue with
                // its own score.
                finalAction = new AIActionHolder
                                  {
                                      ActionIdentifier = "CrazyCramer",
                                      Arguments =
                                          new object[]
                                              {
                                                  StockIndexIWantToIncrease(game, player, ref cramerValue, 1), true
                                              }
                                  };
                finalAction.Value = cramerValue;
                int bustIndex = StockIndexIWantToDecrease(game, ref cramerValue, player);
                // The bust replaces the boom only when its score is strictly higher; on a tie the
                // boom stands.
                if (cramerValue > finalAction.Value)
                {
                    finalAction = new AIActionHolder
                                      {
                                          ActionIdentifier = "CrazyCramer",
                                          Arguments = new object[] {bustIndex, false}
                                      };
                }
                    
            }
            else if (canUseCleverChanda)
            {
                // want to move my best stock into a good split dividend, if possible...
                // want to move into a stock I have but no one else has (either regular or split dividend)
                // this doesn't need to be done efficiently -- the trivial move is always available!
                double bestValue = -9999.0;
                double worstValue = 9999.0;
                int bestStock = -1;
                int worstStock = -1;
                for (int j = 0; j < 6; j++)
                {
                    if ((player.NumberRegularShares[myPosition][j] > 0) || (player.NumberSplitShares[myPosition][j] > 0))
                    {
                        double valueToMe = StockValuation(game, player, (StockType)j, player);
                        if (valueToMe < worstValue)
                        {
                            worstValue = valueToMe;
                            worstStock = j;
                        }
                        if ((valueToMe > bestValue) && (player.NumberRegularShares[myPosition][j] > 0))
                        {
                            bestValue = valueToMe;
                            bestStock = j;
                        }
                    }
                }
                // A swap needs two different held stocks. The third argument tells the action
                // whether the worst stock is held as split shares.
                if ((bestStock >= 0) && (worstStock >= 0) && (bestStock != worstStock))
                {
                    finalAction = new AIActionHolder
                                      {
                                          ActionIdentifier = "CleverChanda",
                                          Arguments =
                                              new object[]
                                                  {
                                                      bestStock, worstStock,
                                                      (player.NumberSplitShares[myPosition][worstStock] > 0)
                                                  }
                                      };
                }
                else
                {
                    // With no useful swap, the list {−1, −1} is sent in place of a Chanda move.
                    finalAction = new AIActionHolder
                                      {
                                          ActionIdentifier = "CompleteIntegerList",
                                          Arguments = new object[] { new List<int>() { -1, -1 } }
                                      };
                }
            }
            else
            {
                // In every other state the move list is expected to hold exactly one move; finding
                // none or several throws.
                if (moveList.Count!=1)
                    throw new Exception("Didn't see criteria for action");
                finalAction = moveList[0];
            }
            BaseSXPAI.CallActualAction(playerId, finalAction, messageManager);
        }
        /// <summary>
        /// Either spies with Mayknow Martha or bids on a pile (during investor bidding, on an
        /// investor). The bid comes from a chain of checks, each of which can set doingMust and so
        /// block the later ones: a must-win bid on a very valuable pile, a lead bid when my bid can
        /// be highest, a bid on a pile valuable mainly to me, a bid in the cost "magic range", a
        /// stealth bid, and finally a random pick among affordable moves that do not overbid.
        /// </summary>
        public void DoBid(Game game, ISXPMessageManager messageManager, Guid playerId)
        {
            Player player = game.Players[playerId];
            // While the Martha investor is held and has not yet triggered, the spy action is sent
            // in place of any bid.
            if (player.Investors.Contains(InvestorType.MayknowMartha) && !game.InvestorsTriggered.Contains(InvestorType.MayknowMartha))
            {
                // spy on next player, especially if it's me
                Guid spyOn = Guid.Empty;
                // A target is chosen only when HiddenForecast is empty. Otherwise spyOn stays
                // Guid.Empty.
                if (game.HiddenForecast.Count==0)
                { 
                    // The default target is the last player in PlayerOrder, unless that player is
                    // me.
                    if (game.PlayerOrder[game.PlayerOrder.Count - 1] != playerId)
                        spyOn = game.PlayerOrder[game.PlayerOrder.Count - 1];
                    else
                    {
                        // spy on the player I don't want to help, if there's one
                        int helpPlayer = PlayerIndexWithInvestor(game, InvestorType.TacticalTalal);
                        // PlayerIndexWithInvestor returns the first seat holding Tactical Talal,
                        // or −1 if no seat does.
                        if (helpPlayer >= 0)
                            spyOn = game.PlayerGuidsSorted[helpPlayer];
                        else
                        {
                            // otherwise, whoever I'm not!
                            if (game.PlayerOrder[0] == playerId)
                                spyOn = game.PlayerOrder[1];
                            else
                                spyOn = game.PlayerOrder[0];
                        }
                    }
                }
                BaseSXPAI.CallActualAction(playerId, new AIActionHolder { ActionIdentifier = "MayKnowMartha", Arguments = new object[] { spyOn, 0 } }, messageManager);
            }
            else
            {
                List<AIActionHolder> moveList = BaseSXPAI.GetAllBidActions(playerId, game);
                AIActionHolder finalAction = new AIActionHolder();
                // this bid function is also used in the case that we're picking our starting pile
                // need to take care to avoid trying to look at statistics at this point
                RefreshStatistics(game, player);
                int betterThanNum = -1;
                // ebbsAndFlows is true only at Hard difficulty, and only when BaseSXPAI reports
                // that my bid can be the highest.
                bool ebbsAndFlows = ((int)difficultyLevel == (int)DifficultyLevel.Hard) && BaseSXPAI.MyBidCanBeHighest(game, player, ref betterThanNum);
                AIMessageManager aiMessages = new AIMessageManager();
                aiMessages.game = game;
                aiMessages.Ai = this;
                // The printing loop below, which reports every pile's value, runs only when this
                // flag is set to true.
                bool printThreshold = false;

                // everything set to 1.0 gives even weight to both.
                double normalizingFactor = aiParameters[aiPersonality, (int)AI_PARAMETER.OVERALL_VALUE_SCALAR_BEGIN] + ((game.CurrentRoundIndex - 1) * 0.2) * (aiParameters[aiPersonality, (int)AI_PARAMETER.OVERALL_VALUE_SCALAR_END] - aiParameters[aiPersonality, (int)AI_PARAMETER.OVERALL_VALUE_SCALAR_BEGIN]);
                // During investor bidding the BEGIN value is used whatever the round.
                if (game.Phase==GamePhase.InvestorBiddingPhase)
                    normalizingFactor = aiParameters[aiPersonality, (int)AI_PARAMETER.OVERALL_VALUE_SCALAR_BEGIN];
                // One slot per pile, or per investor up for bid. GetPileValuesAndUncertainty reads
                // the pile index accordingly.
                double[] value = new double[game.StockPileBids.Length];
                double[] uncertainty = new double[game.StockPileBids.Length];
                double minimumValue = 99999.0;

                for (int i = 0; i < value.Length; i++)
                {
                    double overallValue = 0.0, extraValueToMe = 0.0, overallUncertainty = 0.0;
                    GetPileValuesAndUncertainty(game, game.Players[playerId], i, ref overallValue, ref extraValueToMe, ref overallUncertainty);
                    // Here uncertainty[] holds my private extra value scaled by the same factor.
                    // The later filters compare a bid's cost against value[i] − uncertainty[i].
                    uncertainty[i] = extraValueToMe * normalizingFactor;
                    overallValue = overallValue * normalizingFactor;
                    // The spread of the pile's card values is charged at
                    // UNCERTAINTY_PRICE_REDUCTION per unit. The 0.01001 × i term separates piles
                    // that would otherwise score the same, slightly favouring the higher index.
                    value[i] = overallValue + extraValueToMe - StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.UNCERTAINTY_PRICE_REDUCTION] * overallUncertainty + 0.01001 * i;
                    if (value[i] < minimumValue)
                        minimumValue = value[i];

                }
                double base1=0.0, base2=0.0;
                int bestIndex=-1;
                for (int i = 0; i < value.Length; i++)
                {
                    // don't want to disclose what I think exactly
                    value[i] -= minimumValue;
                    // After subtracting the minimum, the cheapest pile sits at 0 and only the
                    // differences between piles remain. Tiny remainders are cleared to exactly 0.
                    if (value[i] < 0.0000001)
                        value[i] = 0.0;
                    // base1 and base2 track the two highest shifted values, and bestIndex the pile
                    // holding base1. bestIndex stays −1 when every value is 0, for instance with a
                    // single pile.
                    if (value[i] > base1) { base2 = base1; base1 = value[i]; bestIndex = i; }
                    else if (value[i] > base2) base2 = value[i];
                }
                bool doingMust = false;
                // A best pile worth more than 28 above the cheapest pile opens the must-win check.
                double mustThreshold = 28.0;
                if (printThreshold)
                {
                    for (int i = 0; i < value.Length; i++)
                        aiMessages.PrintAiThinking(player.Name + " thinks pile " + i + " is worth " + value[i]);
                }
                if (((int)difficultyLevel == (int)DifficultyLevel.Hard) && (base1 > mustThreshold) && (game.StockPileBids[bestIndex].Owner != player.Id) && BaseSXPAI.CanCloseOutPile(game, player, bestIndex) && BaseSXPAI.OpponentCanCloseOut(game, player, bestIndex))
                {
                    // The bid place is one above the current meeple, plus one more when a Cunning
                    // Carlos blocker sits on the pile. MaximumReasonable then sets the bid, given
                    // the pile's value minus the scaled extra.
                    int place = game.StockPileBids[bestIndex].CurrentMeeplePlace + 1;
                    if (game.StockPileBids[bestIndex].CunningCarlosBlocker) place += 1;
                    finalAction = new AIActionHolder
                                      {
                                          ActionIdentifier = "CompleteIntegerList",
                                          Arguments =
                                              new object[] 
                                                  {
                                                      new List<int>()
                                                          {
                                                              bestIndex, 
                                                              BaseSXPAI.MaximumReasonable(aiPersonality, game, player, place, false, value[bestIndex] - uncertainty[bestIndex])
                                                          }
                                                  }
                                      };
                    doingMust = true;
                }
                else if (ebbsAndFlows && (game.StockPileBids[bestIndex].Owner != player.Id) && (base1 - base2 > aiParameters[aiPersonality, (int)AI_PARAMETER.SINGLE_STOCK_BEST_THRESHOLD]))
                {
                    // Lead bid: this branch is reached when the best pile beats the runner-up by
                    // more than SINGLE_STOCK_BEST_THRESHOLD. It bids the MaximumReasonable level,
                    // but only if that exact pile and level appear in the legal move list.
                    int place = game.StockPileBids[bestIndex].CurrentMeeplePlace + 1;
                    if (game.StockPileBids[bestIndex].CunningCarlosBlocker) place += 1;
                    int mustLevel = BaseSXPAI.MaximumReasonable(aiPersonality, game, player, place, false, value[bestIndex] - uncertainty[bestIndex]);
                    for (int i = 0; i < moveList.Count; i++)
                    {
                        List<int> move = (List<int>)((object[])moveList[i].Arguments)[0];
                        if ((move[0] == bestIndex) &&
                            (move[1] == mustLevel))
                        {
                            finalAction = new AIActionHolder
                                              {
                                                  ActionIdentifier = "CompleteIntegerList",
                                                  Arguments = new object[] {new List<int>() {bestIndex, mustLevel}}
                                              };
                            doingMust = true;
                            break;
                        }
                    }
                }
                // Private-value bid: this applies when some legal move targets a pile whose scaled
                // extra is above EXTRA_VALUE_THRESHOLD and whose cost is below value minus extra.
                if (!doingMust && canBidOnGoodPileForMe(uncertainty, value, moveList, player))
                {
                    // Keeps only the moves whose extra reaches the threshold and whose cost fits
                    // under value minus extra, then picks one of them at random. The move that
                    // passed canBidOnGoodPileForMe also passes this stricter-free filter, so the
                    // list cannot end up empty here.
                    for (int i = moveList.Count - 1; i >= 0; i--)
                    {
                        List<int> move = (List<int>)((object[])moveList[i].Arguments)[0];
                        if ((uncertainty[move[0]] < aiParameters[aiPersonality, (int)AI_PARAMETER.EXTRA_VALUE_THRESHOLD])
                            || Controller.GameComponentsController.GetBidCost(move[1], player) > value[move[0]] - uncertainty[move[0]])
                            moveList.RemoveAt(i);
                    }
                    if (moveList.Count==0)
                        throw new Exception("Cut all moves out!");
                    finalAction = moveList[game.RandGenerator.Next(moveList.Count)];
                    doingMust = true;
                }

                // in the investor bidding rounds this really is intrinsic value, in the others it's a big assumption
                if (player.Investors.Contains(InvestorType.CunningCarlos))
                {
                    for (int i = 0; i < value.Length; i++)
                    {
                        // For a Carlos holder, each pile is discounted by 20% of its value, capped
                        // at 5: a pile worth 10 loses 2 and one worth 30 loses 5. Choices already
                        // made above are not affected.
                        double assumedCarlosValue = Math.Min(5, 0.2 * value[i]);
                        value[i] -= assumedCarlosValue;
                    }
                }
                // Computed from base1, which was taken before the Carlos discount above.
                int magicAmount = bidLevelInMagicRange(game, player, bestIndex, base1);
                // Magic-range bid: Hard difficulty only, and taken only when the listed moves
                // contain that pile at exactly that level.
                if (((int)difficultyLevel == (int)DifficultyLevel.Hard) && (magicAmount >= 0) && !doingMust)
                {
                    for (int i = 0; i < moveList.Count; i++)
                    {
                        List<int> move = (List<int>)((object[])moveList[i].Arguments)[0];
                        if ((move[0] == bestIndex) &&
                            (move[1] == magicAmount))
                        {
                            finalAction = moveList[i];
                            doingMust = true;
                            break;
                        }
                    }
                }

                int stealthPileIndex = stealthBidPileIndex(game, player, value, uncertainty);
                if (trickyPersonality
                    && ((int)difficultyLevel == (int)DifficultyLevel.Hard)
                    && (stealthPileIndex >= 0) 
                    && !doingMust)
                {
                    foreach (AIActionHolder aiActionHolder in moveList)
                    {
                        List<int> move = (List<int>)((object[])aiActionHolder.Arguments)[0];
                        if ((move[0] == stealthPileIndex)
                            &&(move[1] == 3))
                        {
                            finalAction = aiActionHolder;
                            doingMust = true;
                        }
                    }
                }

                // Random fallback. First, moves costing more than value minus the non-negative
                // extra are dropped. If that empties the list, it restarts from every legal bid,
                // and moves costing more than value are then dropped.
                if (!doingMust)
                {
                    for (int i = moveList.Count - 1; i >= 0; i--)
                    {
                        List<int> move = (List<int>)((object[])moveList[i].Arguments)[0];
                        if (Controller.GameComponentsController.GetBidCost(move[1], player) > value[move[0]]-Math.Max(0.0,uncertainty[move[0]]))
                            moveList.RemoveAt(i);
                    }
                    // Reloading the full list means only the looser cost test (cost against value
                    // alone) applies afterwards.
                    if (moveList.Count==0)
                        moveList = BaseSXPAI.GetAllBidActions(playerId, game);
                    for (int i=moveList.Count-1; i>=0; i--)
                    {
                        List<int> move = (List<int>)((object[])moveList[i].Arguments)[0];
                        if (Controller.GameComponentsController.GetBidCost(move[1], player)>value[move[0]])
                            moveList.RemoveAt(i);
                    }
                    if (moveList.Count==0)
                        throw new Exception("Cut all moves out!");
                    // Piles valued at 0 or less include the cheapest pile after the shift. They
                    // are dropped only when more than one move is left, and an empty result
                    // throws.
                    if (moveList.Count>1)
                    {
                        for (int i=moveList.Count-1; i>=0; i--)
                        {
                            List<int> move = (List<int>)((object[])moveList[i].Arguments)[0];
                            if (value[move[0]]<=0.0)
                                moveList.RemoveAt(i);
                        }
                        if (moveList.Count==0)
                            throw new Exception("Cut all moves out!");
                    }

                    // Outside investor bidding, a move is dropped when it bids more than one level
                    // above the higher of two levels: the strongest opponent reach on that pile
                    // (counting Carlos) and the pile's current meeple place. Example: opponents
                    // reach 2 and the pile sits at 1, so levels above 3 are dropped.
                    if ((game.InvestorToBid == null) || (game.InvestorToBid.Count == 0))
                    {
                        for (int i = moveList.Count - 1; i >= 0; i--)
                        {
                            List<int> move = (List<int>)((object[])moveList[i].Arguments)[0];
                            int mustLevel = BaseSXPAI.MaximumOpponentBidLevelIncludingCarlos(game, player, move[0]);
                            // This is the current meeple place of whoever owns the pile, −1 when
                            // the pile is unowned, plus one when a Carlos blocker is present.
                            int myLevel = (game.StockPileBids[move[0]].Owner == Guid.Empty) ? -1 : game.StockPileBids[move[0]].CurrentMeeplePlace;
                            if (game.StockPileBids[move[0]].CunningCarlosBlocker) myLevel += 1;
                            mustLevel = Math.Max(mustLevel, myLevel);
                            if (move[1] > (mustLevel + 1))
                                moveList.RemoveAt(i);
                        }
                        if (moveList.Count==0)
                            throw new Exception("Cut all moves out!");
                    }
                    // Under the TwoPlayers rule, with two unowned piles left and none of them mine,
                    // the AI contests an owned pile where it can, picking the best value minus
                    // cost.
                    if ((game.OptionalRules[(int)OptionalRules.TwoPlayers]) && HeHasTwoIHaveNone(game, player))
                    {
                        if (canBidOnHisPile(game, moveList, player))
                        {
                            double bestDiff = -999.0;
                            foreach (AIActionHolder aiActionHolder in moveList)
                            {
                                List<int> move = (List<int>)((object[])aiActionHolder.Arguments)[0];
                                double diff = value[move[0]] - GameComponentsController.GetBidCost(move[1], player);
                                if (diff > bestDiff)
                                {
                                    bestDiff = diff;
                                    finalAction = aiActionHolder;
                                }
                            }
                        }
                        else
                        {
                            // With no move onto another player's pile, the first remaining move is
                            // taken rather than a random one.
                            finalAction = moveList[0];
                        }
                    }
                    else
                    {
                        // Normal case: a uniform random choice among the surviving moves, drawn
                        // from the game's shared random generator.
                        finalAction = moveList[game.RandGenerator.Next(moveList.Count)];
                    }
                }
                BaseSXPAI.CallActualAction(playerId, finalAction, messageManager);
            }

        }

        /// <summary>
        /// Returns false as soon as any pile is mine. Otherwise it returns true only when exactly
        /// two piles are still unowned, whoever owns the rest.
        /// </summary>
        private bool HeHasTwoIHaveNone(Game game, Player player)
        {
            int spotsLeft = 0;
            foreach (var stockpileBid in game.StockPileBids)
            {
                if (stockpileBid.Owner == player.Id)
                    return false;
                if (stockpileBid.Owner == Guid.Empty)
                    spotsLeft++;
            }
            return (spotsLeft == 2);
        }

        /// <summary>
        /// True when some legal move targets a pile owned by another player. The first integer of
        /// each move is read as the pile index.
        /// </summary>
        private bool canBidOnHisPile(Game game, List<AIActionHolder> moveList, Player player)
        {
            foreach (AIActionHolder aiActionHolder in moveList)
            {
                List<int> move = (List<int>)((object[])aiActionHolder.Arguments)[0];
                if ((game.StockPileBids[move[0]].Owner != Guid.Empty)
                    && (game.StockPileBids[move[0]].Owner != player.Id))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same thresholds as the filter in DoBid, but strict on both sides: the extra
        /// must be strictly above EXTRA_VALUE_THRESHOLD and the cost strictly below value minus
        /// extra.
        /// </summary>
        private bool canBidOnGoodPileForMe(double[] extraValues, double[] pileValues, List<AIActionHolder> moveList, Player player)
        {
            foreach (AIActionHolder aiActionHolder in moveList)
            {
                List<int> move = (List<int>)((object[])aiActionHolder.Arguments)[0];
                if (extraValues[move[0]]>aiParameters[aiPersonality,(int)AI_PARAMETER.EXTRA_VALUE_THRESHOLD])
                {
                    if (Controller.GameComponentsController.GetBidCost(move[1], player) < pileValues[move[0]] - extraValues[move[0]])
                    return true;
                }
            }
            return false;
        }

        private int stealthBidPileIndex(Game game, Player player, double[] pileValues, double[] extraValues)
        {
            if (player.Cash < 6)
                return -1;
            for (int i = 0; i < game.StockPileBids.Length; i++)
            {
                if ((pileValues[i] - extraValues[i]) < 10.0)
                    continue;
                if (game.StockPileBids[i].Owner == player.Id)
                    continue;
                int mustLevel = game.StockPileBids[i].CurrentMeeplePlace;
                if (game.StockPileBids[i].CunningCarlosBlocker)
                    mustLevel++;
                if (mustLevel > 2)
                    continue;

                for (int j=0; j<game.StockPiles[i].Count; j++)
                {
                    var myCard = game.StockPiles[i][j];
                    // A KnownBy set holding only me means no other player has seen the card.
                    if ((myCard.KnownBy.Count == 1) && (myCard.KnownBy.Contains(player.Id)))
                    {
                        // keep it in this awkward form so that we can eventually bid on ones with stock types, too
                        if ((myCard.FeeType != FeeType.None)
                            || ((myCard.StockType != StockType.None)
                                && ((game.PublicForecast == null) || (myCard.StockType != game.PublicForecast.StockType))
                                && (IKnowWillBankrupt(game, (int)myCard.StockType, player))))
                            return i;
                    }
                }
            }
            return -1;
        }


        public void DoBuyBonds(Game game, ISXPMessageManager messageManager, Guid playerId)
        {
            List<AIActionHolder> moveList = BaseSXPAI.GetAllBuyBondsActions(playerId, game);
            Player player = game.Players[playerId];
            AIActionHolder finalAction = new AIActionHolder();
            RefreshStatistics(game, player);
            // currently absolutely greedy, no randomness, no respect for overbidding, no long range planning, etc
            int maxbonds = moveList.Count - 1;
            int price = GameComponentsController.GetBondCost(game);
            // This is the richest opponent's cash, from BaseSXPAI. A purchase that keeps me at or
            // above it is not weighed further.
            int mustbid = BaseSXPAI.MaximumOpponentCash(game, player);
            int i = 0;
            // benefit from investors happens because of higher max bid with high cash, or some chance of benefit for Li
            while (i < maxbonds)   // save one bond for the end round phase, if it seems worthwhile
            {
                if (MaximumBid(player, player.Cash - price * i) == MaximumBid(player, player.Cash - price * (i + 1)))
                    i++;
                else if (player.Cash - price * (i + 1) >= mustbid)
                    i++;
                else
                {
                    double myValWithoutBonds = CashValuation(game, player, player.Cash - price * (i + 1));
                    double benefit = 0.0;
                    foreach (var plyr in game.Players.Values)
                    {
                        if (plyr.Id == player.Id)
                            continue;
                        double pVal = CashValuation(game, plyr);
                        if (pVal > myValWithoutBonds)
                            benefit += (pVal - myValWithoutBonds);
                    }
                    // The threshold is BOND_THRESHOLD_LI for a Lucrative Li holder and
                    // BOND_THRESHOLD_NORMAL otherwise. Under TwoPlayers, a player without Li uses
                    // TWO_P_BOND_THRESHOLD instead.
                    double threshold = (player.Investors.Contains(InvestorType.LucrativeLi)) ? StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.BOND_THRESHOLD_LI] : StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.BOND_THRESHOLD_NORMAL];
                    if (game.OptionalRules[(int)OptionalRules.TwoPlayers] && (!player.Investors.Contains(InvestorType.LucrativeLi)))
                        threshold = StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.TWO_P_BOND_THRESHOLD];
                    if (benefit < threshold)
                        i++;
                    else
                        break;
                }
            }
            // Sends the bond count i as a single integer.
            finalAction = new AIActionHolder
                              {
                                  ActionIdentifier="CompleteInteger",
                                  Arguments = new object[] {i}
                              };
            BaseSXPAI.CallActualAction(playerId, finalAction, messageManager);
        
	}

        public void DoDividendDeborah(Game game, ISXPMessageManager messageManager, Guid playerId)
        {
            List<AIActionHolder> moveList = BaseSXPAI.GetAllDividendDeborahActions(playerId, game);
            Player player = game.Players[playerId];
            AIActionHolder finalAction = new AIActionHolder();

            RefreshStatistics(game, player);
            // pick highest stock-delta stock
            double value=-999.0;
            int index=-1;
            {
                for (int i = 0; i < 6; i++)
                {
                    if (sharesDelta[i] > value)
                    {
                        value = sharesDelta[i];
                        index = i;
                    }
                }
                finalAction = new AIActionHolder
                                  {
                                      ActionIdentifier = "CompleteInteger",
                                      Arguments = new object[] {index}
                                  };
            }
        
            BaseSXPAI.CallActualAction(playerId, finalAction, messageManager);
        }

        /// <summary>
        /// Uniform random choice among the legal end-turn moves.
        /// </summary>
        public void DoEndTurn(Game game, ISXPMessageManager messageManager, Guid playerId)
        {
            List<AIActionHolder> moveList = BaseSXPAI.GetAllEndTurnActions(playerId, game);
            BaseSXPAI.CallActualAction(playerId, moveList[game.RandGenerator.Next(moveList.Count)], messageManager);
        }

        /// <summary>
        /// Scores each legal move of one card from one pile to another. The scores become weights
        /// through a soft-max at MAVERICK_MARK_TEMPERATURE, and one move is drawn by roulette. Each
        /// move's integers are read as from-pile, card position and to-pile.
        /// </summary>
        public void DoMaverickMark(Game game, ISXPMessageManager messageManager, Guid playerId)
        {
            // cycle through all the ways to move, determine the value delta in an estimated way.
            // logistic function for weights on the good and bad cards
            List<AIActionHolder> moveList = BaseSXPAI.GetAllMaverickMarkActions(playerId, game);
            Player player = game.Players[playerId];
            AIActionHolder finalAction = new AIActionHolder();
            RefreshStatistics(game, player);
            double[] pileValues = new double[game.StockPileBids.Length];
            double[] pileUncertainties = new double[game.StockPileBids.Length];
            double[][] cardValues = new double[game.StockPileBids.Length][];
            double[][] cardUncertainties = new double[game.StockPileBids.Length][];
            double meanPileValue = 0.0;
            // Pile values are recentred on their mean, so a positive entry means above average.
            // cardValues hold the other players' average view of each card, and cardUncertainties
            // hold my extra value on it.
            for (int i = 0; i < pileValues.Length; i++)
            {
                double value = 0.0, extraValueToMe = 0.0, overallUncertainty = 0.0;
                GetPileValuesAndUncertainty(game, player, i, ref value, ref extraValueToMe, ref overallUncertainty);
                pileValues[i] = value;
                meanPileValue += value;
                pileUncertainties[i] = extraValueToMe;
                cardValues[i] = new double[game.StockPiles[i].Count];
                cardUncertainties[i] = new double[game.StockPiles[i].Count];
                for (int j = 0; j < game.StockPiles[i].Count; j++)
                    cardValues[i][j] = MyValuationOfCard(game, player, game.StockPiles[i][j], ref cardUncertainties[i][j], false, i);
            }
            meanPileValue /= pileValues.Length;
            for (int i = 0; i < pileValues.Length; i++)
                pileValues[i] -= meanPileValue;
            bool dollarMatters = Math.Abs(cashDelta)<StandardAI.aiParameters[aiPersonality,(int)AI_PARAMETER.MULTIPLE_PILE_CASH_THRESHOLD] || ((cashDelta>0.0) && OutOfPositionAgainstLeader(game, player));
            double[] predicatedValue = new double[moveList.Count];
            double totalWeight = 0.0;
            double maximumValue = 0.0;
            // Every move also gains EXTRA_VALUE_PILE_MULTIPLIER × my extra on the card × (the
            // target pile's extra − what the source pile keeps once the card leaves).
            for (int i = 0; i < moveList.Count; i++)
            {
                AIActionHolder aiAction = moveList[i];
                List<int> action = (List<int>)((object[])aiAction.Arguments)[0];
                int fromPile = action[0];
                int cardInPile = action[1];
                int toPile = action[2];
                if (dollarMatters)
                {
                    int numPiles = game.StockPileBids.Length;
                    double[] newValue = new double[numPiles];
                    for (int j = 0; j < numPiles; j++)
                        newValue[j] = pileValues[j];
                    // Taking a positive card is charged for the absolute offset it leaves on both
                    // the target and the source pile. A negative card scores its value times the
                    // target's offset, so putting it on a below-average pile gives a positive
                    // score.
                    double myValue;
                    // moving from MY pile onto another one is risky!
                    if (cardValues[fromPile][cardInPile] > 0.0)
                    {
                        // if I remove my card, and put it on someone else, I'm taking some risk: their pile may be the new worst...
                        // Also the pile I'm stealing from is now worse off because of the difference between mean and min
                        myValue = -Math.Abs(newValue[toPile] + cardValues[fromPile][cardInPile]) * aiParameters[aiPersonality, (int) AI_PARAMETER.MULTIPLE_PILE_ABS_VALUE_MULTIPLIER];
                        myValue += -Math.Abs(newValue[fromPile] - cardValues[fromPile][cardInPile]) * aiParameters[aiPersonality, (int) AI_PARAMETER.MULTIPLE_PILE_ABS_VALUE_MULTIPLIER];
                    }
                    else
                    {
                        myValue = cardValues[fromPile][cardInPile] * newValue[toPile];
                    }
                    aiAction.Value = myValue * aiParameters[aiPersonality, (int)AI_PARAMETER.MULTIPLE_PILE_TOTAL_VALUE_MULTIPLIER];
                }
                else
                {
                    // the weighted ratio of the pile values delta * value of card to cash.

                    aiAction.Value = cardValues[fromPile][cardInPile] * (pileValues[toPile] - pileValues[fromPile]) * cashDelta;
                }
                // change in uncertainty
                aiAction.Value += StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.EXTRA_VALUE_PILE_MULTIPLIER] * cardUncertainties[fromPile][cardInPile] * (pileUncertainties[toPile] - (pileUncertainties[fromPile] - cardUncertainties[fromPile][cardInPile]));
                // Dividing by the temperature sets how sharp the weights are. At temperature 3, a
                // gap of 6 in Value becomes a weight ratio of e².
                predicatedValue[i] = aiAction.Value / StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.MAVERICK_MARK_TEMPERATURE];
                if (predicatedValue[i] > maximumValue)
                    maximumValue = predicatedValue[i];
            }
            // normalize valuation so that the max option is 1.0
            for (int i = 0; i < moveList.Count; i++)
            {
                // Subtracting the maximum keeps Math.Exp from overflowing. maximumValue starts at
                // 0, so when every score is negative the largest weight comes out below 1.
                predicatedValue[i] = Math.Exp(predicatedValue[i] - maximumValue);
                totalWeight += predicatedValue[i];
            }
            // A total this small leaves no usable weights, so a uniform random move is taken
            // instead.
            if (totalWeight < 0.000001)
                finalAction = moveList[game.RandGenerator.Next(moveList.Count)];
            else
            {
                // Roulette wheel: a draw in [0, total) walks down the weights, subtracting each in
                // turn, until it falls inside one.
                double choice = game.RandGenerator.NextDouble()*totalWeight;
                for (int betIndex = 0; betIndex < moveList.Count; betIndex++)
                {
                    if (choice < predicatedValue[betIndex])
                    {
                        finalAction = moveList[betIndex];
                        break;
                    }
                    // if it's not 0, we haven't found it yet
                    choice -= predicatedValue[betIndex];    
                }
            }

            BaseSXPAI.CallActualAction(playerId, finalAction, messageManager);
        }

        /// <summary>
        /// Under the InvestorBidding rule the pick is random. Otherwise each investor gets
        /// GetInvestorValue plus 0 to 5 of random noise, and the top one or two are kept. Example:
        /// Lucrative Li with AdvancedBoard off and CommoditiesAndTaxes on scores 5.8 + 1.4 + 0.2 =
        /// 7.4 before the noise.
        /// </summary>
        public void DoPickInvestor(Game game, ISXPMessageManager messageManager, Guid playerId, List<InvestorType> investorChoices, int amountToPick)
        {
            List<AIActionHolder> moveList = BaseSXPAI.GetAllPickInvestorActions(playerId, investorChoices, amountToPick, game);
            // stay away from all the really useless things about picking investors, at least for now...
            // maybe I can be helped to do a better job, if I'm using these to help experiment some more, and make sure I'm picking somewhat intelligently.

            bool random = game.OptionalRules[(int)OptionalRules.InvestorBidding];
            if (random)
                BaseSXPAI.CallActualAction(playerId, moveList[game.RandGenerator.Next(moveList.Count)], messageManager);
            else
            {
                if (amountToPick== 2)
                {
                    int bestIndex = -1;
                    int secondIndex = -1;
                    double bestVal = -999.0;
                    double secondVal = -999.0;
                    // Top-two tracking: a new best pushes the old best down into second place.
                    for (int i = 0; i < investorChoices.Count; i++)
                    {
                        double value = GetInvestorValue(game, investorChoices[i]) + game.RandGenerator.NextDouble() * 5.0;
                        if (value > bestVal)
                        {
                            secondIndex = bestIndex;
                            secondVal = bestVal;
                            bestVal = value;
                            bestIndex = i;
                        }
                        else if (value > secondVal)
                        {
                            secondVal = value;
                            secondIndex = i;
                        }
                    }
                    AIActionHolder finalAction = new AIActionHolder
                                                     {
                                                         ActionIdentifier = "CompleteIntegerList",
                                                         Arguments =
                                                             new object[]
                                                                 {
                                                                     new List<int>
                                                                         {
                                                                             (int)investorChoices[bestIndex], (int)investorChoices[secondIndex]
                                                                         }
                                                                 }
                                                     };
                    BaseSXPAI.CallActualAction(playerId, finalAction, messageManager);
                }
                else
                {
                    int bestIndex = -1;
                    double bestVal = -999.0;
                    for (int i = 0; i < investorChoices.Count; i++)
                    {
                        double value = GetInvestorValue(game, investorChoices[i]) + game.RandGenerator.NextDouble() * 5.0;
                        if (value > bestVal)
                        {
                            bestVal = value;
                            bestIndex = i;
                        }
                    }
                    AIActionHolder finalAction = new AIActionHolder
                                                     {
                                                         ActionIdentifier = "CompleteIntegerList",
                                                         Arguments =
                                                             new object[]
                                                                 {
                                                                     new List<int>
                                                                         {
                                                                             (int) investorChoices[bestIndex]
                                                                         }
                                                                 }
                                                     };
                    BaseSXPAI.CallActualAction(playerId, finalAction, messageManager);
                }
            }
        }

        /// <summary>
        /// Scores each legal placement of one or two cards (with reqhidden, one of them goes face
        /// down) and draws one by soft-max at CARD_CHOICE_TEMPERATURE. A move's value sums four
        /// parts: a pile-balance or value-push term, a face-down swap term, my extra-value term,
        /// and the face-down penalties.
        /// </summary>
        public void DoPlaceStockpileCardsAction(Game game, ISXPMessageManager messageManager, Guid playerId, List<StockpileCard> cardstoplace, bool reqhidden)
        {
            List<AIActionHolder> moveList = BaseSXPAI.GetAllPlaceStockpileCardsActionActions(playerId, cardstoplace, game,reqhidden);
            int numCards = cardstoplace.Count;
            double[] valueOfPile = new double[game.StockPileBids.Length];
            double[] uncertaintyOfPile = new double[game.StockPileBids.Length];
            Player player = game.Players[playerId];
            RefreshStatistics(game, player);

            // Pile values are recentred on the mean. uncertaintyOfPile holds my extra value for
            // each pile.
            double meanPileValue = 0.0;
            for (int i = 0; i < valueOfPile.Length; i++)
            {
                double value = 0.0, extraValueToMe = 0.0, overallUncertainty = 0.0;
                GetPileValuesAndUncertainty(game, player, i, ref value, ref extraValueToMe, ref overallUncertainty);
                valueOfPile[i] = value;
                meanPileValue += value;
                uncertaintyOfPile[i] = extraValueToMe;
            }
            meanPileValue /= valueOfPile.Length;
            for (int i = 0; i < valueOfPile.Length; i++)
                valueOfPile[i] -= meanPileValue;
            double[] valueOfCard = new double[numCards];
            double[] uncertaintyOfCard = new double[numCards];
            // The cards are valued as hand cards with pileIndex −1, so the hidden-card rules of
            // CardValueToPlayer never apply to them.
            for (int i = 0; i < cardstoplace.Count; i++)
                valueOfCard[i] = MyValuationOfCard(game, player, cardstoplace[i], ref uncertaintyOfCard[i], true, -1);

            // Same test as in DoMaverickMark: whether to score by pile balance or by pushing value
            // in proportion to cashDelta.
            bool dollarMatters = Math.Abs(cashDelta)<StandardAI.aiParameters[aiPersonality,(int)AI_PARAMETER.MULTIPLE_PILE_CASH_THRESHOLD] || ((cashDelta>0.0) && OutOfPositionAgainstLeader(game, player));

            // Warren's seat is the first one holding Wise Warren. warrenId stays empty unless an
            // opponent holds that investor.
            bool warrenInPlay = BaseSXPAI.OpponentHasInvestor(game, playerId, InvestorType.WiseWarren);
            Guid warrenId = Guid.Empty; // only fill in if it's valid
            if (warrenInPlay)
                warrenId = game.PlayerGuidsSorted[PlayerIndexWithInvestor(game, InvestorType.WiseWarren)];

            // The public forecast is appended to my known forecasts for the bust checks in the
            // loop and removed again as the last entry before returning. Nothing else in this
            // method appends to the list in between.
            if (game.PublicForecast!=null)
            player.KnownForecasts.Add(game.PublicForecast);

            double[] predictedValue = new double[moveList.Count];
            double maxValue = 0.0;
            double totalWeight = 0.0;
            for (int i = 0; i < moveList.Count; i++)
            {
                AIActionHolder aiAction = moveList[i];
                List<int> action = (List<int>)((object[])aiAction.Arguments)[0];
                if (dollarMatters)
                {
                    int numPiles = game.StockPileBids.Length;
                    // With 5 piles, the target pile gains 0.8 of the card's value and each other
                    // pile loses 0.2 of it. The mean therefore stays at zero when the second card
                    // is scored.
                    double extraValue = 1.0 / numPiles;
                    double minusValue = 1.0 - extraValue;
                    double[] newValue = new double[numPiles];
                    for (int j = 0; j < numPiles; j++)
                        newValue[j] = valueOfPile[j];

                    double bonusValue;
                    // A positive card is charged for the absolute offset it would give the target
                    // pile. A negative card scores its value times the target's offset, which is
                    // positive on piles below the mean.
                    if (valueOfCard[0] > 0.0)
                        bonusValue = -Math.Abs(newValue[action[1]] + valueOfCard[0] * minusValue) * aiParameters[aiPersonality, (int) AI_PARAMETER.MULTIPLE_PILE_ABS_VALUE_MULTIPLIER];
                    else
                        bonusValue = valueOfCard[0] * newValue[action[1]] * minusValue;
                    for (int j = 0; j < numPiles; j++)
                    {
                        if (j == action[1])
                            newValue[j] += valueOfCard[0] * minusValue;
                        else
                            newValue[j] -= valueOfCard[0] * extraValue;
                    }
                    double bonusValue2 = 0.0;
                    // The second card is scored against newValue, the piles after the first card
                    // lands. Its pile is entry 4 of the move with reqhidden and entry 3 without
                    // it.
                    if (numCards == 2)
                    {
                        if (valueOfCard[0] > 0.0)
                        {
                            if (reqhidden)
                                bonusValue2 = -Math.Abs(newValue[action[4]] + valueOfCard[1] * minusValue) * aiParameters[aiPersonality, (int)AI_PARAMETER.MULTIPLE_PILE_ABS_VALUE_MULTIPLIER];
                            else
                                bonusValue2 = -Math.Abs(newValue[action[3]] + valueOfCard[1] * minusValue) * aiParameters[aiPersonality, (int)AI_PARAMETER.MULTIPLE_PILE_ABS_VALUE_MULTIPLIER];
                        }
                        else
                        {
                            bonusValue2 = valueOfCard[1] * newValue[action[3]] * minusValue;
                        }
                    }
                    aiAction.Value = (bonusValue2 + bonusValue) * aiParameters[aiPersonality, (int) AI_PARAMETER.MULTIPLE_PILE_TOTAL_VALUE_MULTIPLIER];
                }
                else
                {
                    // Without dollarMatters, each placed card contributes its value × its pile's
                    // offset × cashDelta, and the contributions are summed.
                    if (numCards == 2)
                    {
                        if (reqhidden)
                            aiAction.Value = (valueOfCard[0] * valueOfPile[action[1]] + valueOfCard[1] * valueOfPile[action[4]]) * cashDelta;
                        else
                            aiAction.Value = (valueOfCard[0] * valueOfPile[action[1]] + valueOfCard[1] * valueOfPile[action[3]]) * cashDelta;
                    }
                    else
                        aiAction.Value = valueOfCard[0] * valueOfPile[action[1]] * cashDelta;
                }

                // The uncertainty piece wants to be exactly the same regardless of cash ownership
                if (reqhidden)
                {
                    // With reqhidden, entries 0 and 3 of the move are read as card indices. This
                    // adds 20 × cashDelta × (value of the card at entry 3 − value of the card at
                    // entry 0).
                    aiAction.Value += (valueOfCard[action[3]] - valueOfCard[action[0]]) * cashDelta * 20.0;
                }
                // now the square / uncertainty contribution -- not as "dollarsensitive" because we hide that in the squaring
                // roughness slides from 0-1 by cash delta
                double uncertaintyMultiplier = StandardAI.aiParameters[aiPersonality, (int) AI_PARAMETER.EXTRA_VALUE_PILE_MULTIPLIER];
                // Sigmoid factor 2 / (1 + e^−cashDelta): it is 1 at cashDelta 0, about 1.76 at +2
                // and about 0.24 at −2.
                uncertaintyMultiplier *= 2.0/(1.0+Math.Exp(-1.0*cashDelta));
                if (numCards == 2)
                {
                    if (reqhidden)
                        aiAction.Value += uncertaintyMultiplier* (uncertaintyOfCard[0] * uncertaintyOfPile[action[1]] + uncertaintyOfCard[1] * uncertaintyOfPile[action[4]]);
                    else
                        aiAction.Value += uncertaintyMultiplier * (uncertaintyOfCard[0] * uncertaintyOfPile[action[1]] + uncertaintyOfCard[1] * uncertaintyOfPile[action[3]]);
                }
                else
                    aiAction.Value += uncertaintyMultiplier * (uncertaintyOfCard[0] * uncertaintyOfPile[action[1]]);

                // The face-down penalties apply to card 0 when entry 0 is 0, and to card 1
                // otherwise. When the first card is a commodity, both branches are skipped.
                if ((action[0] == 0) && (numCards == 2) && (cardstoplace[0].CardType!=CardType.Commodity))  // it's equal for all commodity cards, and if it's a commodity it's irrelevant
                {
                    // Subtracting 1000 makes the weight of hiding a fee for a Broker Bernie holder
                    // negligible after the soft-max.
                    if (player.Investors.Contains(InvestorType.BrokerBernie)
                        && (cardstoplace[0].CardType == CardType.Fee))
                        aiAction.Value -= 1000.0;
                    aiAction.Value -= uncertaintyOfCard[0] * aiParameters[aiPersonality, (int) AI_PARAMETER.EXTRA_FACEDOWN_MULTIPLIER];
                    // Adds a reward for hiding a card whose value is far from
                    // FACEDOWN_VALUE_NO_BIDS, the value CardValueToPlayer gives an unseen card
                    // when the pile owner does not know it.
                    aiAction.Value += Math.Abs(valueOfCard[0] - StandardAI.aiParameters[aiPersonality,(int)AI_PARAMETER.FACEDOWN_VALUE_NO_BIDS])*aiParameters[aiPersonality,(int)AI_PARAMETER.WIDE_VALUE_FACEDOWN_MULTIPLIER];
                    if (cardstoplace[0].CardType == CardType.Stock)
                    {
                        StockType stock = cardstoplace[0].StockType;
                        int forecastindex = player.KnownForecasts.FindIndex(c => c.StockType == stock);
                        // A known bust forecast on a hidden stock costs 1 to 4 times
                        // EXTRA_FACEDOWN_MULTIPLIER, for Bust1 to Bust4, unless the public
                        // forecast already names that stock. This relies on Bust1 to Bust4 being
                        // consecutive enum values.
                        if ((forecastindex >= 0) && (player.KnownForecasts[forecastindex].ForecastType >= ForecastType.Bust1) && (player.KnownForecasts[forecastindex].ForecastType <= ForecastType.Bust4) && ((game.PublicForecast == null) || (game.PublicForecast.StockType != stock)))
                        {
                            aiAction.Value -= ((1 + player.KnownForecasts[forecastindex].ForecastType - ForecastType.Bust1) * aiParameters[aiPersonality, (int) AI_PARAMETER.EXTRA_FACEDOWN_MULTIPLIER]);
                        }
                    }
                    // Each card in the target pile that the Warren holder has not seen costs 25.
                    if (warrenInPlay)
                        aiAction.Value -= 25 * NumFaceDownCardsInPile(game.StockPiles[action[1]], warrenId);
                }
                else if ((numCards == 2) && (cardstoplace[0].CardType!=CardType.Commodity))
                {
                    if (player.Investors.Contains(InvestorType.BrokerBernie)
                        && (cardstoplace[1].CardType == CardType.Fee))
                        aiAction.Value -= 1000.0;
                    aiAction.Value -= uncertaintyOfCard[1] * aiParameters[aiPersonality, (int) AI_PARAMETER.EXTRA_FACEDOWN_MULTIPLIER];
                    aiAction.Value += Math.Abs(valueOfCard[1] -StandardAI.aiParameters[aiPersonality,(int)AI_PARAMETER.FACEDOWN_VALUE_NO_BIDS])*aiParameters[aiPersonality,(int)AI_PARAMETER.WIDE_VALUE_FACEDOWN_MULTIPLIER];
                    if (cardstoplace[1].CardType == CardType.Stock)
                    {
                        StockType stock = cardstoplace[1].StockType;
                        int forecastindex = player.KnownForecasts.FindIndex(c => c.StockType == stock);
                        if ((forecastindex >= 0) && (player.KnownForecasts[forecastindex].ForecastType >= ForecastType.Bust1) && (player.KnownForecasts[forecastindex].ForecastType <= ForecastType.Bust4) && ((game.PublicForecast == null) || (game.PublicForecast.StockType != stock)))
                        {
                            aiAction.Value -= ((1 + player.KnownForecasts[forecastindex].ForecastType - ForecastType.Bust1) * aiParameters[aiPersonality, (int) AI_PARAMETER.EXTRA_FACEDOWN_MULTIPLIER]);
                        }
                    }
                    if (warrenInPlay)
                        aiAction.Value -= 25 * NumFaceDownCardsInPile(game.StockPiles[action[4]], warrenId);
                }
                // Input to the soft-max weight. The same max-shift and roulette draw as in
                // DoMaverickMark follow.
                predictedValue[i] = aiAction.Value/StandardAI.aiParameters[aiPersonality, (int) AI_PARAMETER.CARD_CHOICE_TEMPERATURE];
                if (predictedValue[i] > maxValue) maxValue = predictedValue[i];
            }
            for (int i = 0; i < moveList.Count; i++)
            {
                predictedValue[i] = Math.Exp(predictedValue[i] - maxValue);
                totalWeight += predictedValue[i];
            }
            // roulette wheel selection
            double randomDouble = game.RandGenerator.NextDouble()*totalWeight;
            AIActionHolder finalAction = new AIActionHolder();
            if (totalWeight < 0.000001)
                finalAction = moveList[game.RandGenerator.Next(moveList.Count)];
            else
            {
                for (int i = 0; i < moveList.Count; i++)
                {
                    if (randomDouble < predictedValue[i])
                    {
                        finalAction = moveList[i]; 
                        break;
                    }
                    randomDouble -= predictedValue[i];
                }
            }
            // Removes the public forecast appended above. By this point it must still be the last
            // entry in the list.
            if (game.PublicForecast!=null)
            player.KnownForecasts.RemoveAt(player.KnownForecasts.Count - 1);
            BaseSXPAI.CallActualAction(playerId, finalAction, messageManager);
        }

        /// <summary>
        /// Uniform random choice among the legal priority orders.
        /// </summary>
        public void DoSelectInvestorPriority(Game game, ISXPMessageManager messageManager, Guid playerId, List<InvestorType> investors)
        {
            List<AIActionHolder> moveList = BaseSXPAI.GetAllSelectInvestorPriorityActions(playerId, investors, game);
            BaseSXPAI.CallActualAction(playerId, moveList[game.RandGenerator.Next(moveList.Count)], messageManager);
        }

        /// <summary>
        /// Builds 12 integers: the number of shares sold for stocks 0 to 5, then the number of
        /// split shares split down for stocks 0 to 5. Rules run per held stock in this order: known
        /// bankruptcy, the advanced StanfordSteel hold, forecast checks, last-round minority, then
        /// majority trimming. incrementalSell then adds further sales greedily, and nextRoundCash
        /// tracks the projected cash so that later sales see it.
        /// </summary>
        public void DoSelling(Game game, ISXPMessageManager messageManager, Guid playerId)
        {
            Player player = game.Players[playerId];
            int myIndex = game.PlayerGuidsSorted.IndexOf(playerId);
            AIActionHolder finalAction = new AIActionHolder();
            RefreshStatistics(game, player);

            int[] amountSelling = new int[6];
            int[] amountDownSplit = new int[6];
            // just start with a heuristic -- put in decisions about split tokens!
            int nextRoundCash = player.Cash + knownSplitDividendEndRoundBonuses(game,player,player);
            if (game.PublicForecast!=null)
                player.KnownForecasts.Add(game.PublicForecast);
            for (int i = 0; i < 6; i++)
            {
                if ((player.NumberRegularShares[myIndex][i] + player.NumberSplitShares[myIndex][i]) == 0)
                    continue;
                // don't bother with stocks that will bankrupt
                if (IKnowWillBankrupt(game, i, player))
                {
                    // Selling everything counts split shares in both arrays. Cash therefore grows
                    // by the price for each regular share and by twice the price for each split
                    // share.
                    amountSelling[i] = player.NumberRegularShares[myIndex][i] + player.NumberSplitShares[myIndex][i];
                    amountDownSplit[i] = player.NumberSplitShares[myIndex][i];
                    nextRoundCash += CurrentStockValue(game, (StockType)i) * (amountSelling[i] + amountDownSplit[i]);
                    continue;
                }
                // Under AdvancedBoard, StanfordSteel skips all the rules below until the final
                // round.
                bool lastRound = game.CurrentRoundIndex == game.EndRoundIndex;
                // Under the AdvancedBoard rule, StanfordSteel is held until the last round.
                if ((game.OptionalRules[(int)OptionalRules.AdvancedBoard]) && (i == (int)StockType.StanfordSteel) && !lastRound)
                    continue;
                // minority stock people want to hang on for a while, in case we go bust, unless I have I what I want out of it
                // and protect against not selling it forever in case someone was hooking me that round
                int index = player.KnownForecasts.FindIndex(c => (int)c.StockType == i);
                if ((index < 0) && !game.StockSoldThisRound[i])
                    continue;
                if ((index >= 0) && (player.KnownForecasts[index].ForecastType >= ForecastType.Grow1))
                    continue;

                double growth = 0.0;
                // Only a bust forecast reaches this point: Bust k gives k × the downward
                // volatility. Above 2.9, for example Bust3 at volatility 1, everything is sold.
                if (index >= 0)
                    growth = ((int)player.KnownForecasts[index].ForecastType - (int)ForecastType.Bust1 + 1) * BaseSXPAI.StockVolitility(game, i, false);
                double threshold = 2.9;
                if ((index >= 0) && (growth > threshold))
                {
                    amountSelling[i] = player.NumberRegularShares[myIndex][i] + player.NumberSplitShares[myIndex][i];
                    amountDownSplit[i] = player.NumberSplitShares[myIndex][i];
                    nextRoundCash += CurrentStockValue(game, (StockType)i) * (amountSelling[i] + amountDownSplit[i]);
                    continue;
                }
                // interested in what happens if I have the majority
                if (lastRound && SomeoneHasMoreStockThanMe(player, myIndex, i))
                {
                    amountSelling[i] = player.NumberRegularShares[myIndex][i] + player.NumberSplitShares[myIndex][i];
                    amountDownSplit[i] = player.NumberSplitShares[myIndex][i];
                    nextRoundCash += CurrentStockValue(game, (StockType)i) * (amountSelling[i] + amountDownSplit[i]);
                    continue;
                }

                // interested in what happens if I have a majority within 5 shares and can take it, unless my money is the problem
                if (!SweetSpotForHighest(player, myIndex, i, player))
                {
                    int myShareValue = player.NumberRegularShares[myIndex][i] + 2 * player.NumberSplitShares[myIndex][i];

                    double extraSharesIWant = (double)myShareValue - HighestOpponentEstimatedShares(myIndex, i, player);
                    if (extraSharesIWant > StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.SELL_MAJORITY_THRESHOLD]) // I want to take the lead
                    {
                        int numberWeNeed = (int)Math.Min(myShareValue, extraSharesIWant - StandardAI.aiParameters[aiPersonality,(int)AI_PARAMETER.SELL_MAJORITY_THRESHOLD]);
                        amountSelling[i] = numberWeNeed;
                        amountDownSplit[i] = Math.Min(player.NumberSplitShares[myIndex][i], (numberWeNeed+1) / 2);
                        amountSelling[i] -= amountDownSplit[i];
                        nextRoundCash += CurrentStockValue(game, (StockType)i) * (amountSelling[i] + amountDownSplit[i]);
                        continue;
                    }
                    // we're at risk of giving the lead to someone else
                    else if (extraSharesIWant < -2.0)    
                    {
                        amountSelling[i] = player.NumberRegularShares[myIndex][i] + player.NumberSplitShares[myIndex][i];
                        amountDownSplit[i] = player.NumberSplitShares[myIndex][i];
                        nextRoundCash += CurrentStockValue(game, (StockType)i) * (amountSelling[i] + amountDownSplit[i]);
                    }
                }
            }
            if (game.PublicForecast!=null)
                player.KnownForecasts.RemoveAt(player.KnownForecasts.Count - 1);
            // could be some positive decision here to change this 
            incrementalSell(game, player, ref amountSelling, ref amountDownSplit, ref nextRoundCash);
            // The order matters: the six sell counts come first, then the six split-down counts.
            AIActionHolder resultingAction = new AIActionHolder
                                                 {
                                                     ActionIdentifier = "CompleteIntegerList",
                                                     Arguments =
                                                         new object[]
                                                             {
                                                                 new List<int>
                                                                     {
                                                                         amountSelling[0],
                                                                         amountSelling[1],
                                                                         amountSelling[2],
                                                                         amountSelling[3],
                                                                         amountSelling[4],
                                                                         amountSelling[5],
                                                                         amountDownSplit[0],
                                                                         amountDownSplit[1],
                                                                         amountDownSplit[2],
                                                                         amountDownSplit[3],
                                                                         amountDownSplit[4],
                                                                         amountDownSplit[5]
                                                                     }
                                                             }
                                                 };
            finalAction = resultingAction;
            BaseSXPAI.CallActualAction(playerId, finalAction, messageManager);
        }

        /// <summary>
        /// Chooses the pile with the most cards this player has not seen. Ties go to the larger
        /// value of extra + 0.001 × uncertainty. The count starts at −1, so the first pile sets the
        /// initial best.
        /// </summary>
        public void DoWiseWarren(Game game, ISXPMessageManager messageManager, Guid playerId)
        {
            List<AIActionHolder> moveList = BaseSXPAI.GetAllWiseWarrenActions(playerId, game);
            double[] value = new double[game.StockPileBids.Length];
            double[] extraValue = new double[game.StockPileBids.Length];
            double[] uncertainty = new double[game.StockPileBids.Length];
            Player player = game.Players[playerId];
            RefreshStatistics(game, player);
            double avgPileValue = 0.0;
            for (int i = 0; i < value.Length; i++)
            {
                double overallValue = 0.0, extraValueToMe = 0.0, overallUncertainty = 0.0;
                GetPileValuesAndUncertainty(game, player, i, ref overallValue, ref extraValueToMe, ref overallUncertainty);
                value[i] = overallValue + extraValueToMe;
                avgPileValue += value[i];
                extraValue[i] = extraValueToMe;
                uncertainty[i] = overallUncertainty;
            }
            avgPileValue /= value.Length;
            for (int i = 0; i < value.Length; i++)
                value[i] -= avgPileValue;
            // currently don't care about prize cards / doesn't contribute to uncertainty because it's "public"
            int maxNumFacedown = -1;
            int pileIndex = -1;
            double bestExtraValue = -999.0;
            for (int i = 0; i < game.StockPileBids.Length; i++)
            {
                int myCardsInPile = 0;
                foreach (StockpileCard stockpileCard in game.StockPiles[i])
                {
                    if (!stockpileCard.KnownBy.Contains(playerId)) myCardsInPile++;
                }
                if (myCardsInPile > maxNumFacedown)
                {
                    maxNumFacedown = myCardsInPile;
                    // The 0.001 weight lets uncertainty only separate piles whose extra values are
                    // nearly equal.
                    bestExtraValue = extraValue[i] + 0.001 * uncertainty[i];
                    pileIndex = i;
                }
                else if (myCardsInPile == maxNumFacedown)
                {
                    if (extraValue[i] + 0.001*uncertainty[i] > bestExtraValue)
                    {
                        bestExtraValue = extraValue[i] + 0.001 * uncertainty[i];
                        pileIndex = i;
                    }
                }
            }
            AIActionHolder finalAction = new AIActionHolder
                                             {
                                                 ActionIdentifier = "CompleteInteger",
                                                 Arguments = new object[] {pileIndex}
                                             };
            BaseSXPAI.CallActualAction(playerId, finalAction, messageManager);

        }
        #endregion

        #region Valuation and parameter estimation

        /// <summary>
        /// Returns the average of what every other player would think the card is worth, each
        /// computed by CardValueToPlayer from my point of view. It also sets extraValueToMe to my
        /// own value minus that average. Example: opponents at 2 and 4 and me at 6 give a return of
        /// 3 and an extra of 3.
        /// </summary>
        private double MyValuationOfCard(Game game, Player currentPlayer, StockpileCard card, ref double extraValueToMe, bool inHand, int pileIndex)
        {
            double avgValue = 0.0;
            double myValue = 0.0;
            foreach (var player in game.Players.Values)
            {
                double value = CardValueToPlayer(game, player, card, inHand, pileIndex, currentPlayer);
                if (player.Id == currentPlayer.Id)
                    myValue = value;
                else
                    avgValue += value;
            }
            // Divides by the player count minus one, so at least two players are needed.
            avgValue /= (game.Players.Count - 1);
            extraValueToMe = myValue - avgValue;
            return avgValue;
        }

        /// <summary>
        /// Spread estimate for a stock. It takes the base squared uncertainty (floored at 0), adds
        /// the variance of the unknown forecasts when no forecast for this stock is known (the
        /// public forecast counts as known), multiplies by the squared mean of up and down
        /// volatility, and takes the square root. Example: base 1, variance 2, volatility 2 gives
        /// √(3 × 4) ≈ 3.46.
        /// </summary>
        private double StockUncertainty(Game game, Player currentPlayer, StockType type)
        {
            if (game.PublicForecast!=null)
            currentPlayer.KnownForecasts.Add(game.PublicForecast);
            int forecastIndex = currentPlayer.KnownForecasts.FindIndex(c => c.StockType == type);
            double volitilityAverage = (BaseSXPAI.StockVolitility(game, type, false) + BaseSXPAI.StockVolitility(game, type, true)) / 2.0;
            double squaredUncertainty = Math.Max(0.0, StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.STANDARD_SQUARED_UNCERTAINTY_STOCKS]);
            if (forecastIndex < 0)
                squaredUncertainty += AverageResultingSquaredUncertainty(game, currentPlayer, type);
            squaredUncertainty *= volitilityAverage * volitilityAverage;
            if (game.PublicForecast!=null)
            currentPlayer.KnownForecasts.RemoveAt(currentPlayer.KnownForecasts.Count - 1);
            return Math.Sqrt(squaredUncertainty);
        }
        private int CurrentStockValue(Game game, StockType type)
        {
            // Under the AdvancedBoard rule the position index maps through the advanced value table.
            // Otherwise the position itself is the price.
            return game.OptionalRules[(int)OptionalRules.AdvancedBoard] ? StockMovementController.AdvancedStockValues[(int) type][game.StockValues[(int) type]] : game.StockValues[(int) type];
        }
        /// <summary>
        /// Estimates one share's worth to currentPlayer as seen by thinkingPlayer. The start is the
        /// expected price from a known forecast, or the average over the unknown forecasts.
        /// Intrinsic scaling, dividends, investor bonuses and a low-position multiplier are then
        /// applied.
        /// </summary>
        private double StockValuation(Game game, Player currentPlayer, StockType type, Player thinkingPlayer)
        {
            double valueScalar = 1.0;

            if (game.PublicForecast!=null)
                currentPlayer.KnownForecasts.Add(game.PublicForecast);
            int forecastIndex = currentPlayer.KnownForecasts.FindIndex(c => c.StockType == type);
            // For another player, a forecast counts only when the public forecast names this
            // stock.
            if ((currentPlayer.Id != thinkingPlayer.Id) && ((game.PublicForecast==null)
                ||(game.PublicForecast.StockType!=type)))
                forecastIndex = -1;
            int currentValue = CurrentStockValue(game, type);

            double valueResult = 0.0;
            // Bust and dividend forecasts leave the current price unchanged, while Grow k adds k ×
            // the upward volatility. This relies on the enum order Bust1 to Bust4, then Grow1 to
            // Grow5, then the dividends.
            if (forecastIndex < 0)
                valueResult = AverageResultingValue(game, currentPlayer, type, thinkingPlayer);
            else if (currentPlayer.KnownForecasts[forecastIndex].ForecastType <= ForecastType.Bust4)
                valueResult = currentValue;
            else if (currentPlayer.KnownForecasts[forecastIndex].ForecastType <= ForecastType.Grow5)
                valueResult = currentValue + (1 + currentPlayer.KnownForecasts[forecastIndex].ForecastType - ForecastType.Grow1) * BaseSXPAI.StockVolitility(game, type, true);
            else 
                valueResult = currentValue;

            double sweetSpotMultiplier = aiParameters[aiPersonality,(int)AI_PARAMETER.SWEET_SPOT_VALUE];
            // Intrinsic scaling, (v + INTRINSIC_ADDER) × INTRINSIC_MULTIPLIER, plus the sweet-spot
            // bonus, applies to the unknown, grow and dividend cases, but not to a known bust.
            if ((forecastIndex<0)
                ||(currentPlayer.KnownForecasts[forecastIndex].ForecastType >= ForecastType.Grow1))
            {
                valueResult = (valueResult + StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.INTRINSIC_ADDER])* StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.INTRINSIC_MULTIPLIER]
                + sweetSpotMultiplier*(SweetSpotForHighest(currentPlayer, game.PlayerGuidsSorted.IndexOf(currentPlayer.Id),(int)type, thinkingPlayer)?1:0);
            }
            if ((forecastIndex>=0)
                &&(currentPlayer.KnownForecasts[forecastIndex].ForecastType >= ForecastType.Dividend1))
            {
                // Dividend k adds k. valueScalar is 1 here.
                valueResult += (1 + currentPlayer.KnownForecasts[forecastIndex].ForecastType - ForecastType.Dividend1) * valueScalar;

            }
            int posCramer = PlayerIndexWithInvestor(game, InvestorType.CrazyCramer);
            // The Crazy Cramer and Dividend Deborah terms apply whenever any seat holds those
            // investors, and are judged from thinkingPlayer's seat.
            if (posCramer>-1)
                valueResult += CramerFactor(game, thinkingPlayer, posCramer, game.PlayerGuidsSorted.IndexOf(thinkingPlayer.Id), (int)type) * StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.CRAMER_OWNS_PREMIUM];
            int posDeborah = PlayerIndexWithInvestor(game, InvestorType.DividendDeborah);
            if (posDeborah>-1)
                valueResult += DeborahFactor(game, thinkingPlayer, posDeborah, game.PlayerGuidsSorted.IndexOf(thinkingPlayer.Id), (int)type);
            if (currentPlayer.Investors.Contains(InvestorType.GoldenGraham))
                valueResult += 1.0;

            // Agile Ana adds up to 3 rounds left (this one included) × (1 − the estimated
            // holding), floored at 0. With 2 rounds left and 0 estimated shares it adds 2.
            if (currentPlayer.Investors.Contains(InvestorType.AgileAna))
                valueResult += Math.Max(0.0, Math.Min(3, game.EndRoundIndex - game.CurrentRoundIndex + 1) * (1.0 - OpponentEstimatedShares(game.PlayerGuidsSorted.IndexOf(currentPlayer.Id), (int)type, thinkingPlayer)));
            int currentStockValue = game.StockValues[(int)type];
            // Raw positions 0 to 3 multiply the result by parameter columns 26 to 29. This uses
            // the raw position even under AdvancedBoard.
            if (currentStockValue< 4)
                valueResult *= aiParameters[aiPersonality,(int)AI_PARAMETER.POTENTIAL_BANKRUPTCY_MULTIPLIER_0 + currentStockValue];
            if (game.PublicForecast!=null)
            currentPlayer.KnownForecasts.RemoveAt(currentPlayer.KnownForecasts.Count - 1);
            return valueResult;
        }
        // average value of resulting stock price
        private double AverageResultingValue(Game game, Player player, StockType type, Player thinkingPlayer)
        {
            if (game.PublicForecast!=null)
                player.KnownForecasts.Add(game.PublicForecast);
            // first compute the average value of the forecasts
            List<ForecastType> forecastTypes = new List<ForecastType>(game.ForecastTypes);
            if (player.Id == thinkingPlayer.Id)
            {
                foreach (var f in player.KnownForecasts)
                {
                    forecastTypes.Remove(f.ForecastType);
                }
            }
            else
            {
                if (game.PublicForecast!=null)
                forecastTypes.Remove(game.PublicForecast.ForecastType);

            }// get rid of forecasts I know
            double forecastMoveSum = 0.0;
            foreach (var ft in forecastTypes)
            {
                switch (ft)
                {
                    case ForecastType.Bust1:
                        forecastMoveSum -= BaseSXPAI.StockVolitility(game, type, false);
                        break;

                    case ForecastType.Bust2:
                        forecastMoveSum -= 2.0*BaseSXPAI.StockVolitility(game, type, false);
                        break;

                    case ForecastType.Bust3:
                        forecastMoveSum -= 3.0*BaseSXPAI.StockVolitility(game, type, false);
                        break;

                    case ForecastType.Bust4:
                        forecastMoveSum -= 4.0*BaseSXPAI.StockVolitility(game, type, false);
                        break;

                    case ForecastType.Grow1:
                        forecastMoveSum += BaseSXPAI.StockVolitility(game, type, true);
                        break;

                    case ForecastType.Grow2:
                        forecastMoveSum += 2.0*BaseSXPAI.StockVolitility(game, type, true);
                        break;

                    case ForecastType.Grow3:
                        forecastMoveSum += 3.0*BaseSXPAI.StockVolitility(game, type, true);
                        break;

                    case ForecastType.Grow4:
                        forecastMoveSum += 4.0*BaseSXPAI.StockVolitility(game, type, true);
                        break;

                    case ForecastType.Grow5:
                        forecastMoveSum += 5.0*BaseSXPAI.StockVolitility(game, type, true);
                        break;

                    case ForecastType.Dividend1:
                        forecastMoveSum += 1.0;
                        break;

                    case ForecastType.Dividend2:
                        forecastMoveSum += 2.0;
                        break;

                    case ForecastType.Dividend3:
                        forecastMoveSum += 3.0;
                        break;

                    default:
                        // Any forecast type outside these twelve throws.
                        throw new Exception("Dont know the forecasttype: " + ft);

                }
            }
            if (game.PublicForecast!=null)
            player.KnownForecasts.RemoveAt(player.KnownForecasts.Count - 1);
            return CurrentStockValue(game, type) + forecastMoveSum / forecastTypes.Count;
        }

        /// <summary>
        /// Population variance of the move the unknown forecasts would cause: (Σx² − (Σx)²/n) / n.
        /// avgForecastValue holds a sum until the last line. Example: {−1, +2, +1} gives (6 − 4/3)
        /// / 3 ≈ 1.56.
        /// </summary>
        private double AverageResultingSquaredUncertainty(Game game, Player player, StockType type)
        {
            if (game.PublicForecast!=null)
            player.KnownForecasts.Add(game.PublicForecast);
            // first compute the average value of the forecasts
            List<ForecastType> forecastTypes = new List<ForecastType>(game.ForecastTypes);
            foreach (var f in player.KnownForecasts)
            {
                forecastTypes.Remove(f.ForecastType);
            }
            // get rid of forecasts I know
            double avgForecastValue = 0.0;
            double avgForecastValueSquared = 0.0;
            double volitility = 1.0;
            foreach (var ft in forecastTypes)
            {
                switch (ft)
                {
                    case ForecastType.Bust1:
                        volitility = BaseSXPAI.StockVolitility(game, type, false);
                        avgForecastValue -= volitility;
                        avgForecastValueSquared += volitility * volitility;
                        break;

                    case ForecastType.Bust2:
                        volitility = BaseSXPAI.StockVolitility(game, type, false);
                        avgForecastValue -= 2.0 * volitility;
                        avgForecastValueSquared += 4.0 * volitility * volitility;
                        break;

                    case ForecastType.Bust3:
                        volitility = BaseSXPAI.StockVolitility(game, type, false);
                        avgForecastValue -= 3.0 * volitility;
                        avgForecastValueSquared += 9.0 * volitility * volitility;
                        break;

                    case ForecastType.Bust4:
                        volitility = BaseSXPAI.StockVolitility(game, type, false);
                        avgForecastValue -= 4.0 * volitility;
                        avgForecastValueSquared += 16.0 * volitility * volitility;
                        break;

                    case ForecastType.Grow1:
                        volitility = BaseSXPAI.StockVolitility(game, type, true);
                        avgForecastValue += volitility;
                        avgForecastValueSquared += volitility * volitility;
                        break;

                    case ForecastType.Grow2:
                        volitility = BaseSXPAI.StockVolitility(game, type, true);
                        avgForecastValue += 2.0 * volitility;
                        avgForecastValueSquared += 4.0 * volitility * volitility;
                        break;

                    case ForecastType.Grow3:
                        volitility = BaseSXPAI.StockVolitility(game, type, true);
                        avgForecastValue += 3.0 * volitility;
                        avgForecastValueSquared += 9.0 * volitility * volitility;
                        break;

                    case ForecastType.Grow4:
                        volitility = BaseSXPAI.StockVolitility(game, type, true);
                        avgForecastValue += 4.0 * volitility;
                        avgForecastValueSquared += 16.0 * volitility * volitility;
                        break;

                    case ForecastType.Grow5:
                        volitility = BaseSXPAI.StockVolitility(game, type, true);
                        avgForecastValue += 5.0 * volitility;
                        avgForecastValueSquared += 25.0 * volitility * volitility;
                        break;

                    case ForecastType.Dividend1:
                        avgForecastValue += 1.0;
                        avgForecastValueSquared += 1.0;
                        break;

                    case ForecastType.Dividend2:
                        avgForecastValue += 2.0;
                        avgForecastValueSquared += 4.0;
                        break;

                    case ForecastType.Dividend3:
                        avgForecastValue += 3.0;
                        avgForecastValueSquared += 9.0;
                        break;

                    default:
                        throw new Exception("Dont know the forecasttype: " + ft);
                }
            }
            if (game.PublicForecast!=null)
            player.KnownForecasts.RemoveAt(player.KnownForecasts.Count - 1);
            return (avgForecastValueSquared -  avgForecastValue*avgForecastValue/forecastTypes.Count)/(forecastTypes.Count);
        }
        /// <summary>
        /// Taxes are valued at −3 × (flips so far + 0.2 per round left + n/(n+1) for the n other
        /// taxes in the pile + 1 if this card is in the pile) − 1. Example: 1 flip, 5 rounds left,
        /// none else, in the pile gives −10. Other types score 2 × (scoring-type count, capped at 5
        /// and shared among same-type cards in the pile) + 3, plus 1 for Daring Dangote.
        /// </summary>
        private double CommodityValuation(Game game, Player currentPlayer, CommodityType type, List<StockpileCard> pile, bool thisCardInPile)
        {
            int numFlipsSoFar = currentPlayer.Commodities[(int)type];
            int roundsLeft = game.EndRoundIndex - game.CurrentRoundIndex;
            // This card itself is excluded from the count when it sits in the pile.
            int numInPile = CommoditiesInPile(pile, type) - (thisCardInPile?1:0);
            
            if (type == CommodityType.Taxes)
            {
                double numTaxes = 0.2*roundsLeft;
                double numTaxScoring = numFlipsSoFar + numTaxes + ((double)numInPile)/(numInPile+1) + (thisCardInPile?1:0);
                return -3.0*numTaxScoring-1.0;
            }
            else
            {
                double numOtherCommScoring = numCommoditiesHaveAtLeastN(currentPlayer, numFlipsSoFar + 1);
                if (numFlipsSoFar == 0)
                {
                    // we want to not double count the ones we already score towards!
                    double relevantDraw = 1.25; // we know 1 taxes scored, so 24 decks (6 types) left
                    // we know typical people have five comms in hand for those rounds, so they can cycle 
                    // getting up to three new commodities by the end of the game.
                    for (int i = 0; i < 6; i++)
                    {
                        if (((int)type == i) || (currentPlayer.Commodities[i] > 0))
                            continue;
                        switch ((CommodityType) i)
                        {
                            case CommodityType.Cattle:
                            case CommodityType.Corn:
                                numOtherCommScoring += (4.0*relevantDraw)/25.0;
                                break;

                            case CommodityType.NaturalGas:
                            case CommodityType.Oil:
                                numOtherCommScoring += (3.0*relevantDraw)/25.0;
                                break;

                            case CommodityType.Gold:
                            case CommodityType.Platinum:
                                numOtherCommScoring += (2.0*relevantDraw)/25.0;
                                break;

                            default:
                                throw new Exception("Unknown commodity");
                        }
                    }
                }
                // Cap at 5. The division that follows shares the count among this card and the
                // same-type cards already in the pile.
                numOtherCommScoring = Math.Min(5.0, numOtherCommScoring);
                // so this commodity in particular is as likely to count as the others...
                numOtherCommScoring /= (numInPile + 1);


                // Example: 2.0 scoring types with one more of this type in the pile gives 1.0, so
                // the value is 2 × 1 + 3 = 5.
                return 2.0*numOtherCommScoring + 3.0 + (currentPlayer.Investors.Contains(InvestorType.DaringDangote)?1:0);
            }
        }
        /// <summary>
        /// Projects how many distinct commodity types will be held after roundsToGo rounds. It
        /// starts at the types held plus one, with 18 − 3 × that tiles left. Each round adds tiles
        /// left ÷ rounds left before the end and spends three tiles per type gained. Example: 1
        /// type held in round 4 starts at 2 with 12 tiles and 20 rounds; one round adds 0.6 and
        /// leaves 10.2 tiles.
        /// </summary>
        private double EstimatedFutureUniqueCommodities(Player player, int currentRound, int roundsToGo)
        {
            int modifyNow = numCommoditiesHaveAtLeastN(player, 1) + 1;  // includes any taxes
            double tilesToDraw = 3 * 6 - 3 * modifyNow;
            int roundsTilGameEnd = 25 - currentRound - 1;
            double estAfterModification = modifyNow;
            for (int i = 0; i < roundsToGo; i++)
            {
                double tryinThisRound = tilesToDraw / roundsTilGameEnd;
                estAfterModification += tryinThisRound;
                tilesToDraw -= 3 * tryinThisRound;
                roundsTilGameEnd--;
            }
            return estAfterModification;
        }

        /// <summary>
        /// A null pile counts as empty.
        /// </summary>
        private int CommoditiesInPile(List<StockpileCard> pile, CommodityType type)
        {
            if (pile == null)
                return 0;
            int retVal = 0;
            foreach (var stockpileCard in pile)
            {
                if (stockpileCard.CommodityType == type)
                    retVal++;
            }
            return retVal;
        }

        /// <summary>
        /// Counts how many commodity types 0 to 5 the player holds at least n of.
        /// </summary>
        private int numCommoditiesHaveAtLeastN(Player player, int n)
        {
            int retVal = 0;
            for (int i = 0; i < 6; i++)
            {
                if (player.Commodities[i] >= n)
                    retVal++;
            }
            return retVal;
        }

        

        /// <summary>
        /// Values a boom or bust card as twice the share delta times the volatility, taking the
        /// maximum over stocks for a boom and the minimum for a bust. My own deltas come from
        /// sharesDelta; another player's come from ApproximateOpponentShareDeltaFromHisView.
        /// Example: a boom with deltas 1.5 and −2 at up volatility 1 gives max(3, −4) = 3.
        /// </summary>
        private double ValueOfBoomBust(Game game, Player player, bool inHand, List<StockpileCard> pile, bool bust, Player thinkingPlayer)
        {
            double[] actualShareDeltas = new double[6];
            if (player.Id == thinkingPlayer.Id)
            {
                for (int i = 0; i < 6; i++)
                    actualShareDeltas[i] = sharesDelta[i];
            }
            else
            {
                for (int i = 0; i < 6; i++)
                    actualShareDeltas[i] = ApproximateOpponentShareDeltaFromHisView(game, i, player, game.PlayerGuidsSorted.IndexOf(player.Id), thinkingPlayer);
            }
            // For a card in a pile, each stock card there that both players have seen adds 1 to
            // that stock's delta. A hand card passes a null pile and skips this step.
            if (!inHand)
            {
                // tweak deltas for cards in the pile
                foreach (var stockpileCard in pile)
                {
                    if ((stockpileCard.CardType == CardType.Stock)
                        && (stockpileCard.KnownBy.Contains(thinkingPlayer.Id))
                        && (stockpileCard.KnownBy.Contains(player.Id)))
                        actualShareDeltas[(int)stockpileCard.StockType]+=1.0;
                }
            }
            // think about it for all the stock types
            if (bust)
            {
                double minValue = 99.0;
                for (int i = 0; i < 6; i++)
                {
                    double myValue = 2.0*actualShareDeltas[i]*BaseSXPAI.StockVolitility(game, i, false);
                    if (myValue < minValue)
                        minValue = myValue;
                }
                return minValue;
            }
            else 
            {
                double maxValue = -99.0;
                for (int i = 0; i < 6; i++)
                {
                    double myValue = 2.0 * actualShareDeltas[i] * BaseSXPAI.StockVolitility(game, i, true);
                    if (myValue > maxValue)
                        maxValue = myValue;
                }
                if (bust && this.trickyPersonality)
                    maxValue += 5.0;
                return maxValue;
            }
        }

        /// <summary>
        /// Cards in hand or seen by the player are valued by their type. An unseen card in a pile
        /// gets FACEDOWN_VALUE_BID_BASE + MULTIPLIER × the owner's bid cost when the pile owner
        /// knows the card, and FACEDOWN_VALUE_NO_BIDS otherwise. The unseen branch needs a valid
        /// pileIndex.
        /// </summary>
        private double CardValueToPlayer(Game game, Player player, StockpileCard card, bool inHand, int pileIndex, Player thinkingPlayer)
        {
            if (inHand || card.KnownBy.Contains(player.Id))
            {
                switch (card.CardType)
                {
                    case CardType.Action:
                        if (card.ActionCardType != ActionCardType.StockBust && card.ActionCardType != ActionCardType.StockBoom)
                            throw new Exception("Unknown action card");
                        if (pileIndex<0)
                            return ValueOfBoomBust(game, player, inHand, null, card.ActionCardType == ActionCardType.StockBust, thinkingPlayer);
                        return ValueOfBoomBust(game, player, inHand, game.StockPiles[pileIndex], card.ActionCardType == ActionCardType.StockBust, thinkingPlayer);

                    case CardType.Commodity:
                        return CommodityValuation(game, player, card.CommodityType, (pileIndex>=0)?game.StockPiles[pileIndex]:null, !inHand);

                    case CardType.Fee:
                    {
                        // A fee whose enum value is k costs k + 1, and a Broker Bernie holder
                        // gains that amount instead. Example: value 1 gives −2, or +2 with Bernie.
                        double fee = -((int) card.FeeType + 1);
                        if (player.Investors.Contains(InvestorType.BrokerBernie))
                            return -fee;
                        return fee;
                    }

                    case CardType.Stock:
                        return StockValuation(game, player, card.StockType, thinkingPlayer);
                    default:
                        throw new Exception("Unknown type");
                }
            }
            else
            {
                // there's a correlation between having a facedown card and existing a current facedown bid
                // coefficient for non-stock cards:
                StockpileBid sb = game.StockPileBids[pileIndex];
                if (card.KnownBy.Contains(sb.Owner))
                    return StandardAI.aiParameters[aiPersonality, (int) AI_PARAMETER.FACEDOWN_VALUE_BID_BASE] + StandardAI.aiParameters[aiPersonality, (int) AI_PARAMETER.FACEDOWN_VALUE_BID_MULTIPLIER]*Controller.GameComponentsController.GetBidCost(sb.CurrentMeeplePlace, game.Players[sb.Owner]);
                else
                    return StandardAI.aiParameters[aiPersonality, (int) AI_PARAMETER.FACEDOWN_VALUE_NO_BIDS];
            }
        }
        /// <summary>
        /// Spread of a card from this player's own view. Bust and boom cards read fixed parameters,
        /// commodities scale the absolute commodity value, fees have no spread, and stocks use
        /// StockUncertainty. Unseen cards follow the same owner-knows split as CardValueToPlayer,
        /// using the FACEDOWN_UNCERTAINTY parameters.
        /// </summary>
        private double UncertaintyOfCard(Game game, Player player, StockpileCard card, int pileIndex, bool thisCardInPile)
        {
            if (card.KnownBy.Contains(player.Id))
            {
                switch (card.CardType)
                {
                    case CardType.Action:
                        if (card.ActionCardType == ActionCardType.StockBust)
                            return StandardAI.aiParameters[aiPersonality, (int) AI_PARAMETER.BUST_UNCERTAINTY];
                        else if (card.ActionCardType == ActionCardType.StockBoom)
                            return StandardAI.aiParameters[aiPersonality, (int) AI_PARAMETER.BOOM_UNCERTAINTY];
                        throw new Exception("Unknown action card");

                    case CardType.Commodity:
                        return StandardAI.aiParameters[aiPersonality,(int)AI_PARAMETER.COMMODITY_UNCERTAINTY_MULTIPLIER]*Math.Abs(CommodityValuation(game, player, card.CommodityType, (pileIndex>=0)?game.StockPiles[pileIndex]:null, thisCardInPile));

                    case CardType.Fee:
                        return 0.0;

                    case CardType.Stock:
                        return StockUncertainty(game, player, card.StockType);
                    default:
                        throw new Exception("Unknown type");
                }
            }
            else
            {
                StockpileBid sb = game.StockPileBids[pileIndex];
                if (card.KnownBy.Contains(sb.Owner))
                    return StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.FACEDOWN_UNCERTAINTY_BID_BASE] + StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.FACEDOWN_UNCERTAINTY_BID_MULTIPLIER] * Controller.GameComponentsController.GetBidCost(sb.CurrentMeeplePlace, game.Players[sb.Owner]);
                else
                    return StandardAI.aiParameters[aiPersonality, (int)AI_PARAMETER.FACEDOWN_UNCERTAINTY_NO_BIDS];
            }
        }
        /// <summary>
        /// Fixed worth of each investor, adjusted by the optional rules. DoPickInvestor adds noise
        /// to it, and GetPileValuesAndUncertainty uses it as a pile's value during investor
        /// bidding. Example: Billionaire Bill with AdvancedBoard on and Bonds off gives 8 − 2 − 2.3
        /// = 3.7.
        /// </summary>
        private double GetInvestorValue(Game game, InvestorType investor)
        {
            switch (investor)
            {
                case InvestorType.AgileAna:
                    return 1.4 + (game.OptionalRules[(int)OptionalRules.AdvancedBoard] ? -1.3 : 0.0);

                case InvestorType.BillionaireBill:
                    return 8.0 + (game.OptionalRules[(int)OptionalRules.AdvancedBoard] ? -2 : 0) + (game.OptionalRules[(int)OptionalRules.Bonds] ? 0.6 : -2.3); 

                case InvestorType.BrokerBernie:
                    return -1.2;

                case InvestorType.CleverChanda:
                    return -2.9;

                case InvestorType.CrazyCramer:
                    return 0.0 + (game.OptionalRules[(int)OptionalRules.AdvancedBoard] ? 2.5 : 0.0);

                case InvestorType.CunningCarlos:
                    return -2.9 + (game.OptionalRules[(int)OptionalRules.AdvancedBoard] ? 1.2 : 0.0);

                case InvestorType.DaringDangote:
                    return 0.5;

                case InvestorType.DiscountDonald:
                    return -2.8 + (game.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes] ? -0.3 : 1.0);

                case InvestorType.DividendDeborah:
                    return 0.6;

                case InvestorType.GoldenGraham:
                    return -5.0 + (game.OptionalRules[(int)OptionalRules.AdvancedBoard] ? 0.3 : -1.3);

                case InvestorType.LucrativeLi:
                    return 5.8 + (game.OptionalRules[(int)OptionalRules.AdvancedBoard]? -0.4 : 1.4) + (game.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes] ? 0.2 : -1.0);

                case InvestorType.MaverickMark:
                    return 5.7 + (game.OptionalRules[(int)OptionalRules.AdvancedBoard] ? -0.3 : 1.4) + (game.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes] ? -0.2 : 1.0);

                case InvestorType.MayknowMartha:
                    return 2.6;

                case InvestorType.SecretiveStuart:
                    double retVal = -1.5;
                    // hidden forecast is not visible if optional rules is on
                    if (game.OptionalRules[(int)OptionalRules.InvestorBidding])
                    {
                        // Under the InvestorBidding rule, Stuart loses 1.5 if Warren is among the investors up for
                        // bid. Otherwise it loses 1.5 for each player who holds Warren.
                        if (game.InvestorToBid.Contains(InvestorType.WiseWarren))
                            retVal -= 1.5;
                    }
                    else
                    {
                        foreach (var otherPlayer in game.Players.Values)
                        {
                            if (otherPlayer.Investors.Contains(InvestorType.WiseWarren))
                                retVal -= 1.5;
                        }
                    }

                    return retVal;

                case InvestorType.TacticalTalal:
                    return -3.5;

                case InvestorType.WiseWarren:
                    return -2.3;

                default:
                    throw new Exception("Unknown investor");
            }
        }

        /// <summary>
        /// Resets all three outputs first. During investor bidding it values the investor at
        /// pileIndex, and extra and uncertainty stay 0. Otherwise it sums the card values and my
        /// extras over the pile, with uncertainty as the root of the summed squares: card spreads
        /// of 3 and 4 give 5.
        /// </summary>
        private void GetPileValuesAndUncertainty(Game game, Player player, int pileIndex, ref double value, ref double extraValueToMe, ref double uncertainty)
        {
            extraValueToMe = uncertainty = value = 0.0;
            if (game.Phase == GamePhase.InvestorBiddingPhase)
            {
                value = GetInvestorValue(game, game.InvestorToBid[pileIndex]);
            }
            else
            {
                double uncertaintySquared = 0.0;
                foreach (var card in game.StockPiles[pileIndex])
                {
                    double extraValueToMeCard = 0.0;
                    value += MyValuationOfCard(game, player, card, ref extraValueToMeCard, false, pileIndex);
                    extraValueToMe += extraValueToMeCard;
                    double uncert = UncertaintyOfCard(game, player, card, pileIndex, true);
                    uncertaintySquared += uncert*uncert;
                }
                uncertainty=Math.Sqrt(uncertaintySquared);
            }
        }

        #endregion

        #region Selling helpers
        /// <param name="simulateAdditionalSold">Subtract this from my share count</param>
        private bool SweetSpotForHighest(Player currentPlayer, int currentPlayerIndex, int stockIndex, Player thinkingPlayer, int simulateAdditionalSold = 0)
        {
            // Reads the holdings from thinkingPlayer's tables at currentPlayerIndex, with split
            // shares counting double, and subtracts the top opponent estimate. Returns true within
            // ±1.5. Example: 3 regular + 1 split = 5 against 4 gives 1, so true; simulating 3 sold
            // gives −2, so false.
            double myShares = thinkingPlayer.NumberRegularShares[currentPlayerIndex][stockIndex] + 2.0 * thinkingPlayer.NumberSplitShares[currentPlayerIndex][stockIndex] - HighestOpponentEstimatedShares(currentPlayerIndex, stockIndex, thinkingPlayer);
            myShares -= simulateAdditionalSold;
            // being too close to a split dividend is not "Goldmanish"
            return ((myShares < 1.51) && (myShares > -1.51));
        }

        /// <summary>
        /// Starts at 0, so the result is never negative, and with no opponents it is 0. The seat
        /// count comes from the length of HasNoShares.
        /// </summary>
        private double HighestOpponentEstimatedShares(int currentPlayerIndex, int stockIndex, Player thinkingPlayer)
        {
            double maxVal = 0.0;
            for (int i = 0; i < thinkingPlayer.HasNoShares.Length; i++)
            {
                if (i == currentPlayerIndex)
                    continue;
                double val = OpponentEstimatedShares(i, stockIndex, thinkingPlayer);
                if (val > maxVal)
                    maxVal = val;
            }
            return maxVal;
        }

        /// <summary>
        /// Known regular shares plus twice the split shares, plus the shares of unknown type spread
        /// evenly over the stocks not ruled out. Example: 2 known and 3 unknown with 2 stocks ruled
        /// out gives 2 + 3/4 = 2.75. A ruled-out stock returns 0 first, so the divisor is at least
        /// 1 whenever it is used.
        /// </summary>
        private double OpponentEstimatedShares(int oppIndex, int stockIndex, Player thinkingPlayer)
        {
            if (thinkingPlayer.HasNoShares[oppIndex][stockIndex])
                return 0.0;
            int numberNotNoing = 6;
            for (int i = 0; i < 6; i++)
            {
                if (thinkingPlayer.HasNoShares[oppIndex][i])
                    numberNotNoing--;
            }
            return thinkingPlayer.NumberRegularShares[oppIndex][stockIndex] + 2.0*thinkingPlayer.NumberSplitShares[oppIndex][stockIndex] + ((double)thinkingPlayer.NumberRegularShares[oppIndex][(int)StockType.Unknown])/numberNotNoing;
        }

        #endregion
        /// <summary>
        /// Returns the first seat in PlayerGuidsSorted order whose player holds the investor, or −1
        /// if none does.
        /// </summary>
        private int PlayerIndexWithInvestor(Game game, InvestorType invest)
        {
            for (int i = 0; i < game.PlayerGuidsSorted.Count; i++)
                if (game.Players[game.PlayerGuidsSorted[i]].Investors.Contains(invest))
                    return i;
            return -1;
        }
        private bool OutOfPositionAgainstLeader(Game game, Player player)
        {
            int maxForMe = BaseSXPAI.MaximumBidLevel(game, player, -1);
            foreach (Guid guid in game.PlayerOrder)
            {
                if (guid == player.Id)
                    return false;
                int maxForSeenPlayer = BaseSXPAI.MaximumBidLevel(game, game.Players[guid], -1);
                if (game.Players[guid].Investors.Contains(InvestorType.CunningCarlos)) maxForSeenPlayer += 1;
                if (maxForSeenPlayer >= maxForMe)
                    return true; // i'm behind
                                 // else keep going
            }
            // I didn't see the player, broken game controller?
            throw new Exception("Didn't see player");
        }
        #region best and extra cash calcs
        /// <summary>
        /// Clamps negative cash to 0 and returns 25 from 25 cash upward; otherwise it is a table
        /// lookup. Example: cash 10 gives 10, or 15 with Discount Donald.
        /// </summary>
        private int MaximumBid(Player player, int alternateCashAmt)
        {
            if (alternateCashAmt < 0)
                alternateCashAmt = 0;
            if (alternateCashAmt >= MAX_BID.Length)
                return 25;
            if (player.Investors.Contains(InvestorType.DiscountDonald))
                return MAX_BID_DONALD[alternateCashAmt];
            return MAX_BID[alternateCashAmt];
        }
        private double CashValuation(Game game, Player player)
        {
            return CashValuation(game, player, player.Cash);
        }
        /// <summary>
        /// Bid reach plus a fraction of the cash beyond it. The fraction is EXCESS_CASH_VALUE × 1.1
        /// under Bonds and × 0.6 without. Carlos adds CARLOS_CASH_VALUE, and cash under 10 loses
        /// LOW_CASH_PENALTY per missing unit. Example: cash 12, EXCESS 0.5, no Bonds gives 10 + 0.3
        /// × 2 = 10.6.
        /// </summary>
        private double CashValuation(Game game, Player player, int alternateCashAmt)
        {
            int max = MaximumBid(player, alternateCashAmt);
            double multiplier = StandardAI.aiParameters[aiPersonality, (int) AI_PARAMETER.EXCESS_CASH_VALUE];
            if (game.OptionalRules[(int)OptionalRules.Bonds])
                multiplier *= 1.1;
            else
                multiplier *= .6;
            double value = max + multiplier * (alternateCashAmt - max);
            if (player.Investors.Contains(InvestorType.CunningCarlos))
                value += StandardAI.aiParameters[aiPersonality, (int) AI_PARAMETER.CARLOS_CASH_VALUE];
            if (alternateCashAmt < 10)
                value -= aiParameters[aiPersonality, (int) AI_PARAMETER.LOW_CASH_PENALTY]*(10 - alternateCashAmt);
            return value;
        }
        /// <summary>
        /// The other player's counterpart of sharesDelta: his estimated holding minus the average
        /// over the other seats. My own holding is estimated from his tables, the other seats from
        /// mine, and each is divided by the player count minus one.
        /// </summary>
        private double ApproximateOpponentShareDeltaFromHisView(Game game, int stockIndex, Player deltaPlayer, int deltaIndex, Player thinkingPlayer)
        {
            // not an accurate measurement for a 3-player game because someone might really be regular only ....
            // maybe I should save the two lowest scores to make it exact, as another possible approximation.
            int randomScaling = game.PlayerGuidsSorted.Count - 1;
            double remainder = OpponentEstimatedShares(deltaIndex, stockIndex, thinkingPlayer);
            for (int i = 0; i < game.PlayerGuidsSorted.Count; i++)
            {
                if (game.PlayerGuidsSorted[i] == deltaPlayer.Id)
                    continue;
                if (game.PlayerGuidsSorted[i] == thinkingPlayer.Id)
                    remainder -= OpponentEstimatedShares(i, stockIndex, deltaPlayer) / randomScaling;
                else
                    remainder -= OpponentEstimatedShares(i, stockIndex, thinkingPlayer) / randomScaling;
            }
            return remainder;
        }
        /// <summary>
        /// Under AdvancedBoard, checks whether a rise of steps passes the top position and wraps to
        /// AdvancedStockStarts plus the overflow. It returns true when a known Bust3 or Bust4
        /// forecast could then reach that start. Example: 10 positions, at 9, 2 steps gives an
        /// overflow of 1, so a start of 2 becomes 3, and Bust3 gives true. Starts of 5 or more, or
        /// no known forecast, give false.
        /// </summary>
        private bool CausesRiskySplit(Game game, Player player, int stockIndex, int steps)
        {
            // Only under the AdvancedBoard rule, and only for a move of at least one step.
            if (!game.OptionalRules[(int)OptionalRules.AdvancedBoard] || (steps == 0))
                return false;
            int maxPositions = StockMovementController.AdvancedStockValues[stockIndex].Length;
            if (game.StockValues[stockIndex] + steps >= maxPositions)
            {
                int stockStart = StockMovementController.AdvancedStockStarts[stockIndex];
                stockStart += game.StockValues[stockIndex] + steps - maxPositions;
                if (stockStart >= 5)
                    return false;
                if (game.PublicForecast!=null)
                player.KnownForecasts.Add(game.PublicForecast);
                int forecastIndex = player.KnownForecasts.FindIndex(c => (int) c.StockType == stockIndex);
                ForecastType fc = player.KnownForecasts[Math.Max(0, forecastIndex)].ForecastType;
                if (game.PublicForecast!=null)
                player.KnownForecasts.RemoveAt(player.KnownForecasts.Count - 1);
                if (forecastIndex < 0)
                    return false;
                if (fc == ForecastType.Bust3)
                    return (stockStart <= 3);
                else if (fc == ForecastType.Bust4)
                    return (stockStart <= 4);
                else
                    return false;
            }
            else
                return false;
        }
        // I should store this, it really is an amount I want to know, not a risk, per se.
        // unknown outcome of a cramer movement may turn this into a move against Golman or Dangote or Deborah, whatever.
        private int StockIndexIWantToIncrease(Game game, Player player, ref double value, int steps)
        {
            // Picks the stock that maximises sharesDelta × up volatility, skipping any rise that
            // CausesRiskySplit flags. value returns the winner's score, and the index is −1 when
            // every stock is skipped.
            value = -9999.0;
            int index = -1;
            for (int i = 0; i < 6; i++)
            {
                if (CausesRiskySplit(game, player, i, steps))
                    continue;
                double thisValue = sharesDelta[i]*BaseSXPAI.StockVolitility(game, i, true);
                if (thisValue > value)
                {
                    value = thisValue;
                    index = i;
                }
            }
            return index;
        }
        private int StockIndexIWantToDecrease(Game game, ref double value, Player player)
        {
            value = -9999.0;
            int index = -1;
            for (int i = 0; i < 6; i++)
            {
                if (IKnowWillBankrupt(game, i, player))
                    continue;
                double thisValue = -sharesDelta[i] * BaseSXPAI.StockVolitility(game, i, false);
                if (game.StockValues[i] < 4)
                    thisValue *= 1.3;
                if (thisValue > value)
                {
                    value = thisValue;
                    index = i;
                }
            }
            return index;
        }
        #endregion
        /// <summary>
        /// Returns the lowest level, from the required level up to 6, whose cost lies between
        /// pileValue − 10 and pileValue − 3. The required level is 0 for an unowned pile; otherwise
        /// it is one above the meeple, plus one for a Carlos blocker. Example: pileValue 15 accepts
        /// costs from 5 to 12. Returns −1 if no level fits.
        /// </summary>
        private int bidLevelInMagicRange(Game game, Player player, int pileIndex, double pileValue)
        {
            int mustLevel = 0;
            StockpileBid sb = game.StockPileBids[pileIndex];
            if (sb.Owner != Guid.Empty)
            {
                mustLevel = sb.CurrentMeeplePlace + 1;
                if (sb.CunningCarlosBlocker)
                    mustLevel += 1;
            }
            for (int i = mustLevel; i <= 6; i++)
            {
                int cost = Controller.GameComponentsController.GetBidCost(i, player);
                if ((cost <= pileValue - 3.0) && (cost >= pileValue - 10.0))
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// True when, for every stock, the weighted holding (split shares counted twice) is no more
        /// than the given amount.
        /// </summary>
        private bool sellingEverything(Player player, int playerIndex, int[] numSelling)
        {
            for (int i = 0; i < 6; i++)
            {
                if (player.NumberRegularShares[playerIndex][i] + 2 * player.NumberSplitShares[playerIndex][i] > numSelling[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// When a forecast for the stock is known, the public one included, it defers to
        /// IKnowWillBankrupt. Otherwise it returns true if any unknown Bust k has k at or above the
        /// current position, for example position 2 with Bust2 still possible.
        /// </summary>
        private bool MightBankrupt(Game game, int stockIndex, Player player)
        {
            if (game.PublicForecast!=null)
                player.KnownForecasts.Add(game.PublicForecast);
            bool sawForecast = false;
            foreach (var pair in player.KnownForecasts)
            {
                if ((int) pair.StockType == stockIndex)
                    sawForecast = true;

            }
            if (!sawForecast)
            {
                // does it matter if I know it won't bust vs it might bust?
                List<ForecastType> forecastTypes = new List<ForecastType>(game.ForecastTypes);
                foreach (var f in player.KnownForecasts)
                {
                forecastTypes.Remove(f.ForecastType);
                }
                // get rid of forecasts I know
                foreach (var ft in forecastTypes)
                {
                    if (ft >= ForecastType.Grow1)
                        continue;
                    if (game.StockValues[stockIndex] <= (1 + ft - ForecastType.Bust1))
                    {
                        if (game.PublicForecast!=null)
                        player.KnownForecasts.RemoveAt(player.KnownForecasts.Count - 1);
                        return true;
                    }
                }

            }
            if (game.PublicForecast!=null)
            player.KnownForecasts.RemoveAt(player.KnownForecasts.Count - 1);
            if (sawForecast)
                return IKnowWillBankrupt(game, stockIndex, player);
            return false;
        }

        /// <summary>
        /// Uses the first known forecast for the stock: grow or dividend gives false, and Bust k
        /// gives true when the position is at most k. The appended public forecast is removed on
        /// every return path.
        /// </summary>
        private bool IKnowWillBankrupt(Game game, int stockIndex, Player player)
        {
            if (game.PublicForecast!=null)
            player.KnownForecasts.Add(game.PublicForecast);
            for (int i = 0; i < player.KnownForecasts.Count; i++)
            {
                if ((int) player.KnownForecasts[i].StockType == stockIndex)
                {
                    ForecastType fc = player.KnownForecasts[i].ForecastType;
                    if (game.PublicForecast!=null)
                    player.KnownForecasts.RemoveAt(player.KnownForecasts.Count - 1);
                    if (fc >= ForecastType.Grow1)
                        return false;
                    return game.StockValues[stockIndex] <= (1 + fc - ForecastType.Bust1);
                }
            }
            if (game.PublicForecast!=null)
            player.KnownForecasts.RemoveAt(player.KnownForecasts.Count - 1);
            return false;
        }

        /// <summary>
        /// Cash that targetPlayer should gain at the end of the round, from what thinkingPlayer
        /// knows. It counts bonds, dividend forecasts at k per weighted share, 10 per split share
        /// on a growth that reaches the top, and investor extras. Example: Dividend2 with 3 regular
        /// and 1 split share adds 2 × 5 = 10.
        /// </summary>
        private int knownSplitDividendEndRoundBonuses(Game game, Player targetPlayer, Player thinkingPlayer)
        {
            if (game.PublicForecast!=null)
                thinkingPlayer.KnownForecasts.Add(game.PublicForecast);
            int playerIndex = game.PlayerGuidsSorted.IndexOf(targetPlayer.Id);
            int retVal = targetPlayer.Bonds;
            for (int i = 0; i < thinkingPlayer.KnownForecasts.Count; i++)
            {
                ForecastType ft = thinkingPlayer.KnownForecasts[i].ForecastType;
                int stckIdx = (int)thinkingPlayer.KnownForecasts[i].StockType;
                if (ft < ForecastType.Grow1)
                    continue;
                if (ft > ForecastType.Grow5)
                    retVal += (ft - ForecastType.Grow5) * (targetPlayer.NumberRegularShares[playerIndex][stckIdx] + 2 * targetPlayer.NumberSplitShares[playerIndex][stckIdx]);
                else
                {
                    // The top is the advanced table's length under AdvancedBoard, and 11
                    // otherwise.
                    int maxValue = game.OptionalRules[(int)OptionalRules.AdvancedBoard] ? StockMovementController.AdvancedStockValues[stckIdx].Length : 11;
                    if (game.StockValues[stckIdx] + (1 + ft - ForecastType.Grow1) >= maxValue)
                        retVal += 10 * targetPlayer.NumberSplitShares[playerIndex][stckIdx];
                }
            }
            // The Ana and Deborah bonuses read thinkingPlayer's share tables at the target's seat.
            // Li adds half the bonds, rounded down.
            if (targetPlayer.Investors.Contains(InvestorType.AgileAna))
            {
                for (int i = 0; i < 6; i++)
                {
                    if (((thinkingPlayer.NumberRegularShares[playerIndex][i] > 0) || (thinkingPlayer.NumberSplitShares[playerIndex][i] > 0)) && (!IKnowWillBankrupt(game, i, thinkingPlayer)))
                        retVal++;
                }
            }
            if (targetPlayer.Investors.Contains(InvestorType.DaringDangote))
            {
                for (int i = 0; i < 6; i++)
                    retVal += targetPlayer.Commodities[i];
            }
            if (targetPlayer.Investors.Contains(InvestorType.LucrativeLi))
                retVal += targetPlayer.Bonds / 2;
            if (targetPlayer.Investors.Contains(InvestorType.DividendDeborah))
            {
                // affects cashvalue, but not 'sharesdelta'
                int maxStock = 0;
                for (int i = 0; i < 6; i++)
                {
                    int forMe = thinkingPlayer.NumberRegularShares[playerIndex][i] + 2 * thinkingPlayer.NumberSplitShares[playerIndex][i];
                    if ((forMe > maxStock) && (!IKnowWillBankrupt(game, i, thinkingPlayer)))
                        maxStock = forMe;
                }
                retVal += maxStock;
            }
            if (game.PublicForecast!=null)
                thinkingPlayer.KnownForecasts.RemoveAt(thinkingPlayer.KnownForecasts.Count - 1);
            return retVal;
        }
        #region compute valuation of game state
        // no in-place modification is intended from this function

        private double projectedCashDelta(Game game, Player player, int myProjectedCash)
        {
            double retVal = 0.0;
            int numPlayers = game.PlayerGuidsSorted.Count;
            double orderValue = 0.0;
            double maximumCash = -99.0;
            for (int i = 0; i < game.PlayerGuidsSorted.Count; i++)
            {
                var otherPlayer = game.Players[game.PlayerGuidsSorted[i]];
                bool isMe = otherPlayer.Id == player.Id;
                double cashValue;
                if (isMe)
                    cashValue = CashValuation(game, player, myProjectedCash);
                else
                    cashValue = CashValuation(game, otherPlayer, otherPlayer.Cash + knownSplitDividendEndRoundBonuses(game, otherPlayer, player));
                orderValue += cashValue;
                if (cashValue > maximumCash)
                    maximumCash = cashValue;

            }
            double topScaling = aiParameters[aiPersonality, (int)AI_PARAMETER.CASH_DELTA_TOP_WEIGHT];
            double avgCash = orderValue / numPlayers;
            double actualValue = topScaling * maximumCash + (1 - topScaling) * avgCash;
            retVal = CashValuation(game, player, myProjectedCash) - actualValue;
            if (retVal < 0.0)
                retVal = -Math.Sqrt(-retVal);
            else
                retVal = Math.Sqrt(retVal);
            return retVal;
        }

        /// <summary>
        /// Recomputes sharesDelta and cashDelta for currentPlayer. Each Do method that reads them
        /// calls this first. The cash blend is CASH_DELTA_TOP_WEIGHT × the best cash valuation
        /// (mine included) plus the rest of the weight × the average.
        /// </summary>
        private void RefreshStatistics(Game game, Player currentPlayer)
        {
            int numPlayers = game.PlayerGuidsSorted.Count;
            double orderValue = 0.0;
            double maximumCash = -99.0;
            for (int j = 0; j < 6; j++)
                sharesDelta[j] = 0.0;
            for (int i = 0; i < game.PlayerGuidsSorted.Count; i++)
            {
                bool isMe = game.PlayerGuidsSorted[i] == currentPlayer.Id;
                double cashValue = CashValuation(game, game.Players[game.PlayerGuidsSorted[i]]);
                orderValue += cashValue;
                if (cashValue > maximumCash)
                    maximumCash = cashValue;

                for (int j = 0; j < 6; j++)
                {
                    // My own row adds my weighted shares. Each opponent's estimate is subtracted
                    // after dividing by numPlayers − 1.
                    if (isMe)
                        sharesDelta[j] += (double)currentPlayer.NumberRegularShares[i][j] + 2.0 * ((double)currentPlayer.NumberSplitShares[i][j]);
                    else
                        sharesDelta[j] -= OpponentEstimatedShares(i, j, currentPlayer) / (numPlayers - 1);
                }
            }
            double topScaling = aiParameters[aiPersonality, (int) AI_PARAMETER.CASH_DELTA_TOP_WEIGHT];
            double avgCash = orderValue / numPlayers;
            double actualValue = topScaling *maximumCash + (1-topScaling)*avgCash;
            cashDelta = CashValuation(game, currentPlayer) - actualValue;
            if (cashDelta < 0.0)
                cashDelta = -Math.Sqrt(-cashDelta);
            else
                cashDelta = Math.Sqrt(cashDelta);
        }
        #endregion

        /// <summary>
        /// Greedy loop: each pass sells one more share of the stock with the highest sell score
        /// above the floor, and stops when no stock beats it. The floor is −0.5 in round 1 and 0
        /// from round 2. Split shares are split down first while any remain; after that
        /// sellCombined grows until it equals regular plus split shares and the stock drops out, so
        /// the loop ends.
        /// </summary>
        private void incrementalSell(Game game, Player player, ref int[] sellCombined, ref int[] downsellSplit,
                                     ref int nextRoundCash)
        {
            int myIndex = game.PlayerGuidsSorted.IndexOf(player.Id);
            // greedy incremental sale -- look at why we hold each stock, and if we want to keep it.
            while (true)
            {
                int oldIndex = -1;
                double oldValue = Math.Min(0.0, -1.5 + game.CurrentRoundIndex);
                for (int i = 0; i < 6; i++)
                {
                    if ((sellCombined[i] >= player.NumberRegularShares[myIndex][i] + player.NumberSplitShares[myIndex][i]))
                        continue;
                    // current value is the basic option (not counting "bust" forecasts)
                    // Each forecast is the take-off point
                    int currentStockValue = CurrentStockValue(game, (StockType)i);
                    double thisValue = currentStockValue - StockValuation(game, player, (StockType)i, player);
                    // A next-round cash below 10 adds the shortfall, up to the price, times
                    // LOW_CASH_PENALTY. Example: cash 7 and price 5 add 3 × the penalty.
                    thisValue += Math.Min(Math.Max(0, 10 - nextRoundCash), currentStockValue) * aiParameters[aiPersonality, (int)AI_PARAMETER.LOW_CASH_PENALTY];

                    // reward for me running the majority / holding onto something I did have the majority in before
                    double majorityHelp = aiParameters[aiPersonality, (int)AI_PARAMETER.SWEET_SPOT_VALUE];
                    // Staying in the sweet spot after the planned sales counts against selling.
                    // The next line makes a projected cash deficit raise the score by 0.1 × price
                    // × the deficit's size.
                    if (SweetSpotForHighest(player, myIndex, i, player, sellCombined[i] + downsellSplit[i]))
                        thisValue -= majorityHelp;

                    // reward for them being worth cash, because that's what I need ;)
                    thisValue -= .1 * currentStockValue * projectedCashDelta(game, player, nextRoundCash);

                    if (player.Investors.Contains(InvestorType.GoldenGraham))
                        thisValue++;
                    // Adding 100 all but forces the sale of a stock that was sold this round and
                    // might still bankrupt.
                    if (game.StockSoldThisRound[i] && MightBankrupt(game, i, player))
                        thisValue += 100.0;
                    if (game.OptionalRules[(int)OptionalRules.TwoPlayers])
                        thisValue -= 2;    // two player games lead to cash outs, we want to be ready
                    if (thisValue > oldValue)
                    {
                        oldValue = thisValue;
                        oldIndex = i;
                    }
                }
                if (oldIndex < 0)
                    break;
                // Each sale adds one price to the projected cash, which shrinks the low-cash and
                // cash-delta terms on the next pass.
                nextRoundCash = nextRoundCash + CurrentStockValue(game, (StockType)oldIndex);
                if (downsellSplit[oldIndex] < player.NumberSplitShares[myIndex][oldIndex])
                    downsellSplit[oldIndex]++;
                else sellCombined[oldIndex]++;
            }
        }

        /// <summary>
        /// Uses the player's own tables. Any other seat with a strictly larger weighted holding
        /// returns true.
        /// </summary>
        private bool SomeoneHasMoreStockThanMe(Player player, int myIndex, int stockIndex)
        {
            int myAmt = player.NumberRegularShares[myIndex][stockIndex] + 2 * player.NumberSplitShares[myIndex][stockIndex];
            for (int i = 0; i < player.NumberRegularShares.Length; i++)
            {
                if (i == myIndex)
                    continue;
                if (player.NumberRegularShares[i][stockIndex] + 2 * player.NumberSplitShares[i][stockIndex] > myAmt)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the cards in the pile whose KnownBy does not contain the given player.
        /// </summary>
        public int NumFaceDownCardsInPile(List<StockpileCard> pile, Guid warrenId)
        {
            int retval = 0;
            foreach (var card in pile)
            {
                if (!card.KnownBy.Contains(warrenId)) retval++;
            }
            return retval;
        }

        #region Investor heuristic factors
        /// <summary>
        /// Returns 1.0 when the evaluated stock is the one the Deborah player leads most in,
        /// and 0.5 less for every estimated share it trails that stock, never below 0.
        /// </summary>
        private double DeborahFactor(Game game, Player thinkingPlayer, int deborahIndex, int thinkingIndex, int evaluatedStockIndex)
        {
            // The lead is the Deborah holder's estimate minus the average over all other seats.
            // Example: a top lead of 3 and this stock's lead of 2 give 1 − 0.5 = 0.5; a lead of 1
            // gives 0.
            double maximumEstimatedValue = -999.0;
            int maximumEstimatedStock = -1;
            int numPlayers = thinkingPlayer.NumberRegularShares.Length;
            double ourStockValue = 0.0;
            for (int i = 0; i < 6; i++)
            {
                double myValue = 0.0;
                for (int j = 0; j < numPlayers; j++)
                {
                    if (j == deborahIndex)
                        myValue += OpponentEstimatedShares(j, i, thinkingPlayer);
                    else
                        myValue -= OpponentEstimatedShares(j, i, thinkingPlayer) / (numPlayers - 1);
                }
                if (i == evaluatedStockIndex)
                    ourStockValue = myValue;
                if (myValue > maximumEstimatedValue)
                {
                    maximumEstimatedValue = myValue;
                    maximumEstimatedStock = i;
                }
            }
            return System.Math.Max(0.0, 1.0 - (maximumEstimatedValue - ourStockValue) * 0.5);
        }

        /// <summary>
        /// double returned index measures the deficit of the stock you're talking about.
        /// Must return 0 if evaluatedStockIndex is <= -1 or >=1 
        /// -1 is ok if the stock is not a one-share entity.
        /// </summary>
        private double CramerFactor(Game game, Player thinkingPlayer, int cramerIndex, int thinkingIndex, int evaluatedStockIndex)
        {
            // Per stock, the Cramer holder's estimated lead is multiplied by the up volatility.
            // Example: top 3 and bottom −1 give 3 > 2, so a stock at 2 returns max(0, 2 + 2 − 3) =
            // 1. In the mirror case it returns min(0, −2 + this − bottom). Otherwise only the top
            // or bottom stock keeps its value, clamped to [−1, 1].
            double minimumEstimatedValue = 999.0;
            double maximumEstimatedValue = -999.0;
            int maximumEstimatedStock = -1;
            int minimumEstimatedStock = -1;
            int numPlayers = thinkingPlayer.NumberRegularShares.Length;
            double ourStockValue = 0.0;
            for (int i = 0; i < 6; i++)
            {
                double myValue = 0.0;
                for (int j = 0; j < numPlayers; j++)
                {
                    if (j == cramerIndex)
                        myValue += OpponentEstimatedShares(j, i, thinkingPlayer);
                    else
                        myValue -= OpponentEstimatedShares(j, i, thinkingPlayer) / (numPlayers - 1);
                }
                // weight it by stock you think is likely to move
                double movement = BaseSXPAI.StockVolitility(game, i, true);
                myValue *= movement;
                if (i == evaluatedStockIndex)
                    ourStockValue = myValue;
                if (myValue > maximumEstimatedValue)
                {
                    maximumEstimatedValue = myValue;
                    maximumEstimatedStock = i;
                }
                // extra smarts on advanced StanfordSteel
                if (game.OptionalRules[(int)OptionalRules.AdvancedBoard] && (i == (int)StockType.StanfordSteel))
                    myValue *= BaseSXPAI.StockVolitility(game, i, false) / BaseSXPAI.StockVolitility(game, i, true);
                // Under AdvancedBoard, StanfordSteel is rescaled by down over up volatility for
                // this minimum test only; the maximum was taken before the rescale.
                if (myValue < minimumEstimatedValue)
                {
                    minimumEstimatedValue = myValue;
                    minimumEstimatedStock = i;
                }
            }
            if (maximumEstimatedValue > -minimumEstimatedValue + 1.0)
                return System.Math.Max(0.0, 2.0 + ourStockValue - maximumEstimatedValue);
            if (minimumEstimatedValue < (-maximumEstimatedValue - 1.0))
                return System.Math.Min(0.0, -2.0 + ourStockValue - minimumEstimatedValue);
            if ((evaluatedStockIndex != minimumEstimatedStock)
                && evaluatedStockIndex != maximumEstimatedStock)
                return 0.0;
            return System.Math.Max(-1.0, (System.Math.Min(1.0, ourStockValue)));
        }

        #endregion

        /// <summary>
        /// Flattens every comma-separated number from every line into one list, then fills
        /// aiParameters row by row: personality 0's 39 values, then personality 1's, and so on,
        /// regardless of line breaks. Fewer than 20 × 39 = 780 numbers throws, and any extras are
        /// ignored. aiParameters must be allocated first, as the constructor does.
        /// </summary>
        public static void loadParameters(string path, bool loadFromEmbedded)
        {
            List<double> parameterValues = new List<double>();
            //Get all the lines from the .csv file
            if (loadFromEmbedded)
            {
                // The resource is looked up under the dotted name given as path, in the assembly
                // that defines ISXPAI.
                Assembly assembly = typeof(ISXPAI).Assembly;
                var lines = EmbeddedRessourceReader.ReadAllLinesFromEmbeddedRessource(path, assembly);
                foreach (var line in lines)
                {
                    var values = line.Split(',');
                    foreach (var value in values)
                        parameterValues.Add(System.Double.Parse(value));
                }
            }
            else
            {
                // File values are parsed as float and widened to double, so they carry single
                // precision. Embedded values are parsed directly as double.
                var lines = System.IO.File.ReadAllLines(path);
                foreach (var line in lines)
                {
                    var values = line.Split(',');
                    foreach (var value in values)
                        parameterValues.Add((double)System.Single.Parse(value));
                }
            }
            // Moves through the flat list in step with the row-major fill.
            int numberIndex = 0;
            for (int i = 0; i < NUM_PERSONALITIES; i++)
            {
                for (int j = 0; j < (int)AI_PARAMETER.NUM_AI_PARAMETERS; j++)
                    aiParameters[i, j] = parameterValues[numberIndex++];
            }
        }
    }
}
