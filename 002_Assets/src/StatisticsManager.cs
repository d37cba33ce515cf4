/*
 * Abstract generic singleton that shows a statistics object's played, won and lost match counts
 * and highest ELO score as text. Init fills those four fields and then calls AdditionalStats so
 * subclasses can show type-specific values. Clear empties the four fields, and ExitClicked plays
 * the MenuToProfile transition.
 */
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using UnityEngine;
using UnityEngine.UI;

public abstract class StatisticsManager<T> : zfMonoBehaviourSingleton<StatisticsManager<T>> where T : IGameStatistics
{
    public Text PlayedMatchesText, WonMatchesText, LostMatchesText, HighestELOText;


    public void Init(T statistics)
    {
        PlayedMatchesText.text = statistics.PlayedMatches.ToString();
        WonMatchesText.text = statistics.WonMatches.ToString();
        LostMatchesText.text = statistics.LostMatches.ToString();
        HighestELOText.text = statistics.HighestELOScore.ToString();

        AdditionalStats(statistics);
    }

    protected abstract void AdditionalStats(T statistics);

    public void Clear()
    {
        PlayedMatchesText.text = string.Empty;
        WonMatchesText.text = string.Empty;
        LostMatchesText.text = string.Empty;
        HighestELOText.text = string.Empty;
    }

    /// <summary>
    /// Declared for subclasses to reset their own fields.
    /// </summary>
    protected abstract void ClearAdditional();

    public void ExitClicked()
    {
        zfTransitionQueueManager.Instance.Play("MenuToProfile");
    }
}
