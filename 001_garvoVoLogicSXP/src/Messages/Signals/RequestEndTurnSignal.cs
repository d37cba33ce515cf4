/*
 * Signal for ending a turn. Apart from GameId, inherited from the generic base, it carries no
 * data.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;

namespace garvoVo.Logic.SXP.Messages.Signals
{
    [Serializable]
    public class RequestEndTurnSignal
            : garvoVoBaseSignal<RequestEndTurnSignal>
    {

        public RequestEndTurnSignal() { }

        public RequestEndTurnSignal(Guid gameId)
        {
            GameId = gameId;

        }

    }
}
