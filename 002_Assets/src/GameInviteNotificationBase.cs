/*
 * Shows one two-player game invitation taken from a chat notification and lets the player accept
 * or reject it. Init must run first, since it stores the payload that Accept and Reject read. Both
 * send a reply to the game hub. Once the reply completes, they remove the persisted notification
 * and destroy this row after that removal completes. Accepting also moves through the loading and
 * menu transitions into the running game.
 */
using System;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.Profile;
using I2.Loc;
using garvoVo.BaseLogic.garvoVoMessaging;
using UnityEngine;

/// <summary>
/// To inherit from this class the two player game must have been already started
/// </summary>
/// <typeparam name="TGame">The concrete game</typeparam>
/// <typeparam name="TPlayer">The concrete player</typeparam>
/// <typeparam name="TStatistics">The concrete statistics</typeparam>
public class GameInviteNotificationBase<TGame, TPlayer, TStatistics> : MonoBehaviour
    where TGame : IBaseGame<TGame, TPlayer, TStatistics>
    where TPlayer : IBasePlayer<TPlayer, TStatistics>
    where TStatistics : IGameStatistics
{
    public UnityEngine.UI.Text ContentText;
    public UnityEngine.UI.Text DateTimeText;

    [SerializeField]
    public UnityEngine.UI.Button AcceptButton;

    [SerializeField]
    public UnityEngine.UI.Button RejectButton;

    /// <summary>
    /// Set only by Init from the message's Notification; the as cast yields null for any other
    /// notification type.
    /// </summary>
    [NonSerialized]
    private NotifyCustomTwoPlayerGameCreated customgamemessage;

    private ChatThreadMessage message;

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    /// <param name="m">The notification.</param>
    public void Init(ChatThreadMessage m, bool showbuttons)
    {
        this.AcceptButton.gameObject.SetActive(showbuttons);
        this.RejectButton.gameObject.SetActive(showbuttons);
        this.message = m;
        // Shown as a long date in the current culture, without the time.
        this.DateTimeText.text = this.message.TimeUTC.ToLongDateString();
        this.customgamemessage = this.message.Notification as NotifyCustomTwoPlayerGameCreated;
        // The localized template receives the creator's name as argument 0 and the localized game
        // prefix as argument 1.
        this.ContentText.text = string.Format(ScriptLocalization.Get("GameInviteNotification"), this.customgamemessage.CreatorName, ScriptLocalization.Get(this.customgamemessage.GamePrefix));
    }

    /// <summary>
    /// Accepts this instance.
    /// </summary>
    public void Accept()
    {
        MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal(true, this.customgamemessage.GameId)).Done((signal) =>
        {
            Assets._GarvoVoLibs.Net.Net.Social.RemovePersistedNotification(new RemovePersistedNotificationSignal(this.customgamemessage.MessageID, this.customgamemessage.CreatorID)).Done((_) =>
            {
                Destroy(this.gameObject);
            });
            // The transitions start as soon as the reply completes, without waiting for the
            // notification removal. The running game opens only after both transitions finish.
            zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () =>
            {
                zfTransitionQueueManager.Instance.Play("MenuStart", () =>
                {
                    zfMonoBehaviourSingleton<MenuScreenManagerBase<TGame, TPlayer, TStatistics>>.Instance.RunningClicked(this.customgamemessage.GameId);
                });
            });
        });
    }

    /// <summary>
    /// Rejects this instance.
    /// </summary>
    public void Reject()
    {
        MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal(false, this.customgamemessage.GameId)).Done((signal) =>
        {
            Assets._GarvoVoLibs.Net.Net.Social.RemovePersistedNotification(new RemovePersistedNotificationSignal(this.customgamemessage.MessageID, this.customgamemessage.CreatorID)).Done((_) =>
            {
                Destroy(this.gameObject);
            });
        });
    }
}
