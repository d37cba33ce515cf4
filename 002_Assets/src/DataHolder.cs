/*
 * Keeps a snapshot of every player's portfolio, taken from the current game data and keyed by
 * player Guid. StorePortfolios rebuilds all six dictionaries with fresh arrays copied element by
 * element, so later changes to the game model don't reach the snapshot. The getters hand out those
 * arrays, and UpdateSinglePortfolio overwrites one player's share, commodity and bond values in
 * place. StorePortfolios must run before any getter or update, since the dictionaries are null
 * until then.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.SXP.Model;
using UnityEngine;

public class DataHolder : zfMonoBehaviourSingleton<DataHolder> {
    Dictionary<Guid, int> bonds;
    /// <summary>
    /// Shares and split shares are read from the active player's own arrays, where slot i means the
    /// player at position i of PlayerGuidsSorted.
    /// </summary>
    Dictionary<Guid, int[]> regularShares;
    Dictionary<Guid, int[]> splitShares;
    Dictionary<Guid, int[]> commodities;
    /// <summary>
    /// Knowledge entries are the reverse view: what each player holds at the active player's index.
    /// </summary>
    Dictionary<Guid, int[]> regularKnowledge;
    Dictionary<Guid, int[]> splitKnowledge;

    public void StorePortfolios() {
        regularShares = new Dictionary<Guid, int[]>();
        splitShares = new Dictionary<Guid, int[]>();
        bonds = new Dictionary<Guid, int>();
        commodities = new Dictionary<Guid, int[]>();
        regularKnowledge = new Dictionary<Guid, int[]>();
        splitKnowledge = new Dictionary<Guid, int[]>();

        // ActivePlayer must be a key of Players and must appear in PlayerGuidsSorted; if IndexOf
        // returns -1, the knowledge copies below throw when they index with it.
        var gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        var currentPlayer = gameData.Data.Players[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActivePlayer];
        var currentPlayerIndex = gameData.Data.PlayerGuidsSorted.IndexOf(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActivePlayer);

        // Example with sorted players A, B, C and active player B: regularShares[C] is copied from
        // B.NumberRegularShares[2], while regularKnowledge[C] is copied from
        // C.NumberRegularShares[1].
        for (int i = 0; i < gameData.Data.PlayerGuidsSorted.Count; i++) {
            //copy regular shares
            this.regularShares[gameData.Data.PlayerGuidsSorted[i]] = new int[(currentPlayer.NumberRegularShares[i].Length)];
            for (int j = 0; j < currentPlayer.NumberRegularShares[i].Length; j++) {
                this.regularShares[gameData.Data.PlayerGuidsSorted[i]][j] = currentPlayer.NumberRegularShares[i][j];
            }
            //copy split shares
            this.splitShares[gameData.Data.PlayerGuidsSorted[i]] = new int[currentPlayer.NumberSplitShares[i].Length];
            for (int j = 0; j < currentPlayer.NumberSplitShares[i].Length; j++) {
                this.splitShares[gameData.Data.PlayerGuidsSorted[i]][j] = currentPlayer.NumberSplitShares[i][j];
            }

            var otherPlayer = gameData.Data.Players[gameData.Data.PlayerGuidsSorted[i]];
            //copy commodities
            this.commodities[gameData.Data.PlayerGuidsSorted[i]] = new int[otherPlayer.Commodities.Length];
            for (int j = 0; j < otherPlayer.Commodities.Length; j++) {
                this.commodities[gameData.Data.PlayerGuidsSorted[i]][j] = otherPlayer.Commodities[j];
            }

            //copy bonds
            this.bonds[gameData.Data.PlayerGuidsSorted[i]] = gameData.Data.Players[gameData.Data.PlayerGuidsSorted[i]].Bonds;

            //copy knowledge
            this.regularKnowledge[gameData.Data.PlayerGuidsSorted[i]] = new int[otherPlayer.NumberRegularShares[currentPlayerIndex].Length];
            for (int j = 0; j < otherPlayer.NumberRegularShares[currentPlayerIndex].Length; j++) {
                this.regularKnowledge[gameData.Data.PlayerGuidsSorted[i]][j] = otherPlayer.NumberRegularShares[currentPlayerIndex][j];
            }

            this.splitKnowledge[gameData.Data.PlayerGuidsSorted[i]] = new int[otherPlayer.NumberSplitShares[currentPlayerIndex].Length];
            for (int j = 0; j < otherPlayer.NumberSplitShares[currentPlayerIndex].Length; j++) {
                this.splitKnowledge[gameData.Data.PlayerGuidsSorted[i]][j] = otherPlayer.NumberSplitShares[currentPlayerIndex][j];
            }
        }
    }

    /// <summary>
    /// The getters return the stored arrays themselves, not copies, so a caller that writes into
    /// one changes the snapshot; an unknown Guid throws KeyNotFoundException.
    /// </summary>
    public int GetBonds(Guid playerId) { return this.bonds[playerId]; }
    public int[] GetRegularShares(Guid playerId) { return this.regularShares[playerId]; }
    public int[] GetSplitShares(Guid playerId) { return this.splitShares[playerId]; }
    public int[] GetRegularKnowledge(Guid playerId) { return this.regularKnowledge[playerId]; }
    public int[] GetSplitKnowledge(Guid playerId) { return this.splitKnowledge[playerId]; }
    public int[] GetCommodities(Guid playerId) { return this.commodities[playerId]; }

    /// <summary>
    /// Overwrites the existing arrays element by element rather than replacing them, so arrays
    /// already handed out by the getters see the new values. Each list needs at least as many
    /// counters as the stored array has entries. The knowledge dictionaries are left unchanged.
    /// </summary>
    public void UpdateSinglePortfolio(Guid playerID, List<StockCounter> regularStocks, List<StockCounter> splitStocks, int bondCount, List<StockCounter> commodityCounter) {
        for(int i = 0; i < regularShares[playerID].Length; i++) {
            regularShares[playerID][i] = regularStocks[i].GetAmount();
        }
        for (int i = 0; i < splitShares[playerID].Length; i++) {
            splitShares[playerID][i] = splitStocks[i].GetAmount();
        }
        for (int i = 0; i < commodities[playerID].Length; i++) {
            commodities[playerID][i] = commodityCounter[i].GetAmount();
        }
        this.bonds[playerID] = bondCount;
    }
}
