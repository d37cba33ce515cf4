/*
 * Starts the selling step for one player. On every path the portfolio is set up for that player
 * first and the selling marker is shown last. An AI seat passes the decision to the selected AI.
 * Any other seat gets the darkened market, the selling panel and, when the player holds
 * TacticalTalal, that investor's panel. Only the active local player also gets the portfolio's
 * selling controls and the end turn button.
 */
using System;
using Assets.Scripts.AIBehaveRuntime;
using _GarvoVoLibs;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using I2.Loc;
using Promises;

namespace Assets.Scripts.Commands {
	public class InteractionSellingCommand : ICommand {
		private Guid PlayerId { get; set; }

		public InteractionSellingCommand(Guid playerId) {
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

			PortfolioController.Instance.Setup(PlayerId, false);

			if ((data.IsLocal && data.AiPlayers.Contains(PlayerId)) || (AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.AlwaysAI && data.LocalPlayers.Contains(PlayerId))) {
				MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));
				var aiIndex = data.Data.PlayerGuidsSorted.IndexOf(PlayerId);
				AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.SelectedAI(aiIndex)
					.AI.DoSelling(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data
						, MessageManager.Instance
						, PlayerId);

				def.Resolve();
			} else {
				MainGameScreenManager.Instance.UpdateHUDInfos(false);
				// Logs the player and the current phase as a warning on every selling turn that is
				// not played by an AI.
				Db.LogWarning(PlayerId + " Phase: " + data.Data.Phase, null);
				StockMarketInfoController.Instance.Darken(true);

				// The TacticalTalal panel is shown only to players who hold that
				// investor.
				if (data.Data.Players[PlayerId].Investors.Contains(InvestorType.TacticalTalal)) {
					InvestorController.Instance.Show(InvestorType.TacticalTalal, false);
				}
				// This is shown for every non-AI seat, remote ones included, and only the active
				// local player below gets the controls to act on it.
				SellingController.Instance.ShowSelling(true, PlayerId);

				if (PlayerId == MainGameScreenManager.Instance.ActiveLocalPlayer) {
					PortfolioController.Instance.ActivateSelling(true, true);
					EndTurnButton.Instance.Activate(PlayerId);
					MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_selling"));
				} else {
					MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));
				}
				def.Resolve();
			}
			// This runs after the promise has already been resolved in both branches.
			PlayerInfoController.Instance.ShowSellingMarker(PlayerId);
		}

		public string MessageAsString() {
			return string.Empty;
		}
	}
}
