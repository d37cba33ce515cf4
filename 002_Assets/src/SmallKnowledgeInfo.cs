/*
 * Fills a small panel with one player's knowledge. Six stocks each show a regular count and a
 * split count read from DataHolder, and the Unknown slot is shown on its own as a hidden count.
 * The hidden group is faded out when the player shown is the active player and is visible for
 * anyone else.
 */
using Assets.Scripts.Shared;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Model;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SmallKnowledgeInfo : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup hiddenGroup;

    [SerializeField]
    private Text hiddenCounter;

    [SerializeField]
    private Text[] regularCounter;

    [SerializeField]
    private Text[] splitCounter;

    public void Setup(Guid player)
    {
        var dataHolder = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData();
        var playerData = dataHolder.Data.Players[player];
        var activePlayer = dataHolder.Data.Players[MainGameScreenManager._.ActivePlayer];
        var activePlayerIndex = dataHolder.Data.PlayerGuidsSorted.IndexOf(MainGameScreenManager._.ActivePlayer);
        // Alpha 0 hides the hidden count when the panel shows the active player, so only other
        // players' panels show it.
        hiddenGroup.alpha = player == activePlayer.Id ? 0 : 1;
        // Six visible stocks show regular knowledge and split knowledge as "r/s". The Unknown slot of the
        // regular knowledge holds the hidden count shown apart.
        for (int i = 0; i < 6; i++)
        {
            regularCounter[i].text = DataHolder._.GetRegularKnowledge(player)[i] + "/";
            splitCounter[i].text = DataHolder._.GetSplitKnowledge(player)[i]+ string.Empty;
        }
        // This reads the regular knowledge array at the StockType.Unknown index, so that array
        // must reach past the first six stocks.
        hiddenCounter.text = DataHolder._.GetRegularKnowledge(player)[(int)StockType.Unknown]+ string.Empty;
    }
}
