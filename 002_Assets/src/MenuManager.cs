/*
 * Fills in the SXP-specific hooks of the generic menu screen. A new game's options come from saved
 * preferences, and the setup and analytics hooks do nothing.
 */
using System;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Component = UnityEngine.Component;
using Exception = System.Exception;
using Object = System.Object;

public class MenuManager
	: MenuScreenManagerBase<Game, Player, Statistics>
{
    [Header("Game specific")]
    public GameObject AdditionalBackgrounds;

    protected override void AdditionalSetup ()
    {
    }

    /// <summary>
    /// The stripped flag is not read, so the same data is built either way.
    /// </summary>
    protected override IAdditionalGameData CreateAdditionalGameData(bool stripped)
    {
        // Each option is saved as an int, and only 1 turns it on, so a missing key or 0 leaves it
        // off. The seed keeps the low 32 bits of the tick count, and unchecked stops that cast
        // from throwing.
        var data = new SXPAdditionalData()
        {
            Bonds = PlayerPrefs.GetInt("Bonds", 0) == 1,
            CommoditiesAndTaxes = PlayerPrefs.GetInt("CommoditiesAndTaxes", 0) == 1,
            AdvancedBoard = PlayerPrefs.GetInt("AdvancedBoard", 0) == 1,
            ForecastDie = PlayerPrefs.GetInt("ForecastDie", 0) == 1,
            Investors = PlayerPrefs.GetInt("Investors", 0) == 1,
            InvestorBidding = PlayerPrefs.GetInt("InvestorBidding", 0) == 1,
            RandomSeed = unchecked((int)DateTime.Now.Ticks)
        };
        return data;
    }

    protected override void LocalOrCustomGameStartedAnalytics (IAdditionalGameData addData, GameType gameType)
    {
    }
}
