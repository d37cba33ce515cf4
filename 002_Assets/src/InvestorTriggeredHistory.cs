/*
 * Shows a history entry for a triggered investor: the owning player's avatar and only the investor
 * icon whose index matches the InvestorType value.
 */
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model.Actions;
using UnityEngine;
using UnityEngine.UI;
using Game = garvoVo.Logic.SXP.Model.Game;
using GamePhase = garvoVo.Logic.SXP.Model.GamePhase;
using InvestorType = garvoVo.Logic.SXP.Model.InvestorType;
using Player = garvoVo.Logic.SXP.Model.Player;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;

public class InvestorTriggeredHistory : MonoBehaviour
{
    [SerializeField]
    public Image AvatarRing;
    [SerializeField]
    public RawImage AvatarImage;
    [SerializeField]
    public List<GameObject> Investor;
   

    public void Setup(Guid playerId, InvestorType investorType)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId,AvatarRing,AvatarImage);
        // The list must follow the InvestorType order, and a value past its end leaves every icon
        // hidden.
        for (var i = 0; i < Investor.Count; i++)
        {
            var investor = Investor[i];
            investor.SetActive((int)investorType==i);
        }
       
    }
}
