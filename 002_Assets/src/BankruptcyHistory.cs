/*
 * Shows a bankruptcy history entry by turning on only the ShareTypes icon whose index equals the
 * given StockType value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StockType = garvoVo.Logic.SXP.Model.StockType;

public class BankruptcyHistory : MonoBehaviour
{
    [SerializeField]
    public List<GameObject> ShareTypes;
   
    public void Setup(StockType stockType)
    {
        for (var i = 0; i < ShareTypes.Count; i++)
        {
            ShareTypes[i].SetActive(i==(int)stockType);
        }
    }

}
