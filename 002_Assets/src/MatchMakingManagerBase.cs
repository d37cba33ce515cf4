/*
 * Abstract generic base for matchmaking managers that subscribes to matchmaking stream messages
 * through LPManager and reacts to each one. A joined-queue message syncs the server time, a
 * created-game message goes to the callback given through SetCallBacks, a cancel message shows a
 * blocker, and a start-game message can open the game. Handlers are added in Start, removed in
 * OnDisable, and added again in OnEnable, with the streamListeners list keeping the exact
 * delegates for removal.
 */
using System;
using System.Collections.Generic;
using _GarvoVoSharedScripts.Helpers;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using UnityEngine;
using Assets.__garvoVoVNext.Identity.IdentityManager;

public abstract class MatchMakingManagerBase<T, Q, R> : zfMonoBehaviourSingleton<MatchMakingManagerBase<T, Q, R>>
        where T : IBaseGame<T, Q, R>
        where Q : IBasePlayer<Q, R>
        where R : IGameStatistics
{
    /// <summary>
    /// Must be set through SetCallBacks before a created-game message arrives, because the handler
    /// invokes it without a null check.
    /// </summary>
    protected Action<garvoVoMessageBase> gameFoundCallbackAction;

    protected Action<Guid> gameCancelCallbackAction;

    void Start()
    {
        // Create an EventHandler to capture stream events

        this.RegisterStreamListeners();
    }


    /// <summary>
    /// Starts true because Unity calls OnEnable before Start on first activation; this keeps the
    /// first registration in Start and prevents adding every handler twice.
    /// </summary>
    private bool listenersInitialized = true;

    /// <summary>The stream handlers this manager added; OnDisable takes them off again.</summary>
    private readonly List<KeyValuePair<Type, EventHandler<LPManager.FeedMessageArgs>>> streamListeners = new List<KeyValuePair<Type, EventHandler<LPManager.FeedMessageArgs>>>();

    void OnEnable()
    {

        // OnDisable took the handlers off, so each enable adds them once.
        if (!this.listenersInitialized)
        {
            this.RegisterStreamListeners();
            this.listenersInitialized = true;
        }

    }

    /// <summary>
    /// LPManager._ can be null here, for example when objects are being destroyed, so removal is
    /// skipped; the list is cleared in both cases so the next registration starts fresh.
    /// </summary>
    void OnDisable()
    {
        this.listenersInitialized = false;
        if (LPManager._ != null)
            foreach (var listener in this.streamListeners)
                LPManager._.RemoveListener(listener.Key, listener.Value);
        this.streamListeners.Clear();
    }

    /// <summary>
    /// Each handler is a new lambda, so removal works only with the same delegate instance;
    /// recording the pair here is what lets OnDisable remove it.
    /// </summary>
    private void Listen(Type type, EventHandler<LPManager.FeedMessageArgs> handler)
    {
        this.streamListeners.Add(new KeyValuePair<Type, EventHandler<LPManager.FeedMessageArgs>>(type, handler));
        LPManager._.AddListener(type, handler);
    }

    /// <summary>
    /// Always asks the server for a single game.
    /// </summary>
    public void JoinMatchMakingQueue()
    {
        // Join Queue
        MessageManager.GameHub.JoinQueue(new JoinQueueSignal() { GameRequestCount = 1 });
    }

    public abstract void InvitePlayerForGame(string playerid);

    /// <summary>
    /// Both actions are replaced on every call; only the latest pair is invoked.
    /// </summary>
    public void SetCallBacks(Action<garvoVoMessageBase> callbackActionGameCreated, Action<Guid> cancelCallback)
    {
        this.gameFoundCallbackAction = callbackActionGameCreated;
        this.gameCancelCallbackAction = cancelCallback;
    }

    protected void RegisterStreamListeners()
    {
        Listen(typeof(MatchMakingQueueJoinedStreamMessage), (sender, msg) =>
        {
            var foundMatch = msg.Message as MatchMakingQueueJoinedStreamMessage;
            // The message's server time is stored as UTC so later time comparisons use one clock.
            ServerTimeHolder._.Time = foundMatch.ServerTime.ToUniversalTime();
            NetHelpers.CheckIfUserIsInRankedQueue(garvoVoIdentityManagervNext._.GamePrefix);
        });

        Listen(typeof(MatchMakedGameCreatedStreamMessage), (sender, msg) =>
        {
            var createdMatch = msg.Message as MatchMakedGameCreatedStreamMessage;
            // After the callback, the count of open games where it is the player's turn is
            // refreshed.
            this.gameFoundCallbackAction(createdMatch);
            NetHelpers.CheckForOpenGamesWhereItIsMyTurn();
        });

        Listen(typeof(MatchmakingCanceledStreamMessage), (sender, msg) =>
        {
            var cancelMessage = msg.Message as MatchmakingCanceledStreamMessage;
            // A user count of zero means nobody was matched: the blocker's button runs the cancel
            // callback with the game id, and the close button appears only while QuitButton.Hours4
            // is above zero.
            if (cancelMessage.UserCount == 0)
            {
                LoadingBlockerManager._.ShowBlock(I2.Loc.ScriptLocalization.Get("MatchMakingAborted"),
                    I2.Loc.ScriptLocalization.Get("OkAndNeverMore"),
                    () => { this.gameCancelCallbackAction(cancelMessage.GameId); }, closeButton: garvoVoIdentityManagervNext._.QuitButton.Hours4 > 0);

            }
            else
            {
                // With at least one matched user, the count is formatted into the localized text,
                // for example 2 fills the {0} placeholder.
                LoadingBlockerManager._.ShowClosableBlock(
                    string.Format(I2.Loc.ScriptLocalization.Get("MatchMakingIncomplete"), cancelMessage.UserCount),
                    0f);
            }
        });

        Listen(typeof(StartGameStreamMessage), (sender, msg) =>
        {
            var startGameMessage = (StartGameStreamMessage)msg.Message;

            // if notification page is open, switch automatically to the new game
            if (OnlinePlayManagerBase<T, Q, R>._.gameObject.GetComponent<CanvasGroup>().alpha > 0)
            {
                // delay this by 1 sec, to let the notificationmsg be displayed
                Run.After(1f, () =>
                {
                    // The coroutine runs on this manager, not on the play manager, so it stops if
                    // this object is disabled or destroyed.
                    this.StartCoroutine(OnlinePlayManagerBase<T, Q, R>._.Init(startGameMessage.GameId));
                });
            }

            // The notification is added whether or not the play screen is open; clicking it opens
            // the game from the menu.
            NotificationsManager._.NewNotification("New Game started!", () =>
            {
                MenuScreenManagerBase<T, Q, R>._.RunningClicked(startGameMessage.GameId);
            });

            // update rank queue status
            Run.After(1f, () =>
            {
                NetHelpers.CheckIfUserIsInRankedQueue(garvoVoIdentityManagervNext._.GamePrefix);
            });
        });
    }

}
