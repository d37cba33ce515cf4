using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;

namespace garvoVo.Logic.SXP.Controller
{
    /// <summary>
    /// An optional action carries no move of its own: executing or completing it only runs on
    /// with the queued actions, and undoing it has nothing to revert.
    /// </summary>
    public static partial class ActionController
    {
        private static void ExecuteOptionalAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        private static void CompleteOptionalAction(Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
            DoFollowupAction(game.RoundDescription.ActionToComplete, game, activeplayer, messageManager);
        }

        private static void UndoOptionalAction(SXPActionBase action, Game game, Player activeplayer, ISXPMessageManager messageManager)
        {
        }
    }
}
