using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;

namespace Assets._GarvoVoSharedScripts.MessageManagerNamespace
{
    /// <summary>
    /// Base class for the unity specific message managers of games
    /// </summary>
    /// <typeparam name="T">The game class used</typeparam>
    public abstract class ReloadMessageManagerBase<T> where T : IBaseGameBase
    {
        /// <summary>
        /// Must be set before any handler runs; RequestSetTurnTimeInfo dereferences it without a
        /// null check.
        /// </summary>
        public T Game { get; set; }

        /// <summary>
        /// Handles incoming messages
        /// </summary>
        /// <param name="concreteStreamMessage">The message to handle.</param>
        public abstract void HandleMessage(object concreteStreamMessage);

        /// <summary>
        /// Requests the set turn time information.
        /// </summary>
        /// <param name="dueTimes">The due times of quotas.</param>
        /// <param name="quotas">The quotas.</param>
        protected void RequestSetTurnTimeInfo(Dictionary<Guid, DateTime> dueTimes, Dictionary<Guid, TimeSpan> quotas)
        {
            // Both dictionaries are stored by reference, not copied, so later changes by the
            // caller show up in the game's meta infos.
            Game.MetaGameInfos.PlayerDueTimes = dueTimes;
            Game.MetaGameInfos.PlayerTurnTimeQuotas = quotas;
        }
    }
}
