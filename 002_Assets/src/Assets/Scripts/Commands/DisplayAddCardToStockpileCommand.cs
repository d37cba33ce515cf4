/*
 * Replays a card being added to a stockpile in the UI and records a history entry for it. Execute
 * runs DoExecute and returns a promise. DoExecute resolves at once when animations are skipped, or
 * when the card's player is the active local player. Otherwise it waits for the stockpile
 * controller's add-card animation before resolving. MessageAsString spawns and registers a history
 * row as a side effect.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Promises;
using Assets._04_Scripts.Specific.History;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayAddCardToStockpileCommand : ICommand
    {
        public DisplayAddCardToStockpileCommand(int stockPileIndex, StockpileCard stockpileCard, Guid playerID)
        {
            StockPileIndex = stockPileIndex;
            StockpileCard = stockpileCard;
            PlayerID = playerID;
        }

        private void DoExecute(Deferred<Exception> def)
        {
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }
            global::_GarvoVoLibs.Db.LogWarning("----- Add Card to " + StockPileIndex);

            global::_GarvoVoLibs.Db.LogWarning("Type: " + StockpileCard.CardType);

            if (StockpileCard.CardType == CardType.Action) global::_GarvoVoLibs.Db.LogWarning("ActionType: " + StockpileCard.ActionCardType);
            if (StockpileCard.CardType == CardType.Commodity) global::_GarvoVoLibs.Db.LogWarning("CommodityType: " + StockpileCard.CommodityType);
            if (StockpileCard.CardType == CardType.Fee) global::_GarvoVoLibs.Db.LogWarning("FeeType: " + StockpileCard.FeeType);
            if (StockpileCard.CardType == CardType.Stock) global::_GarvoVoLibs.Db.LogWarning("StockType: " + StockpileCard.StockType);
            // When the id matches the active local player, the card is not animated here.
            // Guid.Empty is excluded, so an empty id never counts as the local player, even when
            // ActiveLocalPlayer is also empty.
            if (PlayerID == MainGameScreenManager.@_.ActiveLocalPlayer && PlayerID != Guid.Empty)
            {
                def.Resolve();
            }
            else
            {
                StockpileController.@_.AddCardToStockpile(StockpileCard, StockPileIndex).Done(() =>
                {
                    def.Resolve();
                });
            }
        }

        public string MessageAsString()
        {
            // The history row is built from the prefab stored under "AddCardToStockpileHistory".
            // The returned string is always "a" whatever the card, so the visible result is the
            // spawned element, not the text.
            GameObject add = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["AddCardToStockpileHistory"]);
            add.GetComponent<AddCardToStockpileHistory>().Setup(PlayerID, StockpileCard, StockPileIndex);
            HistoryManager.@_.AddElement(add);
            return "a";
        }

        private int StockPileIndex { get; set; }

        private StockpileCard StockpileCard { get; set; }

        private Guid PlayerID { get; set; }

        /// <summary>
        /// Only exceptions thrown synchronously inside DoExecute turn into a rejection. An
        /// exception raised later inside a Done callback is not caught by this try block.
        /// </summary>
        public Promise<Exception> Execute()
        {
            Deferred<Exception> deferred = new Deferred<Exception>();
            try
            {
                DoExecute(deferred);
            }
            catch (Exception exception)
            {
                deferred.Reject(exception);
            }
            return deferred.Promise();
        }
    }
}
