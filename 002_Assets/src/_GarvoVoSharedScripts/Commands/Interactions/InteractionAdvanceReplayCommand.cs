/*
 * Advances a replay of the current game. Execute stops once TurnStepIndex equals the number of
 * turn steps. If the message queues are empty, it replays the current step's actions from
 * ActionIndex onward. If the queues are busy and playback is on, it only requests another advance
 * through MessageManager so the attempt is repeated.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Commands;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.SXP.Model;
using Promises;

namespace _GarvoVoSharedScripts.Commands.Interactions
{
    public class InteractionAdvanceReplayCommand : ICommand
    {
        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // GetCurrentGameData returns null when there is no current game, and the resulting
                // exception rejects the promise.
                var game = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData().Data;

                if (game.TurnSteps.Count == ReplayManager.Instance.TurnStepIndex)
                {
                    def.Resolve();
                }
                else {

                    //As long as there are messages in the message queue we wait calling the next replay command.
                    if (MessageManager.Instance.AreQueuesEmpty())
                    {
                        DoReplay(ReplayManager.Instance.ActionIndex, game.TurnSteps[ReplayManager.Instance.TurnStepIndex].Actions, advance =>
                        {
                            if (advance)
                            {
                                ReplayManager.Instance.ActionIndex = 0;
                                ReplayManager.Instance.TurnStepIndex++;
                            }
                            // A finished step always requests another advance. A paused one
                            // requests it only while Playing, so with Playing off each Execute
                            // handles a single action.
                            if (ReplayManager.Instance.Playing || advance)
                            {
                                MessageManager.Instance.InteractionAdvanceReplay();
                            }
                        });
                    }
                    else if (ReplayManager.Instance.Playing)
                    {
                        MessageManager.Instance.InteractionAdvanceReplay();
                    }
                    // Resolves immediately. Further progress runs through later
                    // InteractionAdvanceReplay requests, not through this promise.
                    def.Resolve();
                }
            }
            catch (Exception ex)
            {
                def.Reject(ex);
            }
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Handles one action, stores the next index in ActionIndex, and recurses while Playing is
        /// on and the queues stay empty. It reports true only when the index equals the action
        /// count. Example: three actions with playback on: actions 0, 1 and 2 are handled, then
        /// index 3 calls oncomplete(true). If the queues fill after action 1, it stops with false
        /// and ActionIndex is 2.
        /// </summary>
        public void DoReplay(int index,List<garvoVoMessageBase> messages, Action<bool> oncomplete)
        {
            //you are the last, advance
            if (index == messages.Count)
            {
                oncomplete(true);
            }
            else
            {
                //handle the message
                LPManager.Instance.HandleMessage(messages[index],true);
                ReplayManager.Instance.ActionIndex = ++index;
                if (ReplayManager.Instance.Playing && MessageManager.Instance.AreQueuesEmpty()) {
                    DoReplay(ReplayManager.Instance.ActionIndex, messages, oncomplete);
                }
                else
                {
                    oncomplete(false);
                }

            }
        }
    }
}
