/*
 * Starts the Wise Warren step for one player. An AI seat passes the choice to the selected AI, and
 * the promise resolves at once. The active local player has the hand activated and a Warren card
 * drawn. After a 0.25 delay the cards become usable, the stockpile is set up for Warren and the
 * prompt changes, and only then does the promise resolve. Any other seat sees a waiting prompt.
 */
using System;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using I2.Loc;
using Promises;

namespace Assets.Scripts.Commands {
	public class InteractionWiseWarrenCommand : ICommand {
		private Guid PlayerId { get; set; }

		public InteractionWiseWarrenCommand(Guid playerId) {
			PlayerId = playerId;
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
					.AI.DoWiseWarren(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data
						, MessageManager.Instance
						, PlayerId);

				def.Resolve();
			} else {
				MainGameScreenManager.Instance.UpdateHUDInfos(false);
				if (PlayerId == MainGameScreenManager.Instance.ActiveLocalPlayer) {
					StockMarketInfoController.Instance.Darken(true);
					HandCardController.Instance.Activate(true);
					// The 0.25 delay below leaves time for this draw before the cards are enabled.
					// The delayed callback runs after Execute has returned, outside its try block.
					HandCardController.Instance.DrawWarrenCard(false);
					Run.After(0.25f, () => {
						HandCardController.Instance.ActivateCards(true);
						StockpileController.Instance.SetupWarren();
						MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_warren"));

						def.Resolve();
					});
				} else {
					MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));
					def.Resolve();
				}
			}
		}

		public string MessageAsString() {
			return string.Empty;
		}
	}
}
