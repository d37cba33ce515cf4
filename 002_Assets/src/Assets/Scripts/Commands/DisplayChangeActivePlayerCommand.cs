/*
 * Switches the display to a new turn owner and shows the hot-seat hand-over when the local seat
 * changes. The top panel state is set before the skip check, so that state change happens even
 * when animations are skipped. The promise resolves right after the state change if animations are
 * skipped. If SetActiveLocalPlayer returns true, it resolves after the hand-over blend and the HUD
 * refresh; otherwise it resolves at once.
 */
using System;
using Promises;
using UnityEngine;
using _GarvoVoLibs;

namespace Assets.Scripts.Commands
{
    public class
        DisplayChangeActivePlayerCommand : ICommand
    {
        public DisplayChangeActivePlayerCommand(Guid playerId)
        {
            PlayerId = playerId;
        }

        #region ICommand Members

        Guid PlayerId { get; set; }

        void DoExecute(Deferred<Exception> def)
        {
            // The AI's seats are computed here; any other seat gets the turn with animations on,
            // so the hot-seat hand-over shows after a skip.
            if (GameHolder._.GetCurrentGameData().AiPlayers.Contains(PlayerId))
                TopPanelManager._.ChangeState(garvoVo.BaseLogic.BaseModel.GameState.Calculation);
            else if (TopPanelManager._.State != garvoVo.BaseLogic.BaseModel.GameState.InGame)
            {
                // SkipAnimations is cleared before the skip check below, so a human seat that
                // takes over while the panel is not InGame always reaches the hand-over logic.
                MainGameScreenManager.Instance.SkipAnimations = false;
                TopPanelManager._.ChangeState(garvoVo.BaseLogic.BaseModel.GameState.InGame);
            }
            //Shortcut if set by player
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }
            Db.LogWarning("New Player: " + PlayerId);


            // The result of SetActiveLocalPlayer decides whether the blend plays; when it returns
            // false, there is no blend and no HUD update.
            if (MainGameScreenManager._.SetActiveLocalPlayer(PlayerId))
            {
                HotSeatBlendController._.Show(PlayerId)
                    .Done(() =>
                            {
                                Db.LogWarning("Change Players");
                                // The HUD is refreshed after the blend completes and before def
                                // resolves, so the next command runs with the updated HUD infos.
                                MainGameScreenManager._.UpdateHUDInfos(false);
                                def.Resolve();
                            }
                        );
            }
            else
            {
                def.Resolve();
            }
        }

        #endregion

        #region ICommand Members

        public string MessageAsString()
        {
            // Returns an empty string, and no history entry is created for a player change.
            return string.Empty;
        }

        #endregion

        #region ICommand Members

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                DoExecute(def);
            }
            catch (Exception e)
            {
                def.Reject(e);
            }


            return def.Promise();
        }

        #endregion
    }
}
