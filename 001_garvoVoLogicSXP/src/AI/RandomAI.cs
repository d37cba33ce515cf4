/*
 * Plays as a computer player by choosing at random among candidate actions. Every hook follows the
 * same two steps: a BaseSXPAI.GetAll...Actions helper builds a list of AIActionHolder candidates
 * for the current decision from the game state, then one index is drawn with
 * game.RandGenerator.Next(options.Count) and BaseSXPAI.CallActualAction sends that candidate for
 * the player through the message manager. Because the draw uses the game's own generator, the pick
 * follows whatever sequence that generator yields. The class holds no state of its own, so one
 * instance can serve any number of players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;
using garvoVo.BaseLogic.AI;

namespace garvoVo.Logic.SXP.AI
{
	/// <summary>
	/// RandomAI picks a random choice out of all the options the player has at that moment,
	/// and performs it straight away
	/// </summary>
	public class RandomAI : ISXPAI
	{
		public void DoActionCard(garvoVo.Logic.SXP.Model.Game game, ISXPMessageManager messageManager, Guid playerId, bool canUseCrazyCramer, bool canUseCleverChanda)
		{
			// The two flags go straight to the helper, which builds the candidate list; this
			// method does not check them itself.
			List<garvoVo.BaseLogic.AI.AIActionHolder> options = BaseSXPAI.GetAllActionCardActions(playerId, canUseCrazyCramer, canUseCleverChanda, game);
			// Each hook relies on its helper returning at least one candidate, since an empty list
			// leaves no element for the drawn index to read.
			BaseSXPAI.CallActualAction(playerId, options[game.RandGenerator.Next(options.Count)], messageManager);
		}

		public void DoBid(garvoVo.Logic.SXP.Model.Game game, ISXPMessageManager messageManager, Guid playerId)
		{
			List<garvoVo.BaseLogic.AI.AIActionHolder> options = BaseSXPAI.GetAllBidActions(playerId, game);
			BaseSXPAI.CallActualAction(playerId, options[game.RandGenerator.Next(options.Count)], messageManager);
		}

		public void DoBuyBonds(garvoVo.Logic.SXP.Model.Game game, ISXPMessageManager messageManager, Guid playerId)
		{
			List<garvoVo.BaseLogic.AI.AIActionHolder> options = BaseSXPAI.GetAllBuyBondsActions(playerId, game);
			BaseSXPAI.CallActualAction(playerId, options[game.RandGenerator.Next(options.Count)], messageManager);
		}

		public void DoDividendDeborah(garvoVo.Logic.SXP.Model.Game game, ISXPMessageManager messageManager, Guid playerId)
		{
			List<garvoVo.BaseLogic.AI.AIActionHolder> options = BaseSXPAI.GetAllDividendDeborahActions(playerId, game);
			BaseSXPAI.CallActualAction(playerId, options[game.RandGenerator.Next(options.Count)], messageManager);
		}

		public void DoEndTurn(garvoVo.Logic.SXP.Model.Game game, ISXPMessageManager messageManager, Guid playerId)
		{
			List<garvoVo.BaseLogic.AI.AIActionHolder> options = BaseSXPAI.GetAllEndTurnActions(playerId, game);
			BaseSXPAI.CallActualAction(playerId, options[game.RandGenerator.Next(options.Count)], messageManager);
		}

		public void DoMaverickMark(garvoVo.Logic.SXP.Model.Game game, ISXPMessageManager messageManager, Guid playerId)
		{
			List<garvoVo.BaseLogic.AI.AIActionHolder> options = BaseSXPAI.GetAllMaverickMarkActions(playerId, game);
			BaseSXPAI.CallActualAction(playerId, options[game.RandGenerator.Next(options.Count)], messageManager);
		}

		public void DoPickInvestor(garvoVo.Logic.SXP.Model.Game game, ISXPMessageManager messageManager, Guid playerId, List<InvestorType> investorChoices, int amountToPick)
		{
			// investorChoices and amountToPick are forwarded unchanged, so what a single random
			// pick stands for depends on how the helper turns them into candidates.
			List<garvoVo.BaseLogic.AI.AIActionHolder> options = BaseSXPAI.GetAllPickInvestorActions(playerId, investorChoices, amountToPick, game);
			BaseSXPAI.CallActualAction(playerId, options[game.RandGenerator.Next(options.Count)], messageManager);
		}

		public void DoPlaceStockpileCardsAction(garvoVo.Logic.SXP.Model.Game game, ISXPMessageManager messageManager, Guid playerId, List<garvoVo.Logic.SXP.Model.StockpileCard> cardstoplace, bool reqhidden)
		{
			// Unlike the other helpers, this one takes the game before its last argument,
			// reqhidden, so the order must be kept when editing the call.
			List<garvoVo.BaseLogic.AI.AIActionHolder> options = BaseSXPAI.GetAllPlaceStockpileCardsActionActions(playerId, cardstoplace, game, reqhidden);
			BaseSXPAI.CallActualAction(playerId, options[game.RandGenerator.Next(options.Count)], messageManager);
		}

		public void DoSelectInvestorPriority(garvoVo.Logic.SXP.Model.Game game, ISXPMessageManager messageManager, Guid playerId, List<InvestorType> investors)
		{
			List<garvoVo.BaseLogic.AI.AIActionHolder> options = BaseSXPAI.GetAllSelectInvestorPriorityActions(playerId, investors, game);
			BaseSXPAI.CallActualAction(playerId, options[game.RandGenerator.Next(options.Count)], messageManager);
		}

		public void DoSelling(garvoVo.Logic.SXP.Model.Game game, ISXPMessageManager messageManager, Guid playerId)
		{
			List<garvoVo.BaseLogic.AI.AIActionHolder> options = BaseSXPAI.GetAllSellingActions(playerId, game);
			BaseSXPAI.CallActualAction(playerId, options[game.RandGenerator.Next(options.Count)], messageManager);
		}

		public void DoWiseWarren(garvoVo.Logic.SXP.Model.Game game, ISXPMessageManager messageManager, Guid playerId)
		{
			List<garvoVo.BaseLogic.AI.AIActionHolder> options = BaseSXPAI.GetAllWiseWarrenActions(playerId, game);
			BaseSXPAI.CallActualAction(playerId, options[game.RandGenerator.Next(options.Count)], messageManager);
		}
	}
}
