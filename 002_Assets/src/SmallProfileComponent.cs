/*
 * Fills the small profile from two server calls made with the profile's ID. GetRank shows the one
 * rank image matching the rank name. GetStatistics clears the statistics manager, then shows ELO
 * and match counts. Either failure shows a blocking error whose Ok button hides it.
 */
using UnityEngine.UI;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.Logic.SXP.Model;
using UnityEngine.Assertions;

public class SmallProfileComponent : SmallProfileManager
{
	protected override void GetRank()
	{
		MessageManager.GameHub.Ranking(new garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal(ID))
			.Done(signal =>
			{
				// The first four characters are dropped and the rest is parsed. A rank name of
				// four characters followed by 3 shows RankImages[3] and hides every other image.
				int ranknumber = System.Convert.ToInt32(signal.RankingInfo.MyRankName.Substring(4));
				for (int i = 0; i < RankImages.Length; i++)
				{
					RankImages[i].gameObject.SetActive(i == ranknumber);
				}
			})
			.Fail(signal =>
			{
				string errorProfileMenu = "An error occured";
				LoadingBlockerManager.Instance.ShowBlock(errorProfileMenu, "Ok", () => LoadingBlockerManager.Instance.HideBlock());
			});
	}

	protected override void GetStatistics()
	{
		StatisticsManager<garvoVo.Logic.SXP.Model.Statistics>.Instance.Clear();
		MessageManager.GameHub.Statistics(new garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal(ID))
			.Done(signal =>
			{
				ELOText.text = signal.GameStatistics.CurrentELOScore.ToString();
				GamesWonText.text = signal.GameStatistics.WonMatches.ToString();
				GamesLostText.text = signal.GameStatistics.LostMatches.ToString();
				GamesPlayedText.text = signal.GameStatistics.PlayedMatches.ToString();

			})
			.Fail(reply =>
			{
				LoadingBlockerManager.Instance.ShowBlock("An error occured", "Ok", () => LoadingBlockerManager.Instance.HideBlock());
			});

	}


}
