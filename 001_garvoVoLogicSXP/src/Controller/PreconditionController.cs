/*
 * Checks an action's preconditions in list order against the game and active player, returning
 * false at the first one that fails and true when all pass or the list is empty.
 */
using System;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Preconditions;

namespace garvoVo.Logic.SXP.Controller
{
	public class PreconditionController
	{
		public static bool CheckAllPreconditions(Model.Actions.SXPActionBase action, Game game, Player player, bool justchecking)
		{
			foreach (var precondition in action.Preconditions)
			{
				if (!EvaluatePrecondition(precondition, game, player, justchecking))
					return false;
			}

			return true;
		}

		public static bool EvaluatePrecondition(PreconditionBase precondition, Game game, Player activePlayer, bool justchecking)
		{
			switch (precondition.Type)
			{
				default:
					// A precondition type with no matching case raises an exception rather than
					// counting as passed or failed.
					throw new Exception("Unknown Precondition:" + precondition.Type);
			}
		}
	}
}
