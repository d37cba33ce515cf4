/*
 * Fills one history entry that records a card added to a stockpile. It shows the acting player's
 * avatar, or a public icon when no player is given, then a single card-face icon and the one
 * stockpile the card went to. Setup first hides every icon in all four card-type lists and then
 * turns on at most one, so a reused entry never keeps an earlier card's icon. The card type
 * chooses the list, and the card's matching enum value cast to int chooses the entry, so each list
 * must be ordered like its enum.
 */
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;
using Game = garvoVo.Logic.SXP.Model.Game;
using Player = garvoVo.Logic.SXP.Model.Player;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;

public class AddCardToStockpileHistory : MonoBehaviour
{
    [SerializeField]
    public Image AvatarRing;
    [SerializeField]
    public Image PublicImage;
    [SerializeField]
    public RawImage AvatarImage;
    [SerializeField]
    public List<GameObject> ShareTypes;
    [SerializeField]
    public List<GameObject> CommodityTypes;
    [SerializeField]
    public List<GameObject> FeeTypes;
    [SerializeField]
    public List<GameObject> ActionTypes;
    [SerializeField]
    public List<GameObject> StockPiles;




    /// <summary>
    /// Reads the current game data only to compare the number of players who know the card against
    /// the total player count.
    /// </summary>
    public void Setup(Guid playerId, garvoVo.Logic.SXP.Model.StockpileCard card, int stockPileIndex)
    {
        var gameData = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData().Data;
      
        // Guid.Empty means no player added the card. In that case the public image replaces the
        // avatar and the ring is reset to white, instead of being filled by ProfileHelperFunction.
        if (playerId != Guid.Empty)
        {
            PublicImage.gameObject.SetActive(false);
            HistoryManager.Instance.ProfileHelperFunction(playerId,AvatarRing,AvatarImage);
        }
        else
        {
            PublicImage.gameObject.SetActive(true);
            AvatarRing.color = Color.white;
        }
        // All four lists are cleared before the choice below, because that branch turns on only
        // one icon.
        foreach (var shareType in ShareTypes)
        {
            shareType.SetActive(false);
        }
        foreach (var commoditytype in CommodityTypes)
        {
            commoditytype.SetActive(false);
        }
        foreach (var actionType in ActionTypes)
        {
            actionType.SetActive(false);
        }
        foreach (var feeType in FeeTypes)
        {
            feeType.SetActive(false);
        }

        // The card face is shown only when every player knows it. Otherwise the Unknown stock icon
        // is used as the hidden face.
        if (card.KnownBy.Count == gameData.Players.Count)
        {
            // A CardType not listed here leaves every icon hidden.
            switch (card.CardType)
            {
                case garvoVo.Logic.SXP.Model.CardType.Stock:
                    ShareTypes[(int) card.StockType].SetActive(true);
                    break;
                case garvoVo.Logic.SXP.Model.CardType.Action:
                    ActionTypes[(int) card.ActionCardType].SetActive(true);
                    break;
                case garvoVo.Logic.SXP.Model.CardType.Commodity:
                    CommodityTypes[(int) card.CommodityType].SetActive(true);
                    break;
                case garvoVo.Logic.SXP.Model.CardType.Fee:
                    FeeTypes[(int) card.FeeType].SetActive(true);
                    break;
                   
            }
            
        }
        else
        {
           // The hidden face reuses the ShareTypes entry at the position of StockType.Unknown.
           ShareTypes[(int)garvoVo.Logic.SXP.Model.StockType.Unknown].SetActive(true);
        }

        // Only the pile at stockPileIndex is shown, and an index outside 0..Count-1 hides them
        // all. For example, with three piles, index 1 shows only the second.
        for (int i = 0; i < StockPiles.Count; i++)
        {
            StockPiles[i].SetActive(i==stockPileIndex);
        }
        

    }

}
