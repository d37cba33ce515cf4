/*
 * Fetches the statistics for the profile's ID from the server. On success it writes the values
 * both into this profile's text fields and into the shared StatisticsManager texts, then
 * initializes the manager with the statistics object. On failure it shows an error blocker whose
 * Ok button hides it and calls ProfileClicked again.
 */
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class ProfileManager : ProfileManagerBase
{
	protected override void LoadStatistics()
	{
		// Cleared before the request so values from a previously shown profile don't remain while
		// the reply is pending.
		StatisticsManager<Statistics>.Instance.Clear();
		MessageManager.GameHub.Statistics(new garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal(ID)).Done(signal =>
		{
			// Each chained assignment puts the same string into both the profile text and the
			// manager's text.
			ELOText.text = StatisticsManager<Statistics>.Instance.HighestELOText.text = signal.GameStatistics.CurrentELOScore.ToString();
			GamesWonText.text = StatisticsManager<Statistics>.Instance.WonMatchesText.text = signal.GameStatistics.WonMatches.ToString();
			GamesLostText.text = StatisticsManager<Statistics>.Instance.LostMatchesText.text = signal.GameStatistics.LostMatches.ToString();
			GamesPlayedText.text = StatisticsManager<Statistics>.Instance.PlayedMatchesText.text = signal.GameStatistics.PlayedMatches.ToString();
			FriendlyGamesLostText.text = signal.GameStatistics.LostFriendlyMatches.ToString();
			FriendlyGamesPlayedText.text = signal.GameStatistics.PlayedFriendlyMatches.ToString();
			FriendlyGamesWonText.text = signal.GameStatistics.WonFriendlyMatches.ToString();

			// The as cast gives null when the reply's statistics object is not this game's
			// Statistics type.
			StatisticsManager<Statistics>.Instance.Init(signal.GameStatistics as Statistics);
		}).Fail(reply =>
		{
			var text = "An error occured";
			LoadingBlockerManager.Instance.ShowBlock(text, "Ok", () =>
			{
				LoadingBlockerManager.Instance.HideBlock();
				ProfileClicked();
			}, 0.0f);
		});
	}
}
