/*
 * Writes forecast dice results into a row of text fields, one per die. Busts show as red negatives
 * from -1 to -4, growth as green positives from +1 to +5, and dividends as one to three green
 * dollar signs.
 */
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;
using ForecastType = garvoVo.Logic.SXP.Model.ForecastType;
using Game = garvoVo.Logic.SXP.Model.Game;
using Player = garvoVo.Logic.SXP.Model.Player;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;

public class ForecastDiceRolledHistory : MonoBehaviour
{
    [SerializeField]
    public Text[] Die;

    public void Setup(List<ForecastType> results)
    {
        // The loop runs over Die, not results, so results needs at least Die.Length entries or the
        // indexing throws. Any extra results are ignored.
        for (var i = 0; i < Die.Length; i++)
        {
            var dieText = Die[i];
            // Green is the default, so only the bust cases need to set a colour. A value not
            // matched below stays green and keeps whatever text the field already had.
            dieText.color = Color.green;
            switch (results[i])
            {
                case ForecastType.Bust1:
                    dieText.color = Color.red;
                    dieText.text = "-1";
                    break;
                case ForecastType.Bust2:
                    dieText.color = Color.red;
                    dieText.text = "-2";
                    break;
                case ForecastType.Bust3:
                    dieText.color = Color.red;
                    dieText.text = "-3";
                    break;
                case ForecastType.Bust4:
                    dieText.color = Color.red;
                    dieText.text = "-4";
                    break;
                case ForecastType.Dividend1:
                    dieText.text = "$";
                    break;
                case ForecastType.Dividend2:
                    dieText.text = "$$";
                    break;
                case ForecastType.Dividend3:
                    dieText.text = "$$$";
                    break;
                 case ForecastType.Grow1:
                    dieText.text = "+1";
                    break;
                case ForecastType.Grow2:
                    dieText.text = "+2";
                    break;
                case ForecastType.Grow3:
                    dieText.text = "+3";
                    break;
                case ForecastType.Grow4:
                    dieText.text = "+4";
                    break;
                case ForecastType.Grow5:
                    dieText.text = "+5";
                    break;
            }
            
        }
    }

}
