using Assets.Scripts.Shared;
using garvoVo.Logic.SXP.Model;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SmallPortfolioInfo : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup hiddenGroup;

    [SerializeField]
    private Text hiddenCounter;

    [SerializeField]
    private CanvasGroup bondGroup;

    [SerializeField]
    private Text bondCounter;

    [SerializeField]
    private Text[] regularCounter;

    [SerializeField]
    private Text[] splitCounter;

	void Start () {
	
	}
	
	void Update () {
	
	}

    public void Setup(Guid player)
    {
        var dataHolder = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData();
        var activePlayer = dataHolder.Data.Players[MainGameScreenManager._.ActivePlayer];
        var activePlayerIndex = dataHolder.Data.PlayerGuidsSorted.IndexOf(player);
        hiddenGroup.alpha = player == activePlayer.Id ? 0 : 1;
        // Bonds are shown only when the Bonds rule is on.
        bondGroup.alpha = dataHolder.Data.OptionalRules[(int)OptionalRules.Bonds] ? 1 : 0;
        // Indices 0–5 show regular and split shares as "r/s", for example "3/1". The Unknown slot of the
        // regular shares is the hidden stock shown apart.
        for (int i = 0; i < 6; i++ )
        {
            regularCounter[i].text = DataHolder._.GetRegularShares(player)[i] + "/";
            splitCounter[i].text = DataHolder._.GetSplitShares(player)[i]+ string.Empty;
        }
        hiddenCounter.text = DataHolder._.GetRegularShares(player)[(int)StockType.Unknown]+ string.Empty;
        bondCounter.text = DataHolder._.GetBonds(player) + string.Empty;
    }
}
