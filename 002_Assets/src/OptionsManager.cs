using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The options screen: the game speed (a step kept in PlayerPrefs, applied as the time scale, so
/// tweens and timed steps run faster) and the links to the EULA, the privacy policy and the terms
/// of use.
/// </summary>
public class OptionsManager : zfMonoBehaviourSingleton<OptionsManager>
{
    private const string SpeedKey = "GameSpeed";

    [Header("Game speed")]
    [Tooltip("Time scale of each speed step; step 0 is normal speed.")]
    public float[] SpeedFactors = { 1f, 1.5f, 2f };
    [Tooltip("One toggle per speed step, in the same order.")]
    public Toggle[] SpeedToggles;

    [Header("Legal documents")]
    public string EulaUrl = "https://www.gamepublisher.example/eula";
    public string PrivacyUrl = "https://www.gamepublisher.example/privacy";
    public string TermsOfUseUrl = "https://www.gamepublisher.example/terms";

    private bool updatingToggles;

    private void Start()
    {
        if (SpeedToggles != null)
        {
            for (int i = 0; i < SpeedToggles.Length; i++)
            {
                if (SpeedToggles[i] == null)
                    continue;
                // The closure needs its own copy of the step index.
                int step = i;
                SpeedToggles[i].onValueChanged.AddListener(on =>
                {
                    if (on && !updatingToggles)
                        SetSpeed(step);
                });
            }
        }
        SetSpeed(-1);
    }

    /// <summary>
    /// Sets and stores the speed step; a negative step applies the stored one again (normal speed
    /// when none is stored). Steps beyond the last one take the last.
    /// </summary>
    public void SetSpeed(int speed)
    {
        if (speed < 0)
            speed = PlayerPrefs.GetInt(SpeedKey, 0);
        if (SpeedFactors == null || SpeedFactors.Length == 0)
        {
            Time.timeScale = 1f;
            return;
        }
        speed = Mathf.Clamp(speed, 0, SpeedFactors.Length - 1);
        PlayerPrefs.SetInt(SpeedKey, speed);
        Time.timeScale = SpeedFactors[speed];

        if (SpeedToggles == null)
            return;
        // Setting isOn raises the toggles' events; they must not set the speed again meanwhile.
        updatingToggles = true;
        for (int i = 0; i < SpeedToggles.Length; i++)
        {
            if (SpeedToggles[i] != null)
                SpeedToggles[i].isOn = i == speed;
        }
        updatingToggles = false;
    }

    public void EulaButtonClicked()
    {
        Application.OpenURL(EulaUrl);
    }

    public void PrivacyButtonClicked()
    {
        Application.OpenURL(PrivacyUrl);
    }

    public void TermsOfUseButtonClicked()
    {
        Application.OpenURL(TermsOfUseUrl);
    }
}
