/*
 * Plays the animation for a MayknowMartha investor ability and records it in the history panel.
 * Execute wraps DoExecute in a deferred, so the returned promise resolves when the chosen
 * animation finishes and rejects if DoExecute throws while it runs. DoExecute picks one of three
 * paths from two checks: whether PlayerId is the active local player, and whether Targetplayer is
 * Guid.Empty.
 */
using System;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayMayknowMarthaCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        private Guid Targetplayer { get; set; }
        /// <summary>
        /// Indexes the target's KnownForecasts, or the game's HiddenForecast list when Targetplayer
        /// is Guid.Empty.
        /// </summary>
        private int Targetindex { get; set; }

        public DisplayMayknowMarthaCommand(Guid playerId, Guid targetplayer, int targetindex)
        {
            this.PlayerId = playerId;
            this.Targetplayer = targetplayer;
            this.Targetindex = targetindex;
        }

        /// <summary>
        /// Only exceptions thrown while DoExecute runs are caught here; anything thrown later
        /// inside a Done or tween callback is outside this try block.
        /// </summary>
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

			// Stays null for an empty Targetplayer; each later use of targetPlayer sits behind the
			// same empty check.
			Player targetPlayer = null;
	        if (this.Targetplayer != Guid.Empty) {
				targetPlayer = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.@_.GetCurrentGameData().Data.Players[this.Targetplayer];
	        }
			
	        // Another player used the ability. The promise resolves when the investor card
	        // finishes, not when the portrait tween does.
	        if (this.PlayerId != MainGameScreenManager.@_.ActiveLocalPlayer) {

				if(this.Targetplayer != Guid.Empty)
				{
					// Enlarge player portrait
					Go.to(PlayerInfoController.@_.GetPlayerInfo(Targetplayer).transform, ParameterHolder.@_.GUIMovementDuration * 0.5f, new GoTweenConfig()
						.scale(2.0f)
						.setEaseType(GoEaseType.Punch)
						.onComplete(a =>
						{
							// If the local player is the mayknow martha target, reveal the stock.
							if (this.Targetplayer == MainGameScreenManager.@_.ActiveLocalPlayer)
							{
								// Only the targeted local player sees which forecast was taken;
								// this reveal's promise is not awaited.
								StockMarketInfoController.@_.RevealForecast(targetPlayer.KnownForecasts[this.Targetindex], true, false);
							}
						})
					);
				}

		        // Reveal investor mayknow martha
		        InvestorController.@_.Show(InvestorType.MayknowMartha).Done(() => { def.Resolve(); });
	        } else {
				// Reveal forecast owned by target player in own portfolio
		        if (this.Targetplayer != Guid.Empty) {
			        // The local player used the ability: the forecast is flagged on the target's
			        // portrait and revealed, and the command resolves after the reveal.
			        PlayerInfoController.@_.GetPlayerInfo(Targetplayer).ShowForecast((int)targetPlayer.KnownForecasts[Targetindex].ForecastType);
			        StockMarketInfoController.@_.RevealForecast(targetPlayer.KnownForecasts[Targetindex], true, false).Done(() => {
				        def.Resolve();
			        });
		        } else {
					// Show a hidden forecast
			        StockMarketInfoController.@_.RevealForecast(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.@_.GetCurrentGameData().Data.HiddenForecast[this.Targetindex], true, false).Done(() =>
			        {
				        def.Resolve();
			        });
		        }
	        }
        }

        /// <summary>
        /// Runs independently of SkipAnimations and always returns "a".
        /// </summary>
        public String MessageAsString()
        {
            var historyElement = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["MayknowMarthaHistory"]);
            historyElement.GetComponent<MayknowMarthaHistory>().Setup(PlayerId, this.Targetplayer, this.Targetindex);
            HistoryManager.@_.AddElement(historyElement);
            return "a";
        }
    }
}
