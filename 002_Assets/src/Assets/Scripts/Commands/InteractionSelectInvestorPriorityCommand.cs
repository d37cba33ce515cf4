using System;
using System.Collections.Generic;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets.Scripts.Commands {
	/// <summary>
	/// Turn step where a player holding Maverick Mark and Wise Warren orders them: an AI chooses,
	/// a human player gets no screen.
	/// </summary>
	public class InteractionSelectInvestorPriorityCommand : ICommand {
		private Guid PlayerId { get; set; }
		private List<InvestorType> Investors { get; set; }

		public InteractionSelectInvestorPriorityCommand(Guid playerId, List<InvestorType> investors) {
			PlayerId = playerId;
			Investors = investors;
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
				// The AI slot is the player's index in PlayerGuidsSorted.
				var aiIndex = data.Data.PlayerGuidsSorted.IndexOf(PlayerId);

				AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.SelectedAI(aiIndex)
					.AI.DoSelectInvestorPriority(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data
						, MessageManager.Instance
						, PlayerId, Investors);

				def.Resolve();
			} else {
				// No screen asks a human player for the order: a seat on this device keeps the
				// order given (Maverick Mark, then Wise Warren), another seat answers for itself.
				if (data.LocalPlayers.Contains(PlayerId))
					MessageManager.Instance.RequestCompleteInteger(PlayerId, 0);
				def.Resolve();
			}
		}

		public string MessageAsString() {
			return string.Empty;
		}
	}
}
