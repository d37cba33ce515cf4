/*
 * Starts the Maverick Mark step for one player and returns a promise once the step has been set
 * up. An AI seat decides at once through the AI chosen by the player's position in the sorted
 * player list. A human seat has its HUD refreshed. Only the active local player gets the Maverick
 * Mark investor panel, the stockpile setup and the end turn button, and every other seat sees a
 * waiting prompt.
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
	public class InteractionMaverickMarkCommand : ICommand {
		private Guid PlayerId { get; set; }

		public InteractionMaverickMarkCommand(Guid playerId) {
			PlayerId = playerId;
		}

		/// <summary>
		/// Any exception thrown while DoExecute runs rejects the returned promise instead of
		/// escaping to the caller.
		/// </summary>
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

			// The AI path runs when this is a local game and the seat is an AI, or when AlwaysAI
			// is on and the seat is on this device.
			if ((data.IsLocal && data.AiPlayers.Contains(PlayerId)) || (AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.AlwaysAI && data.LocalPlayers.Contains(PlayerId))) {
				MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));

				var aiIndex = data.Data.PlayerGuidsSorted.IndexOf(PlayerId);

				AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.SelectedAI(aiIndex)
					.AI.DoMaverickMark(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data
						, MessageManager.Instance
						, PlayerId);

				def.Resolve();
			} else {
				MainGameScreenManager.Instance.UpdateHUDInfos(false);

				if (PlayerId == MainGameScreenManager.Instance.ActiveLocalPlayer) {
					InvestorController.Instance.Show(InvestorType.MaverickMark, true);
					StockpileController.Instance.SetupMaverickMark();
					EndTurnButton.Instance.Activate(PlayerId);
					MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_mark"));
				} else {
					MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));
				}

				def.Resolve();
			}
		}

		public string MessageAsString() {
			return string.Empty;
		}
	}
}
