/*
 * Signal form of the Crazy Cramer request, holding the game id, the stock to move and the MoveUp
 * flag. GameId is inherited from the self-typed generic base, and no player id is carried.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.SXP.Model;

namespace garvoVo.Logic.SXP.Messages.Signals
{
    [Serializable]
    public class RequestCrazyCramerSignal
            : garvoVoBaseSignal<RequestCrazyCramerSignal>
    {

        public RequestCrazyCramerSignal() { }

        public RequestCrazyCramerSignal(Guid gameId, StockType stockToMove, bool moveUp)
        {
            GameId = gameId;

            StockToMove = stockToMove;
            MoveUp = moveUp;
        }

        public StockType StockToMove { get; set; }
        public bool MoveUp { get; set; }
    }
}
