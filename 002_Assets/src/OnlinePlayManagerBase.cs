using _GarvoVoSharedScripts.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _GarvoVoLibs;
using Assets.__garvoVoVNext.Identity.IdentityManager;
using Assets._GarvoVoSharedScripts.BaseInterfaces;
using Assets._GarvoVoSharedScripts.Helpers;
using Assets._GarvoVoSharedScripts.MessageManagerNamespace;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The running-games screen: one row (a RunningGameBase from RunningGamePrefab) per invitation,
/// online game, game on this device and game whose seat the AI took over. Init gathers the games
/// held on this device into allgames and asks for the player's games (MyGamesAPICall; the base
/// lists the games on this device only, the game's own manager asks the server); Fill puts the
/// online games into the game holder (the player's seat local) and builds the rows, one per
/// frame. The rows' time left is refreshed every TimeUpdateInterval seconds. It also keeps the
/// count of open online games on its badge (SetOpenOnlineGames) and registers itself as
/// BaseManagerHolder.OnlinePlayManager.
/// </summary>
public abstract class OnlinePlayManagerBase<TGame, TPlayer, TStats> : zfMonoBehaviourSingleton<OnlinePlayManagerBase<TGame, TPlayer, TStats>>, IOnlinePlayManagerBase
    where TGame : IBaseGame<TGame, TPlayer, TStats>
    where TPlayer : IBasePlayer<TPlayer, TStats>
    where TStats : IGameStatistics
{
    [Header("Running games")]
    [Tooltip("A row of the list; has the game's RunningGameBase component.")]
    public GameObject RunningGamePrefab;
    public Transform GamesContainer;
    [Tooltip("Shown while the list is empty.")]
    public GameObject NoGamesInfo;

    [Header("Open games badge")]
    public GameObject OpenGamesBadge;
    public Text OpenGamesText;

    [Tooltip("Seconds between two refreshes of the rows' time left.")]
    public float TimeUpdateInterval = 1f;

    private readonly Dictionary<Guid, TGame> games = new Dictionary<Guid, TGame>();
    private readonly List<RunningGameBase<TGame, TPlayer, TStats>> rows = new List<RunningGameBase<TGame, TPlayer, TStats>>();
    private float nextTimeUpdate;
    private int fills;

    /// <summary>Every game the list knows, by id: the ones on this device and the player's online games.</summary>
    public Dictionary<Guid, TGame> allgames
    {
        get { return games; }
    }

    /// <summary>How many online games wait for the player (turns and invitations).</summary>
    public int OpenOnlineGames { get; private set; }

    /// <summary>The rows shown.</summary>
    public IList<RunningGameBase<TGame, TPlayer, TStats>> Rows
    {
        get { return rows.AsReadOnly(); }
    }

    protected override void Awake()
    {
        base.Awake();
        BaseManagerHolder.OnlinePlayManager = this;
    }

    /// <summary>
    /// Fills the list afresh, the game focusId (Guid.Empty: none) marked: the games held on this
    /// device (the saved local games loaded first) first, then (next frame) the player's games.
    /// </summary>
    public IEnumerator Init(Guid focusId)
    {
        var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
        if (holder != null)
        {
            LocalGames.LoadSaved(holder);
            foreach (var pair in holder.Games)
            {
                if (pair.Value == null || !pair.Value.IsLocal || pair.Value.Data == null)
                    continue;
                var type = pair.Value.Data.MetaGameInfos.GameType;
                if (type == GameType.Tutorial || type == GameType.Replay)
                    continue;
                games[pair.Key] = pair.Value.Data;
            }
        }
        yield return null;
        MyGamesAPICall(focusId);
    }

    /// <summary>
    /// Lists the player's games. The base has no server to ask: it lists the games held on this
    /// device; a game's manager asks the server for the online ones and then calls Fill.
    /// </summary>
    public virtual void MyGamesAPICall(Guid focusid)
    {
        var localGames = games.Values.Where(IsHeldLocally).ToList();
        StartCoroutine(Fill(new List<TGame>(), localGames, new List<TGame>(), new List<NotifyCustomTwoPlayerGameCreated>(), focusid));
    }

    /// <summary>Adjusts a game from the server to this client before it is stored (e.g. data the client adds).</summary>
    protected abstract void RefitGame(TGame g);

    /// <summary>
    /// Rebuilds a game from its turn steps: the game (created from the setup data) keeps that data
    /// in its NetworkGameInfos, is started with the dummy message manager, every action of every
    /// turn step is replayed through the reload message manager, and the game gets the turn steps
    /// and the players' due times.
    /// </summary>
    public void RepopulateGameByTurnsteps<TAdditionalData>(GameLogicControllerBase<TGame, TPlayer, TStats> controller, TGame game, IMessageManagerBase dummyMessageManager, GameAsTurnSteps<TAdditionalData> turnSteps, ReloadMessageManagerBase<TGame> reloadMessageManager, Dictionary<Guid, DateTime> dueTimes)
        where TAdditionalData : IAdditionalGameData
    {
        if (game.NetworkGameInfos == null)
            game.NetworkGameInfos = new NetworkGameInfos();
        if (game.NetworkGameInfos.AdditionalGameData == null)
            game.NetworkGameInfos.AdditionalGameData = turnSteps.AdditionalGameData;

        controller.StartGame(game, dummyMessageManager);

        reloadMessageManager.Game = game;
        var steps = turnSteps.TurnSteps ?? new List<TurnStep>();
        foreach (var step in steps)
        {
            if (step == null || step.Actions == null)
                continue;
            foreach (var action in step.Actions)
                reloadMessageManager.HandleMessage(action);
        }

        if (steps.Count > 0)
            game.TurnSteps = new List<TurnStep>(steps);
        if (dueTimes != null)
            game.MetaGameInfos.PlayerDueTimes = new Dictionary<Guid, DateTime>(dueTimes);
    }

    /// <summary>
    /// Shows the game as the holder has it now (a game's manager fetches it from the server first
    /// and then calls this).
    /// </summary>
    public virtual void UpdateGame(Guid gameid)
    {
        var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
        if (holder == null || !holder.Games.ContainsKey(gameid) || holder.Games[gameid].Data == null)
            return;
        var game = holder.Games[gameid].Data;
        games[gameid] = game;
        var row = rows.FirstOrDefault(r => r != null && r.notification == null && r.game != null && r.game.Id == gameid);
        if (row != null)
            row.Init(game, row.Focus != null && row.Focus.activeSelf);
    }

    /// <summary>
    /// Builds the list: the invitations, the online games (the focused one marked), the games on
    /// this device and the games the AI plays for the player, one row per frame. The online games
    /// go into the game holder first, so that a row can open them. A newer fill ends this one.
    /// </summary>
    public IEnumerator Fill(List<TGame> onlineGames, List<TGame> localGames, List<TGame> aiPlayedGames, List<NotifyCustomTwoPlayerGameCreated> invitations, Guid focusid)
    {
        int fill = ++fills;
        ClearRows();
        foreach (var game in onlineGames.Concat(aiPlayedGames))
            HoldOnlineGame(game);

        if (RunningGamePrefab == null || GamesContainer == null)
        {
            Db.LogError("OnlinePlayManagerBase: no row prefab or container set; " + (invitations.Count + onlineGames.Count + localGames.Count + aiPlayedGames.Count) + " entries not shown");
            yield break;
        }

        foreach (var invitation in invitations)
        {
            var row = NewRow();
            if (row == null)
                yield break;
            row.Init(invitation);
            yield return null;
            if (fill != fills)
                yield break;
        }

        foreach (var game in onlineGames.Concat(localGames).Concat(aiPlayedGames))
        {
            var row = NewRow();
            if (row == null)
                yield break;
            row.Init(game, game.Id == focusid);
            yield return null;
            if (fill != fills)
                yield break;
        }

        if (NoGamesInfo != null)
            NoGamesInfo.SetActive(rows.Count == 0);
    }

    /// <summary>Takes a game's row off the list, and the game off allgames.</summary>
    public void RemoveGame(Guid gameId)
    {
        games.Remove(gameId);
        foreach (var row in rows.Where(r => r != null && r.game != null && r.notification == null && r.game.Id == gameId).ToList())
            RemoveRow(row);
    }

    /// <summary>Takes a row off the list.</summary>
    public void RemoveRow(RunningGameBase<TGame, TPlayer, TStats> row)
    {
        if (row == null)
            return;
        rows.Remove(row);
        Destroy(row.gameObject);
        if (NoGamesInfo != null)
            NoGamesInfo.SetActive(rows.Count == 0);
    }

    public void SetOpenOnlineGames(int count)
    {
        OpenOnlineGames = Math.Max(0, count);
        if (OpenGamesBadge != null)
            OpenGamesBadge.SetActive(OpenOnlineGames > 0);
        if (OpenGamesText != null)
            OpenGamesText.text = OpenOnlineGames.ToString();
    }

    protected virtual void Update()
    {
        if (Time.time < nextTimeUpdate)
            return;
        nextTimeUpdate = Time.time + Math.Max(0.1f, TimeUpdateInterval);
        foreach (var row in rows)
        {
            if (row != null && row.updatetime && row.game != null)
                row.UpdateTime();
        }
    }

    private RunningGameBase<TGame, TPlayer, TStats> NewRow()
    {
        var instance = Instantiate(RunningGamePrefab);
        instance.transform.SetParent(GamesContainer, false);
        instance.SetActive(true);
        var row = instance.GetComponent<RunningGameBase<TGame, TPlayer, TStats>>();
        if (row == null)
        {
            Db.LogError("OnlinePlayManagerBase: the row prefab has no RunningGameBase component");
            Destroy(instance);
            return null;
        }
        rows.Add(row);
        if (NoGamesInfo != null)
            NoGamesInfo.SetActive(false);
        return row;
    }

    private void ClearRows()
    {
        foreach (var row in rows)
        {
            if (row != null)
                Destroy(row.gameObject);
        }
        rows.Clear();
    }

    /// <summary>
    /// Puts an online game into the game holder (or renews its data there): not local, the
    /// player's own seat played on this device, no AI played here.
    /// </summary>
    private void HoldOnlineGame(TGame game)
    {
        games[game.Id] = game;
        var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
        if (holder == null)
            return;
        GameData<TGame, TPlayer, TStats> data;
        if (holder.Games.TryGetValue(game.Id, out data) && data != null)
        {
            data.Data = game;
            return;
        }
        var myId = MyId();
        holder.Games[game.Id] = new GameData<TGame, TPlayer, TStats>
        {
            Data = game,
            IsLocal = false,
            LocalPlayers = myId != Guid.Empty && game.Players != null && game.Players.ContainsKey(myId) ? new List<Guid> { myId } : new List<Guid>(),
            AiPlayers = new List<Guid>()
        };
    }

    private bool IsHeldLocally(TGame game)
    {
        var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
        GameData<TGame, TPlayer, TStats> data;
        return holder != null && holder.Games.TryGetValue(game.Id, out data) && data != null && data.IsLocal;
    }

    private static Guid MyId()
    {
        var identity = zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance;
        return identity != null ? identity.garvoVoId : Guid.Empty;
    }
}
