/*
 * Ends the game on screen by switching the top panel to the GameEnded state and showing the
 * game-over screen for Scoreorder, resolving when that screen's promise is done.
 */
using garvoVo.Logic.SXP.Model;
using Promises;
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;

namespace Assets.Scripts.Commands
{
    public class DisplayVictoryCommand : ICommand
    {
        public DisplayVictoryCommand(List<Guid> scoreorder)
        {
            Scoreorder = scoreorder;
        }

        List<Guid> Scoreorder { get; set; }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try {
                this.DoExecute(def);
            } catch (Exception ex) {
                def.Reject (ex);
            }
            return def.Promise();
        }

        void DoExecute(Deferred<Exception> def)
        {
			// There is no SkipAnimations check here, so the game-over screen is shown even when
			// animations are skipped.
			TopPanelManager._.ChangeState(garvoVo.BaseLogic.BaseModel.GameState.GameEnded);
			GameOverScreen._.GameOver (Scoreorder).Done (() => {
				def.Resolve();
			});
        }

        public string MessageAsString()
        {
            // Returns empty and spawns no history object, unlike the stock and tax commands.
            return string.Empty;
        }
    }
}
