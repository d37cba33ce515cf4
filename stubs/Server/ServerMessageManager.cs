// Stand-in for the game server's message manager (the base library's ServerMessageManagerBase for SXP): what the
// rules library talks to while the server drives a game. It records each move as the rules library's
// Request*Message (player, payload, game id, a fresh message id), which the server stores in the game's TurnSteps and
// streams to the players' clients. Two behaviours (rules-library.md §4 J-B): record-only, for the end-turn type
// switch, which has applied the move already; apply-then-record, for the server's AI, whose answer reaches the game
// only through this manager. While an AI decides, its own draws from the game's generator are undone before its
// move is applied (J-A), so that the clients, which replay only the recorded moves, keep the same generator state.
// The rules library's displays and interactions are not needed on the server: the server finds the awaited players
// in the game itself.
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Messages.Messages;
using garvoVo.Logic.SXP.Model;

namespace ServerStub
{
    internal sealed class ServerMessageManager : ServerMessageManagerBase, ISXPMessageManager
    {
        private readonly Game game;
        private readonly bool apply;
        private GeneratorState decisionStart;

        /// <param name="apply">true: Request* applies the move to the game, then records it (the AI's manager).</param>
        public ServerMessageManager(Game game, bool apply)
        {
            this.game = game;
            this.apply = apply;
        }

        /// <summary>The moves recorded, in the order they were applied.</summary>
        public List<garvoVoMessageBase> Recorded { get; } = new List<garvoVoMessageBase>();

        /// <summary>The final order DisplayVictory announced (null while the game runs).</summary>
        public List<Guid> VictoryOrder { get; private set; }

        /// <summary>Before an AI decides: remembers the generator, so its own draws can be undone.</summary>
        public void BeginDecision()
        {
            decisionStart = GeneratorState.Of(game.RandGenerator);
        }

        /// <summary>After the AI decided: its draws after its last move are undone.</summary>
        public void EndDecision()
        {
            if (decisionStart != null)
                decisionStart.RestoreTo(game.RandGenerator);
            decisionStart = null;
        }

        /// <summary>Records the end of a turn that the server applied itself (ServerEndTurn).</summary>
        public void RecordEndTurn(Guid playerId)
        {
            Record(new RequestEndTurnMessage(playerId));
        }

        private void Record(garvoVoMessageBase message)
        {
            message.GameId = game.Id;
            message.MessageID = Guid.NewGuid();
            Recorded.Add(message);
        }

        /// <summary>An AI's move: its draws are undone, the move applied, the generator state after it kept.</summary>
        private void Apply(Action move)
        {
            if (!apply)
                return;
            if (decisionStart != null)
                decisionStart.RestoreTo(game.RandGenerator);
            move();
            if (decisionStart != null)
                decisionStart = GeneratorState.Of(game.RandGenerator);
        }

        #region Requests

        public void RequestEndTurn(Guid playerId)
        {
            Apply(() => GameLogicController.RequestEndTurn(game, playerId, this));
            Record(new RequestEndTurnMessage(playerId));
        }

        public void RequestCompleteIntegerList(Guid playerId, List<int> intergerList)
        {
            var copy = intergerList == null ? new List<int>() : new List<int>(intergerList);
            Apply(() => GameLogicController.RequestCompleteIntegerList(game, playerId, this, copy));
            Record(new RequestCompleteIntegerListMessage(playerId, new List<int>(copy)));
        }

        public void RequestCompleteInteger(Guid playerId, int interger)
        {
            Apply(() => GameLogicController.RequestCompleteInteger(game, playerId, this, interger));
            Record(new RequestCompleteIntegerMessage(playerId, interger));
        }

        public void RequestCleverChanda(Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit)
        {
            Apply(() => GameLogicController.RequestCleverChanda(game, playerId, this, stockToUpgrade, stockToDiscard, discardFromSplit));
            Record(new RequestCleverChandaMessage(playerId, stockToUpgrade, stockToDiscard, discardFromSplit));
        }

        public void RequestCrazyCramer(Guid playerId, StockType stockToMove, bool moveUp)
        {
            Apply(() => GameLogicController.RequestCrazyCramer(game, playerId, this, stockToMove, moveUp));
            Record(new RequestCrazyCramerMessage(playerId, stockToMove, moveUp));
        }

        public void RequestMayKnowMartha(Guid playerId, Guid targetPlayer, int targetIndex)
        {
            Apply(() => GameLogicController.RequestMayKnowMartha(game, playerId, this, targetPlayer, targetIndex));
            Record(new RequestMayKnowMarthaMessage(playerId, targetPlayer, targetIndex));
        }

        #endregion

        #region Interactions (the server reads the awaited players from the game)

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

        #region Displays (nothing to show on the server)

        public void DisplayVictory(List<Guid> scoreorder)
        {
            VictoryOrder = scoreorder == null ? null : new List<Guid>(scoreorder);
        }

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
        public void DisplayMayknowMartha(Guid playerId, Guid targetplayer, int targetindex) { }
        public void DisplayWiseWarrenAction(Guid playerId, int pileindex) { }
        public void DisplayMaverickMarkAction(Guid playerId, int frompile, int fromcardindex, int topile) { }
        public void DisplayStartTutorial(int index) { }

        #endregion
    }

    /// <summary>A saved state of the game's seeded generator.</summary>
    internal sealed class GeneratorState
    {
        private int[] seedArray;
        private int inext;
        private int inextp;

        public static GeneratorState Of(CoreClrRandom generator)
        {
            if (generator == null)
                return null;
            return new GeneratorState
            {
                seedArray = generator.SeedArray == null ? null : (int[])generator.SeedArray.Clone(),
                inext = generator.Inext,
                inextp = generator.Inextp
            };
        }

        public void RestoreTo(CoreClrRandom generator)
        {
            if (generator == null)
                return;
            generator.SeedArray = seedArray == null ? null : (int[])seedArray.Clone();
            generator.Inext = inext;
            generator.Inextp = inextp;
        }
    }
}
