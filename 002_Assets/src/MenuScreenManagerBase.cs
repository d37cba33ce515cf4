using System;
using System.Collections.Generic;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using UnityEngine;

/// <summary>
/// The main menu's base: its screens (new game, running games), starting a new game from the
/// seats the new-game screen filled, showing a friend's invitation, and opening a game held on
/// this device.
/// </summary>
public class MenuScreenManagerBase<TGame, TPlayer, TStats> : zfMonoBehaviourSingleton<MenuScreenManagerBase<TGame, TPlayer, TStats>>
    where TGame : IBaseGame<TGame, TPlayer, TStats>
    where TPlayer : IBasePlayer<TPlayer, TStats>
    where TStats : IGameStatistics
{
    public GameObject NewGameScreen;
    public GameObject RunningGamesScreen;

    [Tooltip("The invitation toast (a GameInviteNotification); each invitation is shown as a copy beside it.")]
    public GameObject InvitationToast;

    protected virtual void Start()
    {
        // A game that matchmaking created is shown in the running games; a cancelled one leaves them.
        var matchMaking = MatchMakingManagerBase<TGame, TPlayer, TStats>.Instance;
        if (matchMaking != null)
            matchMaking.SetCallBacks(created => RunningClicked(created.GameId), gameId => RunningClicked());
        // A friend's invitation that the server streams is shown as the invitation toast, with its accept and decline.
        LPManager._.AddListener(typeof(NotifyCustomTwoPlayerGameCreated), (sender, msg) => ShowInvitation((NotifyCustomTwoPlayerGameCreated)msg.Message));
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
    /// Asks the server for a game with friends: the seats in order (a seat without an account id is
    /// an AI's), the setup data as for a local game; the invited players are told by the server, and
    /// the running games show the new game.
    /// </summary>
    public void StartCustomGame(List<PlayerIdNamePic> seats, int turnTimeInMinutes)
    {
        var data = CreateAdditionalGameData(false);
        data.GameType = GameType.OnlinePrivate;
        data.TurnTimeInMinutes = turnTimeInMinutes;
        data.SortedPlayerNamePairs = seats;
        LocalOrCustomGameStartedAnalytics(data, GameType.OnlinePrivate);
        MessageManager.GameHub.CreateCustomGame(new CustomGameDescription { GameType = GameType.OnlinePrivate, TurnTimeInMinutes = turnTimeInMinutes, SortedPlayerNamePairs = seats, AdditionalGameData = data })
            .Done(created => RunningClicked(created.Guid));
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

    private void ShowInvitation(NotifyCustomTwoPlayerGameCreated invitation)
    {
        if (InvitationToast == null)
        {
            Debug.LogWarning("No invitation toast to show the invitation to game " + invitation.GameId);
            return;
        }
        var toast = Instantiate(InvitationToast);
        toast.transform.SetParent(InvitationToast.transform.parent, false);
        toast.SetActive(true);
        toast.GetComponent<GameInviteNotificationBase<TGame, TPlayer, TStats>>().Init(new ChatThreadMessage { TimeUTC = DateTime.UtcNow, Notification = invitation }, true);
    }

    private static void Show(GameObject screen, bool show)
    {
        if (screen != null)
            screen.SetActive(show);
    }
}
