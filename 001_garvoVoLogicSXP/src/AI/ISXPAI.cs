/*
 * Declares the decision hooks a computer player must provide, one per kind of choice the game can
 * put to a player. Each hook receives the game state, the message manager through which the chosen
 * action is sent, and the id of the player who must decide.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.AI;
using garvoVo.Logic.SXP.Model;

namespace garvoVo.Logic.SXP.AI
{
	/// <summary>
	/// Minimal interface that has to be implemented by an AI class
	/// </summary>
	public interface ISXPAI : IBaseAi
	{
		/// <summary>
		/// The extra parameters of DoActionCard, DoPickInvestor, DoPlaceStockpileCardsAction and
		/// DoSelectInvestorPriority match those of the like-named Interaction calls on
		/// ISXPMessageManager.
		/// </summary>
		void DoActionCard(Game game, ISXPMessageManager messageManager, Guid playerId, bool canUseCrazyCramer, bool canUseCleverChanda);
		void DoBid(Game game, ISXPMessageManager messageManager, Guid playerId);
		void DoBuyBonds(Game game, ISXPMessageManager messageManager, Guid playerId);
		void DoDividendDeborah(Game game, ISXPMessageManager messageManager, Guid playerId);
		void DoEndTurn(Game game, ISXPMessageManager messageManager, Guid playerId);
		void DoMaverickMark(Game game, ISXPMessageManager messageManager, Guid playerId);
		void DoPickInvestor(Game game, ISXPMessageManager messageManager, Guid playerId, List<InvestorType> investorChoices, int amountToPick);
		void DoPlaceStockpileCardsAction(Game game, ISXPMessageManager messageManager, Guid playerId, List<StockpileCard> cardstoplace, bool reqhidden);
		void DoSelectInvestorPriority(Game game, ISXPMessageManager messageManager, Guid playerId, List<InvestorType> investors);
		void DoSelling(Game game, ISXPMessageManager messageManager, Guid playerId);
		void DoWiseWarren(Game game, ISXPMessageManager messageManager, Guid playerId);
	}
}
