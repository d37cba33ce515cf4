/*
 * Game-specific hooks for reloading a game: the additional setup step does nothing, and the
 * start-animation step finishes only after the main screen's HUD infos have updated.
 */
using garvoVo.Logic.SXP.Controller;
using Assets.Scripts;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Messages.Messages;
using garvoVo.Logic.SXP.Messages.Signals;
using Promises;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.SXP.Model.Actions;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Utils;
using Assets.Scripts.Commands;

public class DisplayReloadGameCommand:DisplayReloadGameCommandBase<Game, Player, Statistics>
{
    /// <summary>
    /// The game argument is cast to Game, so passing any other type throws an InvalidCastException.
    /// </summary>
    public DisplayReloadGameCommand(object game, bool isLocal) : base((Game) game, isLocal)
    {          
    }


    protected override void AdditonalSetup()
    {
      
    }

    protected override Promise AdditionalStartGameAnimations()
    {
        // The deferred resolves only on Done, so if the HUD update fails this promise never
        // settles.
        var def = new Deferred();
        (MainGameScreenManager.Instance).UpdateHUDInfos().Done(() => def.Resolve());
        return def.Promise();
    }
}
