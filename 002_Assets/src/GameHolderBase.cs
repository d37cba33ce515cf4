/*
 * Keeps games by id and tracks which one is current. GameData wraps a game with its local flag and
 * its local and AI player lists. GameHolderBase owns the id-to-GameData dictionary, and setting
 * CurrentGameGuid pushes the id, and whether that game is local, to LPManager.
 */
using System;
using System.Collections.Generic;
using Assets._GarvoVoSharedScripts.BaseInterfaces;
using garvoVo.BaseLogic.BaseModel;

public class GameData<T,Q,R> where T : IBaseGame<T,Q,R> where Q:IBasePlayer<Q, R> where R: IGameStatistics
{
    public T Data { get; set; }
    public IBaseGameBase BaseGameData { get { return Data; } }
    public bool IsLocal;
    public List<Guid> LocalPlayers = new List<Guid>();
    /// <summary>
    /// Unlike LocalPlayers, this list starts as null until assigned.
    /// </summary>
    public List<Guid> AiPlayers;
}

public class GameHolderBase<T, Q,R> : zfMonoBehaviourSingleton<GameHolderBase<T,Q,R>>, IGameHolderBase where T : IBaseGame<T, Q, R> where Q : IBasePlayer<Q, R> where R : IGameStatistics
{
    private Guid currentGameGuid;

    public Guid CurrentGameGuid
    {
        get
        {
            return currentGameGuid;
        }
        set
        {
            currentGameGuid = value;

            // Order matters: Guid.Empty is forced to local after the lookup, so it always reports
            // local, while an unknown non-empty id reports non-local.
            if (Games.ContainsKey(currentGameGuid))
            {
                LPManager.Instance.CurrentGameIsLocal = Games[currentGameGuid].IsLocal;
            }
            else
            {
                LPManager.Instance.CurrentGameIsLocal = false;
            }
            if (currentGameGuid == Guid.Empty)
            {
                LPManager.Instance.CurrentGameIsLocal = true;
            }
            LPManager.Instance.CurrentGameID = currentGameGuid;
        }
    }

    public GameData<T, Q, R> GetCurrentGameData()
    {
        // Returns null both for no current game and for a current id that is missing from Games.
        if (CurrentGameGuid == Guid.Empty || !Games.ContainsKey(CurrentGameGuid))
        {
            return null;
        }
        return Games[CurrentGameGuid];
    }

    public IBaseGameBase GetGurrentBaseGame()
    {
        // Only Guid.Empty is checked here, so a current id missing from Games throws in the
        // indexer instead of returning null.
        if (CurrentGameGuid == Guid.Empty)
        {
            return null;
        }
        return Games[CurrentGameGuid].BaseGameData;
    }

    public Guid CurrentGameID()
    {
        return CurrentGameGuid;
    }

    readonly Dictionary<Guid, GameData<T, Q, R>> _games = new Dictionary<Guid, GameData<T, Q, R>>();
    public Dictionary<Guid, GameData<T, Q, R>> Games
    {
        get { return _games; }
    }
}
