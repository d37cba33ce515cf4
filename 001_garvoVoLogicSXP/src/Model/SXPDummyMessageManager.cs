/*
 * Implements ISXPMessageManager with every method empty: Display calls, Interaction calls and
 * Request calls all return at once with no effect. It holds no state, so calls in any order or
 * number leave nothing behind, and no argument is read.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.SXP.Model;

namespace garvoVo.Logic.SXP.Model {
    /// <summary>
    /// Has no fields, so one instance can be shared by any number of games without one game's calls
    /// affecting another's.
    /// </summary>
    public class SXPDummyMessageManager : ISXPMessageManager
    {
        /// <summary>
        /// Display methods ignore every argument, so null lists or arrays passed here cause no
        /// error.
        /// </summary>
        public void DisplayChangeActivePlayer(Guid playerId) { }

        public void DisplayPickedInvestor(Guid playerId, List<InvestorType> investors) { }

        public void DisplayStartingValues(Guid playerId, int startingcash, StockType startingstock) { }

        public void DisplayBondsPurchased(Guid playerId, int totalcost, int bondsamount) { }

        public void DisplayForecastDiceRolled(List<ForecastType> results) { }

        public void DisplayPlayerForecast(Guid playerId, List<ForecastPair> forecastPairs) { }

        public void DisplayPublicForecast(ForecastPair publicForecast) { }

        public void DisplayNewRound(int currentRoundIndex) { }

        public void DisplayAddCardToStockpile(int stockPileIndex, StockpileCard stockpileCard, Guid playerID) { }

        public void DisplayChangePhase(GamePhase newPhase) { }

        public void DisplayBid(Guid playerId, int pileindex, int newmeepleindex, bool cunningCarlosBlocker) { }

        public void DisplayReceivedStockpile(Guid playerId, int stockpileindex, int cost) { }

        /// <summary>
        /// The paidfees array is never read; passing null or an array of any length has no effect.
        /// </summary>
        public void DisplayPaidFees(int cashfromfee, int[] paidfees, bool brokerbernie) { }

        public void DisplayCleverChandaAction(Guid playerId, StockType stockToDiscard, StockType stockToUpgrade, bool discardFromSplit) { }

        public void DisplayInvestorTriggered(Guid playerId, InvestorType investorType) { }

        public void DisplayStockMoved(StockType stockType, int amount, bool moveup) { }

        public void DisplayBankruptcy(StockType stockType) { }

        public void DisplayLostStock(Guid playerId, StockType stockType, int losingregular, int losingsplit) { }

        public void DisplaySplit(StockType stockType) { }

        public void DisplaySplitStocks(Guid playerId, StockType stockType, int upgradedregulars, int dividendsplit, int totalincome) { }

        public void DisplaySelling(Guid playerId, List<int> sellorders, int totalincome) { }

        public void DisplayRevealAndResolveForecast(Guid playerId, bool hidden, ForecastPair pair) { }

        public void DisplayDividendPayout(StockType stockType, int amount) { }

        public void DisplayPlayerDividend(Guid playerId, StockType stockType, int totalincome, int regulardividends, int doubledividends) { }

        public void DisplayBondsPayout(Guid playerId, int totalincome) { }

        public void DisplayDaringDangoteIncome(Guid playerId, int totalincome) { }

        public void DisplayAgileAna(Guid playerId, int totalincome, List<StockType> stocktypes) { }

        public void DisplaySellingAllBonds() { }

        public void DisplayPlayerSoldBonds(Guid playerId, int amount, int totalincome) { }

        public void DisplayEvaluateCommoditiesAndTaxes() { }

        public void DisplayCommoditySetIncome(Guid playerId, List<CommodityType> set, int totalincome) { }

        public void DisplayTaxPayment(Guid playerId, int totalincome) { }

        public void DisplayMajorityShareholder(StockType stockType, List<Guid> majorityholders, int stockamount, int totalincome) { }

        /// <summary>
        /// Neither the regular nor the split array is read, so their lengths do not matter here.
        /// </summary>
        public void DisplaySoldAllStock(Guid playerId, int totalincome, int[] regular, int[] split) { }

        public void DisplayVictory(List<Guid> scoreorder) { }

        public void DisplayMayknowMartha(Guid playerId, Guid targetplayer, int targetindex) { }

        public void DisplayWiseWarrenAction(Guid playerId, int pileindex) { }

        public void DisplayMaverickMarkAction(Guid playerId, int frompile, int fromcardindex, int topile) { }

        public void DisplayStartTutorial(int index) { }

        /// <summary>
        /// Interaction methods issue no prompt and return at once; no reply is ever produced
        /// through this manager.
        /// </summary>
        public void InteractionEndTurn(Guid playerId) { }

        /// <summary>
        /// amountToPick and investorChoices are ignored, even a count larger than the list.
        /// </summary>
        public void InteractionPickInvestor(Guid playerId, List<InvestorType> investorChoices, int amountToPick) { }

        public void InteractionBuyBonds(Guid playerId) { }

        public void InteractionPlaceStockpileCardsAction(Guid playerId, List<StockpileCard> cardstoplace, bool reqhidden) { }

        public void InteractionSelectInvestorPriority(Guid playerId, List<InvestorType> investors) { }

        public void InteractionMaverickMark(Guid playerId) { }

        public void InteractionWiseWarren(Guid playerId) { }

        public void InteractionBid(Guid playerId) { }

        public void InteractionActionCard(Guid playerId, bool canUseCrazyCramer, bool canUseCleverChanda) { }

        public void InteractionSelling(Guid playerId) { }

        public void InteractionDividendDeborah(Guid playerId) { }

        public void InteractionInvestorBid(Guid playerId) { }

        /// <summary>
        /// Request methods drop the reply they are given, so no choice sent through them changes
        /// any game.
        /// </summary>
        public void RequestEndTurn(Guid playerId)
        {
        }

        /// <summary>
        /// intergerList is never read, so a null or empty list behaves the same as any other.
        /// </summary>
        public void RequestCompleteIntegerList(Guid playerId, List<int> intergerList)
        {
        }

        public void RequestCompleteInteger(Guid playerId, int interger)
        {
        }

        /// <summary>
        /// All three Clever Chanda choices are discarded without checks.
        /// </summary>
        public void RequestCleverChanda(Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit)
        {
        }

        public void RequestCrazyCramer(Guid playerId, StockType stockToMove, bool moveUp)
        {
        }

        public void RequestMayKnowMartha(Guid playerId, Guid targetPlayer, int targetIndex)
        {
        }
    }
}
