using System;

namespace Assets._GarvoVoSharedScripts.BaseInterfaces
{
    /// <summary>The game holder as game-agnostic code sees it.</summary>
    public interface IGameHolderBase
    {
        Guid CurrentGameID();
    }

    /// <summary>The intro screen as game-agnostic code sees it.</summary>
    public interface IIntroManager
    {
        void SkipAll();
    }

    /// <summary>The running online games as game-agnostic code sees them.</summary>
    public interface IOnlinePlayManagerBase
    {
        void SetOpenOnlineGames(int count);
    }
}
