/*
 * Fills a history entry with one or two forecasts held by a player, or with the public image when
 * the player Guid is empty. Each forecast picks a share icon by its stock type's enum value and
 * turns its forecast type into a short label. Bust values become red negatives, Grow values green
 * positives and Dividend values green dollar signs. The first pair always fills the first row; the
 * second row is used only when the list has more than one pair.
 */
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class PlayerForecastHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage PublicImage;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public List<GameObject> ShareTypes1;
    [SerializeField] public List<GameObject> ShareTypes2;
    [SerializeField] public Text Amount1;
    [SerializeField] public Text Amount2;

    public void Setup(Guid playerId, List<ForecastPair> forecastPairs)
    {
        // Guid.Empty selects the public image and a plain white ring instead of a player avatar.
        if (playerId != Guid.Empty)
        {
            PublicImage.gameObject.SetActive(false);
            HistoryManager.Instance.ProfileHelperFunction(playerId, AvatarRing, AvatarImage);
        }
        else
        {
            PublicImage.gameObject.SetActive(true);
            AvatarRing.color = Color.white;
        }

        for (int i = 0; i < ShareTypes1.Count; i++)
        {
            GameObject sharetype = ShareTypes1[i];
            // forecastPairs must hold at least one pair; pairs past the second are ignored.
            sharetype.SetActive((int)forecastPairs[0].StockType == i);
        }
        for (int i = 0; i < ShareTypes2.Count; i++)
        {
            GameObject sharetype = ShareTypes2[i];
            sharetype.SetActive((forecastPairs.Count > 1 && (int)forecastPairs[1].StockType == i));
        }

        // Green is the default, so only the Bust cases change the colour. A forecast type with no
        // case keeps whatever text the label already had, though the colour is still reset to
        // green.
        Amount1.color = Color.green;
        switch (forecastPairs[0].ForecastType)
        {
            // The number after Bust or Grow becomes the signed amount, e.g. Bust3 reads "-3" in
            // red and Grow2 reads "+2" in green; Dividend1 to Dividend3 read one to three dollar
            // signs.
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

        if (forecastPairs.Count == 1)
        {
            // Clearing the text removes any earlier second value; the second row's icons are
            // already all inactive from the loop above.
            Amount2.text = string.Empty;
        }
        else
        {
            Amount2.color = Color.green;
            // Same mapping as the first forecast, applied to the second pair.
            switch (forecastPairs[1].ForecastType)
            {
                case ForecastType.Bust1:
                    Amount2.color = Color.red;
                    Amount2.text = "-1";
                    break;
                case ForecastType.Bust2:
                    Amount2.color = Color.red;
                    Amount2.text = "-2";
                    break;
                case ForecastType.Bust3:
                    Amount2.color = Color.red;
                    Amount2.text = "-3";
                    break;
                case ForecastType.Bust4:
                    Amount2.color = Color.red;
                    Amount2.text = "-4";
                    break;
                case ForecastType.Dividend1:
                    Amount2.text = "$";
                    break;
                case ForecastType.Dividend2:
                    Amount2.text = "$$";
                    break;
                case ForecastType.Dividend3:
                    Amount2.text = "$$$";
                    break;
                case ForecastType.Grow1:
                    Amount2.text = "+1";
                    break;
                case ForecastType.Grow2:
                    Amount2.text = "+2";
                    break;
                case ForecastType.Grow3:
                    Amount2.text = "+3";
                    break;
                case ForecastType.Grow4:
                    Amount2.text = "+4";
                    break;
                case ForecastType.Grow5:
                    Amount2.text = "+5";
                    break;
            }
        }
    }
}
