/*
 * Carries a player's May Know Martha request, naming a target player and a TargetIndex.
 * ReloadMessageManager sends the three ids and the index to
 * GameLogicController.RequestMayKnowMartha.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging;


namespace garvoVo.Logic.SXP.Messages.Messages
{
    [Serializable]
    public class RequestMayKnowMarthaMessage : garvoVoMessageBase
    {

			public RequestMayKnowMarthaMessage()
			{
				MessageType = typeof(RequestMayKnowMarthaMessage).ToString();
			}

        public RequestMayKnowMarthaMessage(Guid playerId, Guid targetPlayer, int targetIndex)
        {
            MessageType = typeof(RequestMayKnowMarthaMessage).ToString();

            PlayerId = playerId;
            TargetPlayer = targetPlayer;
            // No range check is made here, so TargetIndex reaches the controller exactly as given.
            TargetIndex = targetIndex;
        }


			public Guid PlayerId { get; set; }
        public Guid TargetPlayer { get; set; }
        public int TargetIndex { get; set; }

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
