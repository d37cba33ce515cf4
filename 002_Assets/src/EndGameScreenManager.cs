using System.Collections.Generic;
using garvoVo.BaseLogic.Core_Datentypen;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;
using garvoVo.BaseLogic.ui;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets._04_Scripts.Specific.EventHub.Tutorial;
using Assets._04_Scripts.Specific.Wordpress;
using Assets.Scripts;
using Assets.Scripts.Integrations.PELDEZO;
using Assets.Scripts.TutorialSystem;
using Assets.Scripts.Ui;

public class EndGameScreenManager : zfMonoBehaviourSingleton<EndGameScreenManager>
{
    /// <summary>
    /// The method body is empty, so ranking results passed in have no effect here.
    /// </summary>
    public void UpdateRanking(List<garvoVo.BaseLogic.Mechanics.ELO_Rating.ELOMatchResult> eloRanks)
    {
        
    }
}
