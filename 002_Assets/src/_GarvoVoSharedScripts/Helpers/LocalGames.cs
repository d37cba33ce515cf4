using System.IO;
using System.Linq;
using Assets._GarvoVoLibs.Net;
using garvoVo.BaseLogic.BaseModel;
using UnityEngine;

namespace _GarvoVoSharedScripts.Helpers
{
    /// <summary>
    /// Games held on this device: a game as a local game of the holder (its human seats played
    /// here, its AI seats by the AI), and the saved ones ("/games/&lt;id&gt;.gam" under the
    /// persistent data path, as the developer tools write them) loaded into the holder.
    /// </summary>
    public static class LocalGames
    {
        public const string Folder = "/games";

        public static GameData<TGame, TPlayer, TStats> Held<TGame, TPlayer, TStats>(TGame game)
            where TGame : IBaseGame<TGame, TPlayer, TStats>
            where TPlayer : IBasePlayer<TPlayer, TStats>
            where TStats : IGameStatistics
        {
            return new GameData<TGame, TPlayer, TStats>
            {
                Data = game,
                IsLocal = true,
                LocalPlayers = game.Players.Keys.Where(id => !game.Players[id].IsAI).ToList(),
                AiPlayers = game.Players.Keys.Where(id => game.Players[id].IsAI).ToList()
            };
        }

        public static void LoadSaved<TGame, TPlayer, TStats>(GameHolderBase<TGame, TPlayer, TStats> holder)
            where TGame : IBaseGame<TGame, TPlayer, TStats>
            where TPlayer : IBasePlayer<TPlayer, TStats>
            where TStats : IGameStatistics
        {
            var folder = Application.persistentDataPath + Folder;
            if (!Directory.Exists(folder))
                return;
            foreach (var file in Directory.GetFiles(folder, "*.gam"))
            {
                var game = JsonHelper.Deserialize<TGame>(File.ReadAllText(file));
                if (!holder.Games.ContainsKey(game.Id))
                    holder.Games[game.Id] = Held<TGame, TPlayer, TStats>(game);
            }
        }
    }
}
