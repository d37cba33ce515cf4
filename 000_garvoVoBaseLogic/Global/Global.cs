using System;
using System.Collections.Generic;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;

// The base library's types that its callers name without a namespace: account and friend data,
// the matchmaking and friend messages the server streams to the client, and replay data.

/// <summary>
/// When a player was last online: anywhere, and per game (by game prefix), in UTC.
/// </summary>
[Serializable]
public class GamesInfo
{
    public DateTime LastOnlineGlobalUTC { get; set; }

    public Dictionary<string, DateTime> LastOnlineSpecificGameUTC { get; set; } = new Dictionary<string, DateTime>();

    /// <summary>The prefixes of the games the player has.</summary>
    public List<string> Games { get; set; } = new List<string>();
}

/// <summary>
/// A player's public profile: id, name, picture and when he was last online.
/// </summary>
[Serializable]
public class garvoVoAccountInfo
{
    public Guid garvoVoId { get; set; }

    public string DisplayName { get; set; }

    public string ProfilePicUrl { get; set; }

    public GamesInfo GamesInfo { get; set; }
}

/// <summary>
/// One entry of a player's friend list. AcceptedSelf: the owner of the list agreed;
/// AcceptedOther: the friend agreed (both true: they are friends, one only: a pending request).
/// </summary>
[Serializable]
public class FriendInfo
{
    public Guid garvoVoAccountID { get; set; }

    public string DisplayName { get; set; }

    public string ProfilePicUrl { get; set; }

    public bool IsAI { get; set; }

    public bool AcceptedSelf { get; set; }

    public bool AcceptedOther { get; set; }

    public GamesInfo GamesInfo { get; set; }
}

/// <summary>
/// Streamed when the player has joined the ranked queue; carries the server's clock.
/// </summary>
[Serializable]
public class MatchMakingQueueJoinedStreamMessage : garvoVoMessageBase
{
    public MatchMakingQueueJoinedStreamMessage()
    {
        MessageType = typeof(MatchMakingQueueJoinedStreamMessage).ToString();
    }

    public DateTime ServerTime { get; set; }

    public override string MessageType { get; set; }
    public override Guid GameId { get; set; }
    public override Guid MessageID { get; set; }

    public override string MessageAsText()
    {
        return "Joined the matchmaking queue at " + ServerTime;
    }
}

/// <summary>
/// Streamed when matchmaking has created a game (GameId) with the player in it.
/// </summary>
[Serializable]
public class MatchMakedGameCreatedStreamMessage : garvoVoMessageBase
{
    public MatchMakedGameCreatedStreamMessage()
    {
        MessageType = typeof(MatchMakedGameCreatedStreamMessage).ToString();
    }

    public override string MessageType { get; set; }
    public override Guid GameId { get; set; }
    public override Guid MessageID { get; set; }

    public override string MessageAsText()
    {
        return "Matchmaking created game " + GameId;
    }
}

/// <summary>
/// Streamed when matchmaking for a game stopped: UserCount 0 means it was aborted, otherwise
/// it says how many players were found.
/// </summary>
[Serializable]
public class MatchmakingCanceledStreamMessage : garvoVoMessageBase
{
    public MatchmakingCanceledStreamMessage()
    {
        MessageType = typeof(MatchmakingCanceledStreamMessage).ToString();
    }

    public int UserCount { get; set; }

    public override string MessageType { get; set; }
    public override Guid GameId { get; set; }
    public override Guid MessageID { get; set; }

    public override string MessageAsText()
    {
        return "Matchmaking canceled for game " + GameId + " with " + UserCount + " players";
    }
}

/// <summary>
/// Streamed when a game the player is in has started.
/// </summary>
[Serializable]
public class StartGameStreamMessage : garvoVoMessageBase
{
    public StartGameStreamMessage()
    {
        MessageType = typeof(StartGameStreamMessage).ToString();
    }

    public override string MessageType { get; set; }
    public override Guid GameId { get; set; }
    public override Guid MessageID { get; set; }

    public override string MessageAsText()
    {
        return "Game started: " + GameId;
    }
}

/// <summary>
/// Streamed when someone asks the player to be friends; FriendInfo is the asking player.
/// </summary>
[Serializable]
public class NotifyFriendRequest : garvoVoMessageBase
{
    public NotifyFriendRequest()
    {
        MessageType = typeof(NotifyFriendRequest).ToString();
    }

    public FriendInfo FriendInfo { get; set; }

    public override string MessageType { get; set; }
    public override Guid GameId { get; set; }
    public override Guid MessageID { get; set; }

    public override string MessageAsText()
    {
        return "Friend request from " + (FriendInfo == null ? null : FriendInfo.DisplayName);
    }
}

/// <summary>
/// Streamed when a player answered the player's friend request (FriendInfo.AcceptedOther: yes).
/// </summary>
[Serializable]
public class NotifyFriendRequestAnswer : garvoVoMessageBase
{
    public NotifyFriendRequestAnswer()
    {
        MessageType = typeof(NotifyFriendRequestAnswer).ToString();
    }

    public FriendInfo FriendInfo { get; set; }

    public override string MessageType { get; set; }
    public override Guid GameId { get; set; }
    public override Guid MessageID { get; set; }

    public override string MessageAsText()
    {
        return "Friend request answered by " + (FriendInfo == null ? null : FriendInfo.DisplayName);
    }
}

/// <summary>
/// Streamed when a friend removed the player from his friend list.
/// </summary>
[Serializable]
public class NotifyRemovedFromFriendList : garvoVoMessageBase
{
    public NotifyRemovedFromFriendList()
    {
        MessageType = typeof(NotifyRemovedFromFriendList).ToString();
    }

    public FriendInfo FriendInfo { get; set; }

    public override string MessageType { get; set; }
    public override Guid GameId { get; set; }
    public override Guid MessageID { get; set; }

    public override string MessageAsText()
    {
        return "Removed from the friend list of " + (FriendInfo == null ? null : FriendInfo.DisplayName);
    }
}

/// <summary>
/// Streamed when a friend's entry changed (name, picture, ...); FriendInfo is the new entry.
/// </summary>
[Serializable]
public class NotifyFriendSettingsUpdate : garvoVoMessageBase
{
    public NotifyFriendSettingsUpdate()
    {
        MessageType = typeof(NotifyFriendSettingsUpdate).ToString();
    }

    public FriendInfo FriendInfo { get; set; }

    public override string MessageType { get; set; }
    public override Guid GameId { get; set; }
    public override Guid MessageID { get; set; }

    public override string MessageAsText()
    {
        return "Friend settings updated: " + (FriendInfo == null ? null : FriendInfo.DisplayName);
    }
}

/// <summary>
/// A player as a replay shows him: name, picture and ELO points (-1: unknown).
/// </summary>
[Serializable]
public class ReplayPlayerInfo
{
    public string Name { get; set; }

    public string ProfilePic { get; set; }

    public int Elo { get; set; }
}

/// <summary>
/// What a replay is rebuilt from: the game's setup data, its players in seat order and its
/// recorded turn steps, with the version of the client that played it.
/// </summary>
[Serializable]
public class GameReplayData
{
    public Guid GameId { get; set; }

    public Dictionary<Guid, ReplayPlayerInfo> PlayerDict { get; set; }

    public List<Guid> PlayerOrder { get; set; }

    public IAdditionalGameData AdditionalGameData { get; set; }

    public DateTime GameStartTime { get; set; }

    public DateTime GameEndTime { get; set; }

    public int Version { get; set; }

    public List<TurnStep> TurnSteps { get; set; }
}
