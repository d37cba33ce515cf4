using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;
using ForecastType = garvoVo.Logic.SXP.Model.ForecastType;
using Game = garvoVo.Logic.SXP.Model.Game;
using Player = garvoVo.Logic.SXP.Model.Player;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;

/// <summary>
/// Shows the forecast dice results.
/// </summary>
public class ForecastDiceRolledHistory : MonoBehaviour
{
    [SerializeField]
    public Text[] Die;

    public void Setup(List<ForecastType> results)
    {
        // results must hold at least Die.Length entries. Die i shows results[i].
        for (var i = 0; i < Die.Length; i++)
        {
            var dieText = Die[i];
            // Green is the default. Falling values switch to red, and commodity results stay green
            // and show $ signs.
            dieText.color = Color.green;
            switch (results[i])
            {
                case ForecastType.P05:
                    dieText.color = Color.red;
                    dieText.text = "-1";
                    break;
                case ForecastType.P10:
                    dieText.color = Color.red;
                    dieText.text = "-2";
                    break;
                case ForecastType.P15:
                    dieText.color = Color.red;
                    dieText.text = "-3";
                    break;
                case ForecastType.P20:
                    dieText.color = Color.red;
                    dieText.text = "-4";
                    break;
                case ForecastType.Commodity05:
                    dieText.text = "$";
                    break;
                case ForecastType.Commodity10:
                    dieText.text = "$$";
                    break;
                case ForecastType.Commodity15:
                    dieText.text = "$$$";
                    break;
                 case ForecastType.P25:
                    dieText.text = "+1";
                    break;
                case ForecastType.P30:
                    dieText.text = "+2";
                    break;
                case ForecastType.P35:
                    dieText.text = "+3";
                    break;
                case ForecastType.P40:
                    dieText.text = "+4";
                    break;
                case ForecastType.P45:
                    dieText.text = "+5";
                    break;
            }
            
        }
    }

}
