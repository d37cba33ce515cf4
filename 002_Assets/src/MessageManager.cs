/*
 * Acts as the client-side message manager for the SXP game, turning game-logic callbacks and
 * network messages into command objects. Each Request, Interaction and Display method wraps its
 * arguments in one command and hands it to TryRequest, TryDisplay or TryInteraction.
 * SetSpecificGameReferences builds the game hub, stores it in the static GameHub and registers the
 * connection and shared singletons; GetGameHub later returns that hub. RegisterListeners
 * subscribes to incoming request and player-left messages. For a game that is not on screen, a
 * handler applies the action straight to that game's data and refreshes the menu or next-game
 * view; for the open game, it routes the action through the matching DisplayRequest method.
 */
using _GarvoVoLibs;
using Assets._GarvoVoSharedScripts.Helpers;
using System;
using System.Collections.Generic;
using _GarvoVoSharedScripts.MessageManagerNamespace;
using Assets.Scripts.Commands;
using Assets.Scripts.SXPHubs;
using garvoVo.BaseLogic.garvoVoMessaging.Messages;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Messages.Messages;
using garvoVo.Logic.SXP.Model;
using Assets.__garvoVoVNext.Identity.IdentityManager;

/// <summary>
/// The base class is closed over this game's Game, Player and Statistics types and over
/// MessageManager itself. Implementing ISXPMessageManager lets SXP game logic call the methods
/// below directly on this object.
/// </summary>
public class MessageManager : ClientMessageManagerBase<Game, Player, Statistics, MessageManager>, ISXPMessageManager
{
    public MessageManager() { }
    public string GamePrefix = null;
    /// <summary>
    /// Static, so every MessageManager instance shares one hub. It stays null until
    /// SetSpecificGameReferences assigns it, so GetGameHub returns null before that call.
    /// </summary>
    public static garvoVoGameSXPHub GameHub = null;
    public override Assets._GarvoVoLibs.Net.SignalRHubs.IGameHubBase GetGameHub()
    {
        return GameHub;
    }

    /// <summary>
    /// Each Request method passes its arguments to the command constructor in the same order and
    /// sends the command through TryRequest, not TryDisplay.
    /// </summary>
    public void RequestCleverChanda(Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit)
    {
        TryRequest(new RequestCleverChandaCommand(playerId, stockToUpgrade, stockToDiscard, discardFromSplit));
    }

    /// <summary>
    /// The odd parameter name is kept as it stands and matches the command's parameter.
    /// </summary>
    public void RequestCompleteInteger(Guid playerId, int interger)
    {
        TryRequest(new RequestCompleteIntegerCommand(playerId, interger));
    }

    public void RequestCompleteIntegerList(Guid playerId, List<int> intergerList)
    {
        TryRequest(new RequestCompleteIntegerListCommand(playerId, intergerList));
    }

    public void RequestCrazyCramer(Guid playerId, StockType stockToMove, bool moveUp) 
    { 
        TryRequest(new RequestCrazyCramerCommand(playerId, stockToMove, moveUp));
    }

    /// <summary>
    /// RequestEndTurnCommand carries only the player id, so any end-of-turn detail must come from
    /// game state elsewhere.
    /// </summary>
    public void RequestEndTurn(Guid playerId)
    {
        TryRequest(new RequestEndTurnCommand(playerId));
    }

    public void RequestMayKnowMartha(Guid playerId, Guid targetPlayer, int targetIndex)
    {
        TryRequest(new RequestMayKnowMarthaCommand(playerId, targetPlayer, targetIndex));
    }

    /// <summary>
    /// Interaction methods build Interaction commands but queue them with TryDisplay, the same path
    /// the Display methods use.
    /// </summary>
    public void InteractionActionCard(Guid playerId, bool canUseCrazyCramer, bool canUseCleverChanda)
    {
        TryDisplay(new InteractionActionCardCommand(playerId, canUseCrazyCramer, canUseCleverChanda));
    }

    public void InteractionBid(Guid playerId)
    {
        // InteractionBid and InteractionInvestorBid build the same InteractionBidCommand and
        // differ only in this flag: false here, true in InteractionInvestorBid.
        TryDisplay(new InteractionBidCommand(playerId, false));
    }

    public void InteractionBuyBonds(Guid playerId)
    {
        TryDisplay(new InteractionBuyBondsCommand(playerId));
    }

    public void InteractionDividendDeborah(Guid playerId)
    {
        TryDisplay(new InteractionDividendDeborahCommand(playerId));
    }

    public void InteractionEndTurn(Guid playerId)
    {
        TryDisplay(new InteractionEndTurnCommand(playerId));
    }

    public void InteractionMaverickMark(Guid playerId)
    {
        TryDisplay(new InteractionMaverickMarkCommand(playerId));
    }

    /// <summary>
    /// amountToPick is forwarded unchanged, with no check against the size of investorChoices.
    /// </summary>
    public void InteractionPickInvestor(Guid playerId, List<InvestorType> investorChoices, int amountToPick)
    {
        TryDisplay(new InteractionPickInvestorCommand(playerId, investorChoices, amountToPick));
    }

    /// <summary>
    /// The list of cards and the reqhidden flag are passed through unchanged to the command.
    /// </summary>
    public void InteractionPlaceStockpileCardsAction(Guid playerId, List<StockpileCard> cardstoplace, bool reqhidden)
    {
        TryDisplay(new InteractionPlaceStockpileCardsActionCommand(playerId, cardstoplace, reqhidden));
    }

    public void InteractionSelectInvestorPriority(Guid playerId, List<InvestorType> investors)
    {
        TryDisplay(new InteractionSelectInvestorPriorityCommand(playerId, investors));
    }

    public void InteractionSelling(Guid playerId)
    {
        TryDisplay(new InteractionSellingCommand(playerId));
    }

    public void InteractionWiseWarren(Guid playerId)
    {
        TryDisplay(new InteractionWiseWarrenCommand(playerId));
    }

    public void InteractionInvestorBid(Guid playerId)
    {
        // Same command type as InteractionBid, but with the flag set to true.
        TryDisplay(new InteractionBidCommand(playerId, true));
    }


    /// <summary>
    /// From here on, each Display method wraps a result of the game logic in its own Display
    /// command and queues it with TryDisplay. No method checks or changes any value it receives.
    /// </summary>
    public void DisplayAddCardToStockpile(int stockPileIndex, StockpileCard stockpileCard, Guid playerID)
    {
        TryDisplay(new DisplayAddCardToStockpileCommand(stockPileIndex, stockpileCard, playerID));
    }

    public void DisplayAgileAna(Guid playerId, int totalincome, List<StockType> stocktypes)
    {
        TryDisplay(new DisplayAgileAnaCommand(playerId, totalincome, stocktypes));
    }

    public void DisplayBankruptcy(StockType stockType)
    {
        TryDisplay(new DisplayBankruptcyCommand(stockType));
    }

    /// <summary>
    /// pileindex, newmeepleindex and the blocker flag are passed in this order; the command's
    /// constructor defines what each one means.
    /// </summary>
    public void DisplayBid(Guid playerId, int pileindex, int newmeepleindex, bool cunningCarlosBlocker)
    {
        TryDisplay(new DisplayBidCommand(playerId, pileindex, newmeepleindex, cunningCarlosBlocker));
    }

    public void DisplayBondsPayout(Guid playerId, int totalincome)
    {
        TryDisplay(new DisplayBondsPayoutCommand(playerId, totalincome));
    }

    public void DisplayBondsPurchased(Guid playerId, int totalcost, int bondsamount)
    {
        TryDisplay(new DisplayBondsPurchasedCommand(playerId, totalcost, bondsamount));
    }

    public void DisplayChangeActivePlayer(Guid playerId)
    {
        TryDisplay(new DisplayChangeActivePlayerCommand(playerId));
    }

    public void DisplayChangePhase(GamePhase newPhase)
    {
        TryDisplay(new DisplayChangePhaseCommand(newPhase));
    }

    /// <summary>
    /// The parameter order here is stockToDiscard before stockToUpgrade, the reverse of
    /// RequestCleverChanda and DisplayRequestCleverChanda. Callers must match this order, because
    /// both parameters have the same type and a swap would still compile.
    /// </summary>
    public void DisplayCleverChandaAction(Guid playerId, StockType stockToDiscard, StockType stockToUpgrade, bool discardFromSplit)
    {
        TryDisplay(new DisplayCleverChandaActionCommand(playerId, stockToDiscard, stockToUpgrade, discardFromSplit));
    }

    public void DisplayCommoditySetIncome(Guid playerId, List<CommodityType> set, int totalincome)
    {
        TryDisplay(new DisplayCommoditySetIncomeCommand(playerId, set, totalincome));
    }

    public void DisplayDaringDangoteIncome(Guid playerId, int totalincome)
    {
        TryDisplay(new DisplayDaringDangoteIncomeCommand(playerId, totalincome));
    }

    public void DisplayDividendPayout(StockType stockType, int amount)
    {
        TryDisplay(new DisplayDividendPayoutCommand(stockType, amount));
    }

    public void DisplayEvaluateCommoditiesAndTaxes()
    {
        TryDisplay(new DisplayEvaluateCommoditiesAndTaxesCommand());
    }

    public void DisplayForecastDiceRolled(List<ForecastType> results)
    {
        TryDisplay(new DisplayForecastDiceRolledCommand(results));
    }

    public void DisplayInvestorTriggered(Guid playerId, InvestorType investorType)
    {
        TryDisplay(new DisplayInvestorTriggeredCommand(playerId, investorType));
    }

    public void DisplayLostStock(Guid playerId, StockType stockType, int losingregular, int losingsplit)
    {
        TryDisplay(new DisplayLostStockCommand(playerId, stockType, losingregular, losingsplit));
    }

    /// <summary>
    /// The list of majority holders can hold more than one id, so one command covers a tie for
    /// majority.
    /// </summary>
    public void DisplayMajorityShareholder(StockType stockType, List<Guid> majorityholders, int stockamount, int totalincome)
    {
        TryDisplay(new DisplayMajorityShareholderCommand(stockType, majorityholders, stockamount, totalincome));
    }

    public void DisplayMaverickMarkAction(Guid playerId, int frompile, int fromcardindex, int topile)
    {
        TryDisplay(new DisplayMaverickMarkActionCommand(playerId, frompile, fromcardindex, topile));
    }

    public void DisplayMayknowMartha(Guid playerId, Guid targetplayer, int targetindex)
    {
        TryDisplay(new DisplayMayknowMarthaCommand(playerId, targetplayer, targetindex));
    }

    public void DisplayNewRound(int currentRoundIndex)
    {
        TryDisplay(new DisplayNewRoundCommand(currentRoundIndex));
    }

    /// <summary>
    /// The fee array is passed by reference, so later changes to it by the caller can be seen by
    /// the queued command.
    /// </summary>
    public void DisplayPaidFees(int cashfromfee, int[] paidfees, bool brokerbernie)
    {
        TryDisplay(new DisplayPaidFeesCommand(cashfromfee, paidfees, brokerbernie));
    }

    public void DisplayPickedInvestor(Guid playerId, List<InvestorType> investors)
    {
        TryDisplay(new DisplayPickedInvestorCommand(playerId, investors));
    }

    public void DisplayPlayerDividend(Guid playerId, StockType stockType, int totalincome, int regulardividends, int doubledividends)
    {
        TryDisplay(new DisplayPlayerDividendCommand(playerId, stockType, totalincome, regulardividends, doubledividends));
    }

    public void DisplayPlayerForecast(Guid playerId, List<ForecastPair> forecastPairs)
    {
        TryDisplay(new DisplayPlayerForecastCommand(playerId, forecastPairs));
    }

    public void DisplayPlayerSoldBonds(Guid playerId, int amount, int totalincome)
    {
        TryDisplay(new DisplayPlayerSoldBondsCommand(playerId, amount, totalincome));
    }

    public void DisplayPublicForecast(ForecastPair publicForecast)
    {
        TryDisplay(new DisplayPublicForecastCommand(publicForecast));
    }

    public void DisplayReceivedStockpile(Guid playerId, int stockpileindex, int cost)
    {
        TryDisplay(new DisplayReceivedStockpileCommand(playerId, stockpileindex, cost));
    }

    /// <summary>
    /// The hidden flag travels with the pair so that one command can cover both revealed and hidden
    /// forecasts.
    /// </summary>
    public void DisplayRevealAndResolveForecast(Guid playerId, bool hidden, ForecastPair pair)
    {
        TryDisplay(new DisplayRevealAndResolveForecastCommand(playerId, hidden, pair));
    }

    public void DisplaySelling(Guid playerId, List<int> sellorders, int totalincome)
    {
        TryDisplay(new DisplaySellingCommand(playerId, sellorders, totalincome));
    }

    public void DisplaySellingAllBonds()
    {
        TryDisplay(new DisplaySellingAllBondsCommand());
    }

    /// <summary>
    /// The regular and split arrays are handed over as they are, with no check that their lengths
    /// match.
    /// </summary>
    public void DisplaySoldAllStock(Guid playerId, int totalincome, int[] regular, int[] split)
    {
        TryDisplay(new DisplaySoldAllStockCommand(playerId, totalincome, regular, split));
    }

    public void DisplaySplit(StockType stockType)
    {
        TryDisplay(new DisplaySplitCommand(stockType));
    }

    public void DisplaySplitStocks(Guid playerId, StockType stockType, int upgradedregulars, int dividendsplit, int totalincome)
    {
        TryDisplay(new DisplaySplitStocksCommand(playerId, stockType, upgradedregulars, dividendsplit, totalincome));
    }

    public void DisplayStartingValues(Guid playerId, int startingcash, StockType startingstock)
    {
        TryDisplay(new DisplayStartingValuesCommand(playerId, startingcash, startingstock));
    }

    public void DisplayStartTutorial(int index)
    {
        TryDisplay(new DisplayStartTutorialCommand(index));
    }

    public void DisplayStockMoved(StockType stockType, int amount, bool moveup)
    {
        TryDisplay(new DisplayStockMovedCommand(stockType, amount, moveup));
    }

    public void DisplayTaxPayment(Guid playerId, int totalincome)
    {
        TryDisplay(new DisplayTaxPaymentCommand(playerId, totalincome));
    }

    public void DisplayVictory(List<Guid> scoreorder)
    {
        TryDisplay(new DisplayVictoryCommand(scoreorder));
    }
    public void DisplayWiseWarrenAction(Guid playerId, int pileindex)
    {
        TryDisplay(new DisplayWiseWarrenActionCommand(playerId, pileindex));
    }

    /// <summary>
    /// The DisplayRequest methods are the routes the listeners use for the open game. When priority
    /// is true, the command goes through TryDisplay; when it is false (the default), the same
    /// command goes through TryInteraction. The listeners pass args.Priority, so the sender of the
    /// message decides which path is used.
    /// </summary>
    public void DisplayRequestCleverChanda(Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool
            discardFromSplit, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayRequestCleverChandaCommand(playerId, stockToUpgrade, stockToDiscard, discardFromSplit));
        }
        else
        {
            TryInteraction(new DisplayRequestCleverChandaCommand(playerId, stockToUpgrade, stockToDiscard, discardFromSplit));
        }
    }

    /// <summary>
    /// Same priority switch as DisplayRequestCleverChanda, here for a single integer.
    /// </summary>
    public void DisplayRequestCompleteInteger(Guid playerId, int interger, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayRequestCompleteIntegerCommand(playerId, interger));
        }
        else
        {
            TryInteraction(new DisplayRequestCompleteIntegerCommand(playerId, interger));
        }
    }

    /// <summary>
    /// Same priority switch, for a list of integers.
    /// </summary>
    public void DisplayRequestCompleteIntegerList(Guid playerId, List<int> intergerList, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayRequestCompleteIntegerListCommand(playerId, intergerList));
        }
        else
        {
            TryInteraction(new DisplayRequestCompleteIntegerListCommand(playerId, intergerList));
        }
    }

    /// <summary>
    /// Same priority switch; stockToMove and moveUp are passed in the same order as
    /// RequestCrazyCramer.
    /// </summary>
    public void DisplayRequestCrazyCramer(Guid playerId, StockType stockToMove, bool moveUp, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayRequestCrazyCramerCommand(playerId, stockToMove, moveUp));
        }
        else
        {
            TryInteraction(new DisplayRequestCrazyCramerCommand(playerId, stockToMove, moveUp));
        }
    }

    /// <summary>
    /// Same priority switch, for a command that carries only the player id.
    /// </summary>
    public void DisplayRequestEndTurn(Guid playerId, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayRequestEndTurnCommand(playerId));
        }
        else
        {
            TryInteraction(new DisplayRequestEndTurnCommand(playerId));
        }
    }

    /// <summary>
    /// Same priority switch; the target player and the index within that target are passed
    /// unchanged.
    /// </summary>
    public void DisplayRequestMayKnowMartha(Guid playerId, Guid targetPlayer, int targetIndex, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayRequestMayKnowMarthaCommand(playerId, targetPlayer, targetIndex));
        }
        else
        {
            TryInteraction(new DisplayRequestMayKnowMarthaCommand(playerId, targetPlayer, targetIndex));
        }
    }
    /// <summary>
    /// The steps must run in this order: the hub is created before SetConnection, which receives
    /// it. The prefix "sxp" is set on the identity manager and also passed to SetConnection.
    /// </summary>
    protected override void SetSpecificGameReferences()
    {
        // Takes the assembly that holds the SXP message types from one known type, so
        // SetConnection can find those types there.
        var assembly = typeof(RequestCleverChandaMessage).Assembly;
        zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance.SetGamePrefix("sxp");
        GameHub = new garvoVoGameSXPHub();
        zfMonoBehaviourSingleton<SRManager>._.SetConnection(assembly, "sxp", GameHub);
        // Publishes the typed online-play and game-holder singletons through BaseManagerHolder so
        // that non-generic code can reach them.
        BaseManagerHolder.OnlinePlayManager = zfMonoBehaviourSingleton<OnlinePlayManagerBase<Game, Player, Statistics>>.Instance;
        BaseManagerHolder.GameHolder = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance;
    }

    /// <summary>
    /// Registers six request listeners that share one shape, plus one handler used for both
    /// surrender and AI takeover. Each request listener first checks that the game is known on the
    /// client, logging and doing nothing more if it is not. It then applies the action directly to
    /// a background game, or routes it to the matching DisplayRequest method for the open game.
    /// </summary>
    protected override void RegisterListeners()
    {
        zfMonoBehaviourSingleton<LPManager>._.AddListener(typeof(RequestCleverChandaMessage), (_, args) =>
        {
            // The cast is safe only because this lambda is registered for
            // RequestCleverChandaMessage alone.
            var action = (RequestCleverChandaMessage)args.Message;
            if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games.ContainsKey(action.GameId))
            {
                // A game that is known but not on screen is advanced at once, with no animation
                // queued.
                if (action.GameId != zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid)
                {
                    // A fresh SXPDummyMessageManager receives the logic's callbacks instead of
                    // this manager, so the background game's Display and Interaction calls do not
                    // reach the open game's queue.
                    GameLogicController.RequestCleverChanda(
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[action.GameId].Data,
                        action.PlayerId,
                        new SXPDummyMessageManager(),
                        action.StockToUpgrade,
                        action.StockToDiscard,
                        action.DiscardFromSplit);
                    // An empty CurrentGameGuid means no game is open, so the menu entry for this
                    // game is refreshed. Otherwise another game is open, and the next-game
                    // manager's data is refreshed instead.
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == Guid.Empty)
                    {
                        zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.UpdateGame(action.GameId);
                    }
                    else
                    {
                        zfMonoBehaviourSingleton<GoToNextGameManager>._.UpdateData();
                    }
                }
                else if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == action.GameId)
                {
                    // args.Priority picks between TryDisplay and TryInteraction inside
                    // DisplayRequestCleverChanda.
                    DisplayRequestCleverChanda(action.PlayerId, action.StockToUpgrade, action.StockToDiscard, action.DiscardFromSplit, args.Priority);
                }
            }
            else
            {
                Db.Log("Message Received for game that does not exist on client");
            }
        });
        // Same flow as the CleverChanda listener, carrying the single integer from the message.
        zfMonoBehaviourSingleton<LPManager>._.AddListener(typeof(RequestCompleteIntegerMessage), (_, args) =>
        {
            var action = (RequestCompleteIntegerMessage)args.Message;
            if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games.ContainsKey(action.GameId))
            {
                if (action.GameId != zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid)
                {
                    // The background update uses the message's Interger value, the same value the
                    // open-game path passes to DisplayRequestCompleteInteger.
                    GameLogicController.RequestCompleteInteger(
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[action.GameId].Data,
                        action.PlayerId,
                        new SXPDummyMessageManager(),
                        action.Interger);
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == Guid.Empty)
                    {
                        zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.UpdateGame(action.GameId);
                    }
                    else
                    {
                        zfMonoBehaviourSingleton<GoToNextGameManager>._.UpdateData();
                    }
                }
                else if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == action.GameId)
                {
                    DisplayRequestCompleteInteger(action.PlayerId, action.Interger, args.Priority);
                }
            }
            else
            {
                Db.Log("Message Received for game that does not exist on client");
            }
        });
        // Same flow, carrying the integer list. The list object from the message is handed over as
        // it is on both paths.
        zfMonoBehaviourSingleton<LPManager>._.AddListener(typeof(RequestCompleteIntegerListMessage), (_, args) =>
        {
            var action = (RequestCompleteIntegerListMessage)args.Message;
            if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games.ContainsKey(action.GameId))
            {
                if (action.GameId != zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid)
                {
                    GameLogicController.RequestCompleteIntegerList(
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[action.GameId].Data,
                        action.PlayerId,
                        new SXPDummyMessageManager(),
                        action.IntergerList);
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == Guid.Empty)
                    {
                        zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.UpdateGame(action.GameId);
                    }
                    else
                    {
                        zfMonoBehaviourSingleton<GoToNextGameManager>._.UpdateData();
                    }
                }
                else if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == action.GameId)
                {
                    DisplayRequestCompleteIntegerList(action.PlayerId, action.IntergerList, args.Priority);
                }
            }
            else
            {
                Db.Log("Message Received for game that does not exist on client");
            }
        });
        // Same flow, carrying the stock to move and its direction.
        zfMonoBehaviourSingleton<LPManager>._.AddListener(typeof(RequestCrazyCramerMessage), (_, args) =>
        {
            var action = (RequestCrazyCramerMessage)args.Message;
            if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games.ContainsKey(action.GameId))
            {
                if (action.GameId != zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid)
                {
                    GameLogicController.RequestCrazyCramer(
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[action.GameId].Data,
                        action.PlayerId,
                        new SXPDummyMessageManager(),
                        action.StockToMove,
                        action.MoveUp);
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == Guid.Empty)
                    {
                        zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.UpdateGame(action.GameId);
                    }
                    else
                    {
                        zfMonoBehaviourSingleton<GoToNextGameManager>._.UpdateData();
                    }
                }
                else if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == action.GameId)
                {
                    DisplayRequestCrazyCramer(action.PlayerId, action.StockToMove, action.MoveUp, args.Priority);
                }
            }
            else
            {
                Db.Log("Message Received for game that does not exist on client");
            }
        });
        // Same flow for ending a turn; this message carries no data beyond the game and player
        // ids.
        zfMonoBehaviourSingleton<LPManager>._.AddListener(typeof(RequestEndTurnMessage), (_, args) =>
        {
            var action = (RequestEndTurnMessage)args.Message;
            if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games.ContainsKey(action.GameId))
            {
                if (action.GameId != zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid)
                {
                    // No extra arguments follow the dummy manager, because ending a turn needs
                    // only the game data and the player.
                    GameLogicController.RequestEndTurn(
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[action.GameId].Data,
                        action.PlayerId,
                        new SXPDummyMessageManager());
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == Guid.Empty)
                    {
                        zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.UpdateGame(action.GameId);
                    }
                    else
                    {
                        zfMonoBehaviourSingleton<GoToNextGameManager>._.UpdateData();
                    }
                }
                else if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == action.GameId)
                {
                    DisplayRequestEndTurn(action.PlayerId, args.Priority);
                }
            }
            else
            {
                Db.Log("Message Received for game that does not exist on client");
            }
        });
        // Same flow for the targeted action, carrying the target player and target index.
        zfMonoBehaviourSingleton<LPManager>._.AddListener(typeof(RequestMayKnowMarthaMessage), (_, args) =>
        {
            var action = (RequestMayKnowMarthaMessage)args.Message;
            if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games.ContainsKey(action.GameId))
            {
                if (action.GameId != zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid)
                {
                    GameLogicController.RequestMayKnowMartha(
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[action.GameId].Data,
                        action.PlayerId,
                        new SXPDummyMessageManager(),
                        action.TargetPlayer,
                        action.TargetIndex);
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == Guid.Empty)
                    {
                        zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.UpdateGame(action.GameId);
                    }
                    else
                    {
                        zfMonoBehaviourSingleton<GoToNextGameManager>._.UpdateData();
                    }
                }
                else if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.CurrentGameGuid == action.GameId)
                {
                    DisplayRequestMayKnowMartha(action.PlayerId, action.TargetPlayer, action.TargetIndex, args.Priority);
                }
            }
            else
            {
                Db.Log("Message Received for game that does not exist on client");
            }
        });
        // A player's surrender and the AI taking a player over: a background game is changed as the
        // reload manager changes it, the open game shows the change.
        EventHandler<LPManager.FeedMessageArgs> playerLeft = (_, args) =>
        {
            // The holder is read once and reused for every check below.
            var holder = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._;
            // Both registered message types are read through their shared garvoVoMessageBase to
            // get GameId before the type is known.
            var message = (garvoVoMessageBase)args.Message;
            // The order of checks matters. An unknown game is only logged. A background game goes
            // to the reload path whatever the message type. Only the open game is split by type.
            if (!holder.Games.ContainsKey(message.GameId))
            {
                Db.Log("Message Received for game that does not exist on client");
            }
            else if (message.GameId != holder.CurrentGameGuid)
            {
                // A ReloadMessageManager bound to the background game's data applies the message
                // to that data. The false passed to the constructor is that manager's own setting.
                new Assets.Scripts.ReloadMessageManager(false) { Game = holder.Games[message.GameId].Data }.HandleMessage(message);
                // Same menu or next-game refresh rule as in the request listeners.
                if (holder.CurrentGameGuid == Guid.Empty)
                    zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.UpdateGame(message.GameId);
                else
                    zfMonoBehaviourSingleton<GoToNextGameManager>._.UpdateData();
            }
            else if (message is NotifySurrenderActionStreamMessage)
            {
                // A surrender in the open game is shown, using the surrender id and the game id
                // taken from the message.
                DisplaySurrender(((NotifySurrenderActionStreamMessage)message).SurrenderId, message.GameId);
            }
            else
            {
                // This handler is registered only for the two message types below, so any message
                // that is not a surrender here is a NotifyAiTakeOverMessage and the cast holds.
                // Passing this manager means the takeover in the open game reports through this
                // manager's Display and Interaction methods.
                Assets.Scripts.Bridges.GameControllerBridge.AiTakeOver(holder.Games[message.GameId].Data, ((NotifyAiTakeOverMessage)message).PlayerId, this);
            }
        };
        // The same handler is registered for both player-left message types, so a change to it
        // affects surrender and AI takeover alike.
        zfMonoBehaviourSingleton<LPManager>._.AddListener(typeof(NotifySurrenderActionStreamMessage), playerLeft);
        zfMonoBehaviourSingleton<LPManager>._.AddListener(typeof(NotifyAiTakeOverMessage), playerLeft);
    }

}
