using System;
using System.Linq;
using _GarvoVoLibs;
using _GarvoVoSharedScripts.Helpers;
using Assets._GarvoVoLibs.Net;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the running-games list: a game (its kind, state, time left, the focus mark) or an
/// invitation to a custom game (Accept / Reject and the inviter's picture). A click on the row
/// opens the game: a game of this device at once, an online game through the server (the
/// message manager's RequestChangeGame). Surrender gives up a running game (after a yes/no) or
/// archives an ended one; Victory claims the win when another player's time is up; Accept and
/// Reject answer the invitation and then refresh the list or drop the row. The buttons are
/// scene-wired; the row's own Button (if any) opens the game.
/// </summary>
public abstract class RunningGameBase<TGame, TPlayer, TStats> : MonoBehaviour
    where TGame : IBaseGame<TGame, TPlayer, TStats>
    where TPlayer : IBasePlayer<TPlayer, TStats>
    where TStats : IGameStatistics
{
    public Button AcceptButton;
    public Button RejectButton;
    public Button SurrenderButton;
    public Button VictoryButton;

    public Text Gametype;
    public Text ActionPending;
    public Text TimeLeft;
    public Text Turn;

    [Tooltip("Marks the game the list was opened for.")]
    public GameObject Focus;

    [Tooltip("The inviter's picture on an invitation row.")]
    public RawImage OpponentRawImage;

    private bool listenersAdded;

    /// <summary>The game shown (null on an invitation row).</summary>
    public TGame game { get; set; }

    /// <summary>The invitation shown (null on a game row).</summary>
    public NotifyCustomTwoPlayerGameCreated notification { get; set; }

    /// <summary>Whether the list should keep refreshing the time left (cleared once the time is up or the game ended).</summary>
    public bool updatetime { get; set; }

    protected virtual void Start()
    {
        AddListeners();
    }

    /// <summary>Shows a game; infocus marks it as the one the list was opened for.</summary>
    public virtual void Init(TGame g, bool infocus)
    {
        AddListeners();
        RemoveNotes();
        notification = null;
        game = g;
        SetActive(Focus, infocus);
        SetActive(AcceptButton, false);
        SetActive(RejectButton, false);
        SetActive(VictoryButton, false);
        SetActive(SurrenderButton, true);
        SetVisibilityAdditionalElements(true);
        AddAdditionalInfo(g.NetworkGameInfos != null ? g.NetworkGameInfos.AdditionalGameData : null);

        var type = g.MetaGameInfos.GameType;
        if (Gametype != null)
        {
            Gametype.gameObject.SetActive(true);
            Gametype.text = ScriptLocalization.Get(type.ToString());
        }

        bool ended = g.MetaGameInfos.GameEnded;
        if (ActionPending != null)
        {
            ActionPending.gameObject.SetActive(true);
            ActionPending.color = ended ? Color.cyan : Color.white;
            ActionPending.text = ScriptLocalization.Get(ended ? "Game Ended" : type == GameType.PlayerIsAi ? "Waiting for game to end" : "Running");
        }

        updatetime = !ended && type != GameType.Local2Players && type != GameType.PlayerIsAi;
        SetActive(TimeLeft, updatetime);
        if (updatetime)
            UpdateTime();
    }

    /// <summary>Shows an invitation to a custom game, with Accept and Reject.</summary>
    public virtual void Init(NotifyCustomTwoPlayerGameCreated invitenotification)
    {
        AddListeners();
        RemoveNotes();
        notification = invitenotification;
        game = default(TGame);
        updatetime = false;
        SetActive(Focus, false);
        SetActive(AcceptButton, true);
        SetActive(RejectButton, true);
        SetActive(SurrenderButton, false);
        SetActive(VictoryButton, false);
        SetActive(TimeLeft, false);
        SetActive(Turn, false);
        if (Gametype != null)
            Gametype.text = ScriptLocalization.Get(GameType.OnlinePrivate.ToString());
        if (ActionPending != null)
        {
            ActionPending.gameObject.SetActive(true);
            ActionPending.color = Color.yellow;
            ActionPending.text = ScriptLocalization.Get("Invited");
        }
        SetVisibilityAdditionalElements(false);
        AddAdditionalInfo(invitenotification.AdditionalGameData);
        ProfileManagerBase.GetProfileImage(invitenotification.CreatorPicture).Done(texture =>
        {
            if (OpponentRawImage != null)
                OpponentRawImage.texture = texture;
        });
    }

    /// <summary>
    /// Shows the time left until the earliest due time of the game (the next turn's due time, or
    /// else the earliest of the players'), on the server's clock; past it, "Out of Time" in red
    /// and the refresh stops.
    /// </summary>
    public virtual void UpdateTime()
    {
        if (game == null || TimeLeft == null)
            return;
        var infos = game.MetaGameInfos;
        if (infos.GameEnded)
        {
            updatetime = false;
            TimeLeft.gameObject.SetActive(false);
            return;
        }

        DateTime? due = null;
        if (infos.NextTurnDueTime != DateTime.MinValue && infos.NextTurnDueTime != DateTime.MaxValue)
            due = infos.NextTurnDueTime;
        else if (infos.PlayerDueTimes != null && infos.PlayerDueTimes.Count > 0)
            due = infos.PlayerDueTimes.Values.Min();
        if (due == null)
        {
            TimeLeft.text = string.Empty;
            return;
        }

        var clock = ServerTimeHolder.Instance;
        var left = due.Value.ToUniversalTime() - (clock != null ? clock.Time : DateTime.UtcNow);
        if (left.TotalMilliseconds < 0)
        {
            updatetime = false;
            TimeLeft.color = Color.red;
            TimeLeft.text = ScriptLocalization.Get("Out of Time");
        }
        else
        {
            TimeLeft.color = Color.white;
            TimeLeft.text = ScriptLocalization.Get("Time Left") + " " + ((int)left.TotalHours).ToString("00") + ":" + left.Minutes.ToString("00") + ":" + left.Seconds.ToString("00");
        }
    }

    /// <summary>Shows the game's own setup data on the row (null: none known).</summary>
    protected abstract void AddAdditionalInfo(IAdditionalGameData additionalGameData);

    /// <summary>Shows or hides the row's game-specific elements (hidden on invitation rows).</summary>
    protected abstract void SetVisibilityAdditionalElements(bool visible);

    /// <summary>Clears what the row showed of its previous game, before it shows the next one.</summary>
    protected abstract void RemoveNotes();

    /// <summary>Opens the game: a game of this device at once, an online game through the server.</summary>
    public void Clicked()
    {
        if (notification != null || game == null)
            return;
        var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
        GameData<TGame, TPlayer, TStats> data;
        if (holder == null || !holder.Games.TryGetValue(game.Id, out data) || data == null)
        {
            Db.LogError("RunningGame: game " + game.Id + " is not held");
            return;
        }

        if (data.IsLocal)
        {
            MenuScreenManagerBase<TGame, TPlayer, TStats>.Instance.ReloadGame(data.Data);
            return;
        }
        if (game.MetaGameInfos.GameType == GameType.PlayerIsAi)
            return;
        if (LoadingBlockerManager.Instance != null)
            LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("Loading"));
        MessageManager.Instance.RequestChangeGame(game.Id);
    }

    /// <summary>Asks, then gives up the running game; an ended game is archived.</summary>
    public void SurrenderClicked()
    {
        if (game == null)
            return;
        var gameId = game.Id;
        if (game.MetaGameInfos.GameEnded)
        {
            Remove(gameId, true);
            return;
        }
        YesNoActionPanelManager.Instance.Init(ScriptLocalization.Get("Do you really want to surrender?"), () =>
        {
            var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
            GameData<TGame, TPlayer, TStats> data;
            if (holder != null && holder.Games.TryGetValue(gameId, out data) && data != null && data.IsLocal)
            {
                Remove(gameId, false);
                return;
            }
            var hub = GameHub();
            if (hub == null)
            {
                ShowError();
                return;
            }
            hub.SurrenderGame(new GuidSignal(gameId))
                .Done(reply =>
                {
                    Remove(gameId, true);
                    NetHelpers.CheckForOpenGamesWhereItIsMyTurn();
                })
                .Fail(reply => ShowError());
        }, () => { });
    }

    /// <summary>Claims the win because another player's time is up, then shows the game anew.</summary>
    public void VictoryClicked()
    {
        if (game == null || MessageManager.GameHub == null)
            return;
        var gameId = game.Id;
        SetActive(VictoryButton, false);
        MessageManager.GameHub.EndGameBecauseOfDueTime(new GuidSignal(gameId))
            .Done(reply =>
            {
                var manager = OnlinePlayManagerBase<TGame, TPlayer, TStats>.Instance;
                if (manager != null)
                    manager.UpdateGame(gameId);
            })
            .Fail(reply => ShowError());
    }

    public void AcceptClicked()
    {
        AnswerInvitation(true);
    }

    public void RejectClicked()
    {
        AnswerInvitation(false);
    }

    /// <summary>
    /// Answers the invitation; the server's notification of it is removed, and the list is filled
    /// anew (accepted, with the game in focus) or the row dropped (rejected).
    /// </summary>
    private void AnswerInvitation(bool accept)
    {
        var invitation = notification;
        if (invitation == null || MessageManager.GameHub == null)
            return;
        SetActive(AcceptButton, false);
        SetActive(RejectButton, false);
        MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal(accept, invitation.GameId))
            .Done(reply =>
            {
                if (Net.Social != null)
                    Net.Social.RemovePersistedNotification(new RemovePersistedNotificationSignal(invitation.MessageID, invitation.CreatorID));
                var manager = OnlinePlayManagerBase<TGame, TPlayer, TStats>.Instance;
                if (manager == null)
                    return;
                if (accept)
                    manager.MyGamesAPICall(invitation.GameId);
                else
                    manager.RemoveRow(this);
            })
            .Fail(reply =>
            {
                SetActive(AcceptButton, true);
                SetActive(RejectButton, true);
                ShowError();
            });
    }

    /// <summary>Takes the game off this device's list (and the holder); archived: on the server too.</summary>
    private void Remove(Guid gameId, bool archive)
    {
        if (archive)
        {
            var hub = GameHub();
            if (hub != null)
                hub.ArchiveGame(new GuidSignal(gameId));
        }
        var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
        if (holder != null)
            holder.Games.Remove(gameId);
        var manager = OnlinePlayManagerBase<TGame, TPlayer, TStats>.Instance;
        if (manager != null)
            manager.RemoveGame(gameId);
    }

    private static IGameHubBase GameHub()
    {
        if (Net.GameBase != null)
            return Net.GameBase;
        var messageManager = MessageManager.Instance;
        return messageManager != null ? messageManager.GetGameHub() : null;
    }

    private static void ShowError()
    {
        if (LoadingBlockerManager.Instance != null)
            LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("An error occured"), ScriptLocalization.Get("Ok"), () => { });
    }

    private void AddListeners()
    {
        if (listenersAdded)
            return;
        listenersAdded = true;
        if (AcceptButton != null)
            AcceptButton.onClick.AddListener(AcceptClicked);
        if (RejectButton != null)
            RejectButton.onClick.AddListener(RejectClicked);
        if (SurrenderButton != null)
            SurrenderButton.onClick.AddListener(SurrenderClicked);
        if (VictoryButton != null)
            VictoryButton.onClick.AddListener(VictoryClicked);
        var rowButton = GetComponent<Button>();
        if (rowButton != null)
            rowButton.onClick.AddListener(Clicked);
    }

    private static void SetActive(Component component, bool active)
    {
        if (component != null)
            component.gameObject.SetActive(active);
    }

    private static void SetActive(GameObject gameObject, bool active)
    {
        if (gameObject != null)
            gameObject.SetActive(active);
    }
}
