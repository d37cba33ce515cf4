/*
 * Signal form of the integer-list completion request, holding a game id and the list. The list
 * reference is kept rather than copied, and no player id is carried.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.SXP.Model;

namespace garvoVo.Logic.SXP.Messages.Signals
{
    [Serializable]
    public class RequestCompleteIntegerListSignal
            : garvoVoBaseSignal<RequestCompleteIntegerListSignal>
    {

        public RequestCompleteIntegerListSignal() { }

        public RequestCompleteIntegerListSignal(Guid gameId, List<int> intergerList)
        {
            GameId = gameId;

            IntergerList = intergerList;
        }

        public List<int> IntergerList { get; set; }
    }
}
