/*
 * Show clears the description and re-enables Send before showing the panel, wiring the buttons on
 * its first call. SendClicked takes the open game's id and the parameter prefix, falling back to
 * Guid.Empty and an empty string when their singletons are missing, then locks Send and starts the
 * upload. Success hides the panel; failure unlocks Send so the player can retry. Both outcomes go
 * through Inform, which writes to the log when there is no loading blocker.
 */
using System;
using _GarvoVoLibs;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bug report panel (opened from the game chat): the player describes the problem and Send
/// uploads it with the client's recent log (and, for a game of this device, the game itself)
/// through Db.TryUploadLog for the open game; the outcome is shown on the loading block. Cancel
/// closes the panel.
/// </summary>
public class ReportBugManager : zfMonoBehaviourSingleton<ReportBugManager>
{
    [Tooltip("The panel; this object when unset.")]
    public GameObject Panel;
    public InputField DescriptionInput;
    public Button SendButton;
    public Button CancelButton;

    /// <summary>
    /// Without this guard, each Show would add SendClicked and Hide to onClick again, so one click
    /// would start several uploads.
    /// </summary>
    private bool listenersAdded;
    /// <summary>
    /// Set from the start of an upload until its Done or Fail runs; while it is set, SendClicked
    /// returns at once, so repeated clicks cannot start a second upload.
    /// </summary>
    private bool sending;

    public void Show()
    {
        AddListeners();
        if (DescriptionInput != null)
            DescriptionInput.text = string.Empty;
        if (SendButton != null)
            SendButton.interactable = true;
        Shown.SetActive(true);
    }

    public void Hide()
    {
        Shown.SetActive(false);
    }

    public void SendClicked()
    {
        if (sending)
            return;
        var description = DescriptionInput != null ? DescriptionInput.text : string.Empty;
        var holder = zfMonoBehaviourSingleton<GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>>.Instance;
        var gameId = holder != null ? holder.CurrentGameGuid : Guid.Empty;
        var parameters = zfMonoBehaviourSingleton<ParameterHolder>.Instance;
        var prefix = parameters != null ? parameters.Prefix : string.Empty;

        // Set before the call so that a click arriving while the upload runs is ignored.
        sending = true;
        if (SendButton != null)
            SendButton.interactable = false;
        Db.TryUploadLog(gameId, description, prefix, false)
            .Done(result =>
            {
                sending = false;
                Hide();
                Inform(ScriptLocalization.Get("Thank you, your bug report was sent"));
            })
            .Fail(error =>
            {
                // Cleared on failure too, or Send would stay blocked for the life of this object.
                sending = false;
                if (SendButton != null)
                    SendButton.interactable = true;
                Inform(ScriptLocalization.Get("The bug report could not be sent") + (string.IsNullOrEmpty(error) ? string.Empty : ": " + error));
            });
    }

    private static void Inform(string text)
    {
        var blocker = LoadingBlockerManager.Instance;
        if (blocker != null)
            blocker.ShowBlock(text, ScriptLocalization.Get("Ok"), () => { });
        else
            Db.Log(text);
    }

    private void AddListeners()
    {
        if (listenersAdded)
            return;
        listenersAdded = true;
        if (SendButton != null)
            SendButton.onClick.AddListener(SendClicked);
        if (CancelButton != null)
            CancelButton.onClick.AddListener(Hide);
    }

    private GameObject Shown
    {
        get { return Panel != null ? Panel : gameObject; }
    }
}
