using garvoVo.BaseLogic.BaseModel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the replay controls
/// </summary>
public class ReplayManager : zfMonoBehaviourSingleton<ReplayManager>
{
    /// <summary>
    /// Button for pause
    /// </summary>
    [SerializeField]
    private Button PauseButton;

    /// <summary>
    /// Button for play
    /// </summary>
    [SerializeField]
    private Button PlayButton;

    /// <summary>
    /// Button for step
    /// </summary>
    [SerializeField]
    private Button StepButton;

    /// <summary>
    /// Current turn step
    /// </summary>
    public int TurnStepIndex = 0;

    /// <summary>
    /// Actions to do
    /// </summary>
    public int ActionIndex = 0;

    /// <summary>
    /// Shows the controls
    /// </summary>
    /// <param name="show">If set to true shows the controls</param>
    public void ToggleControls(bool show)
    {
        // Visibility follows Playing: during playback only Pause shows, and while paused Play and
        // Step show.
        this.ReplayActive = show;
        this.PauseButton.gameObject.SetActive(show && this.Playing);
        this.PlayButton.gameObject.SetActive(show && !this.Playing);
        this.StepButton.gameObject.SetActive(show && !this.Playing);
    }

    public bool ReplayActive = false;

    public bool Playing = true;

    /// <summary>
    /// Pauses the play.
    /// </summary>
    public void Pause()
    {
        this.Playing = false;
        this.ToggleControls(true);
    }

    /// <summary>
    /// Plays the replay again.
    /// </summary>
    public void Play()
    {
        this.Playing = true;
        this.ToggleControls(true);
        // Resuming triggers one advance right away; this code does not show whether later advances
        // continue on their own.
        zfMonoBehaviourSingleton<MessageManager>.Instance.InteractionAdvanceReplay();
    }

    /// <summary>
    /// Advances single step.
    /// </summary>
    public void Step()
    {
        // Stepping does not change Playing or the buttons, so it is meant to be used while paused.
        zfMonoBehaviourSingleton<MessageManager>.Instance.InteractionAdvanceReplay();
    }
}
