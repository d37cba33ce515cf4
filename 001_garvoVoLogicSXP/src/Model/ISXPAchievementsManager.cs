/*
 * Unlocks named achievements for a user, identified in every call only by Guid.
 */
using System;

namespace garvoVo.Logic.SXP.Model
{
    public interface ISXPAchievementsManager
    {
        void UnlockNoob(Guid userid);
        void UnlockDavidGoliath(Guid userid);
        void UnlockChampion(Guid userid);
        void UnlockUltraRich(Guid userid);
        void UnlockNetworker(Guid userid);
    }
}
