/*
 * Starts the step in which a player places stockpile cards, given the cards to place and a
 * ReqHidden flag that only the AI receives. An AI seat decides at once and its supply marker is
 * shown. The active local player sees the cards dealt into the hand one by one before the
 * stockpile is set up for adding. Any other seat gets a waiting prompt and the marker. For the
 * active local player the promise resolves only after the dealing finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using I2.Loc;
using Promises;

namespace Assets.Scripts.Commands {
	public class InteractionPlaceStockpileCardsActionCommand : ICommand {
		private Guid PlayerId { get; set; }
		private List<StockpileCard> Cardstoplace { get; set; }
		private bool ReqHidden { get; set; }

		public InteractionPlaceStockpileCardsActionCommand(Guid playerId, List<StockpileCard> cardstoplace, bool reqHidden) {
			PlayerId = playerId;
			Cardstoplace = cardstoplace;
			ReqHidden = reqHidden;
		}

		public Promise<Exception> Execute() {
			var def = new Deferred<Exception>();
			try {
				DoExecute(def);
			} catch (Exception e) {
				def.Reject(e);
			}
			return def.Promise();
		}

		private void DoExecute(Deferred<Exception> def) {
			var data = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData();

			MainGameScreenManager.Instance.InteractionAllowed = true;
			MainGameScreenManager.Instance.LastStadium = new Game(data.Data);

			if ((data.IsLocal && data.AiPlayers.Contains(PlayerId)) || (AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.AlwaysAI && data.LocalPlayers.Contains(PlayerId))) {
				MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));

				var aiIndex = data.Data.PlayerGuidsSorted.IndexOf(PlayerId);

				AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.SelectedAI(aiIndex)
					.AI.DoPlaceStockpileCardsAction(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data
						, MessageManager.Instance
						, PlayerId, Cardstoplace, ReqHidden);

				PlayerInfoController.Instance.ShowSupplyMarker(PlayerId);

				def.Resolve();
			} else {
				MainGameScreenManager.Instance.UpdateHUDInfos(false);

				if (PlayerId == MainGameScreenManager.Instance.ActiveLocalPlayer) {
					StockMarketInfoController.Instance.Darken(true);

					HandCardController.Instance.Activate(false);

					var t = 0f;
					for (var i = 0; i < Cardstoplace.Count; i++) {
						// Copies the loop index so each delayed callback keeps its own value. A
						// lambda capturing i directly would share one variable, which equals Count
						// by the time the callbacks run.
						var cardIndex = i;
						Run.After(t, () => {
							HandCardController.Instance.DrawCard(Cardstoplace[cardIndex], cardIndex, false, false);
						});
						t += 0.25f;
					}

					// Cards are dealt 0.25 apart and the final setup waits one extra step. For
					// three cards the draws run at 0, 0.25 and 0.5 and the setup at 1.0, and with
					// no cards the setup runs at 0.25.
					t += 0.25f;
					Run.After(t, () => {
						HandCardController.Instance.ActivateCards(true);
						StockpileController.Instance.SetupAdding();

						PlayerInfoController.Instance.ShowSupplyMarker(PlayerId);
						
						MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_supply"));

						def.Resolve();
					});
				} else {
					MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));

					PlayerInfoController.Instance.ShowSupplyMarker(PlayerId);

					def.Resolve();
				}
			}
		}

		public string MessageAsString() {
			return string.Empty;
		}
	}
}
