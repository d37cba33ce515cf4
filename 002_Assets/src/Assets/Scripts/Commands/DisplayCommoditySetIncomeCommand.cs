/*
 * Shows a player's commodity-set income on the info wall and records it in history. Execute
 * returns a promise that resolves when AnimateCommoditySet completes, or immediately when
 * animations are skipped. It is rejected if DoExecute throws before returning.
 */
using System;
using System.Collections.Generic;
using Promises;
using UnityEngine;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Shared;
using garvoVo.Logic.SXP.Model;

namespace Assets.Scripts.Commands
{
    public class DisplayCommoditySetIncomeCommand : ICommand
    {
        public DisplayCommoditySetIncomeCommand(Guid playerId, List<CommodityType> set, int totalincome)
        {
            PlayerId = playerId;
            // The list reference is stored as given, so any change the caller later makes to it is
            // seen by both the animation and the history entry.
            Set = set;
            Totalincome = totalincome;
        }

        Guid PlayerId { get; set; }
        List<CommodityType> Set { get; set; }
        int Totalincome { get; set; }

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

            // Unlike the bond payout, a zero income is not filtered out here, so the animation
            // runs for any value.
            InfoWallController._.AnimateCommoditySet(PlayerId, Set, Totalincome)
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
                    HistoryManager._.HistoryObjectDict["CommoditySetIncomeHistory"],
                    new Vector3(0, 0, 0),
                    new Quaternion());
            // The history setup takes the same three values as the animation.
            go.GetComponent<CommoditySetIncomeHistory>().Setup(PlayerId, Set, Totalincome);

            HistoryManager._.AddElement(go);

            return "a";
        }
    }
}
