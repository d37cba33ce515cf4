using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.BaseLogic.BaseController
{
    /// <summary>
    /// What a game's logic talks to: each game declares its own displays, interactions and
    /// requests on top of it.
    /// </summary>
    public interface IMessageManagerBase
    {
    }

    /// <summary>
    /// Replays stored messages onto a game rebuilt from its setup data.
    /// </summary>
    public interface IReloadMessageManager
    {
        void HandleMessage(object concreteStreamMessage);

        void SetGame(IBaseGameBase game);
    }

    /// <summary>
    /// Keeps each player's turn time: the quota is reset to the game's turn length whenever a turn
    /// ends, and a player who becomes current is due that quota from now.
    /// </summary>
    public static class TurnTimeHelper
    {
        public static void SetPlayerTimeQuota(IBaseGameBase game, Guid playerId)
        {
            var infos = game.MetaGameInfos;
            if (infos.PlayerTurnTimeQuotas == null)
                infos.PlayerTurnTimeQuotas = new Dictionary<Guid, TimeSpan>();
            infos.PlayerTurnTimeQuotas[playerId] = infos.TimeForTurn;
        }

        public static void SetPlayerDueTime(IBaseGameBase game, Guid playerId)
        {
            var infos = game.MetaGameInfos;
            if (infos.PlayerDueTimes == null)
                infos.PlayerDueTimes = new Dictionary<Guid, DateTime>();
            TimeSpan quota;
            if (infos.PlayerTurnTimeQuotas == null || !infos.PlayerTurnTimeQuotas.TryGetValue(playerId, out quota))
                quota = infos.TimeForTurn;
            infos.PlayerDueTimes[playerId] = DateTime.UtcNow + quota;
        }
    }
}
