/*
 * Singleton MonoBehaviour for the end-game screen, exposing UpdateRanking, which takes a list of
 * ELO match results.
 */
using System.Collections.Generic;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.Scripts;

public class EndGameScreenManager : zfMonoBehaviourSingleton<EndGameScreenManager>
{
    public void UpdateRanking(List<garvoVo.BaseLogic.Mechanics.ELO_Rating.ELOMatchResult> eloRanks)
    {
        
    }
}
