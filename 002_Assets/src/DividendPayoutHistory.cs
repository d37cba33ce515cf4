/*
 * Shows a dividend payout entry: the icon of the stock that pays and one of three markers for the
 * dividend amount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StockType = garvoVo.Logic.SXP.Model.StockType;

public class DividendPayoutHistory : MonoBehaviour
{
    [SerializeField]
    public List<GameObject> Shares;

    [SerializeField]
    public GameObject Div1;
    [SerializeField]
    public GameObject Div2;
    [SerializeField]
    public GameObject Div3;

    public void Setup(StockType stockType, int amount)
    {
        for (var i = 0; i < Shares.Count; i++)
        {
            Shares[i].SetActive((int)stockType == i);
        }
        // Only amounts 1, 2 and 3 have a marker. Any other amount, zero included, leaves all three
        // hidden.
        Div1.SetActive(amount==1);
        Div2.SetActive(amount==2);
        Div3.SetActive(amount==3);
    }

}
