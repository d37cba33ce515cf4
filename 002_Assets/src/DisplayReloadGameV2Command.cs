/*
 * Hooks for the V2 reload base command that rebuild a saved game and redraw it at the point where
 * it stopped. The game is recreated from its stored SXPAdditionalData and started with an
 * SXPDummyMessageManager rather than MessageManager.Instance. Stored messages are passed to a
 * ReloadMessageManager that is created on first use, and AIs are set up by player index.
 * DisplayReloadedGame clears queued server requests, keeps a new Game built from the reloaded one,
 * and then either shows the end screen or reopens the interaction for the pending action. It
 * throws when no action is pending or the action type has no case.
 */
using garvoVo.Logic.SXP.Controller;
using Assets.Scripts;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Messages.Messages;
using garvoVo.Logic.SXP.Messages.Signals;
using Promises;
using System;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.SXP.Model.Actions;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Utils;
using Assets.Scripts.Commands;

public class DisplayReloadGameV2Command:DisplayReloadGameV2CommandBase<Game, Player, Statistics>
{
    public DisplayReloadGameV2Command(object game, bool isLocal) : base((Game) game, isLocal)
    {          
    }

    protected override void HandleReloadMessageManagerMessage(garvoVoMessageBase action)
    {
        // The manager is created on the first message and reused for every later one, bound to
        // this command's game.
        if (ReloadMessageManager == null)
            ReloadMessageManager = new ReloadMessageManager(true) {Game = game};
        ReloadMessageManager.HandleMessage(action);
    }

    protected override Game CreateGameFromAddtionalData(Game game)
    {
        // The cast throws if AdditionalGameData is not an SXPAdditionalData.
        var adi = (SXPAdditionalData) game.NetworkGameInfos.AdditionalGameData;

        // The stored RandomSeed is passed here, as in the replay command. DisplayStartGameCommand
        // passes no seed.
        return GameLogicController.CreateNewGame(
                adi.GameType,
                adi.GameId,
                adi.TurnTimeInMinutes,
                adi.SortedPlayerNamePairs,
                adi.AdvancedBoard,
                adi.Investors,
                adi.Bonds,
                adi.CommoditiesAndTaxes,
                adi.ForecastDie,
                adi.InvestorBidding,adi.RandomSeed);
    }

    protected override void StartGame(Game game)
    {
        // A fresh GameLogicController starts the game, and messages go to an
        // SXPDummyMessageManager instead of MessageManager.Instance.
        new GameLogicController().StartGame(game,
            new SXPDummyMessageManager());
    }

    protected override void AdditonalSetup()
    {
        (MenuScreenManagerBase<Game,Player, Statistics>.Instance as MenuManager).AdditionalBackgrounds.SetActive(false);
        // The history is emptied on every V2 reload.
        HistoryManager.Instance.Clear();
    }

    protected override Promise AdditionalStartGameAnimations()
    {
        var def = new Deferred();
        (MainGameScreenManager.Instance).UpdateHUDInfos().Done(() => def.Resolve());
        return def.Promise();
    }

    protected override void InitAI(int index)
    {
        // The index is the player's position, and true is passed through to InitAI, as in the
        // other AI setup calls.
        AIHolderBase<IAIObject<garvoVo.Logic.SXP.AI.ISXPAI, Game>, garvoVo.Logic.SXP.AI.ISXPAI, Game>.Instance.InitAI(index, game, true);
    }

    protected override void DisplayReloadedGame()
    {
        // Clearing the queue means the next RequestEndTurnCommand does not bundle requests queued
        // before the reload.
        MessageManager.Instance.QueuedServerMessages.Clear();

        // When AlwaysAI is set, every AI for this game is initialized in one call, in addition to
        // any per-index InitAI calls.
        if (AIHolderBase<IAIObject<garvoVo.Logic.SXP.AI.ISXPAI, Game>, garvoVo.Logic.SXP.AI.ISXPAI, Game>.Instance.AlwaysAI)
            AIHolderBase<IAIObject<garvoVo.Logic.SXP.AI.ISXPAI, Game>, garvoVo.Logic.SXP.AI.ISXPAI, Game>.Instance.InitAIs(game, true);

        // LastStadium receives a new Game constructed from the reloaded one, with Copy set to
        // false and the same Id.
        MainGameScreenManager.Instance.LastStadium =
            new Game(game) {Copy = false, Id = game.Id};

        // An ended game goes straight to the end display and the "Exit" menu transition. No
        // interaction is reopened.
        if (game.MetaGameInfos.GameEnded)
        {
            MainGameScreenManager.Instance.DisplayEndGame();
            MainGameScreenManager.Instance.MenuTweener.StartTransition("Exit");
        }
        else
        {
            // The end turn button is deactivated before any interaction is reopened.
            EndTurnButton.Instance.Deactivate();

            // The pending ActionToComplete decides which interaction reopens. Without one, the
            // method throws.
            if (game.RoundDescription.ActionToComplete != null)
            {
                switch (game.RoundDescription.ActionToComplete.Type)
                {
                    case ActionType.ActionCard:

                        // Each investor flag is true only if the player holds that investor and it
                        // is not yet in InvestorsTriggered. For example, if CrazyCramer is held
                        // but already triggered, the first flag is false.
                        var player = game.Players[game.CurrentPlayer];

                        MessageManager.Instance.DisplayChangeActivePlayer(game.CurrentPlayer);
                        MessageManager.Instance.InteractionActionCard(game.CurrentPlayer,
                            player.Investors.Contains(InvestorType.CrazyCramer) && !game.InvestorsTriggered.Contains(InvestorType.CrazyCramer),
                            player.Investors.Contains(InvestorType.CleverChanda) && !game.InvestorsTriggered.Contains(InvestorType.CleverChanda));

                        break;
                    // Both bid kinds reopen the same bid interaction.
                    case ActionType.Bid:
                    case ActionType.InvestorBid:
                        // The stockpiles are shown first for every pile-based action: Bid,
                        // InvestorBid, MaverickMark, WiseWarren, PlaceSupplyCards and
                        // PlaceCommodityCards.
                        StockpileController.Instance.ShowPiles();
                        MessageManager.Instance.DisplayChangeActivePlayer(game.CurrentPlayer);

                        MessageManager.Instance.InteractionBid(game.CurrentPlayer);
                        break;

                    case ActionType.BuyBonds:
                        MessageManager.Instance.DisplayChangeActivePlayer(game.CurrentPlayer);

                        MessageManager.Instance.InteractionBuyBonds(game.CurrentPlayer);
                        break;

                    case ActionType.DividendDeborah:
                        MessageManager.Instance.DisplayChangeActivePlayer(game.CurrentPlayer);
                        MessageManager.Instance.InteractionDividendDeborah(game.CurrentPlayer);
                        break;

                    case ActionType.MaverickMark:
                        StockpileController.Instance.ShowPiles();
                        MessageManager.Instance.DisplayChangeActivePlayer(game.CurrentPlayer);
                        MessageManager.Instance.InteractionMaverickMark(game.CurrentPlayer);
                        break;

                    case ActionType.PickInvestor:
                        MessageManager.Instance.DisplayChangeActivePlayer(game.CurrentPlayer);
                        // A two-player game offers 2 investors to pick and any other player count
                        // offers 1. For example, 3 players gives 1.
                        int numberOfInvestor = 1;
                        if (game.Players.Count == 2)
                            numberOfInvestor = 2;
                        MessageManager.Instance.InteractionPickInvestor(game.CurrentPlayer, game.CurrentInvestorChoice, numberOfInvestor);
                        break;
                    case ActionType.SelectInvestorPriority:
                        MessageManager.Instance.DisplayChangeActivePlayer(game.CurrentPlayer);
                        MessageManager.Instance.InteractionSelectInvestorPriority(game.CurrentPlayer, game.CurrentInvestorChoice);
                        break;
                    case ActionType.Selling:
                        MessageManager.Instance.DisplayChangeActivePlayer(game.CurrentPlayer);
                        MessageManager.Instance.InteractionSelling(game.CurrentPlayer);
                        break;

                    case ActionType.WiseWarren:
                        StockpileController.Instance.ShowPiles();
                        MessageManager.Instance.DisplayChangeActivePlayer(game.CurrentPlayer);
                        // WiseWarren reopens the WiseWarren interaction as it stands.
                        MessageManager.Instance.InteractionWiseWarren(game.CurrentPlayer);
                        break;

                    case ActionType.PlaceSupplyCards:
                        StockpileController.Instance.ShowPiles();
                        MessageManager.Instance.DisplayChangeActivePlayer(game.CurrentPlayer);
                        // The last argument is true for PlaceSupplyCards and false for PlaceCommodityCards;
                        // it is the only difference between the two cases.
                        MessageManager.Instance.InteractionPlaceStockpileCardsAction(game.CurrentPlayer,
                            game.CurrentCardsToPlace, true);
                        break;

                    case ActionType.PlaceCommodityCards:
                        StockpileController.Instance.ShowPiles();
                        MessageManager.Instance.DisplayChangeActivePlayer(game.CurrentPlayer);
                        MessageManager.Instance.InteractionPlaceStockpileCardsAction(game.CurrentPlayer,
                            game.CurrentCardsToPlace, false);
                        break;

                    default:
                        // Any action type without a case throws, and the type's name is put in the
                        // message.
                        throw new Exception("Cant handle: " + game.RoundDescription.ActionToComplete.Type);
                }
            }
            else
                throw new Exception("Don't know where to start from");
        }
    }

    protected override void DisplayEndGame()
    {
        // Scores are initialized from the game before the end display and the "Exit" transition,
        // which the GameEnded branch above calls without this step.
        ScoresManager.Instance.Init(game, true);
        MainGameScreenManager.Instance.DisplayEndGame();
        MainGameScreenManager.Instance.MenuTweener.StartTransition("Exit");
    }
}
