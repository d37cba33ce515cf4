/*
 * Runs the end-turn game logic for the stored player on the current game's data, with
 * MessageManager.Instance as the message target. It then returns a promise that is already
 * resolved. GameLogicController.RequestEndTurn is called synchronously before the promise
 * resolves.
 */
using System;
using Assets.Scripts.Commands;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using Promises;

public class DisplayEndTurnCommand : ICommand
{
    public DisplayEndTurnCommand(Guid playerid)
    {
        this.PlayerId = playerid;
    }

    public Guid PlayerId { get; set; }

    public Promise<Exception> Execute()
    {
        Deferred<Exception> promise = new Deferred<Exception>();

        GameLogicController.RequestEndTurn(GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data, this.PlayerId, MessageManager.Instance);

        promise.Resolve();

        return promise;
    }

    public string MessageAsString()
    {
        return string.Empty;
    }
}
