/*
 * A command for selling all bonds that resolves immediately on both branches and returns
 * String.Empty from MessageAsString, so it neither animates nor records history.
 */
using System;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplaySellingAllBondsCommand : ICommand
    {
        public DisplaySellingAllBondsCommand()
        {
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
            return String.Empty;
        }
    }
}
