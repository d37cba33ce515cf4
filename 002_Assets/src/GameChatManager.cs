/*
 * Runs the in-game chat panel: it turns submitted input into chat signals for the game hub, shows
 * each message as a copy of a per-player template, and flags unread messages on the chat button. A
 * widescreen layout uses its own content, container, input field and scroll rect in place of the
 * regular ones; it applies whenever the WideScreenScaleController singleton exists and reports
 * IsWideScreen. Setup must run before SendChat, since it supplies the game id, sender id, local
 * index and name, and the canchat flag.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.Profile;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the chats ingame.
/// </summary>
public class GameChatManager : zfMonoBehaviourSingleton<GameChatManager>
{
    /// <summary>
    /// The content transform.
    /// </summary>
    public Transform ContentTransform;

    /// <summary>
    /// Parent for chat rows in widescreen mode; the regular layout uses ContentTransform instead.
    /// </summary>
    public RectTransform wideScreenContent = null;
    public RectTransform wideScreenContainer;
    /// <summary>
    /// Shown by Hide and hidden by Setup, in widescreen mode only.
    /// </summary>
    public GameObject unavailableLabel;

    /// <summary>
    /// The texts for player 1
    /// </summary>
    public GameChatElement Player1ChatElement;

    /// <summary>
    /// The texts for player 2
    /// </summary>
    public GameChatElement Player2ChatElement;

    /// <summary>
    /// The texts for player 3
    /// </summary>
    public GameChatElement Player3ChatElement;

    /// <summary>
    /// The texts for player 4
    /// </summary>
    public GameChatElement Player4ChatElement;

    /// <summary>
    /// The texts for player 5
    /// </summary>
    public GameChatElement Player5ChatElement;

    /// <summary>
    /// The input field.
    /// </summary>
    public InputField InputField;
    public InputField wideScreenInputField = null;

    /// <summary>
    /// The chat scroll rect.
    /// </summary>
    public ScrollRect ChatScrollRect;
    public ScrollRect wideScreenChatScrollRect = null;

    /// <summary>
    /// Indicator if we are shown.
    /// </summary>
    public bool Shown = false;

    /// <summary>
    /// The chat button.
    /// </summary>
    public Button ChatButton;

    /// <summary>
    /// The available char message image.
    /// </summary>
    public Image AvailableCharMessageImage;

    /// <summary>
    /// The local player name
    /// </summary>
    private string localPlayerName;
    /// <summary>
    /// Sent as the Sender of every outgoing chat signal.
    /// </summary>
    private Guid localPlayerId;

    /// <summary>
    /// Used both as the signal's GameId and, as a string, as the chat thread id.
    /// </summary>
    private Guid gameID;

    /// <summary>
    /// Picks the template for the local player's own messages, in the same 0 to 4 range as
    /// AddChat's playerindex.
    /// </summary>
    private int localPlayerIndex;

    /// <summary>
    /// When false, SendChat drops the message after clearing the input instead of sending it.
    /// </summary>
    private bool canchat;
    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public void Start()
    {
        this.Clear();
        // One submit event is shared, so both input fields route their text to SendChat.
        InputField.SubmitEvent onSubmitEvent = new InputField.SubmitEvent();
        onSubmitEvent.AddListener(this.SendChat);

        if (zfMonoBehaviourSingleton<WideScreenScaleController>._ != null && zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen)
        {
            // The widescreen field is wired only if widescreen mode is already reported when Start
            // runs.
            wideScreenInputField.onEndEdit = onSubmitEvent;
        }

        // onEndEdit fires whenever editing ends, including on focus loss, so SendChat also
        // receives text that was not submitted with Enter.
        this.InputField.onEndEdit = onSubmitEvent;
    }

    /// <summary>
    /// Hides this instance.
    /// </summary>
    public void Hide()
    {
        this.Clear();
        this.ChatButton.gameObject.SetActive(false);

        if (zfMonoBehaviourSingleton<WideScreenScaleController>._ != null && zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen)
        {
            this.unavailableLabel.SetActive(true);
            Vector2 sizeDelta = wideScreenContainer.sizeDelta;
            // The container is sized to the controller's screen height minus 5 units, the same as
            // in Setup.
            sizeDelta.y = zfMonoBehaviourSingleton<WideScreenScaleController>._.ScreenHeight - 5f;
            wideScreenContainer.sizeDelta = sizeDelta;
        }
    }

    /// <summary>
    /// Setups the specified localplayername.
    /// </summary>
    /// <param name="localplayername">The localplayername.</param>
    /// <param name="gameID">The gameID.</param>
    /// <param name="localplayerIndex">Index of the localplayer.</param>
    /// <param name="canchat">if set to <c>true</c> [canchat].</param>
    public void Setup(string localplayername, Guid gameID, int localplayerIndex, bool canchat, Guid localPlayerId)
    {
        this.localPlayerName = localplayername;
        this.gameID = gameID;
        this.localPlayerIndex = localplayerIndex;
        this.canchat = canchat;
        this.localPlayerId = localPlayerId;
        // The chat button is shown whenever no widescreen controller exists or it reports a
        // non-widescreen layout.
        this.ChatButton.gameObject.SetActive(zfMonoBehaviourSingleton<WideScreenScaleController>._ == null ||
            !zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen);

        if (zfMonoBehaviourSingleton<WideScreenScaleController>._ != null && zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen)
        {
            this.unavailableLabel.SetActive(false);
            Vector2 sizeDelta = wideScreenContainer.sizeDelta;
            sizeDelta.y = zfMonoBehaviourSingleton<WideScreenScaleController>._.ScreenHeight - 5f;
            wideScreenContainer.sizeDelta = sizeDelta;
        }
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear()
    {
        // Only the current layout's container is emptied. Its children are gathered into a list
        // first and then destroyed.
        List<GameObject> childListObjectList = new List<GameObject>();
        if (zfMonoBehaviourSingleton<WideScreenScaleController>._ != null && zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen)
        {
            foreach (Transform childListTransform in wideScreenContent)
            {
                childListObjectList.Add(childListTransform.gameObject);
            }
        }
        else
        {
            // Build a list of all the objects in the chat window.
            foreach (Transform childListTransform in this.ContentTransform)
            {
                childListObjectList.Add(childListTransform.gameObject);
            }
        }

        // Delete all the objects from the list.
        foreach (GameObject childListObject in childListObjectList)
        {
            // Destroy takes effect at the end of the frame, so the rows remain until then.
            GameObject.Destroy(childListObject);
        }

        // Clearing also resets the unread indicator.
        this.HideAnims();
    }

    /// <summary>
    /// Adds the chat.
    /// </summary>
    /// <param name="content">The content.</param>
    /// <param name="playerindex">The playerindex.</param>
    public void AddChat(string content, int playerindex, string playername, bool shownewmessage)
    {
        // Empty messages never produce a row or an unread signal.
        if (content == string.Empty)
        {
            return;
        }

        if (shownewmessage)
        {
            // Flags the unread message before the row exists; NewChat decides whether the
            // indicator may appear.
            this.NewChat();
        }

        GameObject gamechatelement = null;

        // playerindex must be 0 to 4; each value clones the matching Player1 to Player5 template.
        switch (playerindex)
        {
            case 0:
                gamechatelement = Instantiate(this.Player1ChatElement.gameObject);
                break;

            case 1:
                gamechatelement = GameObject.Instantiate(this.Player2ChatElement.gameObject);
                break;

            case 2:
                gamechatelement = GameObject.Instantiate(this.Player3ChatElement.gameObject);
                break;

            case 3:
                gamechatelement = GameObject.Instantiate(this.Player4ChatElement.gameObject);
                break;

            case 4:
                gamechatelement = GameObject.Instantiate(this.Player5ChatElement.gameObject);
                break;
        }

        //repair everything after the clone
        gamechatelement.transform.SetParent((zfMonoBehaviourSingleton<WideScreenScaleController>._ != null)
                                              && zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen ? wideScreenContent : this.ContentTransform);
        // SetParent keeps the world transform by default, so scale and position are reset to local
        // values here.
        gamechatelement.transform.localScale = new Vector3(1, 1, 1);
        gamechatelement.transform.localPosition = new Vector3(1f, 1f, 1f);
        gamechatelement.GetComponent<GameChatElement>().Init(content, playername);

        // Scrolling waits 0.1 seconds; normalizedPosition (0,0) is the bottom-left end. The
        // regular scroll rect is reset in both layouts.
        Run.After(0.1f, () =>
        {
            if (zfMonoBehaviourSingleton<WideScreenScaleController>._ != null && zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen)
            {
                wideScreenChatScrollRect.normalizedPosition = new Vector2(0, 0f);
            }
            //scroll to bottom
            this.ChatScrollRect.normalizedPosition = new Vector2(0, 0f);
        });
    }

    /// <summary>
    /// Sends the chat.
    /// </summary>
    /// <param name="content">The content.</param>
    public void SendChat(string content)
    {
        // This one fixed text opens the bug report dialog and is neither sent nor shown.
        if (content == "ixmetiasendbug")
        {
            zfMonoBehaviourSingleton<ReportBugManager>.Instance.Show();
            return;
        }

        // Empty text is ignored, such as when a field loses focus without input.
        if (content == string.Empty)
        {
            return;
        }

        // Both fields are cleared before the canchat check, so the text is gone even when sending
        // is refused.
        this.InputField.text = string.Empty;

        if (zfMonoBehaviourSingleton<WideScreenScaleController>._ != null && zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen)
        {
            wideScreenInputField.text = string.Empty;
        }

        if (this.canchat)
        {
            ChatInGameSignal signal = new ChatInGameSignal()
            {
                ChatThreadMessage = new ChatThreadMessage()
                {
                    Sender = localPlayerId,
                    ChatThreadId = this.gameID.ToString(),
                    Message = content
                },
                GameId = this.gameID
            };

            // After the signal goes to the hub, the message is added to the local view at once,
            // without waiting for a result.
            MessageManager.GameHub.ChatInGame(signal);
        }
        else
        {
            _GarvoVoLibs.Db.Log("Dont know who wants to chat");
            return;
        }

        // shownewmessage is false, so the player's own message does not trigger the unread
        // indicator.
        this.AddChat(content, this.localPlayerIndex, this.localPlayerName, false);
    }

    /// <summary>
    /// Called on a new chatmessage.
    /// </summary>
    public void NewChat()
    {
        // The indicator starts only while the chat button is interactable and the chat is not
        // shown. The image and the animator are both optional.
        if (this.ChatButton.interactable && !this.Shown)
        {
            if (this.AvailableCharMessageImage != null)
            {
                this.AvailableCharMessageImage.gameObject.SetActive(true);
            }

            if (this.ChatButton.GetComponent<Animator>() != null)
            {
                this.ChatButton.GetComponent<Animator>().SetBool("Running", true);
            }
        }
    }

    /// <summary>
    /// Hides the animations.
    /// </summary>
    public void HideAnims()
    {
        if (this.AvailableCharMessageImage != null)
        {
            this.AvailableCharMessageImage.gameObject.SetActive(false);
        }

        // Clears the Running flag that NewChat sets.
        if (this.ChatButton.GetComponent<Animator>() != null)
        {
            this.ChatButton.GetComponent<Animator>().SetBool("Running", false);
        }
    }
}
