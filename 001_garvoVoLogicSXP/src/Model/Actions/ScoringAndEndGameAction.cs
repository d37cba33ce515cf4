/*
 * Action tagged ScoringAndEndGame, carrying no data of its own.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class ScoringAndEndGameAction : SXPActionBase
    {
        public ScoringAndEndGameAction()
        {
            Type = ActionType.ScoringAndEndGame;
        }
    }
}
