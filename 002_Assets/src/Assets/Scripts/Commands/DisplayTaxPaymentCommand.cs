/*
 * Animates one player's tax payment and adds a matching history entry. Execute converts exceptions
 * from the synchronous part into a rejection. DoExecute resolves immediately when SkipAnimations
 * is set, and otherwise once AnimateTaxes for PlayerId and Totalincome completes.
 */
using System;
using Promises;
using garvoVo.Logic.SXP.Model;
using Assets._04_Scripts.Specific.History;

namespace Assets.Scripts.Commands
{
    public class DisplayTaxPaymentCommand : ICommand
    {
        public DisplayTaxPaymentCommand(Guid playerId, int totalincome)
        {
            PlayerId = playerId;
            Totalincome  = totalincome;
        }

        Guid PlayerId { get; set; }

        int Totalincome { get; set; }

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
            if (MainGameScreenManager.Instance.SkipAnimations)
		    {
		        def.Resolve();
		        return;
		    }
			InfoWallController._.AnimateTaxes (PlayerId, Totalincome).Done (() => {
				def.Resolve();
			});
        }

        public string MessageAsString()
        {
            // Follows the same pooled history pattern as the stock command, using the
            // "TaxPaymentHistory" prefab.
            var go = TrashMan.spawn (Assets._04_Scripts.Specific.History.HistoryManager._.HistoryObjectDict ["TaxPaymentHistory"]);
            go.GetComponent<TaxPaymentHistory> ().Setup(PlayerId, Totalincome);
            Assets._04_Scripts.Specific.History.HistoryManager._.AddElement(go);
            return "a";
        }
    }
}
