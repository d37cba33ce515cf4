/*
 * Fills a sales history entry: the avatar and ring come from HistoryManager, a share icon appears
 * for each stock type with a sale, the amounts come from sellorders by index, and the total
 * carries a "k" suffix.
 */
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class SellingHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public List<GameObject> ShareTypes1;
    [SerializeField] public List<Text> Amounts;
    [SerializeField] public Text Total;

    public void Setup(Guid playerId, List<int> sellorders, int totalincome)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId, AvatarRing, AvatarImage);
        for (int i = 0; i < ShareTypes1.Count; i++)
        {
            GameObject sharetype = ShareTypes1[i];
            // sellorders holds two counts per share type, at i and at i + ShareTypes1.Count; with
            // 4 types, type 1 shows if entry 1 or entry 5 is above zero.
            sharetype.SetActive(sellorders[i] > 0 || sellorders[i + ShareTypes1.Count] > 0);
        }
        for (int i = 0; i < Amounts.Count; i++)
        {
            Amounts[i].text = sellorders[i].ToString();
        }
        Total.text = totalincome + "k";
    }
}
