/*
 * Animates a player's sell orders stock by stock, updates cash and logs the sale. For another
 * player, it opens the selling view, switches the portfolio and schedules one sell animation per
 * share on a growing delay. It then repositions cards, adds downgraded shares, refreshes the
 * portfolio and stocks, hides the selling view and sets cash to Totalincome before resolving. For
 * the active local player it only refreshes stocks and sets cash. Sellorders must hold at least 12
 * numbers: six situation counts, then six forecast counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;
using Promises;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Commands
{
    public class DisplaySellingCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        private List<int> Sellorders { get; set; }
        private int Totalincome { get; set; }

        public DisplaySellingCommand(Guid playerId, List<int> sellorders, int totalincome)
        {
            this.PlayerId = playerId;
            this.Sellorders = sellorders;
            this.Totalincome = totalincome;
        }

        public Promise<Exception> Execute()
        {
            var deferred = new Deferred<Exception>();
            try
            {
                this.DoExecute(deferred);
            }
            catch (Exception exception)
            {
                deferred.Reject(exception);
            }

            return deferred.Promise();
        }

        private void DoExecute(Deferred<Exception> def)
        {
			if(MainGameScreenManager.Instance.SkipAnimations)
			{
				def.Resolve();
				return;
			}

			// The selling view is cleared and opened only when watching another player.
			if (this.PlayerId != MainGameScreenManager.@_.ActiveLocalPlayer) {
				SellingController.@_.Clear();
				SellingController.@_.ShowSelling(true, this.PlayerId);
			}

			// Wait a moment before animating
			0.5f.After(() =>
			{
				var delay = 0.0f;	// Last grand total delay

				if (this.PlayerId != MainGameScreenManager.@_.ActiveLocalPlayer) {
					PortfolioController.@_.SwitchToPlayer(PlayerId).Done(() =>
					{
						for (var i = 0; i < 6; i++)
						{
							// Index i is a stock and i + 6 its forecast. Example: situation 3,
							// forecast 1 gives 2 regular, 1 split, 0 downgrade. Situation 1,
							// forecast 3 gives 0 regular, 1 split, 2 downgrade.
							var situation = Sellorders[i];
							var forecast = Sellorders[i + 6];
							var regular = Math.Max(0, situation - forecast);
							var split = Math.Min(situation, forecast);
							var downgrade = Math.Max(0, forecast - situation);
							
							// One downgrade on any of the six stocks is enough to show the
							// downgrade display.
							if (downgrade > 0)
							{
								SellingController.@_.ShowDownGrade(true);
							}
							
							// A per-iteration copy, so scheduled callbacks keep their own stock
							// index instead of the loop variable's final value.
							var stockIndex = i;
					
							for (var m = 0; m < regular; m++) {
								delay.After(() =>
								{
									SellingController.@_.AnimateSell(stockIndex, SellingController.SellOption.Regular);
								});
								// Each animated share adds 0.75 GUIMovementDuration. With a
								// duration of 1 and four shares in total, the animations start at
								// 0, 0.75, 1.5 and 2.25, and the repositioning runs at 3.0.
								delay += ParameterHolder.@_.GUIMovementDuration * 0.75f;
							}
							for (var m = 0; m < split; m++) {
								delay.After(() =>
								{
									SellingController.@_.AnimateSell(stockIndex, SellingController.SellOption.Split);
								});
								delay += ParameterHolder.@_.GUIMovementDuration * 0.75f;
							}
							for (var m = 0; m < downgrade; m++) {
								delay.After(() =>
								{
									SellingController.@_.AnimateSell(stockIndex, SellingController.SellOption.Downgrade);
								});
								delay += ParameterHolder.@_.GUIMovementDuration * 0.75f;
							}
						}

						// Move remaining active cards to right place and visible position
						delay.After(() =>
						{
							PortfolioController.@_.UpdatePositions();
						});

						// Add downward shares to portfolio
						delay += ParameterHolder.@_.GUIMovementDuration * 2.0f;
						// Downgraded shares are added two GUIMovementDuration after the
						// repositioning. AddDowngradeToPortfolio may raise lowerdelay through ref,
						// and the remaining steps wait that long.
						delay.After(() =>
						{
							var lowerdelay = 0.0f;
							SellingController.@_.AddDowngradeToPortfolio(PlayerId, ref lowerdelay);
							
							lowerdelay.After(() =>
							{
								// Update cards in portfolio visually
								PortfolioController.@_.DataUpdate(PlayerId);
								
								// Remove selling cards
								SellingController.@_.ShowSelling(false, PlayerId);
								PlayerInfoController.@_.UpdateStocks(PlayerId);
								
								// Update players cash
								(ParameterHolder.@_.GUIMovementDuration * 0.5f).After(() =>
								{
									// Update player cash
									PlayerInfoController.@_.GetPlayerInfo(this.PlayerId).SetCash(this.Totalincome).Done(() =>
									{
										// Cash is set half a GUIMovementDuration after the selling
										// view closes, and the command resolves only once that
										// cash animation completes.
										def.Resolve();
									});
								});
							});
						});
					});
				} else {
					// In the local player's path delay is still 0, so the cash update is scheduled
					// with no sell animations before it.
					PlayerInfoController.@_.UpdateStocks(PlayerId);
					
					delay.After(() =>
					{
						PlayerInfoController.@_.GetPlayerInfo(this.PlayerId).SetCash(Totalincome).Done(() =>
						{
							def.Resolve();
						});
					});
				}
			});
        }
        
        /// <summary>
        /// Records a SellingHistory entry for either player path and always returns "a".
        /// </summary>
        public String MessageAsString()
        {
	        var historyElement = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["SellingHistory"]);
	        historyElement.GetComponent<SellingHistory>().Setup(this.PlayerId, this.Sellorders, this.Totalincome);
	        HistoryManager.@_.AddElement(historyElement);
	        return "a";
        }
    }
}
