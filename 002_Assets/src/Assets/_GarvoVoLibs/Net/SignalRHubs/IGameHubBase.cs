using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using Promises;

namespace Assets._GarvoVoLibs.Net.SignalRHubs
{
    /// <summary>
    /// A game's hub as game-agnostic code sees it: the calls about one game that every game has.
    /// </summary>
    public interface IGameHubBase
    {
        Promise<GameCommandReplySignal> ArchiveGame(GuidSignal signal);

        Promise<GameCommandReplySignal> SurrenderGame(GuidSignal signal);
    }
}
