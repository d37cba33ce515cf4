/*
 * Shows a bid history entry: the bidder's avatar, only the pile at pileindex, the Carlos object
 * when cunningCarlosBlocker is true, and the bid cost.
 */
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Controller;
using UnityEngine;
using UnityEngine.UI;
using Game = garvoVo.Logic.SXP.Model.Game;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;

public class BidHistory : MonoBehaviour
{
    [SerializeField]
    public Image AvatarRing;
    [SerializeField]
    public RawImage AvatarImage;
    [SerializeField]
    public List<GameObject> Piles;
    [SerializeField]
    public Text Amount;
    [SerializeField]
    public GameObject Carlos;

    public void Setup(Guid playerId, int pileindex, int newmeepleindex, bool cunningCarlosBlocker)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId,AvatarRing,AvatarImage);
        for (var i = 0; i < Piles.Count; i++)
        {
            var pile = Piles[i];
            pile.SetActive(i==pileindex);
        }

        Carlos.SetActive(cunningCarlosBlocker);
        // The cost is recomputed from the new meeple index through GetBidCost rather than passed
        // in, then given a "k" suffix, so a cost of 5 shows "5k".
        Amount.text=GameComponentsController.GetBidCost(newmeepleindex,null)+"k";
    }

}
