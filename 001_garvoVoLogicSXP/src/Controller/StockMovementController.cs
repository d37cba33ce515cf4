/*
 * Moves stock prices on the board and applies what follows from them: climbing to a top value
 * splits the stock, falling to zero bankrupts it, and dividends pay holders cash. Action cards and
 * forecasts both lead into MoveUp, MoveDown and Dividends, which change game.StockValues one step
 * at a time and report each move through the message manager. Splits, bankruptcies and dividends
 * go through the players in turn order and find each player's share counts by that player's
 * position in the sorted id list. Thresholds and reset values depend on whether the advanced board
 * rule is on.
 */
using System;
using garvoVo.Logic.SXP.Model;

namespace garvoVo.Logic.SXP.Controller
{
    public static class StockMovementController
    {
        /// <summary>
        /// Rows are indexed by stock type; in this code only each row's length is read, as the
        /// price at which that stock splits on the advanced board.
        /// </summary>
        public static int[][] AdvancedStockValues = new[]
                                      {
                                          new[] {0, 1, 3, 5, 7, 9},
                                          new[] {0, 1, 2, 3, 4, 5, 6},
                                          new[] {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10},
                                          new[] {0, 1, 3, 5, 7, 9, 11, 13},
                                          new[] {0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5},
                                          new[] {0, 1, 3, 4, 5, 5, 6, 6, 7, 8, 10}
                                      };
        /// <summary>
        /// Price a stock returns to after a split on the advanced board, indexed by stock type.
        /// </summary>
        public static int[] AdvancedStockSplitStarts = new[]
                                                    {3, 4, 6
                                                   , 4, 5, 6};

        /// <summary>
        /// Price a stock returns to after bankruptcy on the advanced board, indexed by stock type.
        /// </summary>
        public static int[] AdvancedStockStarts = new[]{
			3, 5, 5
            , 3
            , 9, 5};

        /// <summary>
        /// Raises the price one step at a time so each value along the way is checked. When a
        /// dividend or split interrupts the move, the steps taken so far are reported, the event is
        /// applied, and the remaining steps run in a recursive call, so one move can produce
        /// several messages.
        /// </summary>
        public static void MoveUp(StockType stockType, int amount, Game game, ISXPMessageManager messageManager)
        {
            int stepsAllreadyMade = 0;
            for (int i = 0; i < amount; i++)
            {

                stepsAllreadyMade++;
                game.StockValues[(int)stockType] += 1;

                //dividend for stanford steel in advanced mode
                if ( stockType == StockType.StanfordSteel && game.StockValues[(int)stockType] % 2 ==0 && game.OptionalRules[(int)OptionalRules.AdvancedBoard])
                {
                    // On the advanced board Stanford Steel pays on each even price it reaches: 1
                    // per share, or 2 when it lands on 10.
                    int dividendAmount = game.StockValues[(int)stockType] == 10 ? 2 : 1;
                    messageManager.DisplayStockMoved(stockType, stepsAllreadyMade, true);
                    Dividends(StockType.StanfordSteel, dividendAmount, game, messageManager);
                    if (stepsAllreadyMade < amount)
                        MoveUp(stockType, amount - stepsAllreadyMade, game, messageManager);

                    // Returning here leaves the rest of the move to the recursive call, so a step
                    // that pays this dividend does not also reach the split check below.
                    return;
                }

                // A split happens when the price equals the length of the stock's advanced row (6
                // for a six-entry row) or 11 on the standard board. Example: on the standard
                // board, a price of 9 moving up 4 reaches 11 on step 2, splits back to 6, then
                // climbs the remaining 2 steps to 8.
                if ((game.OptionalRules[(int)OptionalRules.AdvancedBoard] && game.StockValues[(int)stockType] == AdvancedStockValues[(int) stockType].Length)
                    || ((!game.OptionalRules[(int)OptionalRules.AdvancedBoard]) && game.StockValues[(int)stockType]  == 11 ))
                {
                    messageManager.DisplayStockMoved(stockType, stepsAllreadyMade, true);
                    Split(stockType, game, messageManager);
                    if(stepsAllreadyMade<amount)
                        MoveUp(stockType, amount - stepsAllreadyMade, game, messageManager);

                    return;
                }
            }
            // Reached only when no event broke off the loop, so the whole amount is reported in
            // one message.
            messageManager.DisplayStockMoved(stockType, stepsAllreadyMade, true);
        }

        /// <summary>
        /// Turns each player's regular shares of the stock into split shares, pays 10 cash for each
        /// split share the player already held, then resets the price to 6 or to the stock's
        /// advanced split start.
        /// </summary>
        private static void Split(StockType stockType, Game game, ISXPMessageManager messageManager)
        {
            messageManager.DisplaySplit(stockType);
            foreach (var playerid in game.PlayerOrder)
            {
                Player player = game.Players[playerid];
                // Share counts are read from the player's arrays at the row matching the player's
                // position in the sorted id list, and the component calls below take the same
                // index.
                int index = game.PlayerGuidsSorted.IndexOf(playerid);

                int regularAmount = game.Players[playerid].NumberRegularShares[index][(int)stockType];
                int splitAmount = game.Players[playerid].NumberSplitShares[index][(int)stockType];
                int cashGained = 0;

                // All regular shares are removed in one call and then added back one at a time as
                // split shares, so the player's total share count stays the same.
                GameComponentsController.RemoveAllStockFromNormal(index, stockType, game, regularAmount);

                for (int i = 0; i < regularAmount; i++)
                {
                    GameComponentsController.AddStockToSplit(index, stockType, game);
                }

                // splitAmount was read before the conversion, so only split shares held beforehand
                // pay out; a player who held 3 gains 30.
                for (int i = 0; i < splitAmount; i++)
                {
                    player.Cash += 10;
                    cashGained += 10;
                }

                if(!game.OptionalRules[(int)OptionalRules.AdvancedBoard])
                    game.StockValues[(int)stockType] = 6;
                else
                {
                    game.StockValues[(int)stockType] = AdvancedStockSplitStarts[(int)stockType];
                }

                messageManager.DisplaySplitStocks(playerid, stockType, regularAmount, splitAmount, cashGained);
            }
        }

        /// <summary>
        /// Lowers the price one step at a time; reaching 0 triggers bankruptcy and drops any steps
        /// still left. Example: a price of 2 moving down 4 hits 0 on step 2, reports 2 steps, and
        /// the stock resets.
        /// </summary>
        public static void MoveDown(StockType stockType, int amount, Game game, ISXPMessageManager messageManager)
        {
            int stepsAllreadyMade = 0;
            for (int i = 0; i < amount; i++)
            {
                stepsAllreadyMade++;
                game.StockValues[(int) stockType] -= 1;
                if (game.StockValues[(int)stockType] == 0)
                {
                    messageManager.DisplayStockMoved(stockType, stepsAllreadyMade, false);
                    Bankruptcy(stockType, game, messageManager);
                    //no more moving left after this
                    return;
                }
            }
            messageManager.DisplayStockMoved(stockType, stepsAllreadyMade, false);
        }

        /// <summary>
        /// Each player loses all regular and split shares of the stock with nothing paid back, and
        /// once every player has been handled the price restarts at 5 or at the stock's advanced
        /// start value.
        /// </summary>
        private static void Bankruptcy(StockType stockType, Game game, ISXPMessageManager messageManager)
        {
            messageManager.DisplayBankruptcy(stockType);

            foreach (var playerid in game.PlayerOrder)
            {
                int index = game.PlayerGuidsSorted.IndexOf(playerid);
                int regularAmount = game.Players[playerid].NumberRegularShares[index][(int)stockType];
                int splitAmount = game.Players[playerid].NumberSplitShares[index][(int)stockType];

                //lost the normal shares
                GameComponentsController.RemoveAllStockFromNormal(index, stockType, game, regularAmount);


                //lost the split shares
                for (int i = 0; i < splitAmount; i++)
                {
                    GameComponentsController.RemoveStockFromSplit(index, stockType, game);
                }

                messageManager.DisplayLostStock(playerid, stockType, regularAmount, splitAmount);
            }

            if (game.OptionalRules[(int)OptionalRules.AdvancedBoard])
            {
                game.StockValues[(int)stockType] = AdvancedStockStarts[(int)stockType];
            } 
            else
            {
            game.StockValues[(int)stockType] = 5;
            }
        }

        /// <summary>
        /// Action cards move a stock exactly two steps up or down; any other card type throws.
        /// </summary>
        public static void DoAction(ActionCardType cardtype, StockType stocktype, Game game, ISXPMessageManager messageManager)
        {
            switch (cardtype)
            {
                case ActionCardType.StockBoom:
                    MoveUp(stocktype, 2, game, messageManager);
                    break;
                case ActionCardType.StockBust:
                    MoveDown(stocktype, 2, game, messageManager);
                    break;
                default:
                    throw new Exception("Dont know this action type: " + cardtype);
            }
        }

        /// <summary>
        /// The digit in each forecast type is either the number of steps or the dividend paid per
        /// share; a type not listed here throws.
        /// </summary>
        public static void Executeforecast(ForecastPair forecastPair, Game game, ISXPMessageManager messageManager)
        {
            switch (forecastPair.ForecastType)
            {
                case ForecastType.Bust1:
                    MoveDown(forecastPair.StockType, 1, game, messageManager);
                    break;

                case ForecastType.Bust2:
                    MoveDown(forecastPair.StockType, 2, game, messageManager);
                    break;

                case ForecastType.Bust3:
                    MoveDown(forecastPair.StockType, 3, game, messageManager);
                    break;

                case ForecastType.Bust4:
                    MoveDown(forecastPair.StockType, 4, game, messageManager);
                    break;

                case ForecastType.Grow1:
                    MoveUp(forecastPair.StockType, 1, game, messageManager);
                    break;

                case ForecastType.Grow2:
                    MoveUp(forecastPair.StockType, 2, game, messageManager);
                    break;

                case ForecastType.Grow3:
                    MoveUp(forecastPair.StockType, 3, game, messageManager);
                    break;

                case ForecastType.Grow4:
                    MoveUp(forecastPair.StockType, 4, game, messageManager);
                    break;

                case ForecastType.Grow5:
                    MoveUp(forecastPair.StockType, 5, game, messageManager);
                    break;

                case ForecastType.Dividend1:
                    Dividends(forecastPair.StockType, 1, game, messageManager);
                    break;

                case ForecastType.Dividend2:
                    Dividends(forecastPair.StockType, 2, game, messageManager);
                    break;

                case ForecastType.Dividend3:
                    Dividends(forecastPair.StockType, 3, game, messageManager);
                    break;

                default:
                    throw new Exception("Dont know the forecasttype: "+forecastPair.ForecastType);
                    
            }
        }

        /// <summary>
        /// Pays amount per regular share and twice that per split share, revealing regular holdings
        /// first. Example: amount 2 with 3 regular shares and 1 split share pays 6 + 4 = 10. The
        /// payout is announced even when nobody holds the stock, but only players who receive cash
        /// get their own message.
        /// </summary>
        public static void Dividends(StockType stockType, int amount, Game game, ISXPMessageManager messageManager)
        {
            messageManager.DisplayDividendPayout(stockType, amount);
            foreach (var playerid in game.PlayerOrder)
            {
                int index = game.PlayerGuidsSorted.IndexOf(playerid);
                int regularAmount = game.Players[playerid].NumberRegularShares[index][(int)stockType];
                int splitAmount = game.Players[playerid].NumberSplitShares[index][(int)stockType];

                // Regular shares are revealed only when the player holds at least one, so players
                // without regular holdings cause no reveal call.
                if(regularAmount>0)
                    GameComponentsController.RevealRegularStocks(index, stockType, game, regularAmount);

                int dividendsPaid = regularAmount*amount;
                dividendsPaid += splitAmount*amount*2;
                if (dividendsPaid > 0)
                {
                    game.Players[playerid].Cash += dividendsPaid;
                    messageManager.DisplayPlayerDividend(playerid, stockType ,dividendsPaid ,regularAmount, splitAmount);
                }
            }
        }

    }

}
