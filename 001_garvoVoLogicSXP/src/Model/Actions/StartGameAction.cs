/*
 * Action tagged StartGame, adding no fields to SXPActionBase.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class StartGameAction : SXPActionBase
    {
        public StartGameAction()
        {
            Type = ActionType.StartGame;
        }
    }
}
