/*
 * Debugging tool driven from the component's context menu entries. The download entries fetch the
 * game named by GameId from the game hub and add it through MessageManager as a local debugging
 * game. The JSON entries write a game's JSON to the local games directory with its game type
 * rewritten. ShowReplay plays a stored replay, or builds one from the fetched game when none
 * exists.
 */
using System;
using System.Linq;
using _GarvoVoSharedScripts.Helpers;
using garvoVo.BaseLogic.BaseModel;
using Assets._GarvoVoLibs.Net;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using BestHTTP;
using UnifiedIO;
using Assets.__garvoVoVNext.Identity.IdentityManager;

public class GameDownloader : MonoBehaviour
{
    /// <summary>
    /// Parsed with new Guid(...) in several entries, so an empty or malformed value makes that
    /// constructor throw.
    /// </summary>
    public string GameId;
    public string BugGuid;
    /// <summary>
    /// Selects which of the two log hosts AddLocalGameFromJson downloads from.
    /// </summary>
    public bool FromDev;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    [ContextMenu("DownloadGame")]
    void DownloadGame()
    {
        MessageManager.GameHub.Game(new GameSignal(Guid.Empty, new Guid(GameId))).Done(signal =>
        {
            Game game = signal.Game;
            // Drops the previous state and marks the game Local2Players so it plays as a local game.
            game.PreviousState = null;
            // The previous state is cleared and the game is marked Local2Players, so it plays as a
            // local game.
            game.MetaGameInfos.GameType = GameType.Local2Players;
            MessageManager._.AddLocalGameForDebugging(game);
        });
    }

    [ContextMenu("Download Game with Replay")]
    void DownloadGameWithReplay()
    {
        MessageManager.GameHub.Game(new GameSignal(Guid.Empty, new Guid(GameId))).Done(signal =>
        {
            Game game = signal.Game;
            
            game.MetaGameInfos.GameType = GameType.Online;
            MessageManager._.AddLocalGameForDebugging(game);

            // Both ids are set because AccountInformationHolder.Id replaces its cached value with
            // any differing non-empty identity-manager id. First() throws if no player is awaiting
            // input.
            garvoVoIdentityManagervNext.Instance.SetDebugId(game.AwaitingInputFromPlayers.First());
            AccountInformationHolder.Instance.Id = game.AwaitingInputFromPlayers.First();
        }); 
    }

    [ContextMenu("Delete all local games")]
    void DeleteAllLocalGames()
    {
        // Clears everything under the same /games directory that SaveGameFromJsonToLocalDir writes
        // to.
        string localLocation = "/games";
        UnifiedIO.Directory.DeleteContents(localLocation);
    }

    void SaveGameFromJsonToLocalDir(string json)
    {
        var localLocation = "/games";

        // Only the Id is read from the JSON, and it names the saved file as /games/<id>.gam.
        var oldGame = JsonHelper.Deserialize<DummyGame>(json);
        var newId = oldGame.Id;

        UnifiedIO.Directory.Create(localLocation);
        // Rewrites GameType values 0, 1 and 4 to 2 by plain text replacement. This only matches
        // that exact key and spacing, and other values or formatting pass through unchanged.
        var saveJson = json.Replace("\"GameType\": 0", "\"GameType\": 2");
        saveJson = saveJson.Replace("\"GameType\": 1", "\"GameType\": 2");
        saveJson = saveJson.Replace("\"GameType\": 4", "\"GameType\": 2");
        UnifiedIO.File.WriteText(localLocation + "/" + newId + ".gam", saveJson);
    }

    [ContextMenu("Copy current open game and save it as local game")]
    void AddCurrentOpenGameAsLocalGame()
    {
        // A game must be open, because GetCurrentGameData returns null when there is no current
        // game.
        var json = JsonHelper.SerializePretty(GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData().Data);
        SaveGameFromJsonToLocalDir(json);
    }

    [ContextMenu("Add Local Game From Json")]
    void AddLocalGameFromJson()
    {
        string url;
        if (!FromDev)
        {
            url = "https://live.logs.example:4443/ClientLog/GameAsJson?blobname=" + BugGuid;
        }
        else
        {
            url = "https://dev.logs.example:4443/ClientLog/GameAsJson?blobname=" + BugGuid;
        }
        // The downloaded text goes through SaveGameFromJsonToLocalDir and becomes a file under
        // /games.
        new HTTPRequest(new Uri(url), (request, response) =>
        {
            SaveGameFromJsonToLocalDir(response.DataAsText);
        }
        ).Send();
    }

    [ContextMenu("ShowReplay")]
    private void ShowReplay()
    {
        Net.Social.ConcreteReplay(new GuidSignal(new Guid(GameId))).Done(sig1 =>
        {
                // Plays the ToLoadingScreen transition first, then decides inside its callback
                // whether a stored replay exists.
                zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", () =>
                {
                    // A replay counts only if it is non-null and has a non-empty GameId. Otherwise
                    // one is built from the game itself.
                    if (sig1.Replay != null && sig1.Replay.GameId!=Guid.Empty)
                    {
                        zfMonoBehaviourSingleton<MessageManager>.Instance.DisplayReplayGame(sig1.Replay);

                    }
                    else
                    {
                        MessageManager.GameHub.Game(new GameSignal(Guid.Empty, new Guid(GameId))).Done(signal =>
                        {
                            var g = signal.Game;
                            // Builds one ReplayPlayerInfo per player id, taking the name and image
                            // from Players. Elo is that player's first RankingPoints entry when
                            // EloMatchResults exists, else -1, and First() throws if the results
                            // hold no entry for a player.
                            var dict = g.NetworkGameInfos.PlayerIds.ToDictionary(guid => guid,
                                guid =>
                                    new ReplayPlayerInfo()
                                    {
                                        Name = g.Players[guid].Name,
                                        ProfilePic = g.Players[guid].ImageUrl,
                                        Elo = g.NetworkGameInfos.EloMatchResults != null
                                            ? g.NetworkGameInfos.EloMatchResults.Where(
                                                result => result.AccountId == guid).Select(
                                                    result => result.RankingPoints).First()
                                            : -1
                                    });
                            var replayinfo = new GameReplayData
                            {
                                GameId = g.Id,
                                PlayerDict = dict,
                                PlayerOrder = new System.Collections.Generic.List<Guid>(),
                                AdditionalGameData = g.NetworkGameInfos.AdditionalGameData,
                                GameEndTime = DateTime.UtcNow,
                                GameStartTime = g.MetaGameInfos.GameStartDate,
                                Version = g.NetworkGameInfos.Version
                            };
                            if (replayinfo.PlayerOrder == null)
                                replayinfo.PlayerOrder = new System.Collections.Generic.List<Guid>();
                            // Adds at most two players in PlayerGuidsSorted order, skipping empty
                            // slots. PlayerGuidsSorted must have at least two entries.
                            if (g.PlayerGuidsSorted[0] != Guid.Empty)
                                replayinfo.PlayerOrder.Add(g.PlayerGuidsSorted[0]);
                            if (g.PlayerGuidsSorted[1] != Guid.Empty)
                                replayinfo.PlayerOrder.Add(g.PlayerGuidsSorted[1]);
                            replayinfo.TurnSteps = g.GetAllTurnSteps();
                            // Pauses the replay manager and plays the loading transition again
                            // before showing the built replay.
                            ReplayManager.Instance.Pause();
                            zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", () =>
                            {
                                zfMonoBehaviourSingleton<MessageManager>.Instance.DisplayReplayGame(replayinfo);
                            });
                        });
                    }

                });

        });
    }
}
