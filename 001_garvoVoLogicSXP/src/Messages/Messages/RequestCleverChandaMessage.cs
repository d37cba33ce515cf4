/*
 * Carries a player's Clever Chanda request: the stock to upgrade, the stock to discard and the
 * DiscardFromSplit flag. ReloadMessageManager matches it by its runtime type and passes these
 * three values, with PlayerId, to GameLogicController.RequestCleverChanda.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.Logic.SXP.Model;

namespace garvoVo.Logic.SXP.Messages.Messages
{
    [Serializable]
    public class RequestCleverChandaMessage : garvoVoMessageBase
    {

			public RequestCleverChandaMessage()
			{
				// Type.ToString gives the namespace-qualified name, here
				// garvoVo.Logic.SXP.Messages.Messages.RequestCleverChandaMessage. Both
				// constructors set it, so an instance built empty still names its type.
				MessageType = typeof(RequestCleverChandaMessage).ToString();
			}

        public RequestCleverChandaMessage(Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit)
        {
            MessageType = typeof(RequestCleverChandaMessage).ToString();

            PlayerId = playerId;
            StockToUpgrade = stockToUpgrade;
            StockToDiscard = stockToDiscard;
            DiscardFromSplit = discardFromSplit;
        }


			public Guid PlayerId { get; set; }
        public StockType StockToUpgrade { get; set; }
        public StockType StockToDiscard { get; set; }
        public bool DiscardFromSplit { get; set; }

			#region
			/// <summary>
			/// Neither constructor sets GameId or MessageID, so they keep their defaults until the
			/// sender assigns them.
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
