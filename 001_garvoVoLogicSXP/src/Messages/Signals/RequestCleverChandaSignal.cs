/*
 * Serializable signal form of the Clever Chanda request, holding the game id plus the upgrade,
 * discard and DiscardFromSplit choices. Unlike the message version it carries no player id. GameId
 * comes from the generic base, which is typed over this class.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.SXP.Model;

namespace garvoVo.Logic.SXP.Messages.Signals
{
    [Serializable]
    public class RequestCleverChandaSignal
            : garvoVoBaseSignal<RequestCleverChandaSignal>
    {

        public RequestCleverChandaSignal() { }

        public RequestCleverChandaSignal(Guid gameId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit)
        {
            GameId = gameId;

            StockToUpgrade = stockToUpgrade;
            StockToDiscard = stockToDiscard;
            DiscardFromSplit = discardFromSplit;
        }

        public StockType StockToUpgrade { get; set; }
        public StockType StockToDiscard { get; set; }
        public bool DiscardFromSplit { get; set; }
    }
}
