/*
 * Marks which stock was split by activating only the share icon whose index equals the stock
 * type's enum value; every other icon is hidden.
 */
using garvoVo.Logic.SXP.Model;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class SplitHistory : MonoBehaviour
{
    [SerializeField] public List<GameObject> ShareTypes;

    public void Setup(StockType stockType)
    {
        for (int i = 0; i < ShareTypes.Count; i++)
        {
            GameObject sharetype = ShareTypes[i];
            sharetype.SetActive(i == (int)stockType);
        }
    }
}
