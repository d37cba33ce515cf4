/*
 * Builds and launches one of four scripted tutorial games as a promise-returning command. Execute
 * runs the setup synchronously and turns any exception thrown during it into a rejected promise.
 * DoExecute picks a StartTutorial method from Index. Each StartTutorial method creates a local
 * tutorial game in GameHolder, registers the human and AI player ids, and makes that game current.
 * It then hides the menu, shows the main game screen, and waits for InitGameScreen and the
 * "PlayStart" transition before setting the tutorial number and step and resolving. Tutorials 2 to
 * 4 also preset stock values, holdings, cash and forecasts before the screen is initialised.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using I2.Loc;
using Promises;
using UnityEngine;
using Assets.__garvoVoVNext.Identity.IdentityManager;

namespace Assets.Scripts.Commands
{
    public class DisplayStartTutorialCommand : ICommand
    {
		/// <summary>
		/// Index selects the tutorial: 0 to 3 start tutorials 1 to 4, and any other value makes the
		/// command resolve at once without changing anything.
		/// </summary>
		public DisplayStartTutorialCommand(int index)
		{
			Index = index;
		}

        private int Index { get; set; }

        /// <summary>
        /// The try only covers the synchronous setup; the code in the later InitGameScreen and
        /// transition callbacks runs after Execute has returned, outside this catch.
        /// </summary>
        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try {
                this.DoExecute(def);
            } catch (Exception ex) {
                def.Reject (ex);
            }
            return def.Promise();
        }

        void DoExecute(Deferred<Exception> def)
        {
			// The value written to MainGameScreenManager.Tutorial in each branch equals Index,
			// e.g. Index 2 calls StartTutorial3, which sets Tutorial = 2.
			if(Index == 0)
			{
				StartTutorial1(def);
			}
			else if(Index == 1)
			{
				StartTutorial2(def);
			}
			else if(Index == 2)
			{
				StartTutorial3(def);
			}
			else if(Index == 3)
			{
				StartTutorial4(def);
			}
			else
			{
				// For an out-of-range index no game is created and the menu is left as it is.
				def.Resolve();
			}
        }

        public string MessageAsString(){
            return string.Empty;
        }
		
		void StartTutorial1(Deferred<Exception> def)
		{
			// Fresh GUIDs are made on every call, so each launch adds a new entry to
			// GameHolder.Games rather than reusing an earlier tutorial game.
			var guid = Guid.NewGuid();
			var player1Id = Guid.NewGuid();
			var player2Id = Guid.NewGuid();

			// PlayerPrefs.GetString returns an empty string when the key is missing, so both a
			// missing and a blank profile name fall back to the localized "Local Player" label.
			var playername = PlayerPrefs.GetString("ProfileName");
			if(playername == string.Empty)
				playername = ScriptLocalization.Get ("Local Player");
			
			var list = new List<PlayerIdNamePic>{ new PlayerIdNamePic{Id = player1Id, Name = playername }};
			// The entry must be stored before the following lines, which look it up again by guid
			// to add player ids and read Data.
			GameHolder.Instance.Games[guid] = new GameData<Game, Player, Statistics>
			{
				Data = GameLogicController.CreateNewGame(GameType.Tutorial,guid, 90000, list, false, false, false, false, false, false),
				IsLocal = true,
				AiPlayers = new List<Guid>(),
				LocalPlayers = new List<Guid>()
			};
			// Every tutorial writes 0 into slot 1 of SelectedAIIndex before the game starts.
			AIHolder.Instance.SelectedAIIndex[1] = 0;
			GameHolder.Instance.Games[guid].LocalPlayers.Add(player1Id);
			GameHolder.Instance.Games[guid].AiPlayers.Add(player2Id);
			var game = GameHolder.Instance.Games[guid].Data;
			game.CurrentPlayer = player1Id;
            
			// NetworkGameInfos is only filled when CreateNewGame left it null, and is then stamped
			// with the current bundle version; an existing value is kept.
			if (GameHolder.Instance.Games[guid].Data.NetworkGameInfos == null)
			{
				GameHolder.Instance.Games[guid].Data.NetworkGameInfos = new NetworkGameInfos
				{
					Version = LPManager._.CurrentBundleVersion
				};
			}
			// Marks this game as current before the screen is initialised with the same guid.
			GameHolder.Instance.CurrentGameGuid = guid;
			// Without a stored ProfileImage, the value becomes the identity manager's GamePrefix
			// followed by "_STD".
			game.Players[player1Id].ImageUrl = PlayerPrefs.GetString("ProfileImage", garvoVoIdentityManagervNext._.GamePrefix + "_STD");
            
			(MenuScreenManagerBase<Game, Player, Statistics>.Instance as MenuManager).gameObject.SetActive(false);
			(MenuScreenManagerBase<Game, Player, Statistics>.Instance as MenuManager).AdditionalBackgrounds.SetActive(false);
			// The menu and its extra backgrounds are hidden and the game screen enabled before
			// InitGameScreen runs. If the menu singleton is not a MenuManager, the cast yields
			// null and the resulting exception rejects the command through Execute.
			MainGameScreenManager.Instance.gameObject.SetActive(true);
			// def is resolved only after the screen is initialised and the "PlayStart" transition
			// has played, so whatever waits on this command waits until the tutorial is on screen.
			MainGameScreenManager.Instance.InitGameScreen(false, true, guid).Done(() =>
            {
                zfTransitionQueueManager.Instance.Play("PlayStart", () =>
				{
                    // Tutorial and TutorialStep are set before AdvanceTutorial is called, so the
                    // tutorial number and a zero step are in place when it runs.
                    MainGameScreenManager.Instance.Tutorial = 0;
                    MainGameScreenManager.Instance.TutorialStep = 0;
					MainGameScreenManager._.AdvanceTutorial();
					def.Resolve();

                });
			});
		}

		void StartTutorial2(Deferred<Exception> def)
		{
			var guid = Guid.NewGuid();
			var player1Id = Guid.NewGuid();
			var player2Id = Guid.NewGuid();
			var playername = PlayerPrefs.GetString("ProfileName");
			if(playername == string.Empty)
				playername = ScriptLocalization.Get ("Local Player");
			var list = new List<PlayerIdNamePic>{ new PlayerIdNamePic{Id = player1Id, Name = playername}};
			GameHolder.Instance.Games[guid] = new GameData<Game, Player, Statistics>
			{
				Data = GameLogicController.CreateNewGame(GameType.Tutorial,guid, 90000, list, false, false, false, false, false, false),
				IsLocal = true,
				AiPlayers = new List<Guid>(),
				LocalPlayers = new List<Guid>()
			};
			AIHolder.Instance.SelectedAIIndex[1] = 0;
			GameHolder.Instance.Games[guid].LocalPlayers.Add(player1Id);
			GameHolder.Instance.Games[guid].AiPlayers.Add(player2Id);
			var game = GameHolder.Instance.Games[guid].Data;
			game.CurrentPlayer = player1Id;
			if (GameHolder.Instance.Games[guid].Data.NetworkGameInfos == null)
			{
				GameHolder.Instance.Games[guid].Data.NetworkGameInfos = new NetworkGameInfos
				{
					Version = LPManager._.CurrentBundleVersion
				};
			}
			GameHolder.Instance.CurrentGameGuid = guid;
			game.Players[player1Id].ImageUrl = PlayerPrefs.GetString("ProfileImage", garvoVoIdentityManagervNext._.GamePrefix + "_STD");

			(MenuScreenManagerBase<Game, Player, Statistics>.Instance as MenuManager).gameObject.SetActive(false);
			(MenuScreenManagerBase<Game, Player, Statistics>.Instance as MenuManager).AdditionalBackgrounds.SetActive(false);
			MainGameScreenManager.Instance.gameObject.SetActive(true);

			// The scripted market has one value per stock position 0 to 5. The share tables below
			// use the same six positions as their inner index.
			game.StockValues = new int[6]{2,9,5,7,10,2};

            // Tutorial 2 gives the local player 20 cash and one share in each of the six
            // positions: position 2 as a split share and the others as regular shares.
            game.Players[player1Id].Cash = 20;

            game.Players[player1Id].NumberRegularShares[0][0] = 1;
            game.Players[player1Id].NumberRegularShares[0][1] = 1;
            game.Players[player1Id].NumberSplitShares[0][2] = 1;
            game.Players[player1Id].NumberRegularShares[0][3] = 1;
            game.Players[player1Id].NumberRegularShares[0][4] = 1;
            game.Players[player1Id].NumberRegularShares[0][5] = 1;

            // Six forecasts are set in a fixed order; tutorials 3 and 4 reuse the same list.
            game.ForecastTypes = new List<ForecastType>{ForecastType.Dividend2, ForecastType.Grow4, ForecastType.Grow2, ForecastType.Grow1, ForecastType.Bust2, ForecastType.Bust3 };
            
			MainGameScreenManager.Instance.InitGameScreen(false, true, guid).Done(() =>
			{
				zfTransitionQueueManager.Instance.Play("PlayStart", () =>
				{
					// UpdateHUDInfos runs after the transition so the HUD shows the preset cash,
					// shares and stock values.
					MainGameScreenManager._.UpdateHUDInfos();
					MainGameScreenManager.Instance.Tutorial = 1;
					MainGameScreenManager.Instance.TutorialStep = 0;
					MainGameScreenManager._.AdvanceTutorial();
					def.Resolve();
				});
			});
		}

		void StartTutorial3(Deferred<Exception> def)
		{
			var guid = Guid.NewGuid();
			var player1Id = Guid.NewGuid();
			var player2Id = Guid.NewGuid();
			var player3Id = Guid.NewGuid();
			var playername = PlayerPrefs.GetString("ProfileName");
			if(playername == string.Empty)
				playername = ScriptLocalization.Get ("Local Player");

			// Tutorials 3 and 4 put two named AI opponents ahead of the local player in the list
			// passed to CreateNewGame.
			var list = new List<PlayerIdNamePic>{ new PlayerIdNamePic{Id = player2Id, Name = "Montgomery Dupe" }, new PlayerIdNamePic{Id = player3Id, Name = "Rudolph Dupe" }, new PlayerIdNamePic{Id = player1Id, Name = playername }};
			GameHolder.Instance.Games[guid] = new GameData<Game, Player, Statistics>
			{
				Data = GameLogicController.CreateNewGame(GameType.Tutorial,guid, 90000, list, false, false, false, false, false, false),
				IsLocal = true,
				AiPlayers = new List<Guid>(),
				LocalPlayers = new List<Guid>()
			};
			AIHolder.Instance.SelectedAIIndex[1] = 0;
			GameHolder.Instance.Games[guid].LocalPlayers.Add(player1Id);
			GameHolder.Instance.Games[guid].AiPlayers.Add(player2Id);
			GameHolder.Instance.Games[guid].AiPlayers.Add(player3Id);
			var game = GameHolder.Instance.Games[guid].Data;
			// The first AI opponent, not the local player, is the current player at the start.
			game.CurrentPlayer = player2Id;
			if (GameHolder.Instance.Games[guid].Data.NetworkGameInfos == null)
			{
				GameHolder.Instance.Games[guid].Data.NetworkGameInfos = new NetworkGameInfos
				{
					Version = LPManager._.CurrentBundleVersion
				};
			}
			GameHolder.Instance.CurrentGameGuid = guid;
			game.Players[player2Id].ImageUrl = "SXP_tut_01"; //Montgomery
			game.Players[player3Id].ImageUrl = "SXP_tut_02"; //Rudolph
			game.Players[player1Id].ImageUrl = PlayerPrefs.GetString("ProfileImage", garvoVoIdentityManagervNext._.GamePrefix + "_STD");

			(MenuScreenManagerBase<Game, Player, Statistics>.Instance as MenuManager).gameObject.SetActive(false);
			(MenuScreenManagerBase<Game, Player, Statistics>.Instance as MenuManager).AdditionalBackgrounds.SetActive(false);
			MainGameScreenManager.Instance.gameObject.SetActive(true);

			game.StockValues = new int[6]{2,5,5,5,5,5};

            // Holdings are spread over outer indices 0 to 2 of the share tables, mixing regular
            // and split shares; tutorial 4 sets the identical layout.
            game.Players[player1Id].NumberRegularShares[0][4] = 2;
            game.Players[player1Id].NumberSplitShares[0][4] = 1;
            game.Players[player1Id].NumberRegularShares[1][4] = 2;
            game.Players[player1Id].NumberRegularShares[1][0] = 1;
            game.Players[player1Id].NumberSplitShares[1][0] = 1;
            game.Players[player1Id].NumberRegularShares[2][4] = 1;
            game.Players[player1Id].NumberRegularShares[2][2] = 1;
            game.Players[player1Id].NumberSplitShares[2][2] = 1;
            game.Players[player1Id].NumberRegularShares[2][0] = 1;

            // All three players start with 20 cash in this tutorial.
            game.Players[player2Id].Cash = 20;
            game.Players[player3Id].Cash = 20;
            game.Players[player1Id].Cash = 20;

            game.ForecastTypes = new List<ForecastType>{ForecastType.Dividend2, ForecastType.Grow4, ForecastType.Grow2, ForecastType.Grow1, ForecastType.Bust2, ForecastType.Bust3 };
            
			MainGameScreenManager.Instance.InitGameScreen(false, true, guid).Done(() =>
			{
				zfTransitionQueueManager.Instance.Play("PlayStart", () =>
				{
					MainGameScreenManager._.UpdateHUDInfos();
					MainGameScreenManager.Instance.Tutorial = 2;
					MainGameScreenManager.Instance.TutorialStep = 0;
					MainGameScreenManager._.AdvanceTutorial();
					def.Resolve();
				});
			});
		}

		void StartTutorial4(Deferred<Exception> def)
		{
			var guid = Guid.NewGuid();
			var player1Id = Guid.NewGuid();
			var player2Id = Guid.NewGuid();
			var player3Id = Guid.NewGuid();
			var playername = PlayerPrefs.GetString("ProfileName");
			if(playername == string.Empty)
				playername = ScriptLocalization.Get ("Local Player");

			var list = new List<PlayerIdNamePic>{ new PlayerIdNamePic{Id = player2Id, Name = "Montgomery Dupe" }, new PlayerIdNamePic{Id = player3Id, Name = "Rudolph Dupe" }, new PlayerIdNamePic{Id = player1Id, Name = playername }};
			// Unlike the other tutorials, this call passes true for the first five of the six
			// trailing flags to CreateNewGame.
			GameHolder.Instance.Games[guid] = new GameData<Game, Player, Statistics>
			{
                Data = GameLogicController.CreateNewGame(GameType.Tutorial,guid, 90000, list, true, true, true, true, true, false),
				IsLocal = true,
				AiPlayers = new List<Guid>(),
				LocalPlayers = new List<Guid>()
			};
			AIHolder.Instance.SelectedAIIndex[1] = 0;
			GameHolder.Instance.Games[guid].LocalPlayers.Add(player1Id);
			GameHolder.Instance.Games[guid].AiPlayers.Add(player2Id);
			GameHolder.Instance.Games[guid].AiPlayers.Add(player3Id);
			var game = GameHolder.Instance.Games[guid].Data;
			game.CurrentPlayer = player2Id;
			if (GameHolder.Instance.Games[guid].Data.NetworkGameInfos == null)
			{
				GameHolder.Instance.Games[guid].Data.NetworkGameInfos = new NetworkGameInfos
				{
					Version = LPManager._.CurrentBundleVersion
				};
			}
			GameHolder.Instance.CurrentGameGuid = guid;
			game.Players[player2Id].ImageUrl = "SXP_tut_01"; //Montgomery
			game.Players[player3Id].ImageUrl = "SXP_tut_02"; //Rudolph
			game.Players[player1Id].ImageUrl = PlayerPrefs.GetString("ProfileImage", garvoVoIdentityManagervNext._.GamePrefix + "_STD");

			(MenuScreenManagerBase<Game, Player, Statistics>.Instance as MenuManager).gameObject.SetActive(false);
			(MenuScreenManagerBase<Game, Player, Statistics>.Instance as MenuManager).AdditionalBackgrounds.SetActive(false);
			MainGameScreenManager.Instance.gameObject.SetActive(true);

			// Holdings match tutorial 3, but the stock values differ.
			game.StockValues = new int[6]{3,5,5,3,9,5};

            game.Players[player1Id].NumberRegularShares[0][4] = 2;
            game.Players[player1Id].NumberSplitShares[0][4] = 1;
            game.Players[player1Id].NumberRegularShares[1][4] = 2;
            game.Players[player1Id].NumberRegularShares[1][0] = 1;
            game.Players[player1Id].NumberSplitShares[1][0] = 1;
            game.Players[player1Id].NumberRegularShares[2][4] = 1;
            game.Players[player1Id].NumberRegularShares[2][2] = 1;
            game.Players[player1Id].NumberSplitShares[2][2] = 1;
            game.Players[player1Id].NumberRegularShares[2][0] = 1;

            game.Players[player2Id].Cash = 20;
            game.Players[player3Id].Cash = 20;
            // The local player starts with no cash, while both AI opponents have 20.
            game.Players[player1Id].Cash = 0;

            game.ForecastTypes = new List<ForecastType>{ForecastType.Dividend2, ForecastType.Grow4, ForecastType.Grow2, ForecastType.Grow1, ForecastType.Bust2, ForecastType.Bust3 };
            
			MainGameScreenManager.Instance.InitGameScreen(false, true, guid).Done(() =>
			{
				zfTransitionQueueManager.Instance.Play("PlayStart", () =>
				{
					MainGameScreenManager._.UpdateHUDInfos();
					// Index 3 maps to Tutorial = 3.
					MainGameScreenManager.Instance.Tutorial = 3;
					MainGameScreenManager.Instance.TutorialStep = 0;
					MainGameScreenManager._.AdvanceTutorial();
					def.Resolve();
				});
			});
		}
    }
}
