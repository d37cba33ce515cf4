/*
 * Sets out how the SXP logic exchanges messages with players, in three groups of calls.
 * Interaction calls ask one player for a decision, and their arguments carry the options and
 * limits of that choice. Request calls carry values tied to a player, either as generic integers
 * or as typed requests for investor powers that name each value. Display calls report outcomes and
 * state changes; some take a player id, while others, such as DisplayChangePhase or
 * DisplayForecastDiceRolled, carry none.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.SXP;
using garvoVo.BaseLogic.BaseController;

namespace garvoVo.Logic.SXP.Model
{
    /// <summary>
    /// SXP player interactions
    /// </summary>
    public interface ISXPMessageManager: IMessageManagerBase
    {
        // choices
        void InteractionEndTurn(Guid playerId);
        /// <summary>
        /// amountToPick is the number of entries the player is to take from investorChoices.
        /// </summary>
        void InteractionPickInvestor(Guid playerId, List <InvestorType> investorChoices, int amountToPick);
        void InteractionBuyBonds(Guid playerId);
        void InteractionPlaceStockpileCardsAction(Guid playerId, List<StockpileCard> cardstoplace, bool reqhidden);
        void InteractionSelectInvestorPriority(Guid playerId, List<InvestorType> investors);
        void InteractionMaverickMark(Guid playerId);
        void InteractionWiseWarren(Guid playerId);
        void InteractionBid(Guid playerId);
        /// <summary>
        /// The two flags carry the same availability as in ISXPAI.DoActionCard.
        /// </summary>
        void InteractionActionCard(Guid playerId, bool canUseCrazyCramer, bool canUseCleverChanda);
        void InteractionSelling(Guid playerId);        
        void InteractionDividendDeborah(Guid playerId);
		/// <summary>
		/// InteractionInvestorBid has no matching hook on ISXPAI, so RandomAI has no handler for
		/// it.
		/// </summary>
		void InteractionInvestorBid(Guid playerId);

        // requests
        void RequestEndTurn(Guid playerId);
        /// <summary>
        /// Generic requests carrying an integer list or a single integer, unlike the typed requests
        /// below that name each value; the parameter names stand as spelled.
        /// </summary>
        void RequestCompleteIntegerList(Guid playerId, List<int> intergerList);
        void RequestCompleteInteger(Guid playerId, int interger);
        void RequestCleverChanda(Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit);
        /// <summary>
        /// moveUp gives the direction for stockToMove; DisplayStockMoved reports a move with an
        /// amount and a moveup flag.
        /// </summary>
        void RequestCrazyCramer(Guid playerId, StockType stockToMove, bool moveUp);
        /// <summary>
        /// DisplayMayknowMartha reports the same targetPlayer and targetIndex pair that this
        /// request carries.
        /// </summary>
        void RequestMayKnowMartha(Guid playerId, Guid targetPlayer, int targetIndex);

        // notifications
		void DisplayChangeActivePlayer(Guid playerId);
		void DisplayPickedInvestor(Guid playerId, List<InvestorType> investors);
		void DisplayStartingValues(Guid playerId, int startingcash, StockType startingstock);
		void DisplayBondsPurchased(Guid playerId, int totalcost, int bondsamount);
		void DisplayForecastDiceRolled(List<ForecastType> results);
		void DisplayPlayerForecast(Guid playerId, List<ForecastPair> forecastPairs);
		void DisplayPublicForecast(ForecastPair publicForecast);
		void DisplayNewRound(int currentRoundIndex);
		void DisplayAddCardToStockpile(int stockPileIndex, StockpileCard stockpileCard, Guid playerID);
		void DisplayChangePhase(GamePhase newPhase);
		void DisplayBid(Guid playerId, int pileindex, int newmeepleindex, bool cunningCarlosBlocker);
		void DisplayReceivedStockpile(Guid playerId, int stockpileindex, int cost);
		void DisplayPaidFees(int cashfromfee, int[] paidfees, bool brokerbernie);
		/// <summary>
		/// Note the argument order here is stockToDiscard before stockToUpgrade, the reverse of
		/// RequestCleverChanda, so callers must not pass them positionally by habit.
		/// </summary>
		void DisplayCleverChandaAction(Guid playerId, StockType stockToDiscard, StockType stockToUpgrade, bool discardFromSplit);
		void DisplayInvestorTriggered(Guid playerId, InvestorType investorType);
		void DisplayStockMoved(StockType stockType, int amount, bool moveup);
		void DisplayBankruptcy(StockType stockType);
		/// <summary>
		/// Losses are reported with separate regular and split counts, the same split as in
		/// DisplaySoldAllStock's regular and split arrays.
		/// </summary>
		void DisplayLostStock(Guid playerId, StockType stockType, int losingregular, int losingsplit);
		void DisplaySplit(StockType stockType);
		void DisplaySplitStocks(Guid playerId, StockType stockType, int upgradedregulars, int dividendsplit, int totalincome);
		void DisplaySelling(Guid playerId, List<int> sellorders, int totalincome);
		void DisplayRevealAndResolveForecast(Guid playerId, bool hidden, ForecastPair pair);
		void DisplayDividendPayout(StockType stockType, int amount);
		void DisplayPlayerDividend(Guid playerId, StockType stockType, int totalincome, int regulardividends, int doubledividends);
		void DisplayBondsPayout(Guid playerId, int totalincome);
		void DisplayDaringDangoteIncome(Guid playerId, int totalincome);
		void DisplayAgileAna(Guid playerId, int totalincome, List<StockType> stocktypes);
        void DisplaySellingAllBonds();
		void DisplayPlayerSoldBonds(Guid playerId, int amount, int totalincome);
        void DisplayEvaluateCommoditiesAndTaxes();
		void DisplayCommoditySetIncome(Guid playerId, List<CommodityType> set, int totalincome);
		void DisplayTaxPayment(Guid playerId, int totalincome);
		void DisplayMajorityShareholder(StockType stockType, List<Guid> majorityholders, int stockamount, int totalincome);
		void DisplaySoldAllStock(Guid playerId, int totalincome, int[] regular, int[] split);
		/// <summary>
		/// scoreorder is a list of player ids ordered for the final standings.
		/// </summary>
		void DisplayVictory(List<Guid> scoreorder);
		void DisplayMayknowMartha(Guid playerId, Guid targetplayer, int targetindex);
		void DisplayWiseWarrenAction(Guid playerId, int pileindex);
		void DisplayMaverickMarkAction(Guid playerId, int frompile, int fromcardindex, int topile);
		void DisplayStartTutorial(int index);
    }
}
