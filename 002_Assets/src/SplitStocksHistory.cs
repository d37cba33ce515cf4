/*
 * Fills a stock-split history entry: the avatar and ring come from HistoryManager, along with the
 * share icon matching the stock type's enum value and the upgraded regular and split counts.
 */
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class SplitStocksHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public List<GameObject> Shares;
    [SerializeField] public Text UpgradedRegular;
    [SerializeField] public Text UpgradedSplit;
    [SerializeField] public Text TotalIncome;

    public void Setup(Guid playerId, StockType stockType, int upgradedregulars, int dividendsplit, int totalincome)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId, AvatarRing, AvatarImage);
        for (int i = 0; i < Shares.Count; i++)
        {
            GameObject share = Shares[i];
            share.SetActive((int)stockType == i);
        }

        UpgradedRegular.text = upgradedregulars.ToString();
        // The split label takes the dividendsplit argument.
        UpgradedSplit.text = dividendsplit.ToString();
        // Income gets a "k" suffix, e.g. 15 is shown as "15k".
        TotalIncome.text = totalincome + "k";
    }
}
