using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A panel over the whole UI that blocks input while something loads or until a message is
/// acknowledged: a text, an optional action button (shown at once or after a delay, e.g. a
/// Cancel that appears only when loading takes long) and an optional close button. The action
/// button hides the block and then runs its action; HideBlock hides it from code. Showing a new
/// block replaces the one shown.
/// </summary>
public class LoadingBlockerManager : zfMonoBehaviourSingleton<LoadingBlockerManager>
{
    [Tooltip("The blocking panel; a child, so that this singleton stays active while the panel is hidden.")]
    [SerializeField] private GameObject blocker;
    [SerializeField] private Text messageText;
    [SerializeField] private Button actionButton;
    [SerializeField] private Text actionButtonText;
    [SerializeField] private Button closeBlockButton;

    private Action buttonAction;
    private bool listenersAdded;
    // Counts the blocks shown and hidden, so a delayed button only appears on the block it was meant for.
    private int blockVersion;

    public void ShowBlock(string text, string buttonText = null, Action onButton = null, float buttonDelay = 0f, bool closeButton = false)
    {
        bool hasButton = buttonText != null || onButton != null;
        Show(text, buttonText, onButton, hasButton, buttonDelay, closeButton, 0f);
    }

    /// <summary>
    /// Shows a message that only the close button takes away; the button appears after closeDelay
    /// seconds.
    /// </summary>
    public void ShowClosableBlock(string text, float closeDelay)
    {
        Show(text, null, null, false, 0f, true, closeDelay);
    }

    public void HideBlock()
    {
        blockVersion++;
        buttonAction = null;
        Panel.SetActive(false);
    }

    private void Show(string text, string buttonText, Action onButton, bool hasButton, float buttonDelay, bool hasClose, float closeDelay)
    {
        AddListeners();
        int version = ++blockVersion;
        buttonAction = onButton;

        Panel.SetActive(true);
        if (messageText != null)
            messageText.text = text ?? string.Empty;
        if (actionButtonText != null)
            actionButtonText.text = buttonText ?? string.Empty;

        ShowButton(actionButton, hasButton, buttonDelay, version);
        ShowButton(closeBlockButton, hasClose, closeDelay, version);
    }

    private void ShowButton(Button button, bool show, float delay, int version)
    {
        if (button == null)
            return;
        button.gameObject.SetActive(show && delay <= 0f);
        if (show && delay > 0f)
        {
            Run.After(delay, () =>
            {
                if (version == blockVersion)
                    button.gameObject.SetActive(true);
            });
        }
    }

    private void ActionClicked()
    {
        // Hidden first, so that a block the action shows stays up.
        var action = buttonAction;
        HideBlock();
        if (action != null)
            action();
    }

    private void AddListeners()
    {
        if (listenersAdded)
            return;
        listenersAdded = true;
        if (actionButton != null)
            actionButton.onClick.AddListener(ActionClicked);
        if (closeBlockButton != null)
            closeBlockButton.onClick.AddListener(HideBlock);
    }

    private GameObject Panel
    {
        get { return blocker != null ? blocker : gameObject; }
    }
}
