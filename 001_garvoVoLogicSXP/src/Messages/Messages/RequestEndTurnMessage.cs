/*
 * Carries only the id of the player whose turn should end. ReloadMessageManager sends it to
 * RequestEndTurn, which is the same handler that NotifyEndTurnMessage reaches.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging;


namespace garvoVo.Logic.SXP.Messages.Messages
{
    [Serializable]
    public class RequestEndTurnMessage : garvoVoMessageBase
    {

			public RequestEndTurnMessage()
			{
				// MessageType is set here even though PlayerId stays at its default.
				MessageType = typeof(RequestEndTurnMessage).ToString();
			}

        public RequestEndTurnMessage(Guid playerId)
        {
            MessageType = typeof(RequestEndTurnMessage).ToString();
            PlayerId = playerId;
        }


			public Guid PlayerId { get; set; }

			#region
			public sealed override string MessageType { get; set; }
			public sealed override Guid GameId { get; set; }
			public sealed override Guid MessageID { get; set; }
			public override string MessageAsText()
			{
				throw new NotImplementedException();
			}
			#endregion
}
}
