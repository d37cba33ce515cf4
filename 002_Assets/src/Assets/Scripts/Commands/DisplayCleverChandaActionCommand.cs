/*
 * Replays the CleverChanda action for one player. DoExecute hands the player, the two stock types
 * and the split flag to ChandaController's animation, and resolves the promise when that animation
 * completes, or at once when animations are skipped. MessageAsString builds a history entry from
 * the same four values, independently of Execute.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Shared;

namespace Assets.Scripts.Commands
{
    public class DisplayCleverChandaActionCommand : ICommand
    {
        /// <summary>
        /// The four values are stored as given and are read by both DoExecute and MessageAsString,
        /// so both see the same data.
        /// </summary>
        public DisplayCleverChandaActionCommand(Guid playerId, StockType stockToDiscard, StockType stockToUpgrade,
                                                bool discardFromSplit)
        {
            PlayerId = playerId;
            StockToDiscard = stockToDiscard;
            StockToUpgrade = stockToUpgrade;
            DiscardFromSplit = discardFromSplit;
        }

        Guid PlayerId { get; set; }
        StockType StockToDiscard { get; set; }
        StockType StockToUpgrade { get; set; }
        bool DiscardFromSplit { get; set; }

        #region ICommand Members

        void DoExecute(Deferred<Exception> def)
        {
            //Shortcut if set by player
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }
            // All four stored values go to the animation in constructor order, and the promise
            // waits only on that animation's completion.
            ChandaController._.AnimateChanda(PlayerId, StockToDiscard, StockToUpgrade, DiscardFromSplit)
                .Done(() =>
                        {
                            def.Resolve();
                        }
                    );
        }

        public string MessageAsString()
        {
            GameObject go =
                TrashMan.spawn(
                    HistoryManager._.HistoryObjectDict["CleverChandaHistory"],
                    new Vector3(0, 0, 0),
                    new Quaternion());
            // Setup receives the same values as the animation, so the history entry is built from
            // identical data whether or not the animation ran.
            go.GetComponent<CleverChandaHistory>()
                .Setup(PlayerId, StockToDiscard, StockToUpgrade, DiscardFromSplit);

            HistoryManager._.AddElement(go);

            return "a";
        }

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
