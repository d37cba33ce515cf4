using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using UnityEngine;

/// <summary>
/// The main menu's base: its screens (new game, running games), starting a new game from the
/// seats the new-game screen filled, and opening a game held on this device.
/// </summary>
public class MenuScreenManagerBase<TGame, TPlayer, TStats> : zfMonoBehaviourSingleton<MenuScreenManagerBase<TGame, TPlayer, TStats>>
    where TGame : IBaseGame<TGame, TPlayer, TStats>
    where TPlayer : IBasePlayer<TPlayer, TStats>
    where TStats : IGameStatistics
{
    public GameObject NewGameScreen;
    public GameObject RunningGamesScreen;

    protected virtual void Start()
    {
        // A game that matchmaking created is shown in the running games; a cancelled one leaves them.
        var matchMaking = MatchMakingManagerBase<TGame, TPlayer, TStats>.Instance;
        if (matchMaking != null)
            matchMaking.SetCallBacks(created => RunningClicked(created.GameId), gameId => RunningClicked());
        AdditionalSetup();
    }

    protected virtual void AdditionalSetup()
    {
    }

    /// <summary>The game's own setup data for a new game; stripped leaves out what only the creator knows.</summary>
    protected virtual IAdditionalGameData CreateAdditionalGameData(bool stripped)
    {
        return null;
    }

    protected virtual void LocalOrCustomGameStartedAnalytics(IAdditionalGameData addData, GameType gameType)
    {
    }

    public void PlayClicked()
    {
        gameObject.SetActive(true);
        Show(NewGameScreen, true);
        Show(RunningGamesScreen, false);
    }

    public void RunningClicked()
    {
        RunningClicked(Guid.Empty);
    }

    public void RunningClicked(Guid focus)
    {
        gameObject.SetActive(true);
        Show(NewGameScreen, false);
        Show(RunningGamesScreen, true);
        var running = OnlinePlayManagerBase<TGame, TPlayer, TStats>.Instance;
        if (running != null)
            running.StartCoroutine(running.Init(focus));
    }

    /// <summary>
    /// Starts a game on this device: the seats in order, which of them the AI plays and which
    /// this device's players take.
    /// </summary>
    public void StartLocalGame(GameType gameType, List<PlayerIdNamePic> seats, Guid[] aiPlayers, Guid[] localPlayers, int turnTimeInMinutes)
    {
        var gameId = Guid.NewGuid();
        var data = CreateAdditionalGameData(false);
        data.GameType = gameType;
        data.GameId = gameId;
        data.TurnTimeInMinutes = turnTimeInMinutes;
        data.SortedPlayerNamePairs = seats;
        LocalOrCustomGameStartedAnalytics(data, gameType);
        MessageManager.Instance.TryDisplay(new DisplayStartGameCommand(true, gameType, aiPlayers, seats, localPlayers, gameId, turnTimeInMinutes, data));
    }

    /// <summary>
    /// Opens a game the holder has: the game screen is set up for it as it stands, and the step
    /// it waits for is asked again.
    /// </summary>
    public void ReloadGame(TGame game)
    {
        GameHolderBase<TGame, TPlayer, TStats>.Instance.CurrentGameGuid = game.Id;
        MessageManager.Instance.TryDisplay(new DisplayReloadGameV2Command(game, GameHolderBase<TGame, TPlayer, TStats>.Instance.Games[game.Id].IsLocal));
    }

    /// <summary>Refreshes a game's entry in the running games.</summary>
    public void UpdateGame(Guid gameId)
    {
        var running = OnlinePlayManagerBase<TGame, TPlayer, TStats>.Instance;
        if (running != null)
            running.UpdateGame(gameId);
    }

    private static void Show(GameObject screen, bool show)
    {
        if (screen != null)
            screen.SetActive(show);
    }
}
