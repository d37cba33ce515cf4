/*
 * Static slots for the online play manager, game holder and intro manager, read through their base
 * interfaces. Each slot is null until assigned.
 */
using Assets._GarvoVoSharedScripts.BaseInterfaces;

namespace Assets._GarvoVoSharedScripts.Helpers
{
    public class BaseManagerHolder
    {
        public static IOnlinePlayManagerBase OnlinePlayManager { get; set; }
        public static IGameHolderBase GameHolder { get; set; }
        public static IIntroManager IntroManager { get; set; }
    }
}
