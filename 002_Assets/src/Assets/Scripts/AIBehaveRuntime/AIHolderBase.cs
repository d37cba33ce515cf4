using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.AIBehaveRuntime
{
    /// <summary>
    /// Holds the AI components (its own and its children's) and which of them plays each seat
    /// (SelectedAIIndex, by seat). With AlwaysAI every local seat is played by its AI too.
    /// </summary>
    public class AIHolderBase<TAIObject, TAI, TGame> : zfMonoBehaviourSingleton<AIHolderBase<TAIObject, TAI, TGame>>
        where TAIObject : class, IAIObject<TAI, TGame>
    {
        public const int MaxSeats = 5;

        public bool AlwaysAI;

        public int[] SelectedAIIndex = new int[MaxSeats];

        private List<TAIObject> AIObjects
        {
            get { return GetComponentsInChildren<MonoBehaviour>().OfType<TAIObject>().ToList(); }
        }

        public TAIObject SelectedAI(int seat)
        {
            return AIObjects[SelectedAIIndex[seat]];
        }

        public void InitAI(int seat, TGame game, bool forceinit)
        {
            SelectedAI(seat).Init(seat, game, forceinit);
        }

        public void InitAIs(TGame game, bool forceinit)
        {
            for (int seat = 0; seat < MaxSeats; seat++)
                InitAI(seat, game, forceinit);
        }
    }
}
