/*
 * Fills a fee history entry for the game's current player, read from the game data rather than
 * passed in. It shows each fee icon whose paid amount is positive, the cash total and the Bernie
 * marker.
 */
using garvoVo.Logic.SXP.Model;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class PaidFeesHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public List<GameObject> Fees;
    [SerializeField] public Text Amount;
    [SerializeField] public GameObject Bernie;

    public void Setup(int cashfromfee, int[] paidfees, bool brokerbernie)
    {
        var playerid = GameHolderBase<Game, Player, Statistics>.@_.GetCurrentGameData().Data.CurrentPlayer;
        HistoryManager.Instance.ProfileHelperFunction(playerid, AvatarRing, AvatarImage);
        for (int i = 0; i < Fees.Count; i++)
        {
            GameObject fee = Fees[i];
            // paidfees must hold at least Fees.Count entries, matched to the icons by index.
            fee.SetActive(paidfees[i] > 0);
        }
        Amount.text = cashfromfee.ToString();
        Bernie.SetActive(brokerbernie);
    }
}
