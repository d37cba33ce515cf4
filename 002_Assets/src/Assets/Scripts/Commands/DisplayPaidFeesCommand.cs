/*
 * Carries fee payment results for the history panel. Execute plays no animation and resolves
 * immediately on both branches of DoExecute. The only visible effect comes from MessageAsString,
 * which builds a PaidFeesHistory element from Cashfromfee, the Paidfees array and the Brokerbernie
 * flag.
 */
using System;
using Assets._04_Scripts.Specific.History;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayPaidFeesCommand : ICommand
    {
        private int Cashfromfee { get; set; }
        /// <summary>
        /// The array is stored by reference here, not copied.
        /// </summary>
        private int[] Paidfees { get; set; }
        private bool Brokerbernie { get; set; }

        public DisplayPaidFeesCommand(int cashfromfee, int[] paidfees, bool brokerbernie)
        {
            this.Cashfromfee = cashfromfee;
            this.Paidfees = paidfees;
            this.Brokerbernie = brokerbernie;
        }

        public Promise<Exception> Execute()
        {
            var deferred = new Deferred<Exception>();
            try
            {
                this.DoExecute(deferred);
            }
            catch (Exception exception)
            {
                deferred.Reject(exception);
            }

            return deferred.Promise();
        }

        private void DoExecute(Deferred<Exception> def)
        {
	        if(MainGameScreenManager.Instance.SkipAnimations)
	        {
		        def.Resolve();
		        return;
	        }


	        // The animated path has nothing to play and resolves just like the skip path.
	        def.Resolve();
        }
        
        public String MessageAsString()
        {
            var historyElement = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["PaidFeesHistory"]);
            historyElement.GetComponent<PaidFeesHistory>().Setup(Cashfromfee, Paidfees, Brokerbernie);
            HistoryManager.@_.AddElement(historyElement);
            return "a";
        }
    }
}
