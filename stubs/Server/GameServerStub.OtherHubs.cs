// Stand-in for the game server's matchmaking hub (the player's place in the ranked queue, his running games),
// achievements hub (no achievements are kept: an empty answer), in-app purchase hub (purchases always answer
// unpaid, no product is owned or restorable; the reply signals carry no product list), and the game backend's web API commands on the loopback web server:
// api/UploadLogApiCommand (a bug report's log, kept in UploadedLogs), api/MergeKeySetRequestCommand (the account's
// merge key), api/CheckVersionApiCommand (every version is accepted); each answers {"Reply": ..., "ErrorVNext": ...}
// and needs "Authorization: Bearer" with a token of the sign-in service, except the version check.
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.garvoVoApiCommands.Replys;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.IAP;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.Base.garvoVoApiCommands;

namespace ServerStub
{
    /// <summary>A log a client uploaded with a bug report.</summary>
    public sealed class UploadedLog
    {
        public Guid AccountId { get; set; }

        public UploadLogApiCommand Command { get; set; }
    }

    public sealed partial class GameServerStub
    {
        private readonly List<UploadedLog> uploadedLogs = new List<UploadedLog>();

        /// <summary>The logs uploaded so far.</summary>
        public IList<UploadedLog> UploadedLogs
        {
            get
            {
                lock (sync)
                    return uploadedLogs.ToList();
            }
        }

        private void RegisterOtherHubs()
        {
            On(MatchMakingHubName, "MatchMakingRequestInfo", call =>
            {
                var prefix = call.Signal<StringSignal>().String;
                if (string.IsNullOrEmpty(prefix))
                    prefix = call.Prefix;
                var entry = rankedQueue.FirstOrDefault(e => e.AccountId == call.Caller && e.Prefix == prefix);
                return new MatchMakingRequestInfoSignal { MatchMakingQueueRequest = new MatchMakingQueueRequest { RequestedGamesCount = entry == null ? 0 : entry.Count } };
            });

            On(MatchMakingHubName, "MyRunningGamesCount", call =>
            {
                var prefix = call.Signal<StringSignal>().String;
                if (string.IsNullOrEmpty(prefix))
                    prefix = call.Prefix;
                return new IntegerSignal(ListedGames(call.Caller, prefix).Count(sg => !sg.Ended));
            });

            On(AchievementsHubName, "MyAchievementsForGame", call => new AchievementsInfoSignal());

            On(IAPHubName, "ExecuteIAP", call =>
            {
                call.Signal<ExecuteIAPSignal>();
                return new IsSuccessSignal(false);
            });
            On(IAPHubName, "MyIAPs", call =>
            {
                call.Signal<StringSignal>();
                return new IAPsSignal();
            });
            On(IAPHubName, "AvailableIAPs", call =>
            {
                call.Signal<StringSignal>();
                return new IAPsSignal();
            });
            On(IAPHubName, "RestoreIAPs", call =>
            {
                call.Signal<RestoreIAPsSignal>();
                return new EmptySignal();
            });
            On(IAPHubName, "IAPVersion", call =>
            {
                call.Signal<StringSignal>();
                return new IntegerSignal(IAPVersion);
            });
        }

        /// <summary>Puts the game backend's web API commands on the web server.</summary>
        public void AttachTo(LoopbackWebServer web)
        {
            web.Route("api/" + typeof(UploadLogApiCommand).Name, request => Authorized(request, (UploadLogApiCommand command, ServerAccount account) =>
            {
                lock (sync)
                {
                    uploadedLogs.Add(new UploadedLog { AccountId = account.Id, Command = command });
                    Note("log uploaded by " + Describe(account.Id) + ": " + command.BugReport);
                }
                return new EmptyApiReply();
            }));
            web.Route("api/" + typeof(MergeKeySetRequestCommand).Name, request => Authorized(request, (MergeKeySetRequestCommand command, ServerAccount account) =>
            {
                var state = State(account.Id);
                return new MergeKeySetReply { AccountMergeKeySet = new AccountMergeKeySet { AccountName = account.Email, Key = state.MergeKey } };
            }));
            web.Route("api/" + typeof(CheckVersionApiCommand).Name, request =>
            {
                try
                {
                    ServerJson.Read<CheckVersionApiCommand>(request.Body);
                }
                catch (Exception e)
                {
                    return SignInServiceStub.ApiError(400, "The command could not be read: " + e.Message);
                }
                return new WebResponse(200, ServerJson.Write(new ApiReplyWrapper<EmptyApiReply> { Reply = new EmptyApiReply() }));
            });
            web.RoutePrefix("api/", request => SignInServiceStub.ApiError(404, "Unknown command " + request.Path));
        }

        private WebResponse Authorized<TCommand, TReply>(WebRequest request, Func<TCommand, ServerAccount, TReply> handle)
        {
            var account = signIn.ValidateAccessToken(request.BearerToken);
            if (account == null)
                return SignInServiceStub.ApiError(401, request.BearerToken == null ? "Unauthorized: no bearer token" : "Unauthorized: the token is not valid");
            TCommand command;
            try
            {
                command = ServerJson.Read<TCommand>(request.Body);
            }
            catch (Exception e)
            {
                return SignInServiceStub.ApiError(400, "The command could not be read: " + e.Message);
            }
            if (command == null)
                return SignInServiceStub.ApiError(400, "No command");
            return new WebResponse(200, ServerJson.Write(new ApiReplyWrapper<TReply> { Reply = handle(command, account) }));
        }
    }
}
