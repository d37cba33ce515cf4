/*
 * Carries a player's list of integers for the completion request. ReloadMessageManager sends
 * PlayerId and IntergerList on to GameLogicController.RequestCompleteIntegerList.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging;


namespace garvoVo.Logic.SXP.Messages.Messages
{
    [Serializable]
    public class RequestCompleteIntegerListMessage : garvoVoMessageBase
    {

			public RequestCompleteIntegerListMessage()
			{
				MessageType = typeof(RequestCompleteIntegerListMessage).ToString();
			}

        public RequestCompleteIntegerListMessage(Guid playerId, List<int> intergerList)
        {
            MessageType = typeof(RequestCompleteIntegerListMessage).ToString();

            PlayerId = playerId;
            // The caller's list reference is stored, not copied, so later changes to that list
            // show up in the message.
            IntergerList = intergerList;
        }


			public Guid PlayerId { get; set; }
        public List<int> IntergerList { get; set; }

			#region
			public sealed override string MessageType { get; set; }
			/// <summary>
			/// GameId and MessageID keep their defaults unless the sender assigns them.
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
