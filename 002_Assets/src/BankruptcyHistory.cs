using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StockType = garvoVo.Logic.SXP.Model.StockType;

/// <summary>
/// Shows only the icon of the bankrupt stock type, found by its enum value.
/// </summary>
public class BankruptcyHistory : MonoBehaviour
{
    [SerializeField]
    public List<GameObject> ShareTypes;
   
    public void Setup(StockType stockType)
    {
        for (var i = 0; i < ShareTypes.Count; i++)
        {
            var stockType2 = ShareTypes[i];
            stockType2.SetActive(i==(int)stockType);
        }
    }

}
