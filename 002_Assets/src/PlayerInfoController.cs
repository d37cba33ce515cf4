/*
 * Keeps the on-screen player panels in step with the current game data. Setup binds one PlayerInfo
 * slot to each player in PlayerGuidsSorted order and records each binding in a dictionary keyed by
 * player id. The Show marker and pulse methods walk the turn order in PlayerOrder and reach each
 * panel through GetPlayerInfo, so they rely on Setup having run first. The supply and demand
 * thresholds are checked against the stock and bid counts held by StockpileController. Each Hide
 * or stop method clears its marker on every slot in the array, whether active or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _GarvoVoLibs;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Model;
using UnityEngine;


public class PlayerInfoController : zfMonoBehaviourSingleton<PlayerInfoController>
{
    /// <summary>
    /// Panel slots assigned in the scene; Setup expects at least as many entries as there are
    /// players and hides the leftover slots.
    /// </summary>
    [SerializeField] public PlayerInfo[] playerInfos;
    /// <summary>
    /// Maps each player id to the slot Setup gave it; until Setup runs it is null, and
    /// GetPlayerInfo then returns null.
    /// </summary>
    private Dictionary<Guid, PlayerInfo> playerInfoDict;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void UpdateStocks(Guid playerId)
    {
        var gd = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

        // A player's slot is its position in PlayerGuidsSorted, the same index Setup used when
        // binding panels.
        playerInfos[gd.Data.PlayerGuidsSorted.IndexOf(playerId)]
            .UpdateSmallPortfolio(gd.Data.Players[playerId]);
    }

    public void Setup(bool init)
    {
        // Rebuilt on every call, so bindings from an earlier game or player count do not linger.
        playerInfoDict = new Dictionary<Guid, PlayerInfo>();
        
        var gd = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        Vector2[] positions = GetPositions(gd.Data.PlayerGuidsSorted.Count);
        int count = 0;
        
        for (int i = 0; i < gd.Data.PlayerGuidsSorted.Count; i++)
        {
            playerInfos[i].gameObject.SetActive(true);
    
            // Slot i gets the i-th sorted player and the i-th position from GetPositions.
            playerInfos[i].Setup(gd.Data.Players[gd.Data.PlayerGuidsSorted[i]], positions[i], init);
            playerInfoDict[gd.Data.PlayerGuidsSorted[i]] = playerInfos[i];
            count++;
        }

        // count equals the player count at this point, so every slot past the last player is
        // switched off.
        for (int i = count; i < playerInfos.Length; i++)
        {
            playerInfos[i].gameObject.SetActive(false);
        }
        
        for (int i = 0; i < gd.Data.PlayerOrder.Count; i++)
        {
            Db.LogWarning("Player " + i + ": " + gd.Data.PlayerOrder[i]);
        }
    }

    public void ResetForecasts()
    {
        for (int i = 0; i < playerInfos.Length; i++)
        {
            playerInfos[i].ResetForeCasts();
        }   
    }

    public void ShowSupplyMarker(Guid currentPlayer)
    {
        var gd = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        for (int i = 0; i < gd.Data.PlayerOrder.Count; i++)
        {
            // Two-player games use a higher threshold: the marker shows below 4 stocks instead of
            // below 2.
            if (gd.Data.PlayerOrder.Count == 2)
            {
                GetPlayerInfo(gd.Data.PlayerOrder[i]).ShowSupplyMarker((StockpileController.Instance.GetStockCount(gd.Data.PlayerOrder[i]) < 4), gd.Data.PlayerOrder[i] == currentPlayer);   
            }
            else
            {
                GetPlayerInfo(gd.Data.PlayerOrder[i]).ShowSupplyMarker((StockpileController.Instance.GetStockCount(gd.Data.PlayerOrder[i]) < 2), gd.Data.PlayerOrder[i] == currentPlayer);   
            }
        }  
    }
    
    public void HideSupplyMarker()
    {
        for (int i = 0; i < playerInfos.Length; i++)
        {
            playerInfos[i].ShowSupplyMarker(false, false);
        }   
    }
    
    public void ShowDemandMarker(Guid currentPlayer)
    {
        var gd = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        for (int i = 0; i < gd.Data.PlayerOrder.Count; i++)
        {
            // With two players the marker shows while a player has fewer than 2 bids; with more
            // players it shows only when the player has none.
            if (gd.Data.PlayerOrder.Count == 2)
            {
                GetPlayerInfo(gd.Data.PlayerOrder[i]).ShowDemandMarker((StockpileController.Instance.GetBidCount(gd.Data.PlayerOrder[i]) < 2), gd.Data.PlayerOrder[i] == currentPlayer);
            }
            else
            {
                GetPlayerInfo(gd.Data.PlayerOrder[i]).ShowDemandMarker((StockpileController.Instance.GetBidCount(gd.Data.PlayerOrder[i]) < 1), gd.Data.PlayerOrder[i] == currentPlayer);
            }
        }   
    }
    
    public void HideDemandMarker()
    {
        for (int i = 0; i < playerInfos.Length; i++)
        {
            playerInfos[i].ShowDemandMarker(false, false);
        }   
    }

    public void ShowActionMarker(Guid currentPlayer)
    {
        var gd = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        // Once the current player is reached in turn order the flag stays true, so that player and
        // everyone after get true and earlier players get false. Example: order A, B, C with
        // current B gives A false, B true, C true.
        bool takenTokenFromStockWell = false;
        for (int i = 0; i < gd.Data.PlayerOrder.Count; i++)
        {
            if (gd.Data.PlayerOrder[i] == currentPlayer)
            {
                takenTokenFromStockWell = true;
            }
            GetPlayerInfo(gd.Data.PlayerOrder[i]).ShowActionMarker(takenTokenFromStockWell, gd.Data.PlayerOrder[i] == currentPlayer);
        }         
    }
    
    public void HideActionMarker()
    {
        for (int i = 0; i < playerInfos.Length; i++)
        {
            playerInfos[i].ShowActionMarker(false, false);
        }   
    }

    public void PulseForBonds(Guid currentPlayer)
    {
        var gd = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        
        for (int i = 0; i < gd.Data.PlayerOrder.Count; i++)
        {
            GetPlayerInfo(gd.Data.PlayerOrder[i]).SetPulse(gd.Data.PlayerOrder[i] == currentPlayer);
        }   
    }
    
    public void StopAllPulse()
    {
        for (int i = 0; i < playerInfos.Length; i++)
        {
            playerInfos[i].SetPulse(false);
        }   
    }
    
    public void ShowSellingMarker(Guid currentPlayer)
    {
        var gd = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        // Same turn-order rule as ShowActionMarker: the current player and all who follow are
        // flagged.
        bool takenTokenFromStockWell = false;
        for (int i = 0; i < gd.Data.PlayerOrder.Count; i++)
        {
            if (gd.Data.PlayerOrder[i] == currentPlayer)
            {
                takenTokenFromStockWell = true;
            }
            GetPlayerInfo(gd.Data.PlayerOrder[i]).ShowSellingMarker(takenTokenFromStockWell, gd.Data.PlayerOrder[i] == currentPlayer);
        }         
    }
    
    public void HideSellingMarker()
    {
        for (int i = 0; i < playerInfos.Length; i++)
        {
            playerInfos[i].ShowSellingMarker(false, false);
        }   
    }

    public void ShowFirstIndicator(Guid PlayerId)
    {
        // Reads the dictionary, so only slots bound by Setup are touched, and only the matching
        // player's indicator is turned on.
        foreach (KeyValuePair<Guid, PlayerInfo> keyValuePair in playerInfoDict)
        {
            keyValuePair.Value.ShowFirstIndicator(keyValuePair.Key == PlayerId);
        }
    }

    public Vector2[] GetPositions(int count)
    {
        Vector2[] positions = new Vector2[count];
        // Panels start 405 units to the left and step 160 to the right at a fixed height of 8.
        // Example: count 3 gives x values -405, -245 and -85.
        float startOffset = (-105f-300f);
        for (int i = 0; i < count; i++)
        {
            positions[i] = new Vector2(startOffset + 160 * i, 8);
        }

        return positions;
    }

    public PlayerInfo GetPlayerInfo(Guid playerId)
    {
        if (playerInfoDict != null && playerInfoDict.ContainsKey(playerId))
        {
            return playerInfoDict[playerId];
        }
        return null;
    }
}
