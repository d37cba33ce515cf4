/*
 * Shows a history entry for income paid to a player for a set of stock types: the player's avatar,
 * one icon per stock type received, and the total with a "k" suffix.
 */
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;
using Game = garvoVo.Logic.SXP.Model.Game;
using Player = garvoVo.Logic.SXP.Model.Player;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;
using StockType = garvoVo.Logic.SXP.Model.StockType;

public class AgileAnaHistory : MonoBehaviour
{
    [SerializeField]
    public Image AvatarRing;
    [SerializeField]
    public RawImage AvatarImage;
 
    [SerializeField]
    public List<GameObject> ShareTypes;
    [SerializeField]
    public Text Amount;

    public void Setup(Guid playerId, int totalincome, List<StockType> stocktypes)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId,AvatarRing,AvatarImage);
        // Icon i stands for StockType value i, so the list must follow the enum order. For
        // example, types {0,2} with four icons show the first and third, and duplicates in
        // stocktypes change nothing.
        for (var i = 0; i < ShareTypes.Count; i++)
        {
            ShareTypes[i].SetActive(stocktypes.Contains((StockType)i));
        }

        Amount.text = totalincome + "k";
    }

}
