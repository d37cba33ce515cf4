/*
 * Shows the card of an investor whose effect was triggered, unless the investor is one of the nine
 * types listed in DoExecute. For those nine, the promise resolves at once with no display.
 * MessageAsString adds a history entry for every investor type, including the listed ones.
 */
using System;
using Promises;
using UnityEngine;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Shared;
using garvoVo.Logic.SXP.Model;

namespace Assets.Scripts.Commands
{
    public class DisplayInvestorTriggeredCommand : ICommand
    {
        public DisplayInvestorTriggeredCommand(Guid playerId, InvestorType investorType)
        {
            PlayerId = playerId;
            InvestorType = investorType;
        }

        Guid PlayerId { get; set; }

        InvestorType InvestorType { get; set; }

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
            // The nine listed types show nothing here. DaringDangote, LucrativeLi and MaverickMark
            // are shown through InvestorController.Show by the other display commands in this
            // folder. Any type not in this list, including a newly added enum value, falls through
            // to Show below.
            if (InvestorType == InvestorType.BrokerBernie ||
               InvestorType == InvestorType.DiscountDonald ||
               InvestorType == InvestorType.GoldenGraham ||
               InvestorType == InvestorType.DaringDangote ||
               InvestorType == InvestorType.MayknowMartha ||
               InvestorType == InvestorType.MaverickMark ||
               InvestorType == InvestorType.LucrativeLi ||
               InvestorType == InvestorType.TacticalTalal ||
               InvestorType == InvestorType.CleverChanda)
            {
                def.Resolve();
            }
            else
            {
                // def resolves when the card's Show animation finishes.
                InvestorController._.Show(InvestorType, false)
                    .Done(() =>
                            {
                                def.Resolve();
                            }
                        );
            }
        }

        #region ICommand Members

        public string MessageAsString()
        {
            GameObject go =
                TrashMan.spawn(
                    HistoryManager._.HistoryObjectDict["InvestorTriggeredHistory"],
                    new Vector3(0, 0, 0),
                    new Quaternion());
            go.GetComponent<InvestorTriggeredHistory>().Setup(PlayerId, InvestorType);

            HistoryManager._.AddElement(go);

            return "a";
        }

        #endregion
    }
}
