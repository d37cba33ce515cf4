using System;
using Assets._GarvoVoSharedScripts.BaseInterfaces;
using Assets._GarvoVoSharedScripts.Helpers;
using garvoVo.BaseLogic.BaseModel;
using UnityEngine;

/// <summary>
/// The first screen: shown at start until the player continues (or SkipAll), then the main menu
/// opens and AfterStartAction (e.g. a notification's follow-up) runs once.
/// </summary>
public class IntroManagerBase<TGame, TPlayer, TStats> : zfMonoBehaviourSingleton<IntroManagerBase<TGame, TPlayer, TStats>>, IIntroManager
    where TGame : IBaseGame<TGame, TPlayer, TStats>
    where TPlayer : IBasePlayer<TPlayer, TStats>
    where TStats : IGameStatistics
{
    /// <summary>True once the intro is over and the menu accepts input.</summary>
    public bool acceptcontinue { get; set; }

    public Action AfterStartAction { get; set; }

    protected virtual void OnEnable()
    {
        BaseManagerHolder.IntroManager = this;
    }

    private bool finishing;

    public void ContinueClicked()
    {
        SkipAll();
    }

    /// <summary>
    /// Cuts the intro short: it ends on the next frame, and then the menu and AfterStartAction
    /// follow, so an action set right after this call still runs.
    /// </summary>
    public void SkipAll()
    {
        if (acceptcontinue || finishing)
            return;
        finishing = true;
        Run.After(0f, FinishIntro);
    }

    private void FinishIntro()
    {
        acceptcontinue = true;
        gameObject.SetActive(false);
        var menu = MenuScreenManagerBase<TGame, TPlayer, TStats>.Instance;
        if (menu != null)
            menu.gameObject.SetActive(true);
        var action = AfterStartAction;
        AfterStartAction = null;
        if (action != null)
            action();
    }
}
