// Stand-in for the game server's end-of-game bookkeeping: when the rules library has ended a game, the winner is
// taken from the ranks it wrote (PlayerIdRankDictionary: the higher, the richer; a normal ending leaves WinnerId
// empty, so it is set here), every account's statistics for the game take in the match (the player's own in-game
// statistics, played/won/lost: ranked games in the ranked counters with ELO, the others in the friendly counters),
// and the game's NetworkGameInfos get each account's ELO as EloMatchResults. The rank shown in profiles
// ("Rank0".."Rank9") follows the ELO once an account has finished a ranked game.
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using SxpStatistics = garvoVo.Logic.SXP.Model.Statistics;

namespace ServerStub
{
    public sealed partial class GameServerStub
    {
        /// <summary>The ELO steps from Rank2 on (Rank1: below the first step; Rank0: no ranked game ended yet).</summary>
        public int[] RankThresholds { get; set; } = { 1000, 1050, 1100, 1150, 1200, 1300, 1400, 1500 };

        /// <summary>The K factor of the ELO update (shared out over the opponents of a multi-player game).</summary>
        public int EloK { get; set; } = 32;

        /// <summary>"Rank" and the rank's number, as the client's profile reads it.</summary>
        public string RankName(Guid accountId, string prefix = "sxp")
        {
            lock (sync)
            {
                var state = State(accountId);
                int ended;
                if (state == null || !state.RankedGamesEnded.TryGetValue(prefix, out ended) || ended == 0)
                    return "Rank0";
                int elo = state.StatisticsFor(prefix, StartElo).CurrentELOScore;
                int rank = 1 + (RankThresholds ?? new int[0]).Count(threshold => elo >= threshold);
                return "Rank" + Math.Min(9, rank);
            }
        }

        private void FinishGame(ServerGame sg)
        {
            sg.Finalized = true;
            sg.EndedUtc = Clock();
            var game = sg.Game;
            var meta = game.MetaGameInfos;

            var ranks = meta.PlayerIdRankDictionary;
            if (ranks == null || ranks.Count == 0)
            {
                var order = game.Players.Values.OrderBy(p => p.DroppedOut ? -1 : p.Cash).ToList();
                ranks = GameLogicController.CalculateEloPosition(order.Select(p => new KeyValuePair<Guid, float>(p.Id, p.DroppedOut ? -1 : p.Cash)).ToList());
                meta.PlayerIdRankDictionary = ranks;
            }
            int best = ranks.Values.Max();
            if (meta.WinnerId == Guid.Empty)
                meta.WinnerId = game.PlayerGuidsSorted.First(id => ranks.ContainsKey(id) && ranks[id] == best);

            bool ranked = sg.Origin == GameOrigin.Ranked;
            var accounts = sg.Humans.Where(h => !sg.PendingInvitees.Contains(h) && State(h) != null).ToList();
            var before = accounts.ToDictionary(h => h, h => State(h).StatisticsFor(sg.Prefix, StartElo).CurrentELOScore);
            var after = ranked ? NewElo(before, ranks) : before;

            foreach (var account in accounts)
            {
                var state = State(account);
                var stats = state.StatisticsFor(sg.Prefix, StartElo);
                Player player;
                game.Players.TryGetValue(account, out player);
                var match = player != null && player.Stats != null ? new SxpStatistics(player.Stats) : new SxpStatistics();
                bool won = player != null && !player.DroppedOut && ranks.ContainsKey(account) && ranks[account] == best;
                match.PlayedMatches = match.WonMatches = match.LostMatches = 0;
                match.PlayedFriendlyMatches = match.WonFriendlyMatches = match.LostFriendlyMatches = 0;
                if (ranked)
                {
                    match.PlayedMatches = 1;
                    match.WonMatches = won ? 1 : 0;
                    match.LostMatches = won ? 0 : 1;
                }
                else
                {
                    match.PlayedFriendlyMatches = 1;
                    match.WonFriendlyMatches = won ? 1 : 0;
                    match.LostFriendlyMatches = won ? 0 : 1;
                }
                match.CurrentELOScore = after[account];
                match.HighestELOScore = after[account];
                state.Statistics[sg.Prefix] = (SxpStatistics)stats.Combine(stats, match);
                if (ranked)
                {
                    int ended;
                    state.RankedGamesEnded.TryGetValue(sg.Prefix, out ended);
                    state.RankedGamesEnded[sg.Prefix] = ended + 1;
                }
            }

            game.NetworkGameInfos.EloMatchResults = accounts.Select(a => new ELOMatchResult { AccountId = a, RankingPoints = after[a] }).ToList();
            Note("game " + sg.Id + " ended; winner " + Describe(meta.WinnerId) +
                 (ranked ? "; ELO " + string.Join(", ", accounts.Select(a => Describe(a) + " " + before[a] + "->" + after[a])) : string.Empty));
        }

        /// <summary>Pairwise ELO over every two accounts of the game: a higher rank beats a lower one, equal ranks draw.</summary>
        private Dictionary<Guid, int> NewElo(Dictionary<Guid, int> before, Dictionary<Guid, int> ranks)
        {
            var result = new Dictionary<Guid, int>();
            var ids = before.Keys.Where(ranks.ContainsKey).ToList();
            foreach (var id in before.Keys)
            {
                if (!ranks.ContainsKey(id) || ids.Count < 2)
                {
                    result[id] = before[id];
                    continue;
                }
                double change = 0;
                foreach (var other in ids.Where(o => o != id))
                {
                    double expected = 1.0 / (1.0 + Math.Pow(10, (before[other] - before[id]) / 400.0));
                    double score = ranks[id] > ranks[other] ? 1 : ranks[id] == ranks[other] ? 0.5 : 0;
                    change += score - expected;
                }
                result[id] = before[id] + (int)Math.Round(EloK * change / (ids.Count - 1));
            }
            return result;
        }
    }
}
