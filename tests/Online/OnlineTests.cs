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
using UnityEngine.UI;
using Xunit;

namespace Tests.Online
{
    /// <summary>
    /// The client's online jobs through its own classes against the server and sign-in stand-ins.
    /// </summary>
    [Collection("Engine")]
    public class OnlineTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test method, so each test gets its
        /// own client, and Dispose releases it after that test.
        /// </summary>
        private readonly OnlineClient client = new OnlineClient();

        public void Dispose()
        {
            client.Dispose();
        }

        [Fact]
        public void A_new_player_is_registered_signed_in_and_connected_and_a_wrong_password_is_refused()
        {
            // LogIn returns the new player's account id, as the comparison with the profile's id
            // below shows.
            var me = client.LogIn();

            Assert.NotEqual(Guid.Empty, me);
            Assert.True(SRManager.Instance.IsOnline);
            Assert.Equal(me, client.Get(Net.Social.MyProfile(new EmptySignal()), "my profile").AccountInfo.garvoVoId);
            // The token client calls the server's "connect/token" endpoint directly with the app's
            // client id and secret, so the refusal is checked on the password grant itself rather
            // than through the client's sign-in code.
            var tokens = new TokenClient(client.Server.BaseUrl + "connect/token", ParameterHolder.Instance.ClientId, ParameterHolder.Instance.ClientSecret);
            // client.Fails is true only when the request fails, here because the password does not
            // match the registered user name.
            Assert.True(client.Fails(tokens.RequestResourceOwnerPasswordAsync(client.Identity.MyUserName, "wrong", "offline_access"), "sign in with a wrong password"));
        }

        [Fact]
        public void An_invited_player_accepts_and_the_other_players_end_turn_reaches_his_copy_of_the_game()
        {
            var me = client.LogIn();
            // The other account invites this player, so the invitation has to arrive as a
            // notification rather than be created locally.
            var other = new OtherPlayer(client.Server, "other@players.example");
            client.Server.Game.MakeFriends(me, other.Id);
            var gameId = client.Server.Game.CreateCustomGame(other.Id, new[] { me });

            // The invitation is looked up in the notifications thread requested with "sxp",
            // matched by its notification type and game id.
            var invitations = client.Get(Net.Social.RequestNotificationsThreadForUser(new StringSignal("sxp")), "my notifications");
            Assert.Contains(invitations.ChatThread.ChatMessages, m => m.Notification is garvoVo.BaseLogic.garvoVoMessaging.NotifyCustomTwoPlayerGameCreated n && n.GameId == gameId);
            client.Get(MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal(true, gameId)), "accept");
            var mine = client.Get(MessageManager.GameHub.Game(new GameSignal { GameId = gameId }), "the game").Game;
            // Registering the fetched copy in GameHolder is what lets the later wait watch the
            // same object change, since the assertions read mine and never fetch it again.
            GameHolder.Instance.Games[gameId] = new GameData<Game, Player, Statistics> { Data = mine, IsLocal = false, LocalPlayers = { me } };

            // The other player's turn is computed from a fresh server snapshot and sent through
            // his own hub, so this client learns of it only from the server.
            client.Get(other.GameHub.RequestEndTurn(other.PlayTurn(client.Server.Game.FindGame(gameId).Snapshot())), "the other player's turn");
            // The turn passing to this player shows the update reached the local copy. Only after
            // that are phase, each player's cash and each stock pile's count compared with a new
            // snapshot.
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
            // This player hosts and the other accepts through his hub, so the game is running
            // before the surrender.
            var gameId = client.Server.Game.CreateCustomGame(me, new[] { other.Id });
            client.Get(other.GameHub.CustomGameReply(new CustomGameReplySignal(true, gameId)), "his accept");
            var mine = client.Get(MessageManager.GameHub.Game(new GameSignal { GameId = gameId }), "the game").Game;
            GameHolder.Instance.Games[gameId] = new GameData<Game, Player, Statistics> { Data = mine, IsLocal = false, LocalPlayers = { me } };

            // The surrender goes through MessageManager's command path, not a direct hub call, so
            // the queued request is what is being checked.
            MessageManager.Instance.RequestSurrender(me, gameId);

            // The server is polled until it marks the game ended. The local copy must then show
            // the end, this player dropped out and the other as winner.
            client.Wait(() => client.Server.Game.FindGame(gameId).Snapshot().MetaGameInfos.GameEnded, "the server ended the game");
            Assert.True(mine.MetaGameInfos.GameEnded);
            Assert.True(mine.Players[me].DroppedOut);
            Assert.Equal(other.Id, client.Server.Game.FindGame(gameId).Snapshot().MetaGameInfos.WinnerId);
        }

        [Fact]
        public void Opening_a_game_that_the_server_refuses_hides_the_loading_block_and_lets_the_next_command_run()
        {
            client.LogIn();
            // The block is shown first so the test can prove that a refused request hides it
            // again.
            LoadingBlockerManager.Instance.ShowBlock("Loading");

            // A random id names no game on the server, so the first request is refused. The second
            // is queued behind it, and it can only run if the refusal does not stall the queue.
            MessageManager.Instance.RequestChangeGame(Guid.NewGuid());
            MessageManager.Instance.RequestChangeGame(Guid.NewGuid());

            // Empty queues mean both requests were handled, and the blocker's GameObject must be
            // inactive afterwards.
            client.Wait(() => MessageManager.Instance.AreQueuesEmpty(), "the second request ran");
            Assert.False(LoadingBlockerManager.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void A_chat_line_arrives_in_the_games_thread_and_a_bug_report_is_uploaded()
        {
            var me = client.LogIn();
            var other = new OtherPlayer(client.Server, "chat@players.example");
            client.Server.Game.MakeFriends(me, other.Id);
            var gameId = client.Server.Game.CreateCustomGame(me, new[] { other.Id });
            client.Get(other.GameHub.CustomGameReply(new CustomGameReplySignal(true, gameId)), "his accept");

            // The chat line is sent by this player; the thread is then read through the other
            // player's hub, so the message must have been stored on the server.
            client.Get(MessageManager.GameHub.ChatInGame(new ChatInGameSignal { GameId = gameId, ChatThreadMessage = new ChatThreadMessage { Message = "good luck" } }), "chat");
            var thread = client.Get(other.GameHub.RequestChatThreadForGame(new GuidSignal(gameId)), "the thread").ChatThread;
            // Assert.Single also fails if the line was stored twice; the one match must name this
            // player as sender.
            Assert.Equal(me, Assert.Single(thread.ChatMessages, m => m.Message == "good luck").Sender);

            // The bug report is uploaded through the client's Db helper with the game id, a text
            // and "sxp"; the server's log list must then hold an entry with this account and game.
            client.Get(_GarvoVoLibs.Db.TryUploadLog(gameId, "the bid was lost", "sxp", false), "bug report");
            Assert.Contains(client.Server.Game.UploadedLogs, log => log.AccountId == me && log.Command.GameId == gameId);
        }

        [Fact]
        public void Friends_profiles_and_statistics_come_from_the_server()
        {
            var me = client.LogIn();
            var other = new OtherPlayer(client.Server, "friend@players.example");
            var mine = client.Get(Net.Social.MyProfile(new EmptySignal()), "my profile").AccountInfo;

            // The friend request must return true, and the friendship exists only after the other
            // account accepts it through his own social hub.
            Assert.True(client.Get(Net.Social.PublishFriendRequest(new FriendInfoSignal(new FriendInfo { garvoVoAccountID = other.Id })), "friend request").Value);
            client.Get(other.Social.AnswerFriendRequest(new AnswerFriendRequestSignal(true, false, me)), "answer");
            var friends = client.Get(Net.Social.Friends(new GuidSignal(me)), "friends").Friends;
            // After acceptance, exactly one friend is listed, both sides' accepted flags are set,
            // and the id is the other player's.
            var friend = Assert.Single(friends);
            Assert.True(friend.AcceptedSelf && friend.AcceptedOther);
            Assert.Equal(other.Id, friend.garvoVoAccountID);

            Assert.Equal(mine.DisplayName, client.Get(other.Social.Profile(new GuidSignal(me)), "his view of me").AccountInfo.DisplayName);
            // A freshly registered account is expected to have played no matches.
            Assert.Equal(0, client.Get(MessageManager.GameHub.Statistics(new GuidSignal(me)), "statistics").GameStatistics.PlayedMatches);
        }

        [Fact]
        public void A_purchase_is_answered_unpaid()
        {
            client.LogIn();
            // An empty purchase signal is sent, and the answer must report no success.
            Assert.False(client.Get(Net.IAP.ExecuteIAP(new ExecuteIAPSignal()), "purchase").IsSuccess);
        }

        [Fact]
        public void Signing_the_privacy_policy_stores_the_consent()
        {
            var me = client.LogIn();
            var signer = PrivacySignerManager.Instance;
            // The signer's toggles are looked up by these exact field names, and all three are
            // switched on before the accept click.
            foreach (var name in new[] { "EulaToggle", "PrivacyToggle", "TermsOfUseToggle" })
            {
                var toggle = new GameObject(name).AddComponent<UnityEngine.UI.Toggle>();
                toggle.isOn = true;
                Wire(signer, name, toggle);
            }
            // A tweener component is wired too, since the signer's Tweener field would otherwise
            // be unset when AcceptClicked runs.
            Wire(signer, "Tweener", new GameObject("Tweener").AddComponent<zfUGUITweener>());

            signer.AcceptClicked();

            // The consent reaches the server asynchronously, so the test waits until the account's
            // stored consent exists before checking the privacy flag.
            client.Wait(() => client.Server.Game.State(me).Consent != null, "the consent reached the server");
            Assert.True(client.Server.Game.State(me).Consent.AcceptPrivacyPolicy);
        }

        /// <summary>Sets a scene-wired field, as the scene would.</summary>
        private static void Wire(object target, string field, object value)
        {
            // Public and non-public instance fields of the target's runtime type are searched. If
            // no field matches the name, GetField returns null and SetValue throws.
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void Two_players_in_the_ranked_queue_get_a_game_that_the_menu_shows()
        {
            var me = client.LogIn();
            var other = new OtherPlayer(client.Server, "ranked@players.example");
            // The menu manager appears after sign-in, and the matchmaking and running-games
            // managers are used only once it exists.
            client.Wait(() => MenuScreenManagerBase<Game, Player, Statistics>.Instance != null, "the menu");

            MatchMakingManagerBase<Game, Player, Statistics>.Instance.JoinMatchMakingQueue();
            // Each side asks for one game, so the two queue entries can be paired.
            client.Get(other.GameHub.JoinQueue(new garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking.JoinQueueSignal { GameRequestCount = 1 }), "his queue");

            var running = OnlinePlayManagerBase<Game, Player, Statistics>.Instance.allgames;
            // allgames is read live on each poll. The wait ends once any listed game seats the
            // other player, and Single then requires exactly one such game, which must also seat
            // this player.
            client.Wait(() => running.Values.Any(g => g.Players.ContainsKey(other.Id)), "the menu's running games hold the new game");
            Assert.Contains(me, running.Values.Single(g => g.Players.ContainsKey(other.Id)).Players.Keys);
        }
    

        [Fact]
        public void A_matchmaking_manager_switched_off_and_on_again_hears_of_the_found_game_once()
        {
            client.LogIn();
            var other = new OtherPlayer(client.Server, "queue@players.example");
            var matchMaking = MatchMakingManagerBase<Game, Player, Statistics>.Instance;
            var found = 0;
            // The created-game callback only counts calls; the second callback ignores its game
            // id.
            matchMaking.SetCallBacks(created => found++, gameId => { });
            // Deactivating and reactivating runs the manager's disable and enable steps before
            // joining, so a second delivery of the found game would raise the count above one.
            matchMaking.gameObject.SetActive(false);
            matchMaking.gameObject.SetActive(true);

            matchMaking.JoinMatchMakingQueue();
            client.Get(other.GameHub.JoinQueue(new garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking.JoinQueueSignal { GameRequestCount = 1 }), "his queue");

            client.Wait(() => found > 0, "the found game");
            // Five more frames give any late second delivery time to arrive before the count is
            // checked.
            PlayerLoop.RunFrames(5);
            Assert.Equal(1, found);
        }

        [Fact]
        public void Play_in_the_online_lobby_asks_the_server_for_the_game_with_the_seated_friend_and_an_ai()
        {
            var me = client.LogIn();
            var friend = new OtherPlayer(client.Server, "invited@players.example");
            client.Server.Game.MakeFriends(me, friend.Id);
            // The stored "Bonds" preference is set before the screen is built, and the server
            // game's setup is later expected to have Bonds on and Investors off.
            PlayerPrefs.SetInt("Bonds", 1);
            var screen = new GameObject("NewGame").AddComponent<NewGameManager>();
            // Three seat objects are created because three players are seated below, at indexes 0,
            // 1 and 2.
            screen.DropHandlers = new[] { new GameObject("Seat 1"), new GameObject("Seat 2"), new GameObject("Seat 3") };
            screen.InitCustomGame();
            screen.SetPlayer(Entry(true, false, me), 0);
            screen.SetPlayer(Entry(false, false, friend.Id), 1);
            // An AI seat carries Guid.Empty as its account.
            screen.SetPlayer(Entry(false, true, Guid.Empty), 2);

            screen.PlayClicked();

            var running = OnlinePlayManagerBase<Game, Player, Statistics>.Instance.allgames;
            client.Wait(() => running.Values.Any(g => g.Players.ContainsKey(friend.Id)), "the running games show the new game");
            var game = client.Server.Game.FindGame(running.Values.Single(g => g.Players.ContainsKey(friend.Id)).Id);
            // Seats keep the lobby's order: this player, then the friend, with the AI third, for
            // three seats in all.
            Assert.Equal(new[] { me, friend.Id }, game.Seats.Take(2).Select(s => s.Id));
            Assert.Equal(3, game.Seats.Count);
            Assert.True(game.Setup.Bonds && !game.Setup.Investors);
            // Only the friend is pending, because the host and the AI need no invitation, and the
            // friend's notifications must name the new game.
            Assert.Equal(new[] { friend.Id }, game.PendingInvitees);
            Assert.Contains(client.Server.Game.State(friend.Id).Notifications, m => m.Notification.GameId == game.Id);
        }

        [Fact]
        public void A_custom_game_is_seated_as_the_lobby_seats_it()
        {
            var me = client.LogIn();
            var friend = new OtherPlayer(client.Server, "seated@players.example");
            client.Server.Game.MakeFriends(me, friend.Id);
            var screen = new GameObject("NewGame").AddComponent<NewGameManager>();
            screen.DropHandlers = new[] { new GameObject("Seat 1"), new GameObject("Seat 2"), new GameObject("Seat 3") };
            screen.InitCustomGame();
            screen.SetPlayer(Entry(true, false, me), 0);
            // Here the AI takes the middle seat, so the check below shows the server keeps the gap
            // rather than packing human players first.
            screen.SetPlayer(Entry(false, true, Guid.Empty), 1);
            screen.SetPlayer(Entry(false, false, friend.Id), 2);

            screen.PlayClicked();

            // Waiting for exactly one game and reading Games[0] depend on this test's server
            // holding no other game.
            client.Wait(() => client.Server.Game.Games.Count == 1, "the game");
            var seats = client.Server.Game.Games[0].Seats;
            Assert.Equal(new[] { me, friend.Id }, new[] { seats[0].Id, seats[2].Id });
        }

        private static MenuPlayer Entry(bool own, bool ai, Guid account)
        {
            // The name text and avatar sit on the entry's own GameObject, so Init finds them
            // without a prefab.
            var entry = new GameObject("Player").AddComponent<MenuPlayer>();
            entry.NameText = entry.gameObject.AddComponent<Text>();
            entry.Avatar = entry.gameObject.AddComponent<RawImage>();
            // An AI entry is named "AI", and a human entry is named by its account id's text;
            // FriendInfo carries the account and the AI flag.
            entry.Init(own, ai, 0, ai ? "AI" : account.ToString(), new FriendInfo { garvoVoAccountID = account, IsAI = ai }, "AI_0");
            return entry;
        }

        [Fact]
        public void A_friends_invitation_is_shown_as_the_invitation_toast_whose_accept_joins_the_game()
        {
            var me = client.LogIn();
            var friend = new OtherPlayer(client.Server, "host@players.example");
            client.Server.Game.MakeFriends(me, friend.Id);
            var template = new GameObject("InvitationToast");
            // The template is deactivated before components are added, so Unity does not wake them
            // on the template itself.
            template.SetActive(false);
            var toast = template.AddComponent<GameInviteNotification>();
            toast.ContentText = Part<Text>(template);
            toast.DateTimeText = Part<Text>(template);
            toast.AcceptButton = Part<Button>(template);
            toast.RejectButton = Part<Button>(template);
            // The menu uses this template for invitation toasts, so a shown toast is a separate
            // active object made from it.
            MenuScreenManagerBase<Game, Player, Statistics>.Instance.InvitationToast = template;

            var gameId = client.Server.Game.CreateCustomGame(friend.Id, new[] { me });

            GameInviteNotification shown = null;
            // FindObjectOfType returns only active objects by default, so the inactive template is
            // skipped and the match is a shown toast.
            client.Wait(() => (shown = UnityEngine.Object.FindObjectOfType<GameInviteNotification>()) != null, "the invitation toast");
            Assert.True(shown.AcceptButton.gameObject.activeSelf && shown.RejectButton.gameObject.activeSelf);
            shown.Accept();
            // Unity's bool conversion is false for a destroyed object, so this waits until the
            // accepted toast has been destroyed; the server must then list no pending invitees.
            client.Wait(() => !shown, "the accepted invitation's toast is gone");
            Assert.Empty(client.Server.Game.FindGame(gameId).PendingInvitees);
        }

        private static T Part<T>(GameObject parent) where T : Component
        {
            var part = new GameObject(typeof(T).Name);
            // Passing false to SetParent keeps the child's local transform instead of preserving
            // its world position.
            part.transform.SetParent(parent.transform, false);
            return part.AddComponent<T>();
        }

        [Fact]
        public void The_other_players_surrender_and_the_ai_taking_him_over_reach_a_background_game_and_the_open_game()
        {
            var me = client.LogIn();
            var other = new OtherPlayer(client.Server, "leaver@players.example");
            client.Server.Game.MakeFriends(me, other.Id);
            // Both games are hosted by the other player and joined by this one, so each has a
            // local copy registered in GameHolder.
            var background = Join(client.Server.Game.CreateCustomGame(other.Id, new[] { me }), me);
            var open = Join(client.Server.Game.CreateCustomGame(other.Id, new[] { me }), me);

            client.Get(other.GameHub.SurrenderGame(new GuidSignal(background.Id)), "his surrender");
            // The background game is not the current one, yet its copy must still end and mark the
            // other player as dropped out.
            client.Wait(() => background.MetaGameInfos.GameEnded, "the surrender reached the background game");
            Assert.True(background.Players[other.Id].DroppedOut);

            GameHolder.Instance.CurrentGameGuid = open.Id;
            // The server clock is moved three days ahead so the request below can treat the other
            // player's turn as past due.
            client.Server.Game.Clock = () => DateTime.UtcNow.AddDays(3);
            client.Get(MessageManager.GameHub.EndGameBecauseOfDueTime(new GuidSignal(open.Id)), "claim his overdue turn");
            // In the open game, the other player must be taken over by the AI and the game then
            // ends.
            client.Wait(() => open.Players[other.Id].IsAI, "the AI took him over in the open game");
            Assert.True(open.MetaGameInfos.GameEnded);
        }

        [Fact]
        public void The_top_bar_counts_down_the_turn_of_an_open_game_with_friends()
        {
            var me = client.LogIn();
            var other = new OtherPlayer(client.Server, "timer@players.example");
            client.Server.Game.MakeFriends(me, other.Id);
            var game = Join(client.Server.Game.CreateCustomGame(other.Id, new[] { me }), me);
            var timer = new GameObject("Timer").AddComponent<Text>();
            // The top panel's private "timer" field gets a fresh Text, so the test can read what
            // the panel writes.
            Wire(TopPanelManager.Instance, "timer", timer);
            GameHolder.Instance.CurrentGameGuid = game.Id;
            // Setting the current game and the in-game state comes before the tick, so that one
            // frame has a running game with a turn to count down.
            TopPanelManager.Instance.State = garvoVo.BaseLogic.BaseModel.GameState.InGame;

            PlayerLoop.Tick();

            // One tick must be enough to write some countdown text.
            Assert.NotEmpty(timer.text);
        }

        /// <summary>Accepts the invitation and holds this client's copy of the game, as the running games do.</summary>
        private Game Join(Guid gameId, Guid me)
        {
            client.Get(MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal(true, gameId)), "accept");
            var mine = client.Get(MessageManager.GameHub.Game(new GameSignal { GameId = gameId }), "the game").Game;
            // The entry is stored under the game id and replaces any earlier entry for it, with
            // this player as the only local player.
            GameHolder.Instance.Games[gameId] = new GameData<Game, Player, Statistics> { Data = mine, IsLocal = false, LocalPlayers = { me } };
            return mine;
        }

        /// <summary>
        /// Bare concrete row type with empty overrides, so a running-games row can be built as a
        /// component without a scene prefab.
        /// </summary>
        private class Row : RunningGameBase<Game, Player, Statistics>
        {
            protected override void AddAdditionalInfo(garvoVo.BaseLogic.BaseModel.IAdditionalGameData additionalGameData) { }
            protected override void SetVisibilityAdditionalElements(bool visible) { }
            protected override void RemoveNotes() { }
        }

        [Fact]
        public void Two_refreshes_of_the_running_games_two_frames_apart_list_each_game_once()
        {
            var me = client.LogIn();
            var other = new OtherPlayer(client.Server, "lister@players.example");
            client.Server.Game.MakeFriends(me, other.Id);
            // All three games are hosted by this player, with the other only invited.
            for (int i = 0; i < 3; i++)
                client.Server.Game.CreateCustomGame(me, new[] { other.Id });
            var running = OnlinePlayManagerBase<Game, Player, Statistics>.Instance;
            running.RunningGamePrefab = new GameObject("Row").AddComponent<Row>().gameObject;
            running.GamesContainer = new GameObject("Rows").transform;
            var menu = MenuScreenManagerBase<Game, Player, Statistics>.Instance;

            // The second refresh starts two frames after the first, while the first may still be
            // filling rows.
            menu.RunningClicked();
            PlayerLoop.RunFrames(2);
            menu.RunningClicked();
            client.Wait(() => running.Rows.Count >= 3, "the rows");
            // Ten more frames let any late rows from either refresh appear before the count is
            // checked. There must be exactly three rows, each naming a different game.
            PlayerLoop.RunFrames(10);

            Assert.Equal(3, running.Rows.Count);
            Assert.Equal(3, running.Rows.Select(r => r.game.Id).Distinct().Count());
        }
    }
}
