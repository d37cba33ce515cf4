/*
 * Creates a new game for the start-game base command and attaches its AIs. CreateGameData builds
 * the game from the constructor's arguments and the SXPAdditionalData, clears the history, and
 * returns GameData with empty AI and local player lists. InitAIs later reads the stored GameData
 * for a game id and initializes one AI for each id in its AiPlayers list, using that id's index in
 * PlayerGuidsSorted.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Bridges;
using Assets.Scripts.Utils;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Controller;
using Promises;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Commands;

public class DisplayStartGameCommand : DisplayStartGameCommandBase<Game, Player, Statistics>
{
    public DisplayStartGameCommand(bool local, GameType gameType, Guid[] aiplayers,
        List<PlayerIdNamePic> playerIdNamePics, Guid[] localplayers, Guid gameid, int turntimeminutes,
        IAdditionalGameData additionalGameData)
        : base(local, gameType, aiplayers, playerIdNamePics, localplayers, gameid, turntimeminutes,
            additionalGameData)
    {
        
    }
    
   

    protected override GameData<Game, Player, Statistics> CreateGameData()
    {
        // The cast throws if the additional data is not an SXPAdditionalData.
        var adi = (SXPAdditionalData) this.additionalGameData;

        // No random seed is passed here, unlike the reload and replay commands.
        var game = GameLogicController.CreateNewGame(
            gameType,
            gameId,
            turntimeminutes,
            this.PlayerIdNamePics,
            adi.AdvancedBoard,
            adi.Investors,
            adi.Bonds,
            adi.CommoditiesAndTaxes,
            adi.ForecastDie,
            adi.InvestorBidding);

        HistoryManager.Instance.Clear();

        return new GameData<Game, Player, Statistics>
        {
            Data = game,
            IsLocal = this.local,
            AiPlayers = new List<Guid>(),
            LocalPlayers = new List<Guid>()
        };
    }


    protected override void InitAIs(Guid gameID)
    {
        var gameData = GameHolderBase<Game, Player, Statistics>.Instance.Games[gameID];

        foreach (Guid guid in gameData.AiPlayers)
        {
            // The AI index is the player's position in PlayerGuidsSorted. An id missing from that
            // list gives -1.
            AIHolderBase<IAIObject<garvoVo.Logic.SXP.AI.ISXPAI, Game>, garvoVo.Logic.SXP.AI.ISXPAI, Game>.Instance.InitAI(gameData.Data.PlayerGuidsSorted.IndexOf(guid), gameData.Data, true);
        }
    }
}
