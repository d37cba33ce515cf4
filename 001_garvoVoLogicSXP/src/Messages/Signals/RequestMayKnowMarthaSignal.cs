/*
 * Signal form of the May Know Martha request, holding the game id, the target player's Guid and
 * TargetIndex. It carries no player id, and the values are stored as given.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;

namespace garvoVo.Logic.SXP.Messages.Signals
{
    [Serializable]
    public class RequestMayKnowMarthaSignal
            : garvoVoBaseSignal<RequestMayKnowMarthaSignal>
    {

        public RequestMayKnowMarthaSignal() { }

        public RequestMayKnowMarthaSignal(Guid gameId, Guid targetPlayer, int targetIndex)
        {
            GameId = gameId;

            TargetPlayer = targetPlayer;
            TargetIndex = targetIndex;
        }


        public Guid TargetPlayer { get; set; }
        public int TargetIndex { get; set; }
    }
}
