/*
 * The derived command supplies the game model through CreateGameData. Execute then fills its AI
 * and local seat lists, flags each AI seat's player, registers the game in the holder under gameId
 * as the current game, lets InitAIs run and opens the screen. The returned promise resolves once
 * the screen callback fires. It rejects with any exception thrown along the way, including the
 * NotSupportedException of a command that does not override CreateGameData.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Commands;
using Assets.Scripts.Utils;
using garvoVo.BaseLogic.BaseModel;
using Promises;

/// <summary>
/// Starts a new game: the game's own command creates the game (CreateGameData) and its AIs
/// (InitAIs); this base puts it into the holder with its AI and local seats, opens the game
/// screen and queues the command that starts play.
/// </summary>
public class DisplayStartGameCommandBase<TGame, TPlayer, TStats> : ICommand
    where TGame : IBaseGame<TGame, TPlayer, TStats>
    where TPlayer : IBasePlayer<TPlayer, TStats>
    where TStats : IGameStatistics
{
    public bool local { get; set; }
    public GameType gameType { get; set; }
    public Guid[] aiplayers { get; set; }
    public List<PlayerIdNamePic> PlayerIdNamePics { get; set; }
    public Guid[] localplayers { get; set; }
    public Guid gameId { get; set; }
    public int turntimeminutes { get; set; }
    public IAdditionalGameData additionalGameData { get; set; }

    public DisplayStartGameCommandBase(bool local, GameType gameType, Guid[] aiplayers, List<PlayerIdNamePic> playerIdNamePics,
        Guid[] localplayers, Guid gameid, int turntimeminutes, IAdditionalGameData additionalGameData)
    {
        this.local = local;
        this.gameType = gameType;
        this.aiplayers = aiplayers;
        this.PlayerIdNamePics = playerIdNamePics;
        this.localplayers = localplayers;
        this.gameId = gameid;
        this.turntimeminutes = turntimeminutes;
        this.additionalGameData = additionalGameData;
    }

    protected virtual GameData<TGame, TPlayer, TStats> CreateGameData()
    {
        throw new NotSupportedException("A game's start command creates its game.");
    }

    protected virtual void InitAIs(Guid gameID)
    {
    }

    public Promise<Exception> Execute()
    {
        var def = new Deferred<Exception>();
        try
        {
            var data = CreateGameData();
            // A null aiplayers or localplayers array becomes an empty list. Each AI id is looked
            // up in the game's Players by id to set IsAI.
            data.AiPlayers = new List<Guid>(aiplayers ?? new Guid[0]);
            data.AiPlayers.ForEach(ai => data.Data.Players[ai].IsAI = true);
            data.LocalPlayers = new List<Guid>(localplayers ?? new Guid[0]);
            var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
            holder.Games[gameId] = data;
            holder.CurrentGameGuid = gameId;
            // InitAIs runs after the game is registered and made current, so an override can reach
            // it through the holder by gameID.
            InitAIs(gameId);
            DisplayReadyToPlayCommandBase.OpenScreen<TGame, TPlayer, TStats>(gameId, () => def.Resolve());
        }
        catch (Exception e)
        {
            def.Reject(e);
        }
        return def.Promise();
    }

    public string MessageAsString()
    {
        return string.Empty;
    }
}
