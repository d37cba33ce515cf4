/*
 * Replays recorded game messages against the game supplied by ReloadMessageManagerBase.
 * HandleMessage passes each message to a type switch built in the constructor. The switch unpacks
 * the message's fields and forwards them to a Request method, or straight to GameLogicController.
 * Each Request method passes the game, the player and this manager on to the controller. The
 * Display methods build a display command and call MessageAsString on it, but only when the
 * singleton game holder's current game has the same Id as this manager's game.
 */
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.Tools;
using System;
using garvoVo.Logic.Base.garvoVoMessaging;
using Assets._GarvoVoSharedScripts.MessageManagerNamespace;
using garvoVo.Logic.SXP.Messages.Messages;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using System.Collections.Generic;
using garvoVo.BaseLogic.garvoVoMessaging;

namespace Assets.Scripts {
	/// <summary>
	/// Acts as the ISXPMessageManager for one game. The Game it works on comes from the generic
	/// base class, and both inbound routing and outbound display calls act on that same game.
	/// </summary>
	public class ReloadMessageManager : ReloadMessageManagerBase<Game>, ISXPMessageManager {
		/// <summary>
		/// Dispatch table that maps each handled message type to its handler. It is filled once in
		/// the constructor and afterwards only read, by HandleMessage.
		/// </summary>
		TypeSwitch ts;
		bool consoleentries;

		public ReloadMessageManager(bool console) {
			consoleentries = console;

			// Each Case copies the fields out of its typed message and calls the matching method,
			// so the handlers stay thin and the game logic stays in GameLogicController. A new
			// recorded message type needs its own Case here to reach any of these methods.
			ts = new TypeSwitch()
				.Case<RequestCleverChandaMessage>(step => {
					// The message fields are passed as upgrade, then discard, matching
					// RequestCleverChanda's parameter order. DisplayCleverChandaAction takes the
					// same two stock types the other way round, so keep the order straight when
					// wiring either one.
					RequestCleverChanda(step.PlayerId, step.StockToUpgrade, step.StockToDiscard, step.DiscardFromSplit);
				})
				.Case<RequestCompleteIntegerMessage>(step => {
					// Single-integer answers and integer-list answers go through separate
					// controller entry points, and each carries the PlayerId from its message.
					RequestCompleteInteger(step.PlayerId, step.Interger);
				})
				.Case<RequestCompleteIntegerListMessage>(step => {
					RequestCompleteIntegerList(step.PlayerId, step.IntergerList);
				})
				.Case<RequestCrazyCramerMessage>(step => {
					// MoveUp is forwarded unchanged as the direction flag, together with the stock
					// to move.
					RequestCrazyCramer(step.PlayerId, step.StockToMove, step.MoveUp);
				})
				.Case<RequestMayKnowMarthaMessage>(step => {
					RequestMayKnowMartha(step.PlayerId, step.TargetPlayer, step.TargetIndex);
				})
				.Case<RequestEndTurnMessage>(step => {
					RequestEndTurn(step.PlayerId);
				})
				.Case<NotifyEndTurnMessage>(step => {
					// A NotifyEndTurnMessage is handled exactly like a RequestEndTurnMessage. Both
					// end in RequestEndTurn with the message's PlayerId, so replaying either kind
					// reaches the same controller call.
					RequestEndTurn(step.PlayerId);
				})
				.Case<NotifyAiTakeOverMessage>(step => {
					// AI takeover notifications go through DisplayAITakeOver, which calls into the
					// controller rather than building a display command.
					DisplayAITakeOver(step.PlayerId);
				})
				.Case<garvoVo.BaseLogic.garvoVoMessaging.Messages.NotifySurrenderActionStreamMessage>(step => {
					// Surrender skips the Request methods and calls the controller directly,
					// passing the message's SurrenderId where the other cases pass a PlayerId.
					GameLogicController.Surrender(Game, step.SurrenderId, this);
				});
		}

		/// <summary>
		/// Unlike the guarded Display methods below, this has no current-game check. It always
		/// calls GameLogicController.AITakeOver on this manager's game, with this manager as the
		/// third argument.
		/// </summary>
		public void DisplayAITakeOver(Guid userId) {
			GameLogicController.AITakeOver(Game, userId, this);
		}

		/// <summary>
		/// Entry point for each replayed message. The untyped object is handed to the type switch,
		/// which picks the Case registered for its type.
		/// </summary>
		public override void HandleMessage(object concreteStreamMessage) {
			ts.Switch(concreteStreamMessage);
		}


		/// <summary>
		/// The guard reads the singleton holder's current game data. A null result stops the
		/// &amp;&amp; before .Data is touched. A mismatch of Ids means this manager's game is not
		/// the one currently held, so no command is built. Example: with game A held and Game being
		/// B, the Ids differ and the method returns without creating the command. Every method from
		/// here through DisplayMaverickMarkAction repeats this same guard.
		/// </summary>
		public void DisplayChangeActivePlayer(Guid playerId) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayChangeActivePlayerCommand(playerId).MessageAsString();
		}
		
		/// <summary>
		/// The guard runs before the command is constructed, so when the games differ the investors
		/// list is never handed on.
		/// </summary>
		public void DisplayPickedInvestor(Guid playerId, List<InvestorType> investors) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayPickedInvestorCommand(playerId, investors).MessageAsString();
		}
		
		/// <summary>
		/// Starting cash and the starting stock type are forwarded with the player id; nothing here
		/// checks their values.
		/// </summary>
		public void DisplayStartingValues(Guid playerId, int startingcash, StockType startingstock) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayStartingValuesCommand(playerId, startingcash, startingstock).MessageAsString();
		}
		
		/// <summary>
		/// totalcost comes before bondsamount. Both are int, so the compiler will not catch a swap
		/// at a call site.
		/// </summary>
		public void DisplayBondsPurchased(Guid playerId, int totalcost, int bondsamount) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayBondsPurchasedCommand(playerId, totalcost, bondsamount).MessageAsString();
		}

		/// <summary>
		/// Takes no player id, only the list of forecast results.
		/// </summary>
		public void DisplayForecastDiceRolled(List<ForecastType> results) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayForecastDiceRolledCommand(results).MessageAsString();
		}
		
		/// <summary>
		/// Takes a list of forecast pairs for one player, whereas DisplayPublicForecast below takes
		/// a single pair and no player id.
		/// </summary>
		public void DisplayPlayerForecast(Guid playerId, List<ForecastPair> forecastPairs) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayPlayerForecastCommand(playerId, forecastPairs).MessageAsString();
		}
		
		public void DisplayPublicForecast(ForecastPair publicForecast) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayPublicForecastCommand(publicForecast).MessageAsString();
		}
		
		public void DisplayNewRound(int currentRoundIndex) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayNewRoundCommand(currentRoundIndex).MessageAsString();
		}
		
		/// <summary>
		/// Parameter order here is pile index, card, then player id, unlike most methods in this
		/// class, which take the player id first.
		/// </summary>
		public void DisplayAddCardToStockpile(int stockPileIndex, StockpileCard stockpileCard, Guid playerID) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayAddCardToStockpileCommand(stockPileIndex, stockpileCard, playerID).MessageAsString();
		}

		public void DisplayChangePhase(GamePhase newPhase) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayChangePhaseCommand(newPhase).MessageAsString();
		}
		
		/// <summary>
		/// The cunningCarlosBlocker flag travels alongside the pile and meeple indices; pileindex
		/// and newmeepleindex are both int, so their order matters.
		/// </summary>
		public void DisplayBid(Guid playerId, int pileindex, int newmeepleindex, bool cunningCarlosBlocker) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayBidCommand(playerId, pileindex, newmeepleindex, cunningCarlosBlocker).MessageAsString();
		}
		
		/// <summary>
		/// stockpileindex and cost are both int and must be passed in this order.
		/// </summary>
		public void DisplayReceivedStockpile(Guid playerId, int stockpileindex, int cost) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayReceivedStockpileCommand(playerId, stockpileindex, cost).MessageAsString();
		}
		
		/// <summary>
		/// Takes no player id. The fee total, the paidfees array and the brokerbernie flag are
		/// forwarded in that order.
		/// </summary>
		public void DisplayPaidFees(int cashfromfee, int[] paidfees, bool brokerbernie) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayPaidFeesCommand(cashfromfee, paidfees, brokerbernie).MessageAsString();
		}

		/// <summary>
		/// The stock to discard comes first and the stock to upgrade second, the reverse of
		/// RequestCleverChanda and of the constructor's CleverChanda case.
		/// </summary>
		public void DisplayCleverChandaAction(Guid playerId, StockType stockToDiscard, StockType stockToUpgrade, bool discardFromSplit) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayCleverChandaActionCommand(playerId, stockToDiscard, stockToUpgrade, discardFromSplit).MessageAsString();
		}
		
		public void DisplayInvestorTriggered(Guid playerId, InvestorType investorType) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayInvestorTriggeredCommand(playerId, investorType).MessageAsString();
		}
		
		/// <summary>
		/// amount and the moveup flag are forwarded as given; the direction is carried by the flag,
		/// not by the sign of amount.
		/// </summary>
		public void DisplayStockMoved(StockType stockType, int amount, bool moveup) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayStockMovedCommand(stockType, amount, moveup).MessageAsString();
		}
		
		public void DisplayBankruptcy(StockType stockType) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayBankruptcyCommand(stockType).MessageAsString();
		}
		
		/// <summary>
		/// Regular and split losses are separate counts, passed in that order after the stock type.
		/// </summary>
		public void DisplayLostStock(Guid playerId, StockType stockType, int losingregular, int losingsplit) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayLostStockCommand(playerId, stockType, losingregular, losingsplit).MessageAsString();
		}
		
		public void DisplaySplit(StockType stockType) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplaySplitCommand(stockType).MessageAsString();
		}

		/// <summary>
		/// Three int values follow the stock type in this order: upgraded regulars, split dividend,
		/// total income.
		/// </summary>
		public void DisplaySplitStocks(Guid playerId, StockType stockType, int upgradedregulars, int dividendsplit, int totalincome) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplaySplitStocksCommand(playerId, stockType, upgradedregulars, dividendsplit, totalincome).MessageAsString();
		}
		
		/// <summary>
		/// sellorders is a list of int forwarded with the total income for one player.
		/// </summary>
		public void DisplaySelling(Guid playerId, List<int> sellorders, int totalincome) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplaySellingCommand(playerId, sellorders, totalincome).MessageAsString();
		}
		
		/// <summary>
		/// The hidden flag and the forecast pair are passed together, so the command receives both.
		/// </summary>
		public void DisplayRevealAndResolveForecast(Guid playerId, bool hidden, ForecastPair pair) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayRevealAndResolveForecastCommand(playerId, hidden, pair).MessageAsString();
		}
		
		public void DisplayDividendPayout(StockType stockType, int amount) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayDividendPayoutCommand(stockType, amount).MessageAsString();
		}
		
		/// <summary>
		/// After the stock type come three int values in this order: total income, regular
		/// dividends, double dividends.
		/// </summary>
		public void DisplayPlayerDividend(Guid playerId, StockType stockType, int totalincome, int regulardividends, int doubledividends) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayPlayerDividendCommand(playerId, stockType, totalincome, regulardividends, doubledividends).MessageAsString();
		}
		
		public void DisplayBondsPayout(Guid playerId, int totalincome) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayBondsPayoutCommand(playerId, totalincome).MessageAsString();
		}
		
		public void DisplayDaringDangoteIncome(Guid playerId, int totalincome) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayDaringDangoteIncomeCommand(playerId, totalincome).MessageAsString();
		}
		
		public void DisplayAgileAna(Guid playerId, int totalincome, List<StockType> stocktypes) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayAgileAnaCommand(playerId, totalincome, stocktypes).MessageAsString();
		}
		
		/// <summary>
		/// Takes no arguments, so the command carries no data and only the guard decides whether it
		/// is built.
		/// </summary>
		public void DisplaySellingAllBonds() {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplaySellingAllBondsCommand().MessageAsString();
		}
		
		public void DisplayPlayerSoldBonds(Guid playerId, int amount, int totalincome) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayPlayerSoldBondsCommand(playerId, amount, totalincome).MessageAsString();
		}
		
		/// <summary>
		/// Also argument-free, like DisplaySellingAllBonds.
		/// </summary>
		public void DisplayEvaluateCommoditiesAndTaxes() {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayEvaluateCommoditiesAndTaxesCommand().MessageAsString();
		}
		
		/// <summary>
		/// set is a list of commodity types forwarded with the player's total income.
		/// </summary>
		public void DisplayCommoditySetIncome(Guid playerId, List<CommodityType> set, int totalincome) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayCommoditySetIncomeCommand(playerId, set, totalincome).MessageAsString();
		}
		
		public void DisplayTaxPayment(Guid playerId, int totalincome) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayTaxPaymentCommand(playerId, totalincome).MessageAsString();
		}
		
		/// <summary>
		/// majorityholders is a list of player ids, so more than one holder can be reported for a
		/// single stock type.
		/// </summary>
		public void DisplayMajorityShareholder(StockType stockType, List<Guid> majorityholders, int stockamount, int totalincome) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayMajorityShareholderCommand(stockType, majorityholders, stockamount, totalincome).MessageAsString();
		}
		
		/// <summary>
		/// Regular and split holdings arrive as two separate int arrays after the total income.
		/// </summary>
		public void DisplaySoldAllStock(Guid playerId, int totalincome, int[] regular, int[] split) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplaySoldAllStockCommand(playerId, totalincome, regular, split).MessageAsString();
		}
		
		/// <summary>
		/// scoreorder is the list of player ids forwarded as given; no ordering or ranking happens
		/// here.
		/// </summary>
		public void DisplayVictory(List<Guid> scoreorder) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayVictoryCommand(scoreorder).MessageAsString();	
		}
		
		/// <summary>
		/// Spelled Mayknow, unlike RequestMayKnowMartha; both take the acting player, the target
		/// player and the target index in the same order.
		/// </summary>
		public void DisplayMayknowMartha(Guid playerId, Guid targetplayer, int targetindex) {		
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayMayknowMarthaCommand(playerId, targetplayer, targetindex).MessageAsString();
		}
		
		public void DisplayWiseWarrenAction(Guid playerId, int pileindex) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayWiseWarrenActionCommand(playerId, pileindex).MessageAsString();
		}
		
		/// <summary>
		/// Three int values: source pile, card index within it, then destination pile; a swapped
		/// pair would still compile.
		/// </summary>
		public void DisplayMaverickMarkAction(Guid playerId, int frompile, int fromcardindex, int topile) {
			if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData() != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Id == Game.Id)
				new DisplayMaverickMarkActionCommand(playerId, frompile, fromcardindex, topile).MessageAsString();
		}
		
		public void DisplayStartTutorial(int index) {
		}

		public void InteractionEndTurn(Guid playerId) {
		}
		public void InteractionPickInvestor(Guid playerId, List<InvestorType> investorChoices, int amountToPick) {
		}
		public void InteractionBuyBonds(Guid playerId) {
		}
		public void InteractionPlaceStockpileCardsAction(Guid playerId, List<StockpileCard> cardstoplace, bool reqhidden) {
		}
		public void InteractionSelectInvestorPriority(Guid playerId, List<InvestorType> investors) {
		}
		public void InteractionMaverickMark(Guid playerId) {
		}
		public void InteractionWiseWarren(Guid playerId) {
		}
		public void InteractionBid(Guid playerId) {
		}
		public void InteractionActionCard(Guid playerId, bool canUseCrazyCramer, bool canUseCleverChanda) {
		}
		public void InteractionSelling(Guid playerId) {
		}
		public void InteractionDividendDeborah(Guid playerId) {
		}
		public void InteractionInvestorBid(Guid playerId) {
		}

		#region Requests
		/// <summary>
		/// Each Request method forwards to the same-named GameLogicController method. It passes
		/// Game and this manager ahead of the request's own values. The shown caller is the type
		/// switch in the constructor.
		/// </summary>
		public void RequestEndTurn(Guid playerId) {
			GameLogicController.RequestEndTurn(Game, playerId, this);
		}
		/// <summary>
		/// The list is passed to the controller after the game, player and manager arguments.
		/// </summary>
		public void RequestCompleteIntegerList(Guid playerId, List<int> intergerList) {
			GameLogicController.RequestCompleteIntegerList(Game, playerId, this, intergerList);
		}
		public void RequestCompleteInteger(Guid playerId, int interger) {
			GameLogicController.RequestCompleteInteger(Game, playerId, this, interger);
		}
		/// <summary>
		/// Upgrade before discard, the same order in which the constructor reads them from the
		/// message.
		/// </summary>
		public void RequestCleverChanda(Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit) {
			GameLogicController.RequestCleverChanda(Game, playerId, this, stockToUpgrade, stockToDiscard, discardFromSplit);
		}
		/// <summary>
		/// moveUp is passed unchanged as the direction for the stock being moved.
		/// </summary>
		public void RequestCrazyCramer(Guid playerId, StockType stockToMove, bool moveUp) {
			GameLogicController.RequestCrazyCramer(Game, playerId, this, stockToMove, moveUp);
		}
		/// <summary>
		/// The target player's id and the target index are forwarded after the acting player's id.
		/// </summary>
		public void RequestMayKnowMartha(Guid playerId, Guid targetPlayer, int targetIndex) {
			GameLogicController.RequestMayKnowMartha(Game, playerId, this, targetPlayer, targetIndex);
		}
		#endregion
	}
}
