/*
 * Drives the tutorial menu. Init greys out each of five images whose PlayerPrefs flag, Tutorial0
 * to Tutorial4, equals 1, and selects the first focus button when a joystick is connected.
 * StartTutorial0 to StartTutorial3 stop the theme, start game music and hand tutorial 0 to 3 to
 * the ToLoadingScreen transition. StartTutorial4 and StartTutorial5 only play a click and open
 * rule documents in a browser. CloseScoringInfo plays the scoring panel's Exit transition.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TutorialMenuManager : zfMonoBehaviourSingleton<TutorialMenuManager>
{
	public Image TutorialImage0;
	public Image TutorialImage1;
	public Image TutorialImage2;
	public Image TutorialImage3;
	public Image TutorialImage4;

	public Button FocusButton0;

	public zfUGUITweener scoringInfo;

	public void Init()
	{
		// A missing key reads as 0. An image is only greyed when its flag is exactly 1; any other
		// value leaves its colour as it is.
		if (PlayerPrefs.GetInt("Tutorial0", 0) == 1)
		{
			TutorialImage0.color = new Color(0.5f, 0.5f, 0.5f);
		}
		if (PlayerPrefs.GetInt("Tutorial1", 0) == 1)
		{
			TutorialImage1.color = new Color(0.5f, 0.5f, 0.5f);
		}
		if (PlayerPrefs.GetInt("Tutorial2", 0) == 1)
		{
			TutorialImage2.color = new Color(0.5f, 0.5f, 0.5f);
		}
		if (PlayerPrefs.GetInt("Tutorial3", 0) == 1)
		{
			TutorialImage3.color = new Color(0.5f, 0.5f, 0.5f);
		}
		if (PlayerPrefs.GetInt("Tutorial4", 0) == 1)
		{
			TutorialImage4.color = new Color(0.5f, 0.5f, 0.5f);
		}
		// With a controller connected, this initial selection gives navigation a starting point.
		// Without one, nothing is selected here.
		if (Input.GetJoystickNames().Length > 0 && FocusButton0 != null)
		{
			EventSystem.current.SetSelectedGameObject(FocusButton0.gameObject);
		}

	}

	public void StartTutorial0()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
		MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
		// DisplayStartTutorial runs from the callback given to the transition, not at once.
		zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () => MessageManager.Instance.DisplayStartTutorial(0));
	}

	public void StartTutorial1()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
		MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
		zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () => MessageManager.Instance.DisplayStartTutorial(1));

	}

	public void StartTutorial2()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
		MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
		zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () => MessageManager.Instance.DisplayStartTutorial(2));

	}

	public void StartTutorial3()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
		MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
		zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () => MessageManager.Instance.DisplayStartTutorial(3));
	}

	public void StartTutorial4()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
		Application.OpenURL("http://www.gamepublisher.example/Stockpile_Rules.pdf");
	}

	public void StartTutorial5()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
		Application.OpenURL("http://www.gamepublisher.example/Continuing_Corruption_Rules.pdf");
    }

    public void CloseScoringInfo()
    {
        scoringInfo.StartTransition("Exit");
    }
}
