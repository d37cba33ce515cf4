/*
 * Registers a handler with the OneSignal SDK at startup and, when the player opens a notification,
 * routes them by the "Id" GUID in the notification's additional data. The intro, menu, game-holder
 * and message singletons decide the branch. An empty id leads toward the menu or the running-games
 * view. A non-empty id either loads that game once the intro is skipped, or asks the message
 * manager to switch to it. The static cancel flag links the loading blocker's Cancel button to the
 * server reply handler.
 */
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OneSignalInit : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		// InFocusDisplaying(None) keeps the SDK from showing its own alert for notifications that
		// arrive while the app is in focus; only the opened handler reacts.
		OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null).InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None).HandleNotificationOpened(HandleNotificationOpened).EndInit();
	}

	// Gets called when the player opens the notification.
	private static bool cancel = false;
	/// <summary>
	/// The branch is chosen by two facts: whether the id is Guid.Empty, and whether the intro
	/// manager's acceptcontinue flag is set. A game id equal to the current game does nothing.
	/// </summary>
	private static void HandleNotificationOpened(OSNotificationOpenedResult result)
	{
		OSNotificationPayload payload = result.notification.payload;
		Dictionary<string, object> additionalData = payload.additionalData;
		// Reset so a Cancel pressed during an earlier notification's load cannot discard this
		// notification's reply.
		cancel = false;

		// "Id" must exist and hold a valid GUID string; otherwise this line throws and none of the
		// routing below runs.
		var gameid = new Guid((string)additionalData["Id"]);
		if (gameid == Guid.Empty)
		{
			if (!IntroManagerBase<Game, Player, Statistics>.Instance.acceptcontinue)
			{
				Debug.Log("OneSignal SkipAll");
				IntroManagerBase<Game, Player, Statistics>.Instance.SkipAll();
			}
			else if (GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid == Guid.Empty)
			{
				Debug.Log("OneSignal RunningClicked");
				MenuScreenManagerBase<Game, Player, Statistics>.Instance.RunningClicked();
			}
			else
			{
				Debug.Log("OneSignal RequestBacktoMenu");
				MessageManager.Instance.RequestBackToMenu(true);
			}
		}
		else if (!IntroManagerBase<Game, Player, Statistics>.Instance.acceptcontinue)
		{
			Debug.Log("OneSignal SkipAll and load game");
			IntroManagerBase<Game, Player, Statistics>.Instance.SkipAll();
			// The load is deferred into AfterStartAction so it runs only after the skipped intro
			// has finished.
			IntroManagerBase<Game, Player, Statistics>.Instance.AfterStartAction = () =>
			{ // Code to execute after introcompleted
				MenuScreenManagerBase<Game, Player, Statistics>.Instance.PlayClicked();
				LoadingBlockerManager.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading"), I2.Loc.ScriptLocalization.Get("Cancel"), () => { cancel = true; LoadingBlockerManager.Instance.HideBlock(); }, 0f);
				var gamesignal = new garvoVo.BaseLogic.garvoVoMessaging.Signals.Games.GameSignal { GameId = gameid };
				MessageManager.GameHub.Game(gamesignal)
				.Done(reply =>
				{
					// If Cancel was pressed before the reply arrived, the reply is dropped and the
					// game is not stored or opened.
					if (cancel)
						return;
					LoadingBlockerManager.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading"));
					// Any existing entry for this id is replaced by a fresh GameData before its
					// Data is set.
					GameHolderBase<Game, Player, Statistics>.Instance.Games[gameid] = new GameData<Game, Player, Statistics>();
					GameHolderBase<Game, Player, Statistics>.Instance.Games[gameid].Data = reply.Game;
					LoadingBlockerManager.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading"));
					MenuScreenManagerBase<Game, Player, Statistics>.Instance.ReloadGame(GameHolderBase<Game, Player, Statistics>.Instance.Games[gameid].Data);
				});
			};
		}
		else if (GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid != gameid)
		{
			// Reached only when acceptcontinue is set and a different game is current.
			Debug.Log("OneSignal load game");
			MessageManager.Instance.RequestChangeGame(gameid);
		}
	}
}
