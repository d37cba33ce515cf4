using System;
using garvoVo.BaseLogic.BaseController;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.Logic.Base.garvoVoMessaging
{
    /// <summary>
    /// A recorded move, stored in a TurnStep and sent to the clients. MessageType holds the
    /// concrete type's full name.
    /// </summary>
    [Serializable]
    public abstract class garvoVoMessageBase
    {
        public abstract string MessageType { get; set; }

        public abstract Guid GameId { get; set; }

        public abstract Guid MessageID { get; set; }

        public abstract string MessageAsText();
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging
{
    /// <summary>
    /// The server's message manager: records and sends a game's messages to its receivers.
    /// </summary>
    public abstract class ServerMessageManagerBase : IMessageManagerBase
    {
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// A client's request to the server about one game; the sender is known from the connection.
    /// Being an IddNetSignal, it can be queued and sent with the end of the turn.
    /// </summary>
    [Serializable]
    public abstract class garvoVoBaseSignal<T> : IddNetSignal where T : garvoVoBaseSignal<T>
    {
        public Guid GameId { get; set; }
    }
}

namespace garvoVo.BaseLogic.Tools
{
    /// <summary>
    /// Recorded when the server ends a player's turn.
    /// </summary>
    [Serializable]
    public class NotifyEndTurnMessage : garvoVoMessageBase
    {
        public NotifyEndTurnMessage()
        {
            MessageType = typeof(NotifyEndTurnMessage).ToString();
        }

        public Guid PlayerId { get; set; }

        public override string MessageType { get; set; }
        public override Guid GameId { get; set; }
        public override Guid MessageID { get; set; }

        public override string MessageAsText()
        {
            return "End turn of " + PlayerId;
        }
    }

    /// <summary>
    /// Recorded when an AI takes over a player who dropped out.
    /// </summary>
    [Serializable]
    public class NotifyAiTakeOverMessage : garvoVoMessageBase
    {
        public NotifyAiTakeOverMessage()
        {
            MessageType = typeof(NotifyAiTakeOverMessage).ToString();
        }

        public Guid PlayerId { get; set; }

        public override string MessageType { get; set; }
        public override Guid GameId { get; set; }
        public override Guid MessageID { get; set; }

        public override string MessageAsText()
        {
            return "AI takes over " + PlayerId;
        }
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Messages
{
    /// <summary>
    /// Recorded when a player surrenders.
    /// </summary>
    [Serializable]
    public class NotifySurrenderActionStreamMessage : garvoVoMessageBase
    {
        public NotifySurrenderActionStreamMessage()
        {
            MessageType = typeof(NotifySurrenderActionStreamMessage).ToString();
        }

        public Guid SurrenderId { get; set; }

        public override string MessageType { get; set; }
        public override Guid GameId { get; set; }
        public override Guid MessageID { get; set; }

        public override string MessageAsText()
        {
            return "Surrender of " + SurrenderId;
        }
    }
}
