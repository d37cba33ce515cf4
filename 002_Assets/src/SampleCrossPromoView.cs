using System;
using System.Collections.Generic;
using AsmodeeNet.Foundation;
using AsmodeeDigital.Common.Plugin.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SampleCrossPromoView : MonoBehaviour 
{
    [Serializable]
    public class UI
    {
        public Text ConnectButtonText;
        public Text StatusConnection;
    }
    public UI ui;

    [Tooltip("Used for Amplitude analytics")]
    public string AmplitudeAPIKey;
    [Tooltip("You can write the CrossPromoView here, or anywhere else. This reference is used to get the 'ScreenNameForAnalytics'.")]
    public global::AsmodeeDigital.CrossPromo.Plugin.View.CrossPromoView		CrossPromoView;

    private void Awake()
    {
		// Amplitude is configured in Awake so the client exists before Start subscribes and any
		// promotion event is forwarded to it.
		Amplitude amplitude = Amplitude.Instance;
		amplitude.logging = false;
		amplitude.init(AmplitudeAPIKey);
    }

	private void Start()
	{
		// The handler is removed in OnDestroy, so the analytics manager drops its reference to this
		// view when the scene unloads.
		CoreApplication.Instance.AnalyticsManager.AnalyticsEvent += Instance_AnalyticsEvent;
		// CrossPromoView must be assigned in the inspector; a null reference throws here before
		// the screen is reported.
		CoreApplication.Instance.AnalyticsManager.SetCurrentScreen(CrossPromoView.ScreenNameForAnalytics, "not_applicable", null);
	}

	private void OnDestroy()
	{
		if (CoreApplication.Instance != null)
		{
			CoreApplication.Instance.AnalyticsManager.AnalyticsEvent -= Instance_AnalyticsEvent;
		}
	}

	/// <summary>
	/// This will receive AnalyticsItem provided by the CrossPromoPlugin SDK and transform it to this proper project dependency implementation
	/// </summary>
	/// <param name="analyticsItem">Analytics item.</param>
	private void Instance_AnalyticsEvent(AsmodeeDigital.CrossPromo.Plugin.Domain.AnalyticsItem analyticsItem)
	{
		Dictionary<string, object> dic = analyticsItem.ToDictionary();
		Amplitude.Instance.logEvent(analyticsItem.MetricName, dic);
	}
    /// <summary>
    /// Cancels the request and returns to Menu.
    /// </summary>
    public void GoBackToHub()
    {
        AsmoLogger.Trace("SampleCrossPromoView", "GoBackToHub", null);

        // With no CoreApplication there is no scene transition manager, so the back action does
        // nothing.
        if (AsmodeeNet.Foundation.CoreApplication.Instance == null)
        {
            return;
        }

        CoreApplication.Instance.SceneTransitionManager.DisplayScene("0_ExampleHub", SceneTransitionManager.TransitionType.FadeOutIn, 1f);
    }
}
