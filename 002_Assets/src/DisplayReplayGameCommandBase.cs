using System;
using Assets.Scripts.Commands;
using Assets.Scripts.Utils;
using garvoVo.BaseLogic.BaseModel;
using Promises;

/// <summary>
/// Shows a finished game again: the game's own command rebuilds the game from the replay's
/// setup data (CreateGameData); this base gives it the recorded turn steps, opens the game screen
/// at the start, queues the start of play and shows the replay controls, which step through the turn steps;
/// a replay that is playing starts advancing at once.
/// </summary>
public class DisplayReplayGameCommandBase<TGame, TPlayer, TStats> : ICommand
    where TGame : IBaseGame<TGame, TPlayer, TStats>
    where TPlayer : IBasePlayer<TPlayer, TStats>
    where TStats : IGameStatistics
{
    public GameReplayData data { get; set; }

    public DisplayReplayGameCommandBase(GameReplayData data)
    {
        this.data = data;
    }

    protected virtual GameData<TGame, TPlayer, TStats> CreateGameData()
    {
        throw new NotSupportedException("A game's replay command rebuilds its game.");
    }

    protected virtual Promise AdditionalStartGameAnimations()
    {
        return DisplayReadyToPlayCommandBase.Resolved();
    }

    public Promise<Exception> Execute()
    {
        var def = new Deferred<Exception>();
        try
        {
            var gameData = CreateGameData();
            gameData.Data.TurnSteps = data.TurnSteps;
            var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
            holder.Games[data.GameId] = gameData;
            holder.CurrentGameGuid = data.GameId;
            DisplayReadyToPlayCommandBase.OpenScreen<TGame, TPlayer, TStats>(data.GameId, () =>
            {
                ReplayManager.Instance.TurnStepIndex = 0;
                ReplayManager.Instance.ActionIndex = 0;
                ReplayManager.Instance.ToggleControls(true);
                if (ReplayManager.Instance.Playing)
                    MessageManager.Instance.InteractionAdvanceReplay();
                AdditionalStartGameAnimations().Done(() => def.Resolve());
            });
        }
        catch (Exception e)
        {
            def.Reject(e);
        }
        return def.Promise();
    }

    public string MessageAsString()
    {
        return string.Empty;
    }
}
