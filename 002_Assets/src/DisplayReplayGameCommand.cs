/*
 * Builds a local game for replaying recorded data. The recorded player ids, names and pictures go
 * into a list in the recorded order, and a new game is created from the stored SXPAdditionalData,
 * including its random seed.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using Promises;

public class DisplayReplayGameCommand : DisplayReplayGameCommandBase<Game, Player, Statistics>
{
    public DisplayReplayGameCommand(GameReplayData data)
        : base(data)
    {
    }

    protected override Promises.Promise AdditionalStartGameAnimations()
    {
        return MainGameScreenManager.Instance.UpdateHUDInfos();
    }

    protected override GameData<Game, Player, Statistics> CreateGameData()
    {
        var nidpps = new List<PlayerIdNamePic>();

        // The order of PlayerOrder becomes the player order passed to CreateNewGame.
        foreach (var playerId in data.PlayerOrder)
        {
            nidpps.Add(new PlayerIdNamePic() { Id = playerId, ImageUrl = data.PlayerDict[playerId].ProfilePic, Name = data.PlayerDict[playerId].Name });
        }
        var adi = (SXPAdditionalData)data.AdditionalGameData;

        // The game type is always Local2Players and the turn time always 30, whatever the recorded
        // player count. The game is local, with empty AI and local player lists.
        var gameData = new GameData<Game, Player, Statistics>()
        {
            Data = GameLogicController.CreateNewGame(GameType.Local2Players, data.GameId, 30, nidpps, adi.AdvancedBoard, adi.Investors,
                          adi.Bonds, adi.CommoditiesAndTaxes, adi.ForecastDie, adi.InvestorBidding, adi.RandomSeed),
            IsLocal = true,
            AiPlayers = new List<Guid>(),
            LocalPlayers = new List<Guid>()
        };
        // NetworkGameInfos is replaced by one that carries only the recorded Version.
        gameData.Data.NetworkGameInfos = new NetworkGameInfos() { Version = data.Version };

        return gameData;
    }
}
