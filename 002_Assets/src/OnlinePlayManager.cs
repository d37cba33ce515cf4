/*
 * Specializes the online play manager for this game's Game, Player and Statistics types.
 * UpdateGame re-fetches one stored game from the server and writes it into the game holder.
 * MyGamesAPICall first logs in, then fetches the user's games as turn steps and the user's
 * notification chat thread. It rebuilds games locally, merges them into allgames, and passes the
 * sorted lists to the Fill coroutine. RefitGame is an empty override, but it is still called on
 * every game before that game is stored.
 */
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using Assets._GarvoVoLibs.Net;
using Assets.Scripts;
using Assets.__garvoVoVNext.Identity.IdentityManager;

public class OnlinePlayManager : OnlinePlayManagerBase<Game, Player, Statistics>
{
	public override void UpdateGame(Guid gameid)
	{
		// Only games already in the holder can be updated; unknown ids are logged and no request
		// is sent.
		if (!GameHolderBase<Game, Player, Statistics>.Instance.Games.ContainsKey(gameid))
		{
			_GarvoVoLibs.Db.LogError("OnlinePlayManagerBase::UpdateGame with GameId that is not in gameslist.");
			return;
		}
		MessageManager.GameHub.Game(new GameSignal { GameId = gameid }).Done(reply =>
			{
				// Checked again because the entry can be removed while the request is in flight.
				if (!GameHolderBase<Game, Player, Statistics>.Instance.Games.ContainsKey(gameid))
				{
					_GarvoVoLibs.Db.LogError("OnlinePlayManagerBase::UpdateGame::MessageManager.GameHub.Game::Done with GameId that is not in gameslist.");
					return;
				}

				this.RefitGame(reply.Game);
				GameHolderBase<Game, Player, Statistics>.Instance.Games[gameid].Data = reply.Game;
				base.UpdateGame(gameid);
				// The next-game manager is refreshed only while some game is open.
				if (GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid != Guid.Empty)
					zfMonoBehaviourSingleton<GoToNextGameManager>.Instance.UpdateData();
			});
	}

	public override void MyGamesAPICall(Guid focusid)
	{
		// Login must finish before any game request, since the identity's GamePrefix and garvoVoId
		// are read inside the callbacks.
		zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance.RegisterOrLogin().Done(() =>
		{
			// The blocker's Cancel button restarts the whole app instead of just hiding the
			// blocker.
			LoadingBlockerManager.Instance.ShowBlock(I2.Loc.LocalizationManager.GetTermTranslation("Loading running games"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"), () =>
			{
				zfMonoBehaviourSingleton<MessageManager>._.RestartApp();
			}, 7f);
			var onlyTurnstepsSignal = new EmptySignal();

			MessageManager.GameHub.MyGamesAsTurnSteps(onlyTurnstepsSignal).Done(mygamessignal =>
			{
				// The notifications thread is requested for the identity's GamePrefix and is
				// nested inside the games reply, so Fill starts only after both replies arrive.
				Assets._GarvoVoLibs.Net.Net.Social.RequestNotificationsThreadForUser(new StringSignal(zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>._.GamePrefix)).Done(chatThreadSignal =>
				{

					// By the loops below, archived holds games from UnarchivedEndedGames,
					// unarchivedEnded holds those from Games, and waitingOnOtherHuman holds those
					// from GamesWithPlayerIsAi.
					var archived = new List<Game>();
					var unarchivedEnded = new List<Game>();
					var waitingOnOtherHuman = new List<Game>();
					// One dummy message manager and one controller are shared by every replay in
					// this callback.
					var messageManager = new SXPDummyMessageManager();
					var controller = new GameLogicController();

					foreach (var turnstep in mygamessignal.UnarchivedEndedGames)
					{
						// Each rebuild is wrapped so a game that throws is logged and skipped
						// while the rest of the list still loads.
						try
						{
							var data = turnstep.AdditionalGameData;
							var ga = GameLogicController.CreateNewGame(data.GameType, data.GameId, data.TurnTimeInMinutes, data.SortedPlayerNamePairs, data.AdvancedBoard, data.Investors, data.Bonds, data.CommoditiesAndTaxes, data.ForecastDie, data.InvestorBidding, data.RandomSeed);
							var args = new ReloadMessageManager(false) { Game = ga };
							RepopulateGameByTurnsteps(controller, ga, messageManager, turnstep, args, data.PlayerDueTimes);
							archived.Add(ga);
						}
						catch (Exception e)
						{
							_GarvoVoLibs.Db.LogException(e.Message, e);
						}
					}
					foreach (var turnstep in mygamessignal.Games)
					{
						try
						{
							var data = turnstep.AdditionalGameData;
							var ga = GameLogicController.CreateNewGame(data.GameType, data.GameId, data.TurnTimeInMinutes, data.SortedPlayerNamePairs, data.AdvancedBoard, data.Investors, data.Bonds, data.CommoditiesAndTaxes, data.ForecastDie, data.InvestorBidding, data.RandomSeed);
							var args = new ReloadMessageManager(false) { Game = ga };
							RepopulateGameByTurnsteps(controller, ga, messageManager, turnstep, args, data.PlayerDueTimes);
							unarchivedEnded.Add(ga);
						}
						catch (Exception e)
						{
							_GarvoVoLibs.Db.LogException(e.Message, e);
						}
					}
					// These games are only created, not repopulated from turn steps, and their
					// type is forced to PlayerIsAi. This loop has no try, so an exception here
					// ends the callback before Fill starts.
					foreach (var turnstep in mygamessignal.GamesWithPlayerIsAi)
					{
						var data = turnstep.AdditionalGameData;
						var ga = GameLogicController.CreateNewGame(data.GameType, data.GameId, data.TurnTimeInMinutes, data.SortedPlayerNamePairs, data.AdvancedBoard, data.Investors, data.Bonds, data.CommoditiesAndTaxes, data.ForecastDie, data.InvestorBidding, data.RandomSeed);
						ga.MetaGameInfos.GameType = garvoVo.BaseLogic.BaseModel.GameType.PlayerIsAi;
						waitingOnOtherHuman.Add(ga);
					}

					// Server time is stored in UTC.
					zfMonoBehaviourSingleton<ServerTimeHolder>.Instance.Time = mygamessignal.ServerTime.ToUniversalTime();

					zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id = mygamessignal.UserId;
					var myid = zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>._.garvoVoId;
					// Ended games are dropped, then games awaiting this user's input come first.
					// OrderByDescending on a bool puts true before false, so [A waiting=false, B
					// waiting=true] becomes [B, A].
					unarchivedEnded = unarchivedEnded.Where(game => !game.MetaGameInfos.GameEnded).OrderByDescending(game => game.AwaitingInputFromPlayers.Contains(myid)).ToList();

					var vsComputer = new List<Game>();
					// This scan runs before the merge below, so only Local2Players games already
					// in allgames are collected.
					foreach (var game in allgames.Values)
						if (game.MetaGameInfos.GameType == garvoVo.BaseLogic.BaseModel.GameType.Local2Players)
							vsComputer.Add(game);
					// Archived games come first, followed by the filtered and sorted active list.
					var finalizedgames = new List<Game>(archived.Concat(unarchivedEnded));

					foreach (var game in finalizedgames)
					{
						this.RefitGame(game);
						// Entries are keyed by game Id, so a rebuilt game overwrites any older
						// copy.
						allgames[game.Id] = game;
					}

					var rejectGames = new List<NotifyCustomTwoPlayerGameCreated>();

					foreach (var chatMessage in chatThreadSignal.ChatThread.ChatMessages)
					{
						// Only game-created notifications are kept, matched on the MessageType
						// string, and of those only ones whose GamePrefix equals the parameter
						// holder's Prefix.
						if (chatMessage.Notification == null || chatMessage.Notification.MessageType != "garvoVo.BaseLogic.garvoVoMessaging.NotifyCustomTwoPlayerGameCreated") continue;
						var notification = chatMessage.Notification as NotifyCustomTwoPlayerGameCreated;
						if (notification.GamePrefix != zfMonoBehaviourSingleton<ParameterHolder>._.Prefix) continue;
						rejectGames.Add(notification);
					}

					// The coroutine runs on this MonoBehaviour, so it stops if the object is
					// disabled or destroyed.
					StartCoroutine(Fill(finalizedgames, vsComputer, waitingOnOtherHuman, rejectGames, focusid));
				});

			}).Always(() =>
			{
				// Runs whether the games request succeeds or fails, so the blocker is not left
				// open.
				LoadingBlockerManager.Instance.HideBlock();

			});
		});
	}

	protected override void RefitGame(Game g)
	{

	}
}
