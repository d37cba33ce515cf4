/*
 * Fills a dividend history entry: the avatar and ring come from HistoryManager, along with the
 * share icon matching the stock type's enum value and the regular and split dividend counts.
 */
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class PlayerDividendHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public List<GameObject> Shares;
    [SerializeField] public Text TotalIncome;
    [SerializeField] public Text Regular;
    [SerializeField] public Text Split;

    public void Setup(Guid playerId, StockType stockType, int totalincome, int regulardividends, int doubledividends)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId, AvatarRing, AvatarImage);
        for (int i = 0; i < Shares.Count; i++)
        {
            GameObject share = Shares[i];
            share.SetActive((int)stockType == i);
        }
        // Income gets a "k" suffix, e.g. 12 is shown as "12k".
        TotalIncome.text = totalincome + "k";
        Regular.text = regulardividends.ToString();
        // The Split label shows the doubledividends argument.
        Split.text = doubledividends.ToString();
    }
}
