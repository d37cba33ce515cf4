/*
 * Shows a history entry in which a player gives up one stock and upgrades another. It displays the
 * player's avatar, one icon in each of two share lists, and exactly one of two arrows.
 */
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;
using Game = garvoVo.Logic.SXP.Model.Game;
using Player = garvoVo.Logic.SXP.Model.Player;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;
using StockType = garvoVo.Logic.SXP.Model.StockType;

public class CleverChandaHistory : MonoBehaviour
{
    [SerializeField]
    public Image AvatarRing;
    [SerializeField]
    public RawImage AvatarImage;
    [SerializeField]
    public List<GameObject> UpgradeShares;
    [SerializeField]
    public List<GameObject> DowngradeShares;
    [SerializeField]
    public GameObject LoseArrow;
    [SerializeField]
    public GameObject DowngradeArrow;
    
    /// <summary>
    /// Both share lists are indexed by StockType value, so each turns on only the entry matching
    /// its own argument. A value beyond a list's length shows nothing in that list.
    /// </summary>
    public void Setup(Guid playerId, StockType stockToDiscard, StockType stockToUpgrade, bool discardFromSplit)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId,AvatarRing,AvatarImage);
        for (var i = 0; i < UpgradeShares.Count; i++)
        {
            UpgradeShares[i].SetActive((int)stockToUpgrade==i);
        }
        for (var i = 0; i < DowngradeShares.Count; i++)
        {
            DowngradeShares[i].SetActive((int)stockToDiscard==i);
        }

        // The two arrows exclude each other: discardFromSplit shows the downgrade arrow, and
        // otherwise the lose arrow appears.
        LoseArrow.SetActive(!discardFromSplit);
        DowngradeArrow.SetActive(discardFromSplit);
    }

}
