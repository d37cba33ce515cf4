using System;
using Promises;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// One step the client's command queue runs: Execute settles its promise when the step is
    /// done; MessageAsString names the step for the history.
    /// </summary>
    public interface ICommand
    {
        Promise<Exception> Execute();

        string MessageAsString();
    }
}
