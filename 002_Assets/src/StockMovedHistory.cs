/*
 * Shows a stock price move without an avatar: the matching share icon, the amount, and one of the
 * up or down arrows.
 */
using garvoVo.Logic.SXP.Model;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class StockMovedHistory : MonoBehaviour
{
    [SerializeField] public List<GameObject> ShareTypes;
    [SerializeField] public GameObject UpArrow;
    [SerializeField] public GameObject DownArrow;
    [SerializeField] public Text Amount;

    public void Setup(StockType stockType, int amount, bool moveup)
    {
        for (int i = 0; i < ShareTypes.Count; i++)
        {
            GameObject sharetype = ShareTypes[i];
            sharetype.SetActive(i == (int)stockType);
        }
        Amount.text = amount.ToString();
        // The arrows are set as a pair, so moveup false shows only the down arrow.
        UpArrow.SetActive(moveup);
        DownArrow.SetActive(!moveup);
    }
}
