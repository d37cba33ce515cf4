/*
 * When the base command switches games, this stores a new GameData under the game's Id in the
 * shared game holder, replacing any existing entry. Its Data is set to the game cast to the
 * concrete Game model.
 */
using Assets.Scripts.Commands.Requests;
using garvoVo.BaseLogic.BaseModel;

public class RequestChangeGameCommand : RequestChangeGameCommandBase
{
    public RequestChangeGameCommand(System.Guid gameid) : base(gameid)
    {
    }

    protected override void AdditionalGameSetupStep(IBaseGameBase game)
    {
        GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.Games[game.Id] = new GameData<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>();
        GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.Games[game.Id].Data = (garvoVo.Logic.SXP.Model.Game)game;
    }
}
