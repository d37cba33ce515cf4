/*
 * Shows an income history entry for a player, with the player's avatar and the total income as
 * text with a "k" suffix, so 8 becomes "8k".
 */
using System;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;
using Game = garvoVo.Logic.SXP.Model.Game;
using Player = garvoVo.Logic.SXP.Model.Player;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;

public class DaringDangoteIncomeHistory : MonoBehaviour
{
    [SerializeField]
    public Image AvatarRing;
    [SerializeField]
    public RawImage AvatarImage;
   
    [SerializeField]
    public Text Amount;

    public void Setup(Guid playerId, int totalincome)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId,AvatarRing,AvatarImage);
        Amount.text = totalincome + "k";
    }

}
