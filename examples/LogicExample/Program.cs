using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;

namespace LogicExample
{
    /// <summary>
    /// The rules library's example: three AI players, every optional rule on, played to the end.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var players = new List<PlayerIdNamePic>
            {
                new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "Ada" },
                new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "Ben" },
                new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "Cleo" }
            };
            int seed = args.Length > 0 ? int.Parse(args[0]) : 42;
            Game game = GameLogicController.CreateNewGame(GameType.Local2Players, Guid.NewGuid(), 5, players,
                true, true, true, true, true, true, seed);
            var messageManager = new AIMessageManager { game = game, Ai = new StandardAI(0, false), Verbose = false };

            new GameLogicController().StartGame(game, messageManager);
            GamePhase shown = game.Phase;
            Console.WriteLine("Round {0}: {1}", game.CurrentRoundIndex, shown);
            // The AI manager answers every interaction at once and queues only the end turns, so
            // the game runs on while queued end turns are run one by one.
            for (int step = 0; !game.MetaGameInfos.GameEnded; step++)
            {
                if (step > 100000)
                    throw new Exception("The game did not end.");
                messageManager.RunNextQueuedCommand();
                if (game.Phase != shown)
                {
                    shown = game.Phase;
                    Console.WriteLine("Round {0}: {1}", game.CurrentRoundIndex, shown);
                }
            }

            Console.WriteLine("Game over after {0} rounds.", game.CurrentRoundIndex);
            foreach (var player in game.Players.Values.OrderByDescending(p => game.MetaGameInfos.PlayerIdRankDictionary[p.Id]))
            {
                Console.WriteLine("{0,-5} cash {1,4}  rank {2}", player.Name, player.Cash,
                                  game.MetaGameInfos.PlayerIdRankDictionary[player.Id]);
            }
        }
    }
}
