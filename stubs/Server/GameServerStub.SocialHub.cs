// Stand-in for the game server's social hub (garvoVoSocialHub, shared by all games): profiles, friends and friend
// requests (streamed to the other side as NotifyFriendRequest / NotifyFriendRequestAnswer /
// NotifyRemovedFromFriendList), chat threads with friends, the notifications thread (game invitations), replays of
// ended games, online reports, the privacy consent and the test reset.
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.PrivacyPolicy;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.Logic.SXP.Model;

namespace ServerStub
{
    public sealed partial class GameServerStub
    {
        private readonly Dictionary<string, ChatThread> friendThreads = new Dictionary<string, ChatThread>(StringComparer.Ordinal);

        private void RegisterSocialHub()
        {
            const string hub = SocialHubName;

            // The first call of a connection (SRManager's proof): notes the player online in the game.
            On(hub, "ReportOnline", call =>
            {
                var prefix = call.Signal<StringSignal>().String;
                if (!string.IsNullOrEmpty(prefix))
                    call.Connection.GamePrefix = prefix;
                var state = RequireState(call.Caller);
                var now = Clock();
                state.LastOnlineGlobalUtc = now;
                state.LastOnlineByPrefix[call.Connection.GamePrefix] = now;
                if (!state.Games.Contains(call.Connection.GamePrefix))
                    state.Games.Add(call.Connection.GamePrefix);
                return new EmptySignal();
            });

            On(hub, "MyProfile", call => new AccountInfoSignal { AccountInfo = AccountInfo(call.Caller) });

            On(hub, "Profile", call =>
            {
                var id = call.Signal<GuidSignal>().Guid;
                return new AccountInfoSignal { AccountInfo = AccountInfo(id == Guid.Empty ? call.Caller : id) };
            });

            // An account's friend list, pending requests included (Guid.Empty: the caller's).
            On(hub, "Friends", call =>
            {
                var id = call.Signal<GuidSignal>().Guid;
                var state = RequireState(id == Guid.Empty ? call.Caller : id);
                return new FriendsSignal { Friends = state.Friends.Select(p => FriendEntry(p.Key, p.Value)).ToList() };
            });

            // Asks FriendInfo.garvoVoAccountID to be friends (or accepts his earlier request); false: refused.
            On(hub, "PublishFriendRequest", call =>
            {
                var signal = call.Signal<FriendInfoSignal>();
                var target = signal.FriendInfo == null ? Guid.Empty : signal.FriendInfo.garvoVoAccountID;
                var me = RequireState(call.Caller);
                var other = target == Guid.Empty ? null : State(target);
                if (other == null || target == call.Caller || other.Blocked.Contains(call.Caller))
                    return new BoolSignal(false);

                FriendLink mine;
                if (me.Friends.TryGetValue(target, out mine))
                {
                    if (mine.AcceptedSelf)
                        return new BoolSignal(true);
                    // He asked first: this request accepts his.
                    mine.AcceptedSelf = true;
                    other.Friends[call.Caller] = new FriendLink { AcceptedSelf = true, AcceptedOther = true };
                    Push(target, new NotifyFriendRequestAnswer { FriendInfo = FriendEntry(call.Caller, other.Friends[call.Caller]), MessageID = Guid.NewGuid() }, call.Outbox);
                    return new BoolSignal(true);
                }
                me.Friends[target] = new FriendLink { AcceptedSelf = true, AcceptedOther = false };
                other.Friends[call.Caller] = new FriendLink { AcceptedSelf = false, AcceptedOther = true };
                Push(target, new NotifyFriendRequest { FriendInfo = FriendEntry(call.Caller, other.Friends[call.Caller]), MessageID = Guid.NewGuid() }, call.Outbox);
                return new BoolSignal(true);
            });

            On(hub, "AnswerFriendRequest", call =>
            {
                var signal = call.Signal<AnswerFriendRequestSignal>();
                var me = RequireState(call.Caller);
                var other = RequireState(signal.FriendId);
                FriendLink mine;
                if (!me.Friends.TryGetValue(signal.FriendId, out mine) || mine.AcceptedSelf || !mine.AcceptedOther)
                    throw new HubRefusal("No friend request from " + signal.FriendId);
                if (signal.Accept)
                {
                    mine.AcceptedSelf = true;
                    other.Friends[call.Caller] = new FriendLink { AcceptedSelf = true, AcceptedOther = true };
                    Push(signal.FriendId, new NotifyFriendRequestAnswer { FriendInfo = FriendEntry(call.Caller, other.Friends[call.Caller]), MessageID = Guid.NewGuid() }, call.Outbox);
                }
                else
                {
                    me.Friends.Remove(signal.FriendId);
                    other.Friends.Remove(call.Caller);
                    if (signal.Block)
                        me.Blocked.Add(signal.FriendId);
                    Push(signal.FriendId, new NotifyFriendRequestAnswer { FriendInfo = FriendEntry(call.Caller, new FriendLink { AcceptedSelf = true, AcceptedOther = false }), MessageID = Guid.NewGuid() }, call.Outbox);
                }
                return new EmptySignal();
            });

            On(hub, "RemoveFriend", call =>
            {
                var id = call.Signal<GuidSignal>().Guid;
                var me = RequireState(call.Caller);
                if (!me.Friends.Remove(id))
                    return new EmptySignal();
                var other = State(id);
                if (other != null && other.Friends.Remove(call.Caller))
                    Push(id, new NotifyRemovedFromFriendList { FriendInfo = FriendEntry(call.Caller, new FriendLink()), MessageID = Guid.NewGuid() }, call.Outbox);
                return new EmptySignal();
            });

            // One thread per accepted friend: its id, the friend, the last message.
            On(hub, "MyChatThreadInfosWithFriends", call =>
            {
                var me = RequireState(call.Caller);
                var reply = new ChatThreadInfosWithFriendsSignal();
                foreach (var pair in me.Friends.Where(p => p.Value.AcceptedSelf && p.Value.AcceptedOther))
                {
                    var thread = FriendThread(call.Caller, pair.Key);
                    reply.ChatThreadWithFriendInfos.Add(new ChatThreadWithFriendInfo
                    {
                        ChatThreadId = thread.ChatThreadId,
                        FriendInfo = FriendEntry(pair.Key, pair.Value),
                        LastMessage = thread.ChatMessages.LastOrDefault(),
                        UnreadMessages = 0
                    });
                }
                return reply;
            });

            // The caller's notifications thread (all games: each notification names its GamePrefix).
            On(hub, "RequestNotificationsThreadForUser", call =>
            {
                var me = RequireState(call.Caller);
                return new ChatThreadSignal
                {
                    ChatThread = new ChatThread { ChatThreadId = NotificationsThreadId(call.Caller), ChatMessages = me.Notifications.ToList() }
                };
            });

            On(hub, "RemovePersistedNotification", call =>
            {
                var signal = call.Signal<RemovePersistedNotificationSignal>();
                RequireState(call.Caller).Notifications.RemoveAll(m => m.Notification != null && m.Notification.MessageID == signal.MessageID);
                return new EmptySignal();
            });

            // The replay of an ended game the caller played (Replay null: none, or removed from his account).
            On(hub, "ConcreteReplay", call =>
            {
                var id = call.Signal<GuidSignal>().Guid;
                ServerGame sg;
                var me = RequireState(call.Caller);
                if (!games.TryGetValue(id, out sg) || !sg.Ended || !sg.Humans.Contains(call.Caller) || me.RemovedReplays.Contains(id))
                    return new ConcreteReplaySignal();
                return new ConcreteReplaySignal { Replay = Replay(sg) };
            });

            On(hub, "RemoveReplayFromAccount", call =>
            {
                var signal = call.Signal<RemoveReplayFromAccountSignal>();
                RequireState(call.Caller).RemovedReplays.Add(signal.GameId);
                return new EmptySignal();
            });

            On(hub, "SignPrivacyPolicy", call =>
            {
                RequireState(call.Caller).Consent = call.Signal<SignPrivacyPolicySignal>();
                return new EmptySignal();
            });

            // Resets the caller's data for the game: statistics and rank, queue places, the game's notifications,
            // ended games (archived). Friends and running games stay.
            On(hub, "UnitTestInit", call =>
            {
                var prefix = call.Signal<StringSignal>().String;
                if (string.IsNullOrEmpty(prefix))
                    prefix = call.Prefix;
                var me = RequireState(call.Caller);
                me.Statistics.Remove(prefix);
                me.RankedGamesEnded.Remove(prefix);
                me.Notifications.RemoveAll(m => m.Notification != null && m.Notification.GamePrefix == prefix);
                rankedQueue.RemoveAll(e => e.AccountId == call.Caller && e.Prefix == prefix);
                fastQueue.RemoveAll(e => e.AccountId == call.Caller && e.Prefix == prefix);
                foreach (var sg in games.Values.Where(g => g.Prefix == prefix && g.Ended && g.Humans.Contains(call.Caller)))
                    sg.ArchivedBy.Add(call.Caller);
                return new EmptySignal();
            });
        }

        internal static string NotificationsThreadId(Guid accountId)
        {
            return "notifications-" + accountId.ToString("N");
        }

        private ChatThread FriendThread(Guid a, Guid b)
        {
            var first = a.CompareTo(b) < 0 ? a : b;
            var second = first == a ? b : a;
            var id = "friends-" + first.ToString("N") + "-" + second.ToString("N");
            ChatThread thread;
            if (!friendThreads.TryGetValue(id, out thread))
            {
                thread = new ChatThread { ChatThreadId = id };
                friendThreads[id] = thread;
            }
            return thread;
        }

        /// <summary>The public profile of an account, or of an AI seat.</summary>
        private garvoVoAccountInfo AccountInfo(Guid id)
        {
            var account = signIn.FindAccount(id);
            if (account == null)
            {
                var seat = FindSeat(id);
                if (seat == null)
                    throw new HubRefusal("Unknown account " + id);
                return new garvoVoAccountInfo { garvoVoId = id, DisplayName = seat.Name, ProfilePicUrl = seat.ImageUrl, GamesInfo = new GamesInfo() };
            }
            return new garvoVoAccountInfo
            {
                garvoVoId = id,
                DisplayName = account.DisplayName,
                ProfilePicUrl = account.ProfilePicUrl,
                GamesInfo = GamesInfoOf(id)
            };
        }

        private GamesInfo GamesInfoOf(Guid id)
        {
            var state = State(id);
            if (state == null)
                return new GamesInfo();
            return new GamesInfo
            {
                LastOnlineGlobalUTC = DateTime.SpecifyKind(state.LastOnlineGlobalUtc, DateTimeKind.Utc),
                LastOnlineSpecificGameUTC = state.LastOnlineByPrefix.ToDictionary(p => p.Key, p => DateTime.SpecifyKind(p.Value, DateTimeKind.Utc)),
                Games = state.Games.ToList()
            };
        }

        /// <summary>The friend as the owner of the list sees him.</summary>
        private FriendInfo FriendEntry(Guid friendId, FriendLink link)
        {
            var account = signIn.FindAccount(friendId);
            return new FriendInfo
            {
                garvoVoAccountID = friendId,
                DisplayName = account == null ? null : account.DisplayName,
                ProfilePicUrl = account == null ? null : account.ProfilePicUrl,
                IsAI = false,
                AcceptedSelf = link.AcceptedSelf,
                AcceptedOther = link.AcceptedOther,
                GamesInfo = GamesInfoOf(friendId)
            };
        }

        private GameReplayData Replay(ServerGame sg)
        {
            var game = sg.Game;
            var elo = game.NetworkGameInfos.EloMatchResults ?? new List<garvoVo.BaseLogic.Mechanics.ELO_Rating.ELOMatchResult>();
            return new GameReplayData
            {
                GameId = sg.Id,
                PlayerDict = sg.Seats.ToDictionary(s => s.Id, s => new ReplayPlayerInfo
                {
                    Name = s.Name,
                    ProfilePic = s.ImageUrl,
                    Elo = elo.Where(r => r.AccountId == s.Id).Select(r => r.RankingPoints).DefaultIfEmpty(-1).First()
                }),
                PlayerOrder = game.PlayerGuidsSorted.ToList(),
                AdditionalGameData = RebuildData(sg),
                GameStartTime = game.MetaGameInfos.GameStartDate,
                GameEndTime = sg.EndedUtc ?? Clock(),
                Version = game.NetworkGameInfos.Version,
                TurnSteps = game.TurnSteps
            };
        }

        /// <summary>A friendship set up directly (for a host or a test; both sides accepted).</summary>
        public void MakeFriends(Guid a, Guid b)
        {
            lock (sync)
            {
                if (a == b)
                    throw new HubRefusal("An account cannot befriend itself");
                RequireState(a).Friends[b] = new FriendLink { AcceptedSelf = true, AcceptedOther = true };
                RequireState(b).Friends[a] = new FriendLink { AcceptedSelf = true, AcceptedOther = true };
            }
        }
    }
}
