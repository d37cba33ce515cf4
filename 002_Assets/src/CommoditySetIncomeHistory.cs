/*
 * Shows a history entry for income from a set of commodities: the player's avatar, an icon for
 * each commodity type in the set, and the total income with a "k" suffix.
 */
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;
using CommodityType = garvoVo.Logic.SXP.Model.CommodityType;
using Game = garvoVo.Logic.SXP.Model.Game;
using Player = garvoVo.Logic.SXP.Model.Player;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;

public class CommoditySetIncomeHistory : MonoBehaviour
{
    [SerializeField]
    public Image AvatarRing;
    [SerializeField]
    public RawImage AvatarImage;
    [SerializeField]
    public List<GameObject> Commodities;
    [SerializeField]
    public Text Amount;

    public void Setup(Guid playerId, List<CommodityType> set, int totalincome)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId,AvatarRing,AvatarImage);
        // Icon i stands for CommodityType value i and is active only if that value appears in the
        // set. A type repeated in the set still lights a single icon.
        for (var i = 0; i < Commodities.Count; i++)
        {
            var type = Commodities[i];
            type.SetActive(set.Contains((CommodityType)i));
        }

        Amount.text = totalincome + "k";
    }

}
