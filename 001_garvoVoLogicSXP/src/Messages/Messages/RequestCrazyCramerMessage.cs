/*
 * Carries a player's Crazy Cramer request: the stock to move and the MoveUp direction flag.
 * ReloadMessageManager passes both values, with PlayerId, to
 * GameLogicController.RequestCrazyCramer.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.Logic.SXP.Model;

namespace garvoVo.Logic.SXP.Messages.Messages
{
    [Serializable]
    public class RequestCrazyCramerMessage : garvoVoMessageBase
    {

			public RequestCrazyCramerMessage()
			{
				MessageType = typeof(RequestCrazyCramerMessage).ToString();
			}

        public RequestCrazyCramerMessage(Guid playerId, StockType stockToMove, bool moveUp)
        {
            MessageType = typeof(RequestCrazyCramerMessage).ToString();

            PlayerId = playerId;
            StockToMove = stockToMove;
            // The direction is a plain bool, so the message can express exactly two moves per
            // stock.
            MoveUp = moveUp;
        }


			public Guid PlayerId { get; set; }
        public StockType StockToMove { get; set; }
        public bool MoveUp { get; set; }

			#region
			/// <summary>
			/// GameId and MessageID stay at their defaults unless the sender sets them.
			/// </summary>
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
