/*
 * Shows a single public forecast without an avatar: the share icon whose index equals the stock
 * type's enum value, plus a label for the forecast type that is red for Bust values and green
 * otherwise.
 */
using garvoVo.Logic.SXP.Model;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class PublicForecastHistory : MonoBehaviour
{
    [SerializeField] public List<GameObject> ShareTypes1;
    [SerializeField] public Text Amount1;

    public void Setup(ForecastPair publicForecast)
    {
        for (int i = 0; i < ShareTypes1.Count; i++)
        {
            GameObject sharetype = ShareTypes1[i];
            // A stock type outside the list range leaves every icon hidden.
            sharetype.SetActive((int)publicForecast.StockType == i);
        }

        // Green is set first so a reused entry loses an earlier red; a type without a case keeps
        // the label's previous text.
        Amount1.color = Color.green;
        switch (publicForecast.ForecastType)
        {
            // e.g. Bust4 shows "-4" in red, while Grow5 shows "+5" and Dividend2 shows "$$" in
            // green.
            case ForecastType.Bust1:
                Amount1.color = Color.red;
                Amount1.text = "-1";
                break;
            case ForecastType.Bust2:
                Amount1.color = Color.red;
                Amount1.text = "-2";
                break;
            case ForecastType.Bust3:
                Amount1.color = Color.red;
                Amount1.text = "-3";
                break;
            case ForecastType.Bust4:
                Amount1.color = Color.red;
                Amount1.text = "-4";
                break;
            case ForecastType.Dividend1:
                Amount1.text = "$";
                break;
            case ForecastType.Dividend2:
                Amount1.text = "$$";
                break;
            case ForecastType.Dividend3:
                Amount1.text = "$$$";
                break;
            case ForecastType.Grow1:
                Amount1.text = "+1";
                break;
            case ForecastType.Grow2:
                Amount1.text = "+2";
                break;
            case ForecastType.Grow3:
                Amount1.text = "+3";
                break;
            case ForecastType.Grow4:
                Amount1.text = "+4";
                break;
            case ForecastType.Grow5:
                Amount1.text = "+5";
                break;
        }
    }
}
