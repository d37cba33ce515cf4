/*
 * Supplies the game-specific steps of the ready-to-play base command: an empty start animation,
 * hiding the menu's extra backgrounds, and starting the game through GameControllerBridge.
 */
using Assets.Scripts.Bridges;
using Assets.Scripts.Commands;
using Assets.Scripts.Utils;
using garvoVo.Logic.SXP.Model;
using Promises;
using System;

public class DisplayReadyToPlayCommand: DisplayReadyToPlayCommandBase
{
    public DisplayReadyToPlayCommand(Guid gameid)
        : base(gameid)
    {
    }

    protected override Promise StartGameAnimation()
    {
        // Resolved at once, so there is no start animation to wait for.
        var def = new Deferred();
        def.Resolve();
        return def.Promise();
    }

    protected override void AdditionalSetup()
    {
        // The menu instance is cast to MenuManager. The null check leaves hiding out when no
        // backgrounds object is assigned.
        if ((MenuScreenManagerBase<Game,Player, Statistics>.Instance as MenuManager).AdditionalBackgrounds != null)
            (MenuScreenManagerBase<Game,Player, Statistics>.Instance as MenuManager).AdditionalBackgrounds.SetActive(false);
    }

    protected override Promise StartGame()
    {
        var def = new Deferred();
        GameControllerBridge.StartGame(GameHolderBase<Game, Player, Statistics>.Instance.Games[gameId].Data, MessageManager.Instance);
        // The first deadline is the server time plus the game's TimeForTurn. For example, server
        // time T and a TimeForTurn of D give T + D.
        GameHolderBase<Game, Player, Statistics>.Instance.Games[gameId].Data.MetaGameInfos.NextTurnDueTime = ServerTimeHolder.Instance.Time + GameHolderBase<Game, Player, Statistics>.Instance.Games[gameId].Data.MetaGameInfos.TimeForTurn;
        def.Resolve();
        return def.Promise();
    }
}
