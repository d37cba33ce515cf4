/*
 * Creates a new player with the given name and id, a score and bonds of zero, new statistics,
 * empty investor and forecast lists, and zeroed commodity and fee counters.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.SXP.Model;

namespace garvoVo.Logic.SXP.Controller
{
    public static class PlayerController
    {
		public static Player CreatePlayer(string name, Game game, Guid id, int playerindex)
		{
            Player player = new Player
            {
                Investors = new List<InvestorType>(),
                Id = id,
                Name = name,
                Score = 0,
                Stats = new Statistics(),
                Bonds = 0,
                KnownForecasts = new List<ForecastPair>(),
            };
            // Seven commodity slots and three fee slots, all zero; code that indexes these arrays
            // must stay within those sizes.
            player.Commodities = new int[7];
            player.UnpaidFees = new int[3];
		    return player;
		}

    }
}
