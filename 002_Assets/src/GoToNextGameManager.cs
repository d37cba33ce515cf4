/*
 * Shows a shortcut to another online game that is waiting for the local player. UpdateData hides
 * the panel when offline. Otherwise it fetches the player's games from the hub and registers ids
 * that are not known yet in GameHolder. It then picks the eligible game with the earliest
 * next-turn due time, shows that game's opponent, and stores its id. Clicked switches to the
 * stored game. If the current game has ended, Clicked first archives it and removes it from the
 * holder. Clicked depends on UpdateData having already set chosenGameGuid.
 */
using System;
using System.Linq;
using ChaosLogic.Util;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;
using Assets.__garvoVoVNext.Identity.IdentityManager;

public class GoToNextGameManager : zfMonoBehaviourSingleton<GoToNextGameManager>
{

    [SerializeField]
    private RawImage profilePic;

    [SerializeField]
    private Text title;

    private Guid chosenGameGuid;

    public void UpdateData()
    {
        if (!SRManager.Instance.IsOnline)
        {
            gameObject.SetActive(false);
            return;
        }

        Game nextgame = null;
        MessageManager.GameHub.MyGames(new EmptySignal()).Done(
            (MyGamesReplySignal<Game> signal) =>
            {
                foreach (Game game in signal.Games)
                {
                    // Games already in the holder keep their existing data. Only unknown ids get a
                    // new GameData wrapping the fetched game.
                    if (!GameHolder.Instance.Games.ContainsKey(game.Id))
                    {
                        GameHolder.Instance.Games[game.Id] = new GameData<Game, Player, Statistics>();
                        GameHolder.Instance.Games[game.Id].Data = game;
                    }
                }

                foreach (var kvp in GameHolder.Instance.Games)
                {
                    // Skips local and tutorial games, the game now open, games not awaiting this
                    // player, and ended games. It also skips every game while a tutorial is
                    // running.
                    if (kvp.Value.IsLocal ||
                        kvp.Value.Data.MetaGameInfos.GameType == garvoVo.BaseLogic.BaseModel.GameType.Tutorial ||
                        kvp.Key == GameHolder.Instance.CurrentGameGuid ||
                        !kvp.Value.Data.AwaitingInputFromPlayers.Contains(garvoVoIdentityManagervNext.Instance.garvoVoId) ||
                        MainGameScreenManager.Instance.InTutorial ||
                        kvp.Value.Data.MetaGameInfos.GameEnded)
                    {
                        continue;
					}
					
					// The earliest NextTurnDueTime wins. On a tie, the game found first is kept.
					if (nextgame == null || nextgame.MetaGameInfos.NextTurnDueTime > kvp.Value.Data.MetaGameInfos.NextTurnDueTime)
					{
						nextgame = kvp.Value.Data; 
					}
                }

                if (nextgame == null)
                {
                    gameObject.SetActive(false);
                    return;
                }

                gameObject.SetActive(true);

                // The opponent is the first player whose id differs from the local identity's id.
                Player oppo = nextgame.Players.Values.First(player => player.Id != garvoVoIdentityManagervNext.Instance.garvoVoId);

                // The texture is assigned whenever the picture arrives, so the name may show
                // before the image does.
                ProfilePicsRepo.Instance.GetProfilePic(oppo.ImageUrl).Done(
                    delegate(zfTuple<string, Texture2D> tuple) { profilePic.texture = tuple.Item2; });

                title.text = oppo.Name;

                chosenGameGuid = nextgame.Id;
			});
    }

    public void Clicked()
    {
        // An ended current game is archived on the hub and dropped locally, so it will not be
        // picked again.
        if (GameHolder.Instance.GetCurrentGameData().Data.MetaGameInfos.GameEnded)
        {
            MessageManager.GameHub.ArchiveGame(new GuidSignal(GameHolder.Instance.CurrentGameGuid));
            GameHolder.Instance.Games.Remove(GameHolder.Instance.CurrentGameGuid);
        }
        
        MessageManager.Instance.RequestChangeGame(chosenGameGuid);
    }
}
