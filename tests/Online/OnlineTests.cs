using System;
using System.Linq;
using Assets.__garvoVoVNext.Token;
using Assets._GarvoVoLibs.Net;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.IAP;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using Xunit;

namespace Tests.Online
{
    /// <summary>
    /// The client's online jobs through its own classes against the server and sign-in stand-ins.
    /// </summary>
    [Collection("Engine")]
    public class OnlineTests : IDisposable
    {
        private readonly OnlineClient client = new OnlineClient();

        public void Dispose()
        {
            client.Dispose();
        }

        [Fact]
        public void A_new_player_is_registered_signed_in_and_connected_and_a_wrong_password_is_refused()
        {
            var me = client.LogIn();

            Assert.NotEqual(Guid.Empty, me);
            Assert.True(SRManager.Instance.IsOnline);
            Assert.Equal(me, client.Get(Net.Social.MyProfile(new EmptySignal()), "my profile").AccountInfo.garvoVoId);
            var tokens = new TokenClient(client.Server.BaseUrl + "connect/token", ParameterHolder.Instance.ClientId, ParameterHolder.Instance.ClientSecret);
            Assert.True(client.Fails(tokens.RequestResourceOwnerPasswordAsync(client.Identity.MyUserName, "wrong", "offline_access"), "sign in with a wrong password"));
        }

        [Fact]
        public void An_invited_player_accepts_and_the_other_players_end_turn_reaches_his_copy_of_the_game()
        {
            var me = client.LogIn();
            var other = new OtherPlayer(client.Server, "other@players.example");
            client.Server.Game.MakeFriends(me, other.Id);
            var gameId = client.Server.Game.CreateCustomGame(other.Id, new[] { me });

            var invitations = client.Get(Net.Social.RequestNotificationsThreadForUser(new StringSignal("sxp")), "my notifications");
            Assert.Contains(invitations.ChatThread.ChatMessages, m => m.Notification is garvoVo.BaseLogic.garvoVoMessaging.NotifyCustomTwoPlayerGameCreated n && n.GameId == gameId);
            client.Get(MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal(true, gameId)), "accept");
            var mine = client.Get(MessageManager.GameHub.Game(new GameSignal { GameId = gameId }), "the game").Game;
            GameHolder.Instance.Games[gameId] = new GameData<Game, Player, Statistics> { Data = mine, IsLocal = false, LocalPlayers = { me } };

            client.Get(other.GameHub.RequestEndTurn(other.PlayTurn(client.Server.Game.FindGame(gameId).Snapshot())), "the other player's turn");
            client.Wait(() => mine.GetCurrentPlayer() == me, "his moves reached my copy");

            var server = client.Server.Game.FindGame(gameId).Snapshot();
            Assert.Equal(server.Phase, mine.Phase);
            Assert.Equal(server.Players.Values.Select(p => p.Cash), mine.Players.Values.Select(p => p.Cash));
            Assert.Equal(server.StockPiles.Select(p => p.Count), mine.StockPiles.Select(p => p.Count));
        }

        [Fact]
        public void Surrendering_a_running_game_ends_it_on_the_server_and_in_this_clients_copy()
        {
            var me = client.LogIn();
            var other = new OtherPlayer(client.Server, "winner@players.example");
            client.Server.Game.MakeFriends(me, other.Id);
            var gameId = client.Server.Game.CreateCustomGame(me, new[] { other.Id });
            client.Get(other.GameHub.CustomGameReply(new CustomGameReplySignal(true, gameId)), "his accept");
            var mine = client.Get(MessageManager.GameHub.Game(new GameSignal { GameId = gameId }), "the game").Game;
            GameHolder.Instance.Games[gameId] = new GameData<Game, Player, Statistics> { Data = mine, IsLocal = false, LocalPlayers = { me } };

            MessageManager.Instance.RequestSurrender(me, gameId);

            client.Wait(() => client.Server.Game.FindGame(gameId).Snapshot().MetaGameInfos.GameEnded, "the server ended the game");
            Assert.True(mine.MetaGameInfos.GameEnded);
            Assert.True(mine.Players[me].DroppedOut);
            Assert.Equal(other.Id, client.Server.Game.FindGame(gameId).Snapshot().MetaGameInfos.WinnerId);
        }

        [Fact]
        public void A_chat_line_arrives_in_the_games_thread_and_a_bug_report_is_uploaded()
        {
            var me = client.LogIn();
            var other = new OtherPlayer(client.Server, "chat@players.example");
            client.Server.Game.MakeFriends(me, other.Id);
            var gameId = client.Server.Game.CreateCustomGame(me, new[] { other.Id });
            client.Get(other.GameHub.CustomGameReply(new CustomGameReplySignal(true, gameId)), "his accept");

            client.Get(MessageManager.GameHub.ChatInGame(new ChatInGameSignal { GameId = gameId, ChatThreadMessage = new ChatThreadMessage { Message = "good luck" } }), "chat");
            var thread = client.Get(other.GameHub.RequestChatThreadForGame(new GuidSignal(gameId)), "the thread").ChatThread;
            Assert.Equal(me, Assert.Single(thread.ChatMessages, m => m.Message == "good luck").Sender);

            client.Get(_GarvoVoLibs.Db.TryUploadLog(gameId, "the bid was lost", "sxp", false), "bug report");
            Assert.Contains(client.Server.Game.UploadedLogs, log => log.AccountId == me && log.Command.GameId == gameId);
        }

        [Fact]
        public void Friends_profiles_and_statistics_come_from_the_server()
        {
            var me = client.LogIn();
            var other = new OtherPlayer(client.Server, "friend@players.example");
            var mine = client.Get(Net.Social.MyProfile(new EmptySignal()), "my profile").AccountInfo;

            Assert.True(client.Get(Net.Social.PublishFriendRequest(new FriendInfoSignal(new FriendInfo { garvoVoAccountID = other.Id })), "friend request").Value);
            client.Get(other.Social.AnswerFriendRequest(new AnswerFriendRequestSignal(true, false, me)), "answer");
            var friends = client.Get(Net.Social.Friends(new GuidSignal(me)), "friends").Friends;
            var friend = Assert.Single(friends);
            Assert.True(friend.AcceptedSelf && friend.AcceptedOther);
            Assert.Equal(other.Id, friend.garvoVoAccountID);

            Assert.Equal(mine.DisplayName, client.Get(other.Social.Profile(new GuidSignal(me)), "his view of me").AccountInfo.DisplayName);
            Assert.Equal(0, client.Get(MessageManager.GameHub.Statistics(new GuidSignal(me)), "statistics").GameStatistics.PlayedMatches);
        }

        [Fact]
        public void A_purchase_is_answered_unpaid()
        {
            client.LogIn();
            Assert.False(client.Get(Net.IAP.ExecuteIAP(new ExecuteIAPSignal()), "purchase").IsSuccess);
        }

        [Fact]
        public void Signing_the_privacy_policy_stores_the_consent()
        {
            var me = client.LogIn();
            var signer = PrivacySignerManager.Instance;
            foreach (var name in new[] { "EulaToggle", "PrivacyToggle", "TermsOfUseToggle" })
            {
                var toggle = new GameObject(name).AddComponent<UnityEngine.UI.Toggle>();
                toggle.isOn = true;
                Wire(signer, name, toggle);
            }
            Wire(signer, "Tweener", new GameObject("Tweener").AddComponent<zfUGUITweener>());

            signer.AcceptClicked();

            client.Wait(() => client.Server.Game.State(me).Consent != null, "the consent reached the server");
            Assert.True(client.Server.Game.State(me).Consent.AcceptPrivacyPolicy);
        }

        /// <summary>Sets a scene-wired field, as the scene would.</summary>
        private static void Wire(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void Two_players_in_the_ranked_queue_get_a_game_that_the_menu_shows()
        {
            var me = client.LogIn();
            var other = new OtherPlayer(client.Server, "ranked@players.example");
            client.Wait(() => MenuScreenManagerBase<Game, Player, Statistics>.Instance != null, "the menu");

            MatchMakingManagerBase<Game, Player, Statistics>.Instance.JoinMatchMakingQueue();
            client.Get(other.GameHub.JoinQueue(new garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking.JoinQueueSignal { GameRequestCount = 1 }), "his queue");

            var running = OnlinePlayManagerBase<Game, Player, Statistics>.Instance.allgames;
            client.Wait(() => running.Values.Any(g => g.Players.ContainsKey(other.Id)), "the menu's running games hold the new game");
            Assert.Contains(me, running.Values.Single(g => g.Players.ContainsKey(other.Id)).Players.Keys);
        }
    }
}
