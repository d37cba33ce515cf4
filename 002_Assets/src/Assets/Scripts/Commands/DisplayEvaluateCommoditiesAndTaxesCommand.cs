/*
 * Acts as a display step with nothing to animate: Execute resolves the promise whether or not
 * animations are skipped, and MessageAsString adds no history entry.
 */
using System;
using Promises;

namespace Assets.Scripts.Commands
{
    public class DisplayEvaluateCommoditiesAndTaxesCommand : ICommand
    {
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
            // Both branches resolve immediately, so the skip check does not change the outcome.
            def.Resolve();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }

        #endregion
    }
}
