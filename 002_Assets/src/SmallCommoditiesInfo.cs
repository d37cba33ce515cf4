/*
 * Writes the given player's seven commodity counts, read from DataHolder, into the serialized text
 * fields in index order.
 */
using Assets.Scripts.Shared;
using garvoVo.Logic.SXP.Model;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SmallCommoditiesInfo : MonoBehaviour
{
    [SerializeField]
    private Text[] commodityCounter;

    public void Setup(Guid player)
    {
        var dataHolder = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData();
        var playerData = dataHolder.Data.Players[player];
        // The commodityCounter array must hold at least seven entries.
        for (int i = 0; i < 7; i++)
        {
            commodityCounter[i].text = DataHolder._.GetCommodities(player)[i] + string.Empty;
        }
    }
}
