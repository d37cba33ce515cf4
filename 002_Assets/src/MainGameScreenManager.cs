/*
 * Drives the in-game screen. InitGameScreen prepares every HUD controller for the current game,
 * whether local or networked and fresh or reloaded. UpdateHUDInfos resets or refreshes those
 * controllers, and AdvanceTutorial plays the scripted tutorials one step per call. Game data is
 * fetched from GameHolderBase for the current game each time a method needs it rather than stored
 * here. The active player lives in ActiveLocalPlayer, with backUpPlayer as the fallback that
 * ActivePlayer returns when no local player is set. InitGameScreen is expected to run first,
 * because it sets backUpPlayer and the active player that the HUD and tutorial steps read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _00_Scripts;
using _GarvoVoLibs;
using _00_Scripts.Game;
using Assets._04_Scripts.Specific.History;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;
using I2.Loc;
using Promises;
using UnityEngine;
using UnityEngine.UI;
using Game = garvoVo.Logic.SXP.Model.Game;
using Player = garvoVo.Logic.SXP.Model.Player;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;

public class MainGameScreenManager :
    IMainGameScreenManagerBase<MainGameScreenManager, Game, Player, Statistics>
{
    private GamePhase lastGamePhase;
    /// <summary>
    /// Fallback player id, set by InitGameScreen to the first entry of the sorted player list.
    /// ActivePlayer returns it whenever ActiveLocalPlayer is Guid.Empty, which SetActiveLocalPlayer
    /// produces when the game has no local players.
    /// </summary>
    private Guid backUpPlayer;
    /// <summary>
    /// Public, so Unity serializes it and shows it in the Inspector, where its curve is edited.
    /// </summary>
    public AnimationCurve EaseCurve;

    /// <summary>
    /// Player whose view the HUD follows. Inside this class it is written only by
    /// SetActiveLocalPlayer: to a local player's id, to any id when forced, or to Guid.Empty when
    /// the game has no local players.
    /// </summary>
    public Guid ActiveLocalPlayer { get; set; } 

    /// <summary>
    /// Turned off by InitGameScreen and StopInterAction. In this class the tutorial script switches
    /// it on only in tutorial 2 steps 6 and 7, and switches it off again in the steps that follow.
    /// </summary>
    public bool InteractionAllowed { get; set; }

    /// <summary>
    /// Resolves the player the HUD should show. Example: in a networked game with no local player,
    /// SetActiveLocalPlayer leaves ActiveLocalPlayer as Guid.Empty, so this returns backUpPlayer,
    /// the first sorted player. With a local player set, that player is returned.
    /// </summary>
    public Guid ActivePlayer => ActiveLocalPlayer != Guid.Empty ? ActiveLocalPlayer : backUpPlayer;

    /// <summary>
    /// Ends player input: clears the call-to-action text with an empty string and blocks
    /// interaction. Tutorial 2 step 14 performs the same two steps inline.
    /// </summary>
    public void StopInterAction()
    {
        SetCallToAction(string.Empty);
        InteractionAllowed = false;
    }

    /// <summary>
    /// Sets the screen up for the current game and returns a promise. Reloading restores the
    /// stockpile view for the action the round is waiting on. The tutorial flag is stored in
    /// InTutorial.
    /// </summary>
    public Promise InitGameScreen(bool Reloading, bool tutorial, Guid gameId)
    {
        // The deferred is resolved at the end of this method, before it returns, so callers
        // receive an already-resolved promise. The chat-history request started below is not part
        // of it and may complete later.
        Deferred q = new Deferred();

        if (WideScreenScaleController._.IsWideScreen)
            WideScreenScaleController._.ShowMenuOverlay(false);


        // Game data is fetched once and used throughout. The sorted player list must hold at least
        // one id, since index 0 is read unconditionally below.
        GameData<Game, Player, Statistics> gd = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        InTutorial = tutorial;
        TutorialHelper._.Hide();
        TopPanelManager._.ChangeState(garvoVo.BaseLogic.BaseModel.GameState.InGame);

        // backUpPlayer is set before SetActiveLocalPlayer, so ActivePlayer already has a fallback
        // when UpdateHUDInfos runs further down.
        backUpPlayer = gd.Data.PlayerGuidsSorted[0];
        // With no local players, the first sorted player is passed without force.
        // SetActiveLocalPlayer then finds it absent from the empty LocalPlayers list and stores
        // Guid.Empty. If ActiveLocalPlayer already holds that id, the field is kept and only the
        // turn sound plays.
        if (gd.LocalPlayers.Count > 0)
            SetActiveLocalPlayer(gd.LocalPlayers[0], false, string.Empty, false);
        else SetActiveLocalPlayer(gd.Data.PlayerGuidsSorted[0], false, string.Empty, false);

        OptionsManager._.SetSpeed(-1);

        InvestorSelectController._.Hide();
        GoToNextGameManager.Instance.UpdateData();

        // Full reset of every HUD controller (init = true). Its promise is ignored because
        // UpdateHUDInfos resolves it before returning.
        UpdateHUDInfos(true);
        PhaseViewController._.Setup(gd.Data.Phase);
        // Input stays blocked after setup until something sets the flag again.
        MainGameScreenManager._.InteractionAllowed = false;

        // Networked games get the chat set up and refilled from the server. Both paths refresh the
        // small profiles.
        if (!gd.IsLocal)
        {
            AllSmallProfilesManager._.UpdateData();
            if (gd.LocalPlayers.Count > 0)
            {
                // The chat slot index is the local player's position in the sorted player list.
                // Each history sender below gets its index the same way, so one player always maps
                // to one slot.
                int index = gd.Data.PlayerGuidsSorted.IndexOf(gd.LocalPlayers[0]);
                GameChatManager.Instance.Setup(gd.Data.Players[gd.LocalPlayers[0]].Name, gd.Data.Id, index, true, gd.LocalPlayers[0]);
            }
            // Chat is cleared before the thread is requested, so messages already shown are
            // dropped. The history is then added when the request's promise completes, after this
            // method has returned.
            GameChatManager.Instance.Clear();
            MessageManager.GameHub.RequestChatThreadForGame(new GuidSignal(gd.Data.Id)).Done(i =>
            {
                foreach (var m in i.ChatThread.ChatMessages)
                {
                    // Each message's sender id must be a key in the game's Players. Its
                    // sorted-list position picks the same chat slot used at setup, and messages
                    // are added in the order the thread returns them.
                    Player player = gd.Data.Players[m.Sender];
                    int index = gd.Data.PlayerGuidsSorted.IndexOf(player.Id);

                    GameChatManager.Instance.AddChat(m.Message, index, player.Name, false);
                }
            });
        }
        else
        {
            // Local games still refresh the small profiles but hide the chat, which ChatClicked
            // also refuses to open for them.
            AllSmallProfilesManager._.UpdateData();
            GameChatManager._.Hide();
        }

        // On reload the round number is restored. When the round still waits on an action, the
        // stockpile view that action needs is rebuilt. A null ActionToComplete, or an action type
        // not listed below, changes nothing.
        if (Reloading)
        {
            RoundDisplayController._.DisplayRound(gd.Data.CurrentRoundIndex);
            if (gd.Data.RoundDescription.ActionToComplete != null)
            {
                switch (gd.Data.RoundDescription.ActionToComplete.Type)
                {
                    // PickInvestor and BuyBonds need no stockpile view on reload, so they are listed only to fall
                    // through with no effect.
                    case ActionType.PickInvestor:
                        break;
                    case ActionType.BuyBonds:
                        break;
                    // These four action types only need the piles shown.
                    case ActionType.PlaceSupplyCards:
                    case ActionType.PlaceCommodityCards:
                    case ActionType.MaverickMark:
                    case ActionType.WiseWarren:
                        StockpileController._.ShowPiles();
                        break;
                    // Bidding also needs the bidding setup for the player whose turn it is, taken
                    // from CurrentPlayer rather than from the local player.
                    case ActionType.Bid:
                        StockpileController._.ShowPiles();
                        StockpileController._.SetupBidding(gd.Data.CurrentPlayer);
                        break;
                }
            }
        }

        HistoryManager._.Init();
        TopMenuController._.HideForeground(false);
        // The portfolio is set up again with false as the second argument, for the first local
        // player or, without one, the first sorted player. This runs after UpdateHUDInfos(true)
        // has already set it up for ActivePlayer with true.
        if (gd.LocalPlayers.Count > 0)
            PortfolioController._.Setup(gd.LocalPlayers[0], false);
        else
            PortfolioController._.Setup(gd.Data.PlayerGuidsSorted[0], false);
        q.Resolve();

        return q.Promise();
    }

    /// <summary>
    /// Toggles the chat panel in and out. Clicks do nothing when there is no current game, when the
    /// game is local, or in wide-screen layout.
    /// </summary>
    public void ChatClicked()
    {
        if (GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData() == null || GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().IsLocal || WideScreenScaleController._.IsWideScreen)
            return;

        SoundManager.Instance.Play("Click");
        // chatShown holds the panel state between clicks. Opening also slides the menu out and
        // hides the chat's animations. Closing slides only the chat out and leaves the menu where
        // it is.
        if (!chatShown)
        {
            ChatTweener.StartTransition("Enter");
            MenuTweener.StartTransition("Exit");
            chatShown = true;
            GameChatManager._.HideAnims();
            GameChatManager._.Shown = true;
        }
        else
        {
            ChatTweener.StartTransition("Exit");
            chatShown = false;
            GameChatManager._.Shown = false;
        }
    }

    /// <summary>
    /// Resets (init = true) or refreshes the HUD controllers and returns an already-resolved
    /// promise. Both paths first store portfolios and clear the transient panels. The init path
    /// then resets every marker and sub-controller. A plain update only redraws forecasts and
    /// switches the portfolio to ActivePlayer. The shared tail resets the investor display, hides
    /// bond piles and updates stockpiles.
    /// </summary>
    public Promise UpdateHUDInfos(bool init = false)
    {
        // Warning-level log on every call, tagged with the init flag.
        Db.LogWarning("<<<<<<<<<< UPDATE " + init);
        Deferred q = new Deferred();

        // Portfolios are stored first, ahead of every clear below.
        DataHolder._.StorePortfolios();

        GameOverScreen._.Clear();
        ActionCardController._.Clear();
        HandCardController._.Clear();
        SellingController._.Clear();
        ChandaController._.Show(false);
        MarthaController._.Show(false);
        // PlayerInfoController receives the init flag and is set up on both paths.
        PlayerInfoController._.Setup(init);

        // Init path: per-game displays are reset, all four markers are hidden and the portfolio is
        // built for ActivePlayer. It relies on ActivePlayer already being resolved, which
        // InitGameScreen arranges by setting the active player before calling this.
        if (init)
        {
            ActionCardController._.StopActionPhase();
            StockMarketInfoController._.Setup();
            PlayerInfoController._.HideSupplyMarker();
            PlayerInfoController._.HideDemandMarker();
            PlayerInfoController._.HideActionMarker();
            PlayerInfoController._.HideSellingMarker();
            PlayerScoringController._.Init();
            ForeCastRollController._.Clear();
            TutorialHelper._.Init();
            RoundDisplayController._.Reset();
            InvestorGlossar._.Show(false);
            CallToActionController._.Reset();
            TopMenuController._.Setup();
            HotSeatBlendController._.Init();
            InfoOverlayController._.Show(false);
            PortfolioController._.Setup(ActivePlayer, true);
        }
        else
        {
            // Refresh path: forecasts and predictions are redrawn, and the portfolio switches to
            // ActivePlayer instead of being set up again.
            StockMarketInfoController._.UpdateForeCast();
            StockMarketInfoController._.UpdatePredictions();
            PortfolioController._.SwitchToPlayer(ActivePlayer);
        }
        // The investor display is set to InvestorType.None on both paths.
        InvestorController._.Show(InvestorType.None);
        StockMarketInfoController._.UpdateHighlight();
        // Stockpiles receive the same init flag.
        StockpileController._.UpdatePiles(init);
        BondsController._.HidePiles();
        q.Resolve();
        return q.Promise();
    }

    /// <summary>
    /// Pass-through to the call-to-action controller. An empty string is used throughout this class
    /// to clear the text.
    /// </summary>
    public void SetCallToAction(string callToAction)
    {
        CallToActionController._.SetCallToAction(callToAction);
    }

    /// <summary>
    /// Makes playerId the active player when allowed, and returns true only if ActiveLocalPlayer
    /// changed. A local player, or any id when force is set, is stored. When the game has no local
    /// players, Guid.Empty is stored instead of playerId. A non-local id in a game with local
    /// players is refused silently with false. The turn sound plays on every success and also when
    /// the id was already active.
    /// </summary>
    public bool SetActiveLocalPlayer(Guid playerId, bool instantUpdate = false, string origin = "", bool force = false)
    {
        if (ActiveLocalPlayer != playerId)
        {
            // Game data is fetched only when the id differs, so a repeat call for the active
            // player never reads it.
            GameData<Game, Player, Statistics> gd = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

            if (gd.LocalPlayers.Contains(playerId) || force)
            {
                ActiveLocalPlayer = playerId;
                SoundManager.Instance.Play("PlayersTurn");
                return true;
            }
            else if (gd.LocalPlayers.Count == 0)
            {
                ActiveLocalPlayer = Guid.Empty;
                SoundManager.Instance.Play("PlayersTurn");
                return true;
            }
        }
        else
            SoundManager.Instance.Play("PlayersTurn");
        return false;
    }

    /// <summary>
    /// Plays one step of the scripted tutorial selected by Tutorial (0 to 3), using TutorialStep as
    /// the step index, then advances TutorialStep. Each step shows text bubbles through
    /// TutorialHelper and drives the board controllers directly, with fixed stocks, forecasts and
    /// cash values. Animated steps chain their work through promise Done callbacks and Run.After
    /// delays, so the method returns before a step's visuals finish.
    /// </summary>
    public void AdvanceTutorial()
    {
        // Fetched once; the lambdas below capture gd, so delayed callbacks use this same game
        // data. Tutorial 2 indexes PlayerGuidsSorted up to [2], so it needs at least three sorted
        // players.
        GameData<Game, Player, Statistics> gd = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData();

        // Tutorial 0 runs steps 0 to 18. Two-bubble steps show the first text, then the second
        // after GUIMovementDuration * 3.5. For example, a duration of 0.4 shows the second bubble
        // 1.4 after the first.
        if (Tutorial == 0)
        {
            switch (TutorialStep)
            {
                case 0:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_000", false, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_001");
                    });
                    break;
                case 1:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_002", false, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_003");
                    });
                    break;
                case 2:
                    // The active local player's cash on the player-info panel is set to 20 first.
                    // The two bubbles start one GUIMovementDuration after that promise completes.
                    PlayerInfoController._.GetPlayerInfo(ActiveLocalPlayer).SetCash(20).Done(() =>
                    {
                        Run.After(ParameterHolder._.GUIMovementDuration, () =>
                        {
                            TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_004", false, false);
                            Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                            {
                                TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_005");
                            });
                        });
                    });
                    break;
                case 3:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_006", false, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_007");
                    });
                    break;
                case 4:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_008", false);
                    break;
                case 5:
                    // Steps 5 to 10 each showcase one stock, alternating corners. Step 10 follows
                    // its showcase with an extra bubble once the showcase promise completes.
                    TutorialHelper._.ShowcaseStock(TutorialHelper.Corner.BotLeft, StockType.CosmicComputers, "Tutorial_009", false);
                    break;
                case 6:
                    TutorialHelper._.ShowcaseStock(TutorialHelper.Corner.BotRight, StockType.BottomlineBank, "Tutorial_010");
                    break;
                case 7:
                    TutorialHelper._.ShowcaseStock(TutorialHelper.Corner.BotLeft, StockType.LeadingLaboratories, "Tutorial_011", false);
                    break;
                case 8:
                    TutorialHelper._.ShowcaseStock(TutorialHelper.Corner.BotRight, StockType.AmericanAutomotive, "Tutorial_012");
                    break;
                case 9:
                    TutorialHelper._.ShowcaseStock(TutorialHelper.Corner.BotLeft, StockType.StanfordSteel, "Tutorial_013", false);
                    break;
                case 10:
                    TutorialHelper._.ShowcaseStock(TutorialHelper.Corner.BotRight, StockType.EpicElectric, "Tutorial_014", true, false).Done(() =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_015", false);
                    });
                    break;
                case 11:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_016", true, false);
                    TutorialHelper._.ShowFees();
                    break;
                case 12:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_017", false, false);
                    TutorialHelper._.ShowActionCards();
                    break;
                case 13:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_018", true, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_019", false);
                    });
                    break;
                case 14:
                    // Only the bust card is set up as an action card here. Step 16 clears it and,
                    // after its stock move finishes, sets up the boom card in its place.
                    ActionCardController._.Setup(new List<CardDragController> { TutorialHelper._.bustCard });
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_020", true, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_021", false);
                    });
                    break;
                case 15:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_022", true, true, false);
                    break;
                case 16:
                    ActionCardController._.Clear();
                    // The bubble and the new card wait for the move's promise. Step 17 uses the
                    // same pattern, with true instead of false as the third argument.
                    StockMarketInfoController._.MoveStock(StockType.StanfordSteel, 2, false, true).Done(() =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_023", false, true, false);
                        ActionCardController._.Setup(new List<CardDragController> { TutorialHelper._.boomCard });
                    });
                    break;
                case 17:
                    ActionCardController._.Clear();
                    StockMarketInfoController._.MoveStock(StockType.LeadingLaboratories, 2, true, true).Done(() =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_024", false, false);
                        Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                        {
                            TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_025");
                        });
                    });
                    break;
                case 18:
                    // Last step of tutorial 0. TutorialStep still increments to 19 afterwards, and
                    // further calls match no case but keep incrementing.
                    TutorialHelper._.EndOfTutorial();
                    break;
            }
        }
        else if (Tutorial == 1)
        {
            // Tutorial 1 runs steps 0 to 16. It reveals fixed forecasts and then plays their
            // effects on the board.
            switch (TutorialStep)
            {
                case 0:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_100", true, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_101", false);
                    });
                    break;
                case 1:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_102", true);
                    break;
                case 2:
                    TutorialHelper._.HighlightForecasts();
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_103", false);
                    break;

                case 3:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_104", false);
                    // Reveals a fixed Bust2 forecast for CosmicComputers and highlights its
                    // forecast text once the reveal completes. Step 4 does the same for
                    // EpicElectric with Bust3, but there the second bubble is timed independently
                    // of the reveal.
                    StockMarketInfoController._.RevealForecast(new ForecastPair{StockType = StockType.CosmicComputers,ForecastType = ForecastType.Bust2}, false, true).Done(()=>
                    {
                        TutorialHelper._.Highlight(StockMarketInfoController._.GetForeCastText(StockType.CosmicComputers));
                    });
                    break;
                case 4:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_105", true, false);
                    StockMarketInfoController._.RevealForecast(new ForecastPair{StockType = StockType.EpicElectric,ForecastType = ForecastType.Bust3}, false, false).Done(() =>
                    {
                        TutorialHelper._.Highlight(StockMarketInfoController._.GetForeCastText(StockType.EpicElectric));
                    });
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_106", false);
                    });
                    break;
                case 5:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_107", false);
                    break;
                case 6:
                    // Plays two bankruptcies strictly in sequence. Each stock is moved, flashed,
                    // animated and reset, and then one of it is taken from the active local
                    // player. EpicElectric starts only after CosmicComputers finishes, and the
                    // closing bubble waits for the last LoseStock promise.
                    StockMarketInfoController._.MoveStock(StockType.CosmicComputers, 2, false, false).Done(() =>
                    {
                        StockMarketInfoController._.FlashStock(StockType.CosmicComputers, 2).Done(() =>
                        {
                            StockMarketInfoController._.BankruptcyAnimation(StockType.CosmicComputers).Done(() =>
                            {
                                StockMarketInfoController._.ResetStock(StockType.CosmicComputers);
                                PortfolioController._.LoseStock(ActiveLocalPlayer, StockType.CosmicComputers, 1).Done(() =>
                                {
                                    StockMarketInfoController._.MoveStock(StockType.EpicElectric, 2, false, false).Done(() =>
                                    {
                                        StockMarketInfoController._.FlashStock(StockType.EpicElectric, 2).Done(() =>
                                        {
                                            StockMarketInfoController._.BankruptcyAnimation(StockType.EpicElectric).Done(() =>
                                            {
                                                StockMarketInfoController._.ResetStock(StockType.EpicElectric);
                                                PortfolioController._.LoseStock(ActiveLocalPlayer, StockType.EpicElectric, 1).Done(() =>
                                                {
                                                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_108");
                                                });
                                            });
                                        });
                                    });
                                });
                            });
                        });
                    });
                    break;

                case 7:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_109", false, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_110");
                    });
                    break;
                case 8:
                    TutorialHelper._.Highlight(StockMarketInfoController._.GetStockInfo(StockType.CosmicComputers).trashReset.transform);
                    TutorialHelper._.Highlight(StockMarketInfoController._.GetStockInfo(StockType.EpicElectric).trashReset.transform);
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_111", false);
                    break;
                case 9:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_112", false);
                    break;
                case 10:
                    // Dividend sequence for LeadingLaboratories: reveal, flash and dividend
                    // animation. Then the split portfolio stock at index 2 is highlighted and the
                    // player's cash set to 4 before the bubble appears.
                    StockMarketInfoController._.RevealForecast(new ForecastPair{StockType = StockType.LeadingLaboratories,ForecastType = ForecastType.Dividend2}, false, false).Done(()=>
                    {
                        StockMarketInfoController._.FlashStock(StockType.LeadingLaboratories, 2).Done(() =>
                            {
                                StockMarketInfoController._.DividendAnimation(StockType.LeadingLaboratories, 2).Done(() =>
                                {
                                    PortfolioController._.GetSplitPortfolioStock(2,false).Highlight();
                                    PlayerInfoController._.GetPlayerInfo(ActiveLocalPlayer).SetCash(4).Done(()=>
                                    {
                                        TutorialHelper._.Highlight(PortfolioController._.GetSplitPortfolioStock(2,false).transform);
                                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_113", false);
                                    });
                                });
                            });
                        
                    });
                    
                    break;
                case 11:
                    // Shrinks that same portfolio stock to half scale over one GUIMovementDuration
                    // with a GoKit tween. The bubble is shown without waiting for the tween.
                    Go.to(PortfolioController._.GetSplitPortfolioStock(2,false).transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().scale(new Vector3(0.5f, 0.5f, 0.5f)));
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_114", false);
                    break;
                case 12:
                    StockMarketInfoController._.RevealForecast(new ForecastPair{StockType = StockType.AmericanAutomotive,ForecastType = ForecastType.Grow1}, false, false).Done(()=>
                    {
                        StockMarketInfoController._.MoveStock(StockType.AmericanAutomotive, 1, true, false).Done(() =>
                        {
                            // After AmericanAutomotive moves, the highlight goes to
                            // BottomlineBank's splitReset transform, ahead of the split played in
                            // step 13.
                            TutorialHelper._.Highlight(StockMarketInfoController._.GetStockInfo(StockType.BottomlineBank).splitReset.transform);
                            TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_115", false);
                        });
                    });
                    break;
                case 13:
                    StockMarketInfoController._.RevealForecast(new ForecastPair{StockType = StockType.BottomlineBank,ForecastType = ForecastType.Grow2}, false, false).Done(()=>
                    {
                        // Split sequence: move, flash and split animation run in order, then the
                        // stock is reset with true as the second argument. AddAllToSplit runs for
                        // the active local player before the bubble. Step 15 repeats this for
                        // StanfordSteel and then moves it a further 3.
                        StockMarketInfoController._.MoveStock(StockType.BottomlineBank, 2, true, false).Done(() =>
                        {
                            StockMarketInfoController._.FlashStock(StockType.BottomlineBank, 3).Done(() =>
                            {
                                StockMarketInfoController._.SplitAnimation(StockType.BottomlineBank).Done(() =>
                                {
                                    StockMarketInfoController._.ResetStock(StockType.BottomlineBank, true);
                                    PortfolioController._.AddAllToSplit(ActiveLocalPlayer, StockType.BottomlineBank, 1).Done(() =>
                                    {
                                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_116", false);
                                    });
                                });
                            });
                        });
                    });

                    break;
                case 14:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_117", false);
                    break;
                case 15:
                    StockMarketInfoController._.RevealForecast(new ForecastPair{StockType = StockType.StanfordSteel,ForecastType = ForecastType.Grow4}, false, false).Done(()=>
                    {
                        StockMarketInfoController._.MoveStock(StockType.StanfordSteel, 1, true, false).Done(() =>
                        {
                            StockMarketInfoController._.FlashStock(StockType.StanfordSteel, 3).Done(() =>
                            {
                                StockMarketInfoController._.SplitAnimation(StockType.StanfordSteel).Done(() =>
                                {
                                    StockMarketInfoController._.ResetStock(StockType.StanfordSteel, true);
                                    PortfolioController._.AddAllToSplit(ActiveLocalPlayer, StockType.StanfordSteel, 1).Done(() =>
                                    {
                                        StockMarketInfoController._.MoveStock(StockType.StanfordSteel, 3, true, false).Done(() =>
                                        {
                                            TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_118", false);
                                        });
                                    });
                                });
                            });
                        });
                    });
                    break;
                case 16:
                    // Last step of tutorial 1; TutorialStep becomes 17 afterwards.
                    TutorialHelper._.EndOfTutorial();
                    break;
            }
        }
        else if (Tutorial == 2)
        {
            // Tutorial 2 plays a full round with the local player and the scripted players
            // PlayerGuidsSorted[0] to [2]. It sets InteractionAllowed itself around the steps
            // where the player drags cards.
            switch (TutorialStep)
            {
                case 0:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_200", false, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_201");
                    });
                    break;
                case 1:
                    // The round display is forced to 2 here and to 3 in step 22, independent of
                    // the game's own round index.
                    RoundDisplayController._.DisplayRound(2);
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_202", false);
                    break;
                case 2:
                    StockMarketInfoController._.RevealForecast(new ForecastPair { StockType = StockType.CosmicComputers, ForecastType = ForecastType.Dividend2 }).Done(() =>
                    {
                        StockMarketInfoController._.RevealForecast(new ForecastPair { StockType = StockType.LeadingLaboratories, ForecastType = ForecastType.Bust3 }, false, false).Done(() =>
                        {
                            TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_203");
                        });
                    });
                    break;
                case 3:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_204", false);
                    break;
                case 4:
                    // The market is darkened and the piles shown. One GUIMovementDuration later,
                    // three starting cards are added one after another to piles 0, 1 and 2. Each
                    // is placed by Guid.Empty and known by every sorted player.
                    StockMarketInfoController._.Darken(true);
                    StockpileController._.ShowPiles();
                    Run.After(ParameterHolder._.GUIMovementDuration, () =>
                    {
                        StockpileController._.AddCardToStockpile(new StockpileCard
                        {
                            CardType = CardType.Stock,
                            StockType = StockType.LeadingLaboratories,
                            PlacedBy = Guid.Empty,
                            KnownBy = gd.Data.PlayerGuidsSorted
                        }, 0).Done(() =>
                        {
                            StockpileController._.AddCardToStockpile(new StockpileCard
                            {
                                CardType = CardType.Action,
                                ActionCardType = ActionCardType.StockBust,
                                PlacedBy = Guid.Empty,
                                KnownBy = gd.Data.PlayerGuidsSorted
                            }, 1).Done(() =>
                            {
                                StockpileController._.AddCardToStockpile(new StockpileCard
                                {
                                    CardType = CardType.Stock,
                                    StockType = StockType.CosmicComputers,
                                    PlacedBy = Guid.Empty,
                                    KnownBy = gd.Data.PlayerGuidsSorted
                                }, 2).Done(() =>
                                {
                                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_205");
                                });
                            });
                        });
                    });
                    break;
                case 5:
                    // Scripted supply placements. Player [0] adds one card to pile 1 known only to
                    // itself and one to pile 0 known to all. Then player [1] adds a fee card to
                    // pile 0 known only to itself and a stock to pile 1 known to all. The supply
                    // marker moves to whoever is placing.
                    PlayerInfoController._.ShowSupplyMarker(gd.Data.PlayerGuidsSorted[0]);
                    StockpileController._.AddCardToStockpile(new StockpileCard
                    {
                        CardType = CardType.Stock,
                        StockType = StockType.EpicElectric,
                        PlacedBy = gd.Data.PlayerGuidsSorted[0],
                        KnownBy = new List<Guid> { gd.Data.PlayerGuidsSorted[0] }
                    }, 1).Done(() =>
                    {
                        StockpileController._.AddCardToStockpile(new StockpileCard
                        {
                            CardType = CardType.Stock,
                            StockType = StockType.EpicElectric,
                            PlacedBy = gd.Data.PlayerGuidsSorted[0],
                            KnownBy = gd.Data.PlayerGuidsSorted
                        }, 0).Done(() =>
                        {
                            PlayerInfoController._.ShowSupplyMarker(gd.Data.PlayerGuidsSorted[1]);
                            StockpileController._.AddCardToStockpile(new StockpileCard
                            {
                                CardType = CardType.Fee,
                                FeeType = FeeType.F1K,
                                PlacedBy = gd.Data.PlayerGuidsSorted[1],
                                KnownBy = new List<Guid> { gd.Data.PlayerGuidsSorted[1] }
                            }, 0).Done(() =>
                            {
                                StockpileController._.AddCardToStockpile(new StockpileCard
                                {
                                    CardType = CardType.Stock,
                                    StockType = StockType.BottomlineBank,
                                    PlacedBy = gd.Data.PlayerGuidsSorted[1],
                                    KnownBy = gd.Data.PlayerGuidsSorted
                                }, 1).Done(() =>
                                {
                                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_206", true, false);
                                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                                    {
                                        // Two hand cards are drawn, the second 0.25 after the
                                        // first. The Run.After calls at 0.25 and 0.5 are scheduled
                                        // at the same moment, so card activation and the call to
                                        // action land 0.25 after the second draw.
                                        HandCardController._.Activate(false);
                                        HandCardController._.DrawCard(new StockpileCard
                                        {
                                            CardType = CardType.Stock,
                                            StockType = StockType.AmericanAutomotive,
                                            PlacedBy = Guid.Empty
                                        }, 0, false);
                                        Run.After(0.25f, () =>
                                            {
                                                HandCardController._.DrawCard(new StockpileCard
                                                {
                                                    CardType = CardType.Stock,
                                                    StockType = StockType.BottomlineBank,
                                                    PlacedBy = Guid.Empty
                                                }, 1, false, false);
                                            }
                                        );
                                        Run.After(0.5f, () =>
                                        {
                                            HandCardController._.ActivateCards();
                                            PlayerInfoController._.ShowSupplyMarker(ActiveLocalPlayer);
                                            MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_supply"));
                                            TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_207", false, true, false);
                                        });
                                    });

                                });
                            });
                        });
                    });
                    break;
                case 6:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_208", true, true, false);
                    // Interaction opens 0.5 after the bubble, and only pile 1 is set up to accept
                    // a card. Step 7 turns off drops on pile 1 and opens pile 2 instead, so the
                    // player fills the piles in that order.
                    Run.After(0.5f, () =>
                    {
                        InteractionAllowed = true;
                        HandCardController._.ActivateCards(false);
                        StockpileController._.GetStockpile(1).SetupAdding();
                    });
                    break;
                case 7:
                    InteractionAllowed = false;
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_209", false, true, false);
                    Run.After(0.5f, () =>
                    {
                        InteractionAllowed = true;
                        HandCardController._.ActivateCards(false);
                        StockpileController._.GetStockpile(1).AcceptDrop = false;
                        StockpileController._.GetStockpile(2).SetupAdding();
                    });

                    break;
                case 8:
                    PlayerInfoController._.HideSupplyMarker();
                    InteractionAllowed = false;
                    // Bidding is set up with player [0] and the demand call to action is shown.
                    // Interaction stays off while the scripted bids of steps 9 to 13 play.
                    StockpileController._.SetupBidding(gd.Data.PlayerGuidsSorted[0]);
                    PlayerInfoController._.ShowDemandMarker(gd.Data.PlayerGuidsSorted[0]);
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_210");
                    SetCallToAction(ScriptLocalization.Get("CTA_demand"));
                    break;
                case 9:
                    
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_211", true, false);
                    // Scripted bid pattern, repeated in steps 10, 12 and 13. The pile's radial
                    // menu opens, two GUIMovementDurations later the bidder's meeple is placed and
                    // the bid made, and 0.5 later the pile's owner is set and the tutorial may
                    // advance. Example: with a duration of 0.4, the menu opens 0.8 after the
                    // bubble and the meeple 0.8 after that.
                    Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
                    {
                        StockpileController._.GetStockpile(2).ShowRadialMenu();
                        Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
                        {
                            StockpileController._.AddMeepleToStockPile(gd.Data.PlayerGuidsSorted[0], 2).Done(() =>
                            {
                                var pile = StockpileController._.GetStockpile(2);
                                pile.BidOnStockpile(2, false, gd.Data.PlayerGuidsSorted[0]);
                                Run.After(0.5f, () =>
                                {
                                    pile.UpdateOwner(gd.Data.PlayerGuidsSorted[0]);

                                    PlayerInfoController._.ShowDemandMarker(gd.Data.PlayerGuidsSorted[1]);
                                    TutorialHelper._.ActivateAdvance();
                                });
                            });
                        });
                    });
                    break;
                case 10:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_212", false, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
                    {
                        StockpileController._.GetStockpile(0).ShowRadialMenu();
                        Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
                        {
                            StockpileController._.AddMeepleToStockPile(gd.Data.PlayerGuidsSorted[1], 0).Done(() =>
                            {
                                var pile = StockpileController._.GetStockpile(0);
                                pile.BidOnStockpile(0, false, gd.Data.PlayerGuidsSorted[1]);
                                Run.After(0.5f, () =>
                                {
                                    pile.UpdateOwner(gd.Data.PlayerGuidsSorted[1]);
                                    TutorialHelper._.ActivateAdvance();
                                });
                            });
                        });
                    });
                    break;
                case 11:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_213", true, true, false);
                    // Pile 0 is opened for dragging, and the demand marker moves to player [2].
                    StockpileController._.GetStockpile(0).AcceptDrag = true;
                    PlayerInfoController._.ShowDemandMarker(gd.Data.PlayerGuidsSorted[2]);

                    break;
                case 12:
                    PlayerInfoController._.ShowDemandMarker(gd.Data.PlayerGuidsSorted[1]);
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_214", false, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
                    {
                        StockpileController._.GetStockpile(2).ShowRadialMenu();
                        Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
                        {
                            StockpileController._.AddMeepleToStockPile(gd.Data.PlayerGuidsSorted[1], 2).Done(() =>
                            {
                                var pile = StockpileController._.GetStockpile(2);
                                pile.BidOnStockpile(3, false, gd.Data.PlayerGuidsSorted[1]);
                                Run.After(0.5f, () =>
                                {
                                    pile.UpdateOwner(gd.Data.PlayerGuidsSorted[1]);
                                    PlayerInfoController._.ShowDemandMarker(gd.Data.PlayerGuidsSorted[0]);
                                    TutorialHelper._.ActivateAdvance();
                                });
                            });
                        });
                    });
                    break;
                case 13:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_215", true, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
                    {
                        StockpileController._.GetStockpile(1).ShowRadialMenu();
                        Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
                        {
                            StockpileController._.AddMeepleToStockPile(gd.Data.PlayerGuidsSorted[0], 1).Done(() =>
                            {
                                var pile = StockpileController._.GetStockpile(1);
                                pile.BidOnStockpile(0, false, gd.Data.PlayerGuidsSorted[0]);
                                Run.After(0.5f, () =>
                                {
                                    pile.UpdateOwner(gd.Data.PlayerGuidsSorted[0]);
                                    PlayerInfoController._.HideDemandMarker();
                                    TutorialHelper._.ActivateAdvance();
                                });
                            });
                        });
                    });
                    break;
                case 14:
                    // Bidding ends: the call to action is cleared and input blocked, the same as
                    // StopInterAction.
                    SetCallToAction(string.Empty);
                    InteractionAllowed = false;
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_216", false);
                    break;
                case 15:
                    // Piles are handed out in sequence: pile 1 to player [0], pile 2 to [1] and
                    // pile 0 to [2]. The second and third arguments are passed through as given,
                    // and the action marker then goes to player [0].
                    StockpileController._.GetStockpile(1).ReceiveStockpile(gd.Data.PlayerGuidsSorted[0], false, 0).Done(() =>
                    {
                        StockpileController._.GetStockpile(2).ReceiveStockpile(gd.Data.PlayerGuidsSorted[1], false, -6).Done(() =>
                        {
                            StockpileController._.GetStockpile(0).ReceiveStockpile(gd.Data.PlayerGuidsSorted[2], true, -3).Done(() =>
                            {
                                PlayerInfoController._.ShowActionMarker(gd.Data.PlayerGuidsSorted[0]);
                                TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_217");
                            });
                        });
                    });
                    break;
                case 16:
                    // Player [0]'s action card busts CosmicComputers. After the bankruptcy, player
                    // [1] loses CosmicComputers through the four-argument LoseStock and the active
                    // local player loses one. The selling marker then moves to player [0].
                    ActionCardController._.AnimateAction(gd.Data.PlayerGuidsSorted[0], false, StockType.CosmicComputers).Done(() =>
                    {
                        StockMarketInfoController._.MoveStock(StockType.CosmicComputers, 2, false, true).Done(() =>
                        {
                            StockMarketInfoController._.FlashStock(StockType.CosmicComputers, 2).Done(() =>
                            {
                                StockMarketInfoController._.BankruptcyAnimation(StockType.CosmicComputers).Done(() =>
                                {
                                    StockMarketInfoController._.ResetStock(StockType.CosmicComputers);
                                    PortfolioController._.LoseStock(gd.Data.PlayerGuidsSorted[1], StockType.CosmicComputers, 2, 1).Done(() =>
                                    {
                                        PortfolioController._.LoseStock(ActiveLocalPlayer, StockType.CosmicComputers, 1).Done(() =>
                                        {
                                            PlayerInfoController._.HideActionMarker();
                                            PlayerInfoController._.ShowSellingMarker(gd.Data.PlayerGuidsSorted[0]);
                                            TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_218", false);
                                        });
                                    });
                                });
                            });
                        });
                    });

                    break;
                case 17:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_219", true, false);
                    SellingController._.Clear();
                    // Scripted sale for player [0], timed from the moment its portfolio is shown:
                    // sells at 1 and 1.75 GUIMovementDurations, repositions at 2.5 and closes at
                    // 5, then sets cash to 15 half a duration later. Example: a duration of 0.4
                    // gives 0.4, 0.7, 1.0 and 2.0. Step 18 repeats this for player [1] with two
                    // regular sales and cash 10.
                    SellingController._.ShowSelling(true, gd.Data.PlayerGuidsSorted[0]);
                    PortfolioController._.SwitchToPlayer(gd.Data.PlayerGuidsSorted[0]).Done(() =>
                    {
                        Run.After(ParameterHolder._.GUIMovementDuration, () =>
                        {
                            SellingController._.AnimateSell(4, SellingController.SellOption.Regular);
                        });
                        Run.After(ParameterHolder._.GUIMovementDuration * 1.75f, () =>
                        {
                            SellingController._.AnimateSell(4, SellingController.SellOption.Split);
                        });
                        Run.After(ParameterHolder._.GUIMovementDuration * 2.5f, () =>
                        {
                            PortfolioController._.UpdatePositions();
                        });
                        Run.After(ParameterHolder._.GUIMovementDuration * 5, () =>
                        {
                            PortfolioController._.DataUpdate(gd.Data.PlayerGuidsSorted[0]);
                            SellingController._.ShowSelling(false, gd.Data.PlayerGuidsSorted[0]);
                            Run.After(ParameterHolder._.GUIMovementDuration * 0.5f, () =>
                            {
                                PlayerInfoController._.GetPlayerInfo(gd.Data.PlayerGuidsSorted[0]).SetCash(15).Done(() =>
                                {
                                    TutorialHelper._.ActivateAdvance();
                                });
                            });
                        });
                    });
                    break;
                case 18:
                    PlayerInfoController._.ShowSellingMarker(gd.Data.PlayerGuidsSorted[1]);
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_220", false, false, false);
                    SellingController._.Clear();
                    SellingController._.ShowSelling(true, gd.Data.PlayerGuidsSorted[1]);
                    PortfolioController._.SwitchToPlayer(gd.Data.PlayerGuidsSorted[1]).Done(() =>
                    {
                        Run.After(ParameterHolder._.GUIMovementDuration, () =>
                        {
                            SellingController._.AnimateSell(4, SellingController.SellOption.Regular);
                        });
                        Run.After(ParameterHolder._.GUIMovementDuration * 1.75f, () =>
                        {
                            SellingController._.AnimateSell(4, SellingController.SellOption.Regular);
                        });
                        Run.After(ParameterHolder._.GUIMovementDuration * 2.5f, () =>
                        {
                            PortfolioController._.UpdatePositions();
                        });
                        Run.After(ParameterHolder._.GUIMovementDuration * 5, () =>
                        {
                            PortfolioController._.DataUpdate(gd.Data.PlayerGuidsSorted[1]);
                            SellingController._.ShowSelling(false, gd.Data.PlayerGuidsSorted[1]);
                            Run.After(ParameterHolder._.GUIMovementDuration * 0.5f, () =>
                            {
                                PlayerInfoController._.GetPlayerInfo(gd.Data.PlayerGuidsSorted[1]).SetCash(10).Done(() =>
                                {
                                    // After player [1]'s sale, selling passes to the active local
                                    // player. Its portfolio is shown with selling active, and the
                                    // end-turn button and the selling call to action are enabled.
                                    PlayerInfoController._.ShowSellingMarker(ActiveLocalPlayer);
                                    SellingController._.Clear();
                                    PortfolioController._.SwitchToPlayer(ActiveLocalPlayer).Done(() =>
                                    {
                                        StockMarketInfoController._.Darken(true);
                                        SellingController._.ShowSelling(true, ActiveLocalPlayer);
                                        PortfolioController._.ActivateSelling(true, true);
                                        SetCallToAction(ScriptLocalization.Get("CTA_selling"));
                                        EndTurnButton._.Activate(ActiveLocalPlayer);
                                        TutorialHelper._.ActivateAdvance();
                                    });
                                });
                            });
                        });
                    });
                    break;
                case 19:
                    // payout is read when the step starts, before the portfolio switch and the
                    // downgrade run. That captured value is what Run.After(1, ...) later sets as
                    // the player's cash.
                    int cash = SellingController._.payout;
                    PortfolioController._.SwitchToPlayer(ActiveLocalPlayer).Done(() =>
                    {
                        float f = 0;
                        // AddDowngradeToPortfolio takes a float by ref, so a local is supplied.
                        SellingController._.AddDowngradeToPortfolio(ActiveLocalPlayer, ref f).Done(() =>
                        {
                            PortfolioController._.UpdatePositions();
                            SellingController._.ShowSelling(false, ActiveLocalPlayer);
                            PortfolioController._.DataUpdate(ActivePlayer);
                            StockMarketInfoController._.Darken(false);

                            Run.After(1, () =>
                            {
                                PlayerInfoController._.GetPlayerInfo(ActiveLocalPlayer).SetCash(cash).Done(() =>
                                {
                                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_221", false);
                                });
                            });
                        });
                    });
                    break;
                case 20:
                    SetCallToAction(string.Empty);
                    // End-of-round reveals, one stock at a time, each reveal followed by its move.
                    // For BottomlineBank, LeadingLaboratories and StanfordSteel, an alert on one
                    // player is raised two GUIMovementDurations before the reveal and cleared once
                    // the move completes. Only the final EpicElectric move triggers the bubble.
                    StockMarketInfoController._.RevealForecast(new ForecastPair { StockType = StockType.CosmicComputers, ForecastType = ForecastType.Dividend2 }, false, false).Done(() =>
                    {
                        StockMarketInfoController._.FlashStock(StockType.CosmicComputers, 2).Done(() =>
                        {
                            PlayerInfoController._.GetPlayerInfo(gd.Data.PlayerGuidsSorted[1]).ShowAlert(true, StockType.BottomlineBank, string.Empty);
                            Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
                            {
                                StockMarketInfoController._.RevealForecast(new ForecastPair { StockType = StockType.BottomlineBank, ForecastType = ForecastType.Grow4 }, false, false).Done(() =>
                                {
                                    StockMarketInfoController._.MoveStock(StockType.BottomlineBank, 4, true, false).Done(() =>
                                    {
                                        PlayerInfoController._.GetPlayerInfo(gd.Data.PlayerGuidsSorted[1]).ShowAlert(false, StockType.BottomlineBank, string.Empty);
                                        PlayerInfoController._.GetPlayerInfo(gd.Data.PlayerGuidsSorted[2]).ShowAlert(true, StockType.LeadingLaboratories, string.Empty);
                                        Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
                                        {
                                            StockMarketInfoController._.RevealForecast(new ForecastPair { StockType = StockType.LeadingLaboratories, ForecastType = ForecastType.Bust3 }, false, false).Done(() =>
                                            {
                                                StockMarketInfoController._.MoveStock(StockType.LeadingLaboratories, 3, false, false).Done(() =>
                                                {
                                                    PlayerInfoController._.GetPlayerInfo(gd.Data.PlayerGuidsSorted[2]).ShowAlert(false, StockType.LeadingLaboratories, string.Empty);
                                                    StockMarketInfoController._.RevealForecast(new ForecastPair { StockType = StockType.AmericanAutomotive, ForecastType = ForecastType.Grow2 }, false, false).Done(() =>
                                                    {
                                                        StockMarketInfoController._.MoveStock(StockType.AmericanAutomotive, 2, true, false).Done(() =>
                                                        {
                                                            PlayerInfoController._.GetPlayerInfo(gd.Data.PlayerGuidsSorted[0]).ShowAlert(true, StockType.StanfordSteel, string.Empty);
                                                            Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
                                                            {
                                                                StockMarketInfoController._.RevealForecast(new ForecastPair { StockType = StockType.StanfordSteel, ForecastType = ForecastType.Bust2 }, false, false).Done(() =>
                                                                {
                                                                    StockMarketInfoController._.MoveStock(StockType.StanfordSteel, 2, false, false).Done(() =>
                                                                    {
                                                                        PlayerInfoController._.GetPlayerInfo(gd.Data.PlayerGuidsSorted[0]).ShowAlert(false, StockType.StanfordSteel, string.Empty);
                                                                        StockMarketInfoController._.RevealForecast(new ForecastPair { StockType = StockType.EpicElectric, ForecastType = ForecastType.Grow1 }, false, false).Done(() =>
                                                                        {
                                                                            StockMarketInfoController._.MoveStock(StockType.EpicElectric, 1, true, false).Done(() =>
                                                                            {
                                                                                TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_222");
                                                                            });
                                                                        });
                                                                    });
                                                                });
                                                            });
                                                        });
                                                    });
                                                });
                                            });
                                        });
                                    });
                                });
                            });
                        });
                    });
                    break;
                case 21:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_223", false);
                    break;
                case 22:
                    RoundDisplayController._.DisplayRound(3);
                    PlayerInfoController._.ShowFirstIndicator(gd.Data.PlayerGuidsSorted[1]);

                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_224", true, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                        {
                            // Both layouts show the same text; only the highlighted history button
                            // differs between the wide-screen and regular one.
                            if (WideScreenScaleController._.IsWideScreen)
                            {
                                TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_225", false);
                                TutorialHelper._.Highlight(TopMenuController._.historyWideScreen);
                            }
                            else
                            {
                                TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_225", false);
                                TutorialHelper._.Highlight(TopMenuController._.historyButton);
                            }
                        }
                    );
                    break;
                case 23:
                    // Last step of tutorial 2.
                    TutorialHelper._.EndOfTutorial();
                    break;
            }
        }
        else if (Tutorial == 3)
        {
            // Tutorial 3 covers investors, bonds, forecast rolls and commodities, then ends by
            // returning to the main menu.
            switch (TutorialStep)
            {
                case 0:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_300", false, true);
                    break;
                case 1:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_301", true, true, false);
                    // Offers two fixed investors with 1 as the second argument and sets the
                    // investor call to action. Step 2 hides the selection.
                    InvestorSelectController._.Init(new List<InvestorType> { InvestorType.MayknowMartha, InvestorType.SecretiveStuart }, 1);
                    SetCallToAction(ScriptLocalization.Get("CTA_investor"));
                    break;
                case 2:
                    InvestorSelectController._.Hide();
                    SetCallToAction(string.Empty);
                    Run.After(0.75f, () =>
                    {
                        // Cash 22 is written both to the player-info panel and to the player's
                        // Cash in the current game data, so later reads of the model see the same
                        // value. SetCash's promise is not awaited before the investor highlight
                        // starts.
                        PlayerInfoController._.GetPlayerInfo(ActiveLocalPlayer).SetCash(22);
                        GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data.Players[MainGameScreenManager._.ActiveLocalPlayer].Cash = 22;
                        PlayerInfoController._.GetPlayerInfo(ActiveLocalPlayer).HighlightInvestors(new List<InvestorType> { InvestorType.MayknowMartha }).Done(() =>
                        {
                            // Same text in both layouts; wide screen highlights the wide-screen
                            // investor button instead.
                            if (WideScreenScaleController._.IsWideScreen)
                            {
                                TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_302", false);
                                TutorialHelper._.Highlight(TopMenuController._.investorWideScreen);
                            }
                            else
                            {
                                TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_302", false);
                                TutorialHelper._.Highlight(TopMenuController._.investorButton);
                            }
                        });
                    });
                    break;
                case 3:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_303");
                    StockMarketInfoController._.ShowBondInfo();
                    break;
                case 4:
                    StockMarketInfoController._.ShowBondInfo(false);
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_304", false, true, false);
                    // Bond bidding opens with its call to action while the end-turn button is
                    // deactivated. Step 5 then clears the call to action and plays a fixed bond
                    // purchase for the active local player with arguments 2 and 12.
                    BondsController._.SetupBidding();
                    SetCallToAction(ScriptLocalization.Get("CTA_bonds"));
                    TutorialHelper._.Highlight(TopMenuController._.bondButton);
                    EndTurnButton._.Deactivate();
                    break;
                case 5:
                    SetCallToAction(string.Empty);
                    BondsController._.AnimateBuyBonds(ActiveLocalPlayer, 2, 12).Done(() =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_305", false);
                    });

                    break;
                case 6:
                    // Steps 6 and 7 each roll a fixed list of six forecasts, and the bubble waits
                    // for the roll to finish.
                    ForeCastRollController._.RollForecast(new List<ForecastType>
                    {
                        ForecastType.Bust2,
                        ForecastType.Grow3,
                        ForecastType.Bust1,
                        ForecastType.Grow2,
                        ForecastType.Bust4,
                        ForecastType.Dividend1

                    }).Done(() =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_306");
                    });

                    break;
                case 7:
                    ForeCastRollController._.RollForecast(new List<ForecastType>
                    {
                        ForecastType.Dividend3,
                        ForecastType.Bust3,
                        ForecastType.Bust2,
                        ForecastType.Grow3,
                        ForecastType.Grow1,
                        ForecastType.Bust4

                    }).Done(() =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_307");
                    });
                    break;
                case 8:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_308", false);
                    break;
                case 9:
                    // Steps 9 to 15 showcase one commodity each, in this fixed order.
                    TutorialHelper._.ShowcaseCommodity(CommodityType.Cattle);
                    break;
                case 10:
                    TutorialHelper._.ShowcaseCommodity(CommodityType.Corn);
                    break;
                case 11:
                    TutorialHelper._.ShowcaseCommodity(CommodityType.NaturalGas);
                    break;
                case 12:
                    TutorialHelper._.ShowcaseCommodity(CommodityType.Gold);
                    break;
                case 13:
                    TutorialHelper._.ShowcaseCommodity(CommodityType.Oil);
                    break;
                case 14:
                    TutorialHelper._.ShowcaseCommodity(CommodityType.Platinum);
                    break;
                case 15:
                    TutorialHelper._.ShowcaseCommodity(CommodityType.Taxes);
                    break;
                case 16:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_309");
                    break;
                case 17:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_310", false, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_311");
                    });

                    break;
                case 18:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_312", false);
                    StockMarketInfoController._.ShowCommodityInfo();
                    TutorialHelper._.Highlight(TopMenuController._.commodityButton);
                    break;
                case 19:
                    StockMarketInfoController._.ShowCommodityInfo(false);
                    StockMarketInfoController._.Darken(true);
                    // The two reveals are started without waiting, so they animate together while
                    // the stockpiles are prepared. Bidding, the Martha panel and the demand call
                    // to action follow 0.5 later.
                    StockMarketInfoController._.RevealForecast(new ForecastPair { StockType = StockType.CosmicComputers, ForecastType = ForecastType.Dividend2 }, false, false);
                    StockMarketInfoController._.RevealForecast(new ForecastPair { StockType = StockType.LeadingLaboratories, ForecastType = ForecastType.Bust3 }, false, false);
                    InteractionAllowed = false;
                    StockpileController._.SetupTutorial();
                    Run.After(0.5f, () =>
                    {
                        StockpileController._.SetupBidding(gd.Data.PlayerGuidsSorted[0]);
                        PlayerInfoController._.ShowDemandMarker(ActiveLocalPlayer);
                        MarthaController._.Show(true);
                        SetCallToAction(ScriptLocalization.Get("CTA_demand"));
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_313", false, false);
                        Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                        {
                            TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_314", true, true, false);
                        });
                    });
                    break;
                case 20:
                    MarthaController._.Show(false);
                    // Reveals StanfordSteel's forecast with Onlyknowledge set and true as the
                    // second argument. Every other reveal here that passes a second argument
                    // passes false.
                    StockMarketInfoController._.RevealForecast(new ForecastPair { StockType = StockType.StanfordSteel, ForecastType = ForecastType.Bust2, Onlyknowledge = true }, true, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                    {
                        TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_315", false, false);
                        Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                        {
                            TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_316");
                        });
                    });

                    break;
                case 21:
                    TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_317", false, false);
                    Run.After(ParameterHolder._.GUIMovementDuration * 3.5f, () =>
                        {
                            TutorialHelper._.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_318");
                            Run.After(1f, () =>
                                {
                                    // Player [0]'s cash is set to -1 and player [1]'s to 1. Only
                                    // the second promise gates ActivateAdvance.
                                    PlayerInfoController._.GetPlayerInfo(gd.Data.PlayerGuidsSorted[0]).SetCash(-1);
                                    PlayerInfoController._.GetPlayerInfo(gd.Data.PlayerGuidsSorted[1]).SetCash(1).Done(() =>
                                    {
                                        TutorialHelper._.ActivateAdvance();
                                    });
                                });
                        });
                    break;
                case 22:
                    // Ends the tutorial. Tutorial -1 matches no branch, so later calls only
                    // increment TutorialStep. TutorialDone is set before leaving for the main
                    // menu.
                    Tutorial = -1;
                    TutorialDone = true;
                    ToMainMenuClicked();
                    break;
            }
        }
        // Runs after every call, including unknown Tutorial values and steps past a tutorial's
        // last case, so each call consumes exactly one step.
        TutorialStep++;
    }

    public void DisplayEndGame()
    {
        // Hands the current game's data and the message manager to GameLogicController.EndPhase.
        // Current game data must exist here, since its Data is read without a null check.
        GameLogicController.EndPhase(GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data, MessageManager.Instance);
    }

    [ContextMenu("RevertToLastStadium")]
    public void RevertToLastStadium()
    {
        
    }

    /// <summary>
    /// ContextMenu adds this method to the component's context menu in the Unity Inspector, so a
    /// copy can be saved from the editor.
    /// </summary>
    [ContextMenu("SaveCopy")]
    public void SaveCopy()
    {
        SaveGameCopy();
    }
}
