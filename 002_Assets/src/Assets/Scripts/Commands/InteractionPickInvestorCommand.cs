/*
 * Starts the step in which one player picks AmountToPick investors from InvestorChoices. An AI
 * seat passes the choices to the selected AI. A seat on this device opens the investor selection
 * screen and becomes the active local player, and any other seat only sees a waiting prompt. In
 * every branch the promise resolves once the step is set up, not when the pick is made.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using I2.Loc;
using Promises;

namespace Assets.Scripts.Commands {
	public class InteractionPickInvestorCommand : ICommand {
		private Guid PlayerId { get; set; }
		private List<InvestorType> InvestorChoices { get; set; }
		private int AmountToPick { get; set; }

		public InteractionPickInvestorCommand(Guid playerId, List<InvestorType> investorChoices, int amountToPick) {
			PlayerId = playerId;
			InvestorChoices = investorChoices;
			AmountToPick = amountToPick;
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

				// The zero-based position in PlayerGuidsSorted selects the AI, so the third GUID
				// in the list uses AI 2.
				var aiIndex = data.Data.PlayerGuidsSorted.IndexOf(PlayerId);

				AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.SelectedAI(aiIndex)
					.AI.DoPickInvestor(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data
						, MessageManager.Instance
						, PlayerId, InvestorChoices, AmountToPick);

				def.Resolve();
			} else {
				// This tests LocalPlayers rather than ActiveLocalPlayer and then makes this player
				// the active one, so any seat on this device can be handed the selection screen.
				if (data.LocalPlayers.Contains(PlayerId)) {
					MainGameScreenManager.Instance.ActiveLocalPlayer = PlayerId;

					StockMarketInfoController.Instance.Darken(true);
					InvestorSelectController.Instance.Init(InvestorChoices, AmountToPick);
					MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_investor"));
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
