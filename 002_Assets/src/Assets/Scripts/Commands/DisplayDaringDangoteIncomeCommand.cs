/*
 * Shows the DaringDangote investor card, animates the player's cash by the income, and then
 * records the payout in history. The promise of the card's Show call is ignored, so the command's
 * promise tracks only the cash animation. When animations are skipped, neither the card nor the
 * cash change is shown.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Shared;

namespace Assets.Scripts.Commands
{
    public class DisplayDaringDangoteIncomeCommand : ICommand
    {
        public DisplayDaringDangoteIncomeCommand(Guid playerId, int totalincome)
        {
            PlayerId = playerId;
            Totalincome = totalincome;
        }

        Guid PlayerId { get; set; }
        int Totalincome { get; set; }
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

        void DoExecute(Deferred<Exception> def)
        {
            //Shortcut if set by player
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }


            // Show is started without waiting, so the card and the cash change play at the same
            // time. Unlike the bond payout, this runs even for a zero income.
            InvestorController._.Show(InvestorType.DaringDangote, false);

            // SetCash receives the income unchanged, whereas the bond purchase passes a negated
            // cost; def resolves when this cash animation completes.
            PlayerInfoController._.GetPlayerInfo(PlayerId)
                .SetCash(Totalincome)
                .Done(() =>
                        {
                            def.Resolve();
                        }
                    );
        }

        #endregion

        #region ICommand Members

        public string MessageAsString()
        {
            GameObject go =
                TrashMan.spawn(
                    HistoryManager._.HistoryObjectDict["DaringDangoteIncomeHistory"],
                    new Vector3(0, 0, 0),
                    new Quaternion());
            // The history entry stores the same player and income that were animated.
            go.GetComponent<DaringDangoteIncomeHistory>().Setup(PlayerId, Totalincome);

            HistoryManager._.AddElement(go);

            return "a";
        }

        #endregion
    }
}
