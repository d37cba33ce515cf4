using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.MatchMaking;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// What the client and the server exchange over the hubs: the requests a client sends and the
    /// replies it gets. A client queues the signals of its moves in an online game as
    /// IddNetSignals and sends them with the end of the turn (EndTurnSignal.Signals); a list or
    /// property of this type carries each signal's concrete type in JSON ($type, with
    /// TypeNameHandling.Auto).
    /// </summary>
    public interface IddNetSignal
    {
    }

    /// <summary>
    /// A signal without content: a request that needs no argument, or a reply that only says the
    /// call went through.
    /// </summary>
    [Serializable]
    public class EmptySignal : IddNetSignal
    {
    }

    /// <summary>
    /// A signal carrying one id: of a game, or of an account (statistics, ranking, profile,
    /// friends).
    /// </summary>
    [Serializable]
    public class GuidSignal : IddNetSignal
    {
        public GuidSignal() { }

        public GuidSignal(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; set; }
    }

    /// <summary>
    /// A signal carrying one text, e.g. the game's prefix.
    /// </summary>
    [Serializable]
    public class StringSignal : IddNetSignal
    {
        public StringSignal() { }

        public StringSignal(string value)
        {
            String = value;
        }

        public string String { get; set; }
    }

    /// <summary>
    /// A signal carrying one number, e.g. the count of running games in which it is the player's
    /// turn.
    /// </summary>
    [Serializable]
    public class IntegerSignal : IddNetSignal
    {
        public IntegerSignal() { }

        public IntegerSignal(int integer)
        {
            Integer = integer;
        }

        public int Integer { get; set; }
    }

    /// <summary>
    /// A signal carrying one yes/no: a switch sent to the server (e.g. the fast queue on or off),
    /// or the server's answer to a request.
    /// </summary>
    [Serializable]
    public class BoolSignal : IddNetSignal
    {
        public BoolSignal() { }

        public BoolSignal(bool value)
        {
            Value = value;
        }

        public bool Value { get; set; }
    }

    /// <summary>
    /// The server's answer whether a request (e.g. a purchase) succeeded.
    /// </summary>
    [Serializable]
    public class IsSuccessSignal : IddNetSignal
    {
        public IsSuccessSignal() { }

        public IsSuccessSignal(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; set; }
    }

    /// <summary>
    /// The player's achievements in this game, as the achievements hub returns them.
    /// </summary>
    [Serializable]
    public class AchievementsInfoSignal : IddNetSignal
    {
    }

    /// <summary>
    /// Accepts or declines a friend request from the account FriendId.
    /// </summary>
    [Serializable]
    public class AnswerFriendRequestSignal : IddNetSignal
    {
        public AnswerFriendRequestSignal() { }

        public AnswerFriendRequestSignal(bool accept, bool block, Guid friendId)
        {
            Accept = accept;
            Block = block;
            FriendId = friendId;
        }

        public bool Accept { get; set; }

        /// <summary>
        /// Also refuses further requests from that account; the client always sends false.
        /// </summary>
        public bool Block { get; set; }

        public Guid FriendId { get; set; }
    }

    /// <summary>
    /// Sends a friend request: the friend to add, as the sender sees him.
    /// </summary>
    [Serializable]
    public class FriendInfoSignal : IddNetSignal
    {
        public FriendInfoSignal() { }

        public FriendInfoSignal(FriendInfo friendInfo)
        {
            FriendInfo = friendInfo;
        }

        public FriendInfo FriendInfo { get; set; }
    }

    /// <summary>
    /// Accepts or declines the invitation to a custom game.
    /// </summary>
    [Serializable]
    public class CustomGameReplySignal : garvoVoBaseSignal<CustomGameReplySignal>
    {
        public CustomGameReplySignal() { }

        public CustomGameReplySignal(bool accept, Guid gameId)
        {
            Accept = accept;
            GameId = gameId;
        }

        public bool Accept { get; set; }
    }

    /// <summary>
    /// Deletes a notification the server keeps for the player (e.g. a handled game invitation):
    /// the notification's message id and its sender.
    /// </summary>
    [Serializable]
    public class RemovePersistedNotificationSignal : IddNetSignal
    {
        public RemovePersistedNotificationSignal() { }

        public RemovePersistedNotificationSignal(Guid messageId, Guid creatorId)
        {
            MessageID = messageId;
            CreatorID = creatorId;
        }

        public Guid MessageID { get; set; }

        public Guid CreatorID { get; set; }
    }

    /// <summary>
    /// Removes a game's replay from the player's account; GamePrefix names the game (e.g. "sxp").
    /// </summary>
    [Serializable]
    public class RemoveReplayFromAccountSignal : garvoVoBaseSignal<RemoveReplayFromAccountSignal>
    {
        public RemoveReplayFromAccountSignal() { }

        public RemoveReplayFromAccountSignal(string gamePrefix, Guid gameId)
        {
            GamePrefix = gamePrefix;
            GameId = gameId;
        }

        public string GamePrefix { get; set; }
    }

    /// <summary>
    /// Ends the sender's turn in an online game and carries the signals of the moves made in it,
    /// in the order they were made.
    /// </summary>
    [Serializable]
    public class EndTurnSignal : garvoVoBaseSignal<EndTurnSignal>
    {
        public List<IddNetSignal> Signals { get; set; } = new List<IddNetSignal>();
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>
    /// Asks for one game. PlayerId may be empty: the server then answers for the connected player.
    /// </summary>
    [Serializable]
    public class GameSignal : garvoVoBaseSignal<GameSignal>
    {
        public GameSignal() { }

        public GameSignal(Guid playerId, Guid gameId)
        {
            PlayerId = playerId;
            GameId = gameId;
        }

        public Guid PlayerId { get; set; }
    }

    /// <summary>
    /// The server's answer to a move sent by the client (a request or the end of a turn).
    /// </summary>
    [Serializable]
    public class GameCommandReplySignal : IddNetSignal
    {
    }

    /// <summary>
    /// The server's answer to a GameSignal: the game as the server holds it.
    /// </summary>
    [Serializable]
    public class GameReplySignal<T> : IddNetSignal
    {
        public T Game { get; set; }
    }

    /// <summary>
    /// The server's answer to the question for the player's games.
    /// </summary>
    [Serializable]
    public class MyGamesReplySignal<T> : IddNetSignal
    {
        public List<T> Games { get; set; } = new List<T>();
    }

    /// <summary>
    /// Just the id of a stored game, read from the game's JSON without its rules' types.
    /// </summary>
    [Serializable]
    public class DummyGame
    {
        public Guid Id { get; set; }
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat
{
    /// <summary>
    /// One message in a chat thread (a game's chat, or the player's notifications thread, where
    /// Notification holds the notification it stands for).
    /// </summary>
    [Serializable]
    public class ChatThreadMessage
    {
        public string ChatThreadId { get; set; }

        public Guid Sender { get; set; }

        public string Message { get; set; }

        public DateTime TimeUTC { get; set; }

        public garvoVoNotificationBase Notification { get; set; }
    }

    /// <summary>
    /// A chat message written in a game, for the game's other players.
    /// </summary>
    [Serializable]
    public class ChatInGameSignal : garvoVoBaseSignal<ChatInGameSignal>
    {
        public ChatThreadMessage ChatThreadMessage { get; set; }
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.IAP
{
    /// <summary>
    /// Asks the server to carry out an in-app purchase; the answer is an IsSuccessSignal.
    /// </summary>
    [Serializable]
    public class ExecuteIAPSignal : IddNetSignal
    {
    }

    /// <summary>
    /// The in-app purchases the player owns, or that are on offer.
    /// </summary>
    [Serializable]
    public class IAPsSignal : IddNetSignal
    {
    }

    /// <summary>
    /// Asks the server to restore the player's earlier purchases.
    /// </summary>
    [Serializable]
    public class RestoreIAPsSignal : IddNetSignal
    {
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking
{
    /// <summary>
    /// Puts the player into the ranked queue, asking for GameRequestCount games.
    /// </summary>
    [Serializable]
    public class JoinQueueSignal : IddNetSignal
    {
        public int GameRequestCount { get; set; }
    }

    /// <summary>
    /// The player's current request in the ranked queue (RequestedGamesCount 0: not queued).
    /// </summary>
    [Serializable]
    public class MatchMakingRequestInfoSignal : IddNetSignal
    {
        public MatchMakingQueueRequest MatchMakingQueueRequest { get; set; }
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.PrivacyPolicy
{
    /// <summary>
    /// The player's consent to the EULA, the privacy policy and the terms of use.
    /// </summary>
    [Serializable]
    public class SignPrivacyPolicySignal : IddNetSignal
    {
        public bool AcceptEula { get; set; }

        public bool AcceptPrivacyPolicy { get; set; }

        public bool AcceptTermsOfUse { get; set; }
    }
}
