/*
 * Static helpers that wrap server calls in promises and pass the results to the matching managers:
 * ranked-queue state to NewGameManager, chat threads to ChatThreadsManager, and the open-game
 * count to the online play manager. Every helper returns its own promise, and a failed call
 * rejects it without a reason.
 */
namespace _GarvoVoSharedScripts.Helpers
{
    using Assets._GarvoVoLibs.Net;
    using garvoVo.BaseLogic.Profile;
    using garvoVo.BaseLogic.garvoVoMessaging.Signals;
    using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
    using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
    using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;

    using System.Linq;

    using Assets._GarvoVoSharedScripts.Helpers;
    using Promises;
    using garvoVo.BaseLogic.garvoVoApiCommands.Replys;
    using System;
    using garvoVo.Logic.Base.garvoVoApiCommands;
    using Assets.__garvoVoVNext.Identity.IdentityManager;

    public class NetHelpers
    {
        /// <summary>
        /// Calls Run.Every with 30 and 30; each run reports the online status for the given game
        /// only while SRManager reports being online, and skips the report otherwise.
        /// </summary>
        public static Run CreateReportOnlineTask(string gamePrefix)
        {
            return Run.Every(30, 30, () =>
            {
                if (SRManager._.IsOnline)
                {
                    // Report Online Status
                    Net.Social.ReportOnline(new StringSignal(gamePrefix));
                }
            });
        }

        public static Promise<MatchMakingRequestInfoSignal> CheckIfUserIsInRankedQueue(string gamePrefix)
        {
            var def = new Deferred<MatchMakingRequestInfoSignal>();
            Net.MatchMaking.MatchMakingRequestInfo(new StringSignal(gamePrefix)).Done(signal =>
            {
                // Any requested game count above zero counts as being in the ranked queue; the
                // manager is updated before the promise resolves, so callers see the new state.
                if (signal.MatchMakingQueueRequest.RequestedGamesCount > 0)
                {
                    NewGameManager._.EnterRankedClicked();
                }
                else
                {
                    NewGameManager._.ExitRankedClicked();
                }

                def.Resolve(signal);
            }).Fail(() =>
            {
                def.Reject();
            });
            return def.Promise();
        }

        public static Promise CheckForChatMessages()
        {
            var def = new Deferred();
            Net.Social.MyChatThreadInfosWithFriends(new EmptySignal()).Done(signal =>
            {
                // The chat manager is initialised before the promise resolves.
                ChatThreadsManager._.Init(signal.ChatThreadWithFriendInfos);
                def.Resolve();
            }).Fail(() =>
            {
                def.Reject();
            });
            return def.Promise();
        }

        public static Promise CheckForOpenGamesWhereItIsMyTurn()
        {
            var def = new Deferred();
            // The returned promise is rejected on failure and resolved once the open online
            // games count has been set.
            MessageManager.GameHub.MyRunningGamesWithMyTurnCount(new EmptySignal()).Done(signal =>
            {
                //check if new open games are added
                Net.Social.RequestNotificationsThreadForUser(new StringSignal(garvoVoIdentityManagervNext._.GamePrefix)).Done(ct =>
                {
                    // Counts unread game-created notifications for the current game; for example 2
                    // my-turn games plus 1 such notification gives 3 open games.
                    var count = ct.ChatThread.ChatMessages.Count(msg => msg.Notification != null && msg.Notification.GamePrefix == garvoVoIdentityManagervNext._.GamePrefix && msg.Notification.MessageType == "garvoVo.BaseLogic.garvoVoMessaging.NotifyCustomTwoPlayerGameCreated");
                    BaseManagerHolder.OnlinePlayManager.SetOpenOnlineGames(signal.Integer + count);
                    def.Resolve();

                }).Fail(() =>
                {
                    // If the notification thread cannot be loaded, only the server count is used
                    // and the promise still resolves.
                    BaseManagerHolder.OnlinePlayManager.SetOpenOnlineGames(signal.Integer);
                    def.Resolve();
                });

            }).Fail(() =>
            {
                def.Reject();
            });
            return def.Promise();
        }

        public static Promise<MergeKeySetReply> AccountMergeInfos()
        {
            var def = new Deferred<MergeKeySetReply>();
            // Resolves with the reply taken out of its wrapper and rejects without the wrapper.
            WebServiceHelper.Instance.ApiCall<MergeKeySetReply, MergeKeySetRequestCommand>(new MergeKeySetRequestCommand(), true).Done(wrapper =>
            {
                def.Resolve(wrapper.Reply);
            }).Fail((ApiReplyWrapper<MergeKeySetReply> wrapper) =>
            {
                def.Reject();
            });
            return def.Promise();
        }
    }
}
