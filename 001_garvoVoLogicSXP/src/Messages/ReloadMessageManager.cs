/*
 * Applies incoming game messages to a Game according to each message's runtime type. HandleMessage
 * passes the object to a TypeSwitch that the constructor builds once. Each case calls a Request
 * method, and that method forwards to the static GameLogicController together with the stored Game
 * and this manager. SetGame has to run before any message arrives, because every forward reads
 * Game. All Display and Interaction members have empty bodies, so any callback the controller
 * makes on this manager has no effect here.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Messages.Messages;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Messages;
using garvoVo.BaseLogic.Tools;

using garvoVo.Logic.Base.garvoVoMessaging;
using Export = garvoVo.BaseLogic.Attributes.ExportAttribute;


namespace garvoVo.Logic.SXP.Messages
{
    public class ReloadMessageManager : ISXPMessageManager, IMessageManagerBase, IReloadMessageManager
    {
        /// <summary>
        /// Built once in the constructor and reused for every HandleMessage call. It maps each
        /// message class to the lambda registered for it.
        /// </summary>
        private TypeSwitch ts;

        /// <summary>
        /// Public field, set by SetGame and null until then. Every GameLogicController call
        /// receives it unchanged.
        /// </summary>
        public Game Game;

        public ReloadMessageManager()
        {
            // NotifyEndTurnMessage and RequestEndTurnMessage both lead to RequestEndTurn, so
            // either one produces the same controller call. The surrender case passes SurrenderId
            // instead of a PlayerId. A new message type needs a Case here as well as a handler
            // method.
            ts = new TypeSwitch()

                .Case<NotifyAiTakeOverMessage>(step => RequestAITakeOver(step.PlayerId))
                .Case<NotifyEndTurnMessage>(step => RequestEndTurn(step.PlayerId))
                .Case<NotifySurrenderActionStreamMessage>(step => RequestSurrender(step.SurrenderId))

                .Case<RequestCleverChandaMessage>(step => RequestCleverChanda(step.PlayerId, step.StockToUpgrade, step.StockToDiscard, step.DiscardFromSplit))
                .Case<RequestMayKnowMarthaMessage>(step => RequestMayKnowMartha(step.PlayerId, step.TargetPlayer, step.TargetIndex))
                .Case<RequestCrazyCramerMessage>(step => RequestCrazyCramer(step.PlayerId, step.StockToMove, step.MoveUp))
                .Case<RequestCompleteIntegerMessage>(step => RequestCompleteInteger(step.PlayerId, step.Interger))
                .Case<RequestCompleteIntegerListMessage>(step => RequestCompleteIntegerList(step.PlayerId, step.IntergerList))
                .Case<RequestEndTurnMessage>(step => RequestEndTurn(step.PlayerId));
        }

        #region IServerMessageManager

        /// <summary>
        /// The runtime type of the argument chooses the handler. For example, a
        /// RequestCrazyCramerMessage becomes GameLogicController.RequestCrazyCramer(Game, PlayerId,
        /// this, StockToMove, MoveUp).
        /// </summary>
        public void HandleMessage(object concreteStreamMessage)
        {
            ts.Switch(concreteStreamMessage);
        }

        public void SetGame(IBaseGameBase game)
        {
            // The explicit cast throws InvalidCastException when the argument is some other
            // IBaseGameBase class. A null argument passes the cast and leaves Game null.
            Game = (Game)game;
        }

        private void RequestAITakeOver(Guid playerId)
        {
            // This manager is passed as the callback object, so any display or interaction call
            // the controller makes on it goes to the empty members below.
            GameLogicController.AITakeOver(Game, playerId, this);
        }

        private void RequestSurrender(Guid stepSurrenderId)
        {
            // The message's SurrenderId is passed here, not a PlayerId.
            GameLogicController.Surrender(Game, stepSurrenderId, this);
        }

        #endregion

        #region IView

        /// <summary>
        /// Every display member has an empty body, so display events raised while this manager
        /// drives the game are dropped.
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

        public void DisplaySoldAllStock(Guid playerId, int totalincome, int[] regular, int[] split) { }

        public void DisplayVictory(List<Guid> scoreorder) { }

        public void DisplayMayknowMartha(Guid playerId, Guid targetplayer, int targetindex) { }

        public void DisplayWiseWarrenAction(Guid playerId, int pileindex) { }

        public void DisplayMaverickMarkAction(Guid playerId, int frompile, int fromcardindex, int topile) { }

        public void DisplayStartTutorial(int index) { }

        #endregion

        #region IInteraction

        /// <summary>
        /// Interaction prompts are ignored the same way. Moves come in through the Request methods
        /// instead.
        /// </summary>
        public void InteractionEndTurn(Guid playerId) { }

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

        #endregion

        #region Requests

        /// <summary>
        /// Each Request method forwards in one line. It places the stored Game and this manager
        /// first, then the request's own values, which must match the parameter order of the
        /// matching GameLogicController method.
        /// </summary>
        public void RequestEndTurn(Guid playerId)
        {
            GameLogicController.RequestEndTurn(Game, playerId, this);
        }

        public void RequestCompleteIntegerList(Guid playerId, List<int> intergerList)
        {
            // The list reference is handed on unchanged, not copied.
            GameLogicController.RequestCompleteIntegerList(Game, playerId, this, intergerList);
        }

        public void RequestCompleteInteger(Guid playerId, int interger)
        {
            GameLogicController.RequestCompleteInteger(Game, playerId, this, interger);
        }

        public void RequestCleverChanda(Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit)
        {
            // Here the order is upgrade, then discard, then the flag. DisplayCleverChandaAction
            // takes discard before upgrade, so swapping them when wiring the two would mix up the
            // stock types.
            GameLogicController.RequestCleverChanda(Game, playerId, this, stockToUpgrade, stockToDiscard, discardFromSplit);
        }

        public void RequestCrazyCramer(Guid playerId, StockType stockToMove, bool moveUp)
        {
            GameLogicController.RequestCrazyCramer(Game, playerId, this, stockToMove, moveUp);
        }

        public void RequestMayKnowMartha(Guid playerId, Guid targetPlayer, int targetIndex)
        {
            // No check is made here on targetPlayer or targetIndex.
            GameLogicController.RequestMayKnowMartha(Game, playerId, this, targetPlayer, targetIndex);
        }
        #endregion
    }
}
