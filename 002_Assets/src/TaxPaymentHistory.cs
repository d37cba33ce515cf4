/*
 * Fills a tax history entry with the player's avatar and ring from HistoryManager and the
 * totalincome argument with a "k" suffix, e.g. 8 becomes "8k".
 */
using garvoVo.Logic.SXP.Model;
using System;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class TaxPaymentHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public Text Amount;

    public void Setup(Guid playerId, int totalincome)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId, AvatarRing, AvatarImage);
        Amount.text = totalincome + "k";
    }
}
