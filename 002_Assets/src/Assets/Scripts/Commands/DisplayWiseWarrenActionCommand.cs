/*
 * Plays the Wise Warren reveal on a stockpile and records a history entry for it. Execute resolves
 * either immediately or after the reveal animation finishes. MessageAsString places a
 * WiseWarrenHistory object in the history list as a side effect.
 */
using UnityEngine;
using Promises;
using Assets._04_Scripts.Specific.History;

namespace Assets.Scripts.Commands
{
    public class DisplayWiseWarrenActionCommand : ICommand
    {
        public DisplayWiseWarrenActionCommand( System.Guid playerId, int pileindex) 
        {
            this.PlayerId = playerId;
            this.Pileindex = pileindex;
        }

        private System.Guid PlayerId { get; set; }
        private int Pileindex { get; set; }

        public Promise<System.Exception> Execute()
        {
            Deferred<System.Exception> def = new Deferred<System.Exception>();

            try
            {
                this.DoExecute(def);
            }
            catch (System.Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }

        private void DoExecute(Deferred<System.Exception> def)
        {
            // When animations are skipped, the promise resolves at once and no reveal is played.
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }
            // The promise stays pending until RevealSecrets reports completion, so callers wait
            // for the animation to end.
            StockpileController._.GetStockpile(Pileindex).RevealSecrets(this.PlayerId).Done(() => def.Resolve());
        }

        public string MessageAsString()
        {
            // Each call spawns and adds a new history element, so calling this twice adds two
            // entries.
            GameObject historyObject = TrashMan.spawn(HistoryManager._.HistoryObjectDict["WiseWarrenHistory"], default(Vector3), default(Quaternion));
            historyObject.GetComponent<WiseWarrenHistory>().Setup(this.PlayerId, this.Pileindex);
            HistoryManager._.AddElement(historyObject);

            // Unlike the other commands here, this returns a non-empty string.
            return "a";
        }
    }
}
