/*
 * Fills a lost-stock history entry: the avatar and ring come from HistoryManager, only the share
 * icon whose index equals the stock type's enum value is shown, and the regular and split counts
 * are written as plain numbers.
 */
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class LostStockHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public List<GameObject> Shares;
    [SerializeField] public Text LostRegular;
    [SerializeField] public Text LostSplit;

    public void Setup(Guid playerId, StockType stockType, int losingregular, int losingsplit)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId, AvatarRing, AvatarImage);
        for (int i = 0; i < Shares.Count; i++)
        {
            GameObject share = Shares[i];
            // A stock type outside the list range leaves every icon hidden.
            share.SetActive((int)stockType == i);
        }
        LostRegular.text = losingregular.ToString();
        LostSplit.text = losingsplit.ToString();
    }
}
