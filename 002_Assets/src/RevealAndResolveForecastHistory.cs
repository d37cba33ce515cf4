/*
 * Fills a history entry for one revealed forecast. The avatar and ring come from HistoryManager,
 * or the public image and a white ring appear when the player Guid is empty. It then shows the
 * share icon and a signed or dollar-sign label for the forecast type.
 */
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class RevealAndResolveForecastHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage PublicImage;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public List<GameObject> ShareTypes1;
    [SerializeField] public Text Amount1;

    public void Setup(Guid playerId, bool @hidden, ForecastPair pair)
    {
        // An empty Guid switches to the public image; ProfileHelperFunction is skipped, so the
        // ring colour is set directly below.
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
            // Only the icon whose index equals the stock type's enum value stays active.
            sharetype.SetActive((int)pair.StockType == i);
        }

        // Green is the default and the Bust cases switch to red, e.g. Bust2 reads "-2" in red
        // while Grow3 reads "+3" and Dividend3 reads "$$$" in green. A forecast type with no case
        // keeps the label's previous text.
        Amount1.color = Color.green;
        switch (pair.ForecastType)
        {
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
