/*
 * Signal form of the single-integer completion request, pairing a game id with Interger. Unlike
 * the message version it carries no player id.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.SXP.Model;

namespace garvoVo.Logic.SXP.Messages.Signals
{
    [Serializable]
    public class RequestCompleteIntegerSignal
            : garvoVoBaseSignal<RequestCompleteIntegerSignal>
    {

        public RequestCompleteIntegerSignal() { }

        public RequestCompleteIntegerSignal(Guid gameId, int interger)
        {
            GameId = gameId;

            Interger = interger;
        }

        public int Interger { get; set; }
    }
}
