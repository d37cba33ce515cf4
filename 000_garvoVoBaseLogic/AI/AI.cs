using System;

namespace garvoVo.BaseLogic.AI
{
    /// <summary>
    /// Marks a game's AI, so that the base can hand it to the game's logic.
    /// </summary>
    public interface IBaseAi
    {
    }

    /// <summary>
    /// One candidate move of an AI: what to request, its arguments (an object[]) and its rating.
    /// </summary>
    public class AIActionHolder
    {
        public string ActionIdentifier { get; set; }

        public object Arguments { get; set; }

        public double Value { get; set; }
    }
}
