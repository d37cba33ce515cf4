/*
 * Carries a player's single integer for the completion request. ReloadMessageManager sends
 * PlayerId and Interger on to GameLogicController.RequestCompleteInteger.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging;


namespace garvoVo.Logic.SXP.Messages.Messages
{
    [Serializable]
    public class RequestCompleteIntegerMessage : garvoVoMessageBase
    {

			public RequestCompleteIntegerMessage()
			{
				// MessageType holds the full type name from Type.ToString, and it is set even when
				// the payload is left at its defaults.
				MessageType = typeof(RequestCompleteIntegerMessage).ToString();
			}

        public RequestCompleteIntegerMessage(Guid playerId, int interger)
        {
            MessageType = typeof(RequestCompleteIntegerMessage).ToString();

            PlayerId = playerId;
            Interger = interger;
        }


			public Guid PlayerId { get; set; }
        public int Interger { get; set; }

			#region
			public sealed override string MessageType { get; set; }
			/// <summary>
			/// Neither constructor assigns GameId or MessageID.
			/// </summary>
			public sealed override Guid GameId { get; set; }
			public sealed override Guid MessageID { get; set; }
			public override string MessageAsText()
			{
				throw new NotImplementedException();
			}
			#endregion
}
}
