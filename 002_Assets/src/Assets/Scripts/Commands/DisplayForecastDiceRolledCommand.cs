/*
 * Plays the forecast dice roll with the given results, then refreshes the market predictions
 * before resolving. When animations are skipped, both the roll and the prediction refresh are left
 * out. MessageAsString records the same results in history.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Shared;

namespace Assets.Scripts.Commands
{
    public class DisplayForecastDiceRolledCommand : ICommand
    {
        public DisplayForecastDiceRolledCommand(List<ForecastType> results)
        {
            // The results list is kept by reference and shared by the roll animation and the
            // history entry.
            Results = results;
        }

        List<ForecastType> Results { get; set; }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new Deferred<Exception>();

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

            // UpdatePredictions runs in the roll's Done callback, so on the skip path this command
            // never calls it.
            ForeCastRollController._.RollForecast(Results)
                .Done(() =>
                        {
                            StockMarketInfoController._.UpdatePredictions(true);
                            def.Resolve();
                        }
                    );
        }

        public string MessageAsString()
        {
            GameObject go =
                TrashMan.spawn(
                    HistoryManager._.HistoryObjectDict["ForecastDiceRolledHistory"],
                    new Vector3(0, 0, 0),
                    new Quaternion());
            // The history entry receives the same list that drove the roll.
            go.GetComponent<ForecastDiceRolledHistory>().Setup(Results);

            HistoryManager._.AddElement(go);

            return "a";
        }
    }
}
