/*
 * Shows a bond purchase history entry: the buyer's avatar, the total cost with a "k" suffix, and
 * the number of bonds bought.
 */
using System;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;
using Game = garvoVo.Logic.SXP.Model.Game;
using Player = garvoVo.Logic.SXP.Model.Player;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;

public class BondsPurchasedHistory : MonoBehaviour
{
    [SerializeField]
    public Image AvatarRing;
    [SerializeField]
    public RawImage AvatarImage;
    [SerializeField]
    public Text CostAmount;
    [SerializeField]
    public Text BondsAmount;

    public void Setup(Guid playerId, int totalcost, int bondsamount)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId,AvatarRing,AvatarImage);
        CostAmount.text = totalcost + "k";
        // Concatenating with an empty string turns the integer into plain decimal text, with no
        // suffix, unlike the cost.
        BondsAmount.text = "" + bondsamount;
    }

}
